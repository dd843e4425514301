/*
 * Wraps a TextBox and ends editing when the user presses Enter or the box loses focus. Either
 * event makes this the current view and dispatches FinishEditingText through the application. That
 * sends textDidEndEditing:, with an NSTextDidEndEditingNotification, to the delegate if it answers
 * to it.
 */
using System;
using System.Windows.Forms;

namespace NextStep
{

	/// <summary>
	/// Summary description for NSText.
	/// </summary>
	public class NSText : NSView
	{
		private bool _alreadyInLeaveEvent;

		/// <summary>
		/// The constructor subscribes through this cast, so passing a control that is not a TextBox
		/// throws at construction.
		/// </summary>
		new public TextBox winControl {
			get {
				return (TextBox)base.winControl;
			}
		}

		public NSText(System.Windows.Forms.Control control, NSWindow parent) : base (control, parent)
		{
			_handlesKeyboardEvents = true;
			this.winControl.KeyUp +=new KeyEventHandler(winControl_KeyUp);
            this.winControl.LostFocus += new EventHandler(winControl_LostFocus);
		}

        void winControl_LostFocus(object sender, EventArgs e)
        {
            NSApplication.NSApp.currentView = this;

            NSApplication.NSApp.ProcessWindowsEvent (this, new SEL("FinishEditingText"));
        }

        public void FinishEditingText() {
            try
            {
                // Set for the whole delegate call and cleared in finally, even if the delegate
                // throws.
                _alreadyInLeaveEvent = true;
                if (this.delegate_() != null)
                {
                    SEL textDidEndEditing = new SEL("textDidEndEditing:");
                    if (this.delegate_().respondsToSelector(textDidEndEditing))
                    {
                        NSNotification notification = new NSNotification(Constants_NS.NSTextDidEndEditingNotification, this);
                        this.delegate_().call(textDidEndEditing, notification);
                    }
                }
            }
            finally
            {
                _alreadyInLeaveEvent = false;
            }
        }

		private void winControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			NSApplication.NSApp.currentView = this;

			// Only Enter ends editing; other keys just record this view as current.
			if (e.KeyValue == (int)Keys.Enter)
			{
				NSApplication.NSApp.ProcessWindowsEvent (this, new SEL("FinishEditingText"));
			}
		}

        public NSString string_()
        {
            return this.winControl.Text;
        }

        public void setTextColor(NSColor aColor)
        {
            this.winControl.ForeColor = aColor.winColour;
        }
    }
}

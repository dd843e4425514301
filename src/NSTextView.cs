/*
 * Adapts a TextBox to NSTextView. When built without a control, it starts on a temporary TextBox.
 * Once given a window, it switches to that window's field editor control, set to accept Return
 * with no border.
 */
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSTextView.
	/// </summary>
	public class NSTextView : NSView
	{
		private bool _holdingATemporaryTextBox;

        /// <summary>
        /// Always reports true; assignments still reach the base property but do not change what
        /// this getter returns.
        /// </summary>
        public override bool HandlesKeyboardEvents
        {
            get
            {
                return true;
            }
            set
            {
                base.HandlesKeyboardEvents = value;
            }
        }

		public NSTextView(System.Windows.Forms.TextBox control, NSWindow parentWindow) : base(control, parentWindow)
		{
		}

        public System.Windows.Forms.TextBox textBox {
            get {
                return (System.Windows.Forms.TextBox)this._winControl;
            }
        }

		public NSTextView() : base(CreateTextBox(), null)
		{
			_holdingATemporaryTextBox = true;
			this.winControl.AcceptsReturn = true;
		}

		public override void _setWindow(NSWindow window)
		{
			base._setWindow (window);

			if (_holdingATemporaryTextBox && window != null)
			{
				// The flag stays set, so each later non-null window assignment swaps in that
				// window's field editor again.
				this.winControl = window.fieldEditor (true, null).winControl;
				this.winControl.AcceptsReturn = true;
				this.winControl.BorderStyle = System.Windows.Forms.BorderStyle.None;

			}
		}

		protected static TextBox CreateTextBox()
		{
			return new TextBox();
		}

        public new TextBox winControl
        {
            get
            {
                return (TextBox)base.winControl;
            }
            set
            {
                base.winControl = value;
            }
        }

		public override NSView initWithFrame(NSRect frameRect)
		{
			// Frame values are truncated to whole pixels for the TextBox (x 10.7 becomes 10),
			// while the NSRect goes unchanged to setFrame.
			this.winControl.SetBounds ((int)frameRect.origin.x, (int)frameRect.origin.y, (int)frameRect.size.width, (int)frameRect.size.height);
			this.setFrame (frameRect);
			return this;
		}

        public void setBackgroundColor(NSColor color)
        {
            this._winControl.BackColor = color.winColour;
        }
    }
}

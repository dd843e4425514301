/*
 * Backs a colour well with a Windows Forms button. Clicking it opens a shared colour dialog seeded
 * with the button's background colour. Confirming stores the chosen colour on the button and
 * dispatches HandleClick, which calls the target and action.
 */
using System;
using System.Windows.Forms;

namespace NextStep
{
	public class NSColorWell : NSControl
	{
		/// <summary>
		/// Static, so every well shares one dialog instance.
		/// </summary>
		private static System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
		bool _isActive = false;
		
		public bool isActive() {return _isActive;}
		
		public NSColorWell(Button button, NSWindow parentWindow) : base(button, parentWindow) {
			addEventHandlers();
		}
		
		public NSColorWell() :
			base (CreateButton(), null)
		{
			addEventHandlers();
		}
		
		void addEventHandlers() {
			winControl.Click += new EventHandler(winControl_Click);
		}
		
		static protected Button CreateButton() {
			return new Button();
		}
		
		public System.Windows.Forms.Button winButton {
			get { return (Button) _winControl;}
		}
		
		public void setColor(NSColor colour) {
			this.winButton.BackColor = colour; 
		}
		
		public NSColor color() {
			return new NSColor(this.winButton.BackColor);
		}

		public void deactivate() {
			_isActive = false;
		}
		
		public void activate(bool exclusive) {
			// Only the flag changes; exclusive is not consulted.
			_isActive = true;
		}
		
		void winControl_Click(object sender, System.EventArgs e) {
			GetColorFromDialog((Button) sender);
		}
		
		public virtual void HandleClick() {
			callTargetAndAction();
		}
		
		public void GetColorFromDialog(Button button) {
			colorDialog.Color = button.BackColor;
            // Cancelling leaves the colour unchanged and sends no action.
            if (colorDialog.ShowDialog() == DialogResult.OK) {
				button.BackColor = colorDialog.Color;
		        NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick"));
			}
		}}
}

/*
 * Wraps Windows Forms controls as a Cocoa-style button cell. Event wiring makes a click tell the
 * owning matrix which cell is selected, and turns a key press into an NSKeyDown event for the
 * application. state and setState translate between the control's check or lock status and the
 * numeric Cocoa states, and drawWithFrame paints only a lock image.
 */
using System;
using System.Drawing;
using Tao.OpenGl;

using NextStep.Definitions;
using CGGLPoint = System.Drawing.PointF;
using CGColorRef = NextStep.NSColor;
using CGContextRef = System.Drawing.Graphics;
using CGRect = NextStep.Definitions.NSRect;
using nfloat = System.Single;
using gl = Tao.OpenGl.Gl;

using System.Windows.Forms;
using NextStep.Controls;

namespace NextStep
{
	public class NSButtonCell : NSActionCell {
		public NSButtonCell(LockButton button, NSWindow parentWindow) : base(button, parentWindow) {
		}

		public NSButtonCell(ComboBox button, NSWindow parentWindow) : base(button, parentWindow) {
		}
	
		/// <summary>
		/// Runs the base wiring first, then adds this class's handlers. A toolbar button gets only
		/// its toolButtonClick subscription; every other control gets both Click and KeyDown.
		/// </summary>
		protected override void AddEventHandlers ()
		{
			base.AddEventHandlers();
			// The parameterless constructor leaves no control attached, so there is nothing to
			// subscribe to.
			if (winControl == null)
				return;
			if (winControl is MWToolBarButton)
				((MWToolBarButton) winControl).toolButtonClick += new MWToolBarButton.ToolBarButtonClickEventHandler(buttonCell_Click);
			else {
				winControl.Click += new EventHandler(buttonCell_Click);
				winControl.KeyDown += new KeyEventHandler(buttonCell_KeyDown);
			}
		}

		public NSButtonCell(Button buttonCell, NSWindow parentWindow) : base(buttonCell, parentWindow) {
		}
				
		public NSButtonCell(CheckBox check, NSWindow parentWindow) : base(check, parentWindow) {
		}
		
		public NSButtonCell(RadioButton radioButtonCell, NSWindow parentWindow) : base(radioButtonCell, parentWindow) {
		}
		
		/// <summary>
		/// A ToolBarButton is not a Control, so a static helper wraps it in an MWToolBarButton. The
		/// helper has to be static because the base constructor needs the Control before any
		/// instance member can run.
		/// </summary>
		public NSButtonCell(ToolBarButton toolBarButtonCell, NSWindow parentWindow) : base(ConvertToolbarButtonToButton(toolBarButtonCell), parentWindow) {
		}
		
		static Control ConvertToolbarButtonToButton(ToolBarButton toolbarButton) {
			return new NextStep.Controls.MWToolBarButton(toolbarButton);
		}
		
		/// <summary>
		/// This construtor DOES NOT initialize the control object.  As a convention, the client
		/// MUST override this via initialization.
		/// </summary>
		public NSButtonCell() : base() {
		}

		public virtual void setBackgroundColor(NSColor color) {
			winControl.BackColor = color;
		}

		public virtual void setButtonType(NSButtonType aType) {}
		
		public virtual void setBezelStyle(NSBezelStyle bezelStyle) { }
		
		public virtual void setImagePosition(NSCellImagePosition aPosition) {}
		
		public override void setTitle(NSString aString) {
			if (winControl != null) winControl.Text = aString;
		}

		/// <summary>
		/// Only cells that belong to a matrix react; the matrix is told that this cell is now
		/// selected.
		/// </summary>
		public virtual void buttonCell_Click(Object sender, System.EventArgs e) {
			if (parentMatrix != null) {
				parentMatrix.SetNewSelectedCell(this);
			}
		}
	
		public virtual void buttonCell_KeyDown(Object sender, KeyEventArgs e) {
			// A fresh, empty NSView stands in as the event's view; the key data comes from the
			// Windows event args.
			NSView view = new NSView(); 
			NSEvent ev = new NSEvent(NSEventType.NSKeyDown, e, view);
			NSApplication.NSApp.ProcessWindowsEvent(view, new SEL("HandleKeyDown::"), new SEL("keyDown:"), ev);
		}
		
		public override void drawWithFrame(NSRect cellFrame, NSView controlView) {
			if (winControl is LockButton) {
				LockButton control = ((LockButton)winControl);
				// Nothing is drawn for other controls or for an unlocked button. The cell frame is
				// converted with FlipY_Rect against the size of the hosting view's control, then
				// the lock image is drawn into the current drawing context.
				if (control.lockStatus) {
					Rectangle winRect = NSGraphicsContext.FlipY_Rect(cellFrame, controlView.winControl.Bounds.Size);
					_currentContextForDrawing.DrawImage(control.lockImage, winRect);
				}
			}
		}

		public override void setAlignment(NSTextAlignment mode) {}

		/// <summary>
		/// For a check box, Checked maps to 1 and Indeterminate to 2. A locked LockButton gives 1.
		/// Every other case, including any other control type, gives 0.
		/// </summary>
		public override int state()
		{
			if (winControl is CheckBox) {
				CheckState check = ((CheckBox) winControl).CheckState;
				if (check == CheckState.Checked)
					return 1;
				if (check == CheckState.Indeterminate)
					return 2;
				return 0;
			}
			else if (winControl is LockButton) {
				LockButton button = (LockButton) winControl;
				if (button.lockStatus)
					return 1;
				return 0;
			}
				
			return 0;
		}
		
		public override void setState(eButtonStates value)
		{
			if (winControl is CheckBox) {
				bool check = ((CheckBox) winControl).Checked;
				// Each branch writes only when the control's current state differs, so setting the
				// state it already has changes nothing.
				if (value == eButtonStates.NSOnState && ((CheckBox) winControl).CheckState != CheckState.Checked)
					((CheckBox) winControl).CheckState = CheckState.Checked;
				else if (value == eButtonStates.NSOffState && check == true)
					((CheckBox) winControl).Checked = false;
				else if (value == eButtonStates.NSMixedState && ((CheckBox) winControl).CheckState != CheckState.Indeterminate)
					((CheckBox) winControl).CheckState = CheckState.Indeterminate;
			}
			else if (winControl is LockButton) {
				LockButton button = (LockButton) winControl;
				// Any value other than NSOffState, mixed included, locks the button.
				if (value == eButtonStates.NSOffState)
					button.lockStatus = false;
				else
					button.lockStatus = true;
			}
		}
	}
}

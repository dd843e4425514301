/*
 * Wraps several WinForms controls as NSButton: Button, CheckBox, LockButton, ComboBox, and toolbar
 * buttons wrapped in MWToolBarButton. Clicks and checked changes are not handled directly. They
 * are posted to NSApplication.ProcessWindowsEvent with the "HandleClick" selector, and HandleClick
 * flips toolbar toggle images and then runs the target/action. Button state is read and written
 * through whichever property the control kind has: CheckBox CheckState, LockButton lockStatus or
 * MWToolBarButton isPressed. When code sets the state itself, _evadeEvents is raised so the
 * CheckedChanged handler does not turn that change into a click.
 */
using System;
using System.Windows.Forms;
using NextStep.Definitions;
using NextStep.Controls;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSButton.
	/// </summary>
	public class NSButton : NSControl
	{
		private ToolbarImageInfo _toolbarImageInfo;
        public System.Windows.Forms.Button winButton
		{ get { return (System.Windows.Forms.Button)base._winControl; } }
        protected bool _evadeEvents = false;
		private bool _isToolbarToggleImageButton = false;

		public NSButton(System.Windows.Forms.Button control, NSWindow parentWindow) : base(control, parentWindow)
		{
			addEventHandlers();
		}

		/// <summary>
		/// This constructor wires no event handlers, so a ComboBox-backed button never reaches
		/// HandleClick from user input; it only forces the list to be non-editable.
		/// </summary>
		public NSButton(System.Windows.Forms.ComboBox comboBox, NSWindow parentWindow) : base(comboBox, parentWindow)
		{
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public NSButton(System.Windows.Forms.CheckBox control, NSWindow parentWindow) : base(control, parentWindow)
		{
			addEventHandlers();
		}

		public NSButton(NextStep.Controls.LockButton control, NSWindow parentWindow) : base(control, parentWindow)
		{
			addEventHandlers();
		}

		/// <summary>
		/// Creates a plain Button with no parent window before the base NSControl constructor runs.
		/// </summary>
		public NSButton() : base(CreateButton(), null) 
		{	addEventHandlers();	}

		/// <summary>
		/// Each control kind gets exactly one event source: a CheckBox uses CheckedChanged, a
		/// LockButton uses LockButtonClick plus MouseDown on its inner button, and any other
		/// control uses Click. The toolbar constructor skips this method and hooks toolButtonClick
		/// itself.
		/// </summary>
		private void addEventHandlers()
		{
			if(winControl is System.Windows.Forms.CheckBox)
				((System.Windows.Forms.CheckBox)winControl).CheckedChanged += new EventHandler(NSButton_CheckedChanged);
			else if(winControl is NextStep.Controls.LockButton)
			{
				((NextStep.Controls.LockButton)winControl).LockButtonClick += new EventHandler(winControl_Click);
				((NextStep.Controls.LockButton)winControl).innerButton.MouseDown += new MouseEventHandler(innerButton_MouseDown);
			}
			else
				winControl.Click += new EventHandler(winControl_Click);
		}

        protected static System.Windows.Forms.Button CreateButton()
        {
            return new System.Windows.Forms.Button();
        }
        
		static private System.Windows.Forms.Control ConvertToolbarButtonToButton(System.Windows.Forms.ToolBarButton toolbarButton)
		{
			return new NextStep.Controls.MWToolBarButton(toolbarButton);
		}

		/// <summary>
		/// A ToolBarButton is not a Control, so it is wrapped in MWToolBarButton before the base
		/// constructor sees it; its toolButtonClick event then reuses winControl_Click.
		/// </summary>
		public NSButton(System.Windows.Forms.ToolBarButton toolBarButton, NSWindow parentWindow) : base(ConvertToolbarButtonToButton(toolBarButton), parentWindow)
		{
			((NextStep.Controls.MWToolBarButton)winControl).toolButtonClick += new NextStep.Controls.MWToolBarButton.ToolBarButtonClickEventHandler(winControl_Click);
		}

		/// <summary>
		/// Once this is true, setState and HandleClick cast winControl to MWToolBarButton and read
		/// _toolbarImageInfo. SetToolbarImageInfo must therefore have been called, and the button
		/// must have been built from a ToolBarButton.
		/// </summary>
		public void SetToolbarToggleImageButtonStatus(bool status)
		{
			_isToolbarToggleImageButton = status;
		}

		public void SetToolbarImageInfo(ToolbarImageInfo toolbarImageInfo)
		{
			_toolbarImageInfo = toolbarImageInfo;
		}

		public virtual void setTag(object value)
		{
			winControl.Tag = value;
		}

		/// <summary>
		/// True maps to NSOnState and false to NSOffState; a mixed state can only be set through
		/// the enum overload.
		/// </summary>
		public virtual void setState(bool value)
		{
			if (value)
				setState(eButtonStates.NSOnState); 
			else
				setState(eButtonStates.NSOffState);
		}

		public virtual void setState(eButtonStates value)
		{
			if( (winControl is System.Windows.Forms.CheckBox)  && (!winControl.IsDisposed) )
			{
                // While this flag is set, NSButton_CheckedChanged returns early, so changing the
                // state from code never fires the target/action.
                _evadeEvents = true;
                bool lastValue = ((System.Windows.Forms.CheckBox)winControl).Checked;
                // At most one branch applies. NSOnState checks the box, NSOffState clears it, and
                // NSMixedState applies only when ThreeState is enabled, so NSMixedState on a
                // two-state box changes nothing.
                if (value == eButtonStates.NSOnState && ((System.Windows.Forms.CheckBox)winControl).CheckState != CheckState.Checked)
                    ((System.Windows.Forms.CheckBox)winControl).CheckState = CheckState.Checked;
                else if (value == eButtonStates.NSOffState && lastValue != false)
                    ((System.Windows.Forms.CheckBox)winControl).Checked = false;
                else if (((System.Windows.Forms.CheckBox)winControl).ThreeState && (value == eButtonStates.NSMixedState)
                    && (((System.Windows.Forms.CheckBox)winControl).CheckState != CheckState.Indeterminate))
                    ((System.Windows.Forms.CheckBox)winControl).CheckState = System.Windows.Forms.CheckState.Indeterminate;
                _evadeEvents = false;
			}
			// This runs for every control kind, after any checkbox handling, so toolbar toggle
			// buttons have their image and tooltip updated here.
			if (_isToolbarToggleImageButton)
				SetImageAndToolTipForToolbarButton(value);
		}

		/// <summary>
		/// Any value other than NSOnState, including NSMixedState, shows the off image and tooltip
		/// and clears isPressed.
		/// </summary>
		public void SetImageAndToolTipForToolbarButton(eButtonStates value)
		{
			if(value == eButtonStates.NSOnState)				
			{
				((NextStep.Controls.MWToolBarButton)winControl).ImageIndex = _toolbarImageInfo.imageIndexOn;
				((NextStep.Controls.MWToolBarButton)winControl).ToolTipText = _toolbarImageInfo.toolTipImageOn;
				((NextStep.Controls.MWToolBarButton)winControl).isPressed = true;
			}
			else
			{
				((NextStep.Controls.MWToolBarButton)winControl).ImageIndex = _toolbarImageInfo.imageIndexOff;
				((NextStep.Controls.MWToolBarButton)winControl).ToolTipText = _toolbarImageInfo.toolTipImageOff;
				((NextStep.Controls.MWToolBarButton)winControl).isPressed = false;
			}
		}

		public override void setEnabled(bool flag)
		{
			if (winControl is NextStep.Controls.MWToolBarButton)
				((NextStep.Controls.MWToolBarButton)winControl).Enabled = flag;
			else
				base.setEnabled(flag);
		}

		public override bool isEnabled()
		{
			if (winControl is NextStep.Controls.MWToolBarButton)
				return ((NextStep.Controls.MWToolBarButton)winControl).Enabled;
			else
				return winControl.Enabled;
		}

		public virtual void setBordered(bool flag) 
		{
		}

		/// <summary>
		/// The state is derived from whichever property the control kind exposes; plain Buttons and
		/// ComboBoxes always report NSOffState.
		/// </summary>
		public eButtonStates state()
		{
			if(winControl is System.Windows.Forms.CheckBox)
			{
				CheckState cs = ((System.Windows.Forms.CheckBox)winControl).CheckState;
				if(cs == CheckState.Checked)
					return eButtonStates.NSOnState;
				else if(cs == CheckState.Indeterminate)
					return eButtonStates.NSMixedState;
				else
					return eButtonStates.NSOffState;
			}
			else if(winControl is LockButton)
			{
				if(((NextStep.Controls.LockButton)winControl).lockStatus)
					return eButtonStates.NSOnState;
				else
					return eButtonStates.NSOffState;
			}
			else if(winControl is NextStep.Controls.MWToolBarButton)
			{
				if (((NextStep.Controls.MWToolBarButton)winControl).isPressed)
					return eButtonStates.NSOnState;
				else
					return eButtonStates.NSOffState;
			}
			else
			{
				return eButtonStates.NSOffState;
			}
		}

		/// <remarks>Original Signature: -(void)setButtonType()Parameter type not specified!: NSButtonType</remarks>
		public void setButtonType(NSButtonType aType)
		{}

		/// <remarks>Original Signature: -(void)setBezelStyle()Parameter type not specified!: NSBezelStyle</remarks>
		public void setBezelStyle(NSBezelStyle bezelStyle)
		{}

		/// <remarks>Original Signature: -(void)setImagePosition()Parameter type not specified!: NSCellImagePosition</remarks>
		public void setImagePosition(NSCellImagePosition aPosition)
		{}

		/// <remarks>Original Signature: -(void)setTitle()Parameter type not specified!: NSString</remarks>
		public void setTitle(NSString aString)
		{
			winControl.Text = aString;
		}

		public NSString title()
		{
			return (NSString)winControl.Text;
		}

		/// <remarks>Original Signature: -(void)setAllowsMixedState()Parameter type not specified!: flag</remarks>
		public void setAllowsMixedState(bool flag)
		{
			((System.Windows.Forms.CheckBox)winControl).ThreeState = flag;
		}

		/// <summary>
		/// Only System.Windows.Forms.Button controls take the bitmap; for every other control kind
		/// the call does nothing.
		/// </summary>
		public void setImage(NSImage image)
		{
			if(winControl is System.Windows.Forms.Button)
                ((System.Windows.Forms.Button)winControl).Image = image.winBitmap;
		}

		public void setAlternateImage(NSImage image)
		{
		}

		/// <summary>
		/// This is the handler the "HandleClick" selector reaches. A toggle toolbar button decides
		/// its new state from its current ImageIndex: if that equals imageIndexOn it switches to
		/// off, otherwise to on. It then calls the target/action, and callTargetAndAction rewraps
		/// any exception.
		/// </summary>
		public virtual void HandleClick()
		{
			if (_isToolbarToggleImageButton)
			{
				if (((NextStep.Controls.MWToolBarButton)winControl).ImageIndex == _toolbarImageInfo.imageIndexOn)
					SetImageAndToolTipForToolbarButton(eButtonStates.NSOffState);

				else
					SetImageAndToolTipForToolbarButton(eButtonStates.NSOnState);
			}
			callTargetAndAction();
		}

		/// <summary>
		/// The event args are ignored; a click raised from code is queued the same way as a real
		/// click, so it follows the same HandleClick path.
		/// </summary>
		public virtual void TriggerClickEvent(System.EventArgs e)
		{
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick"));
		}

		private void winControl_Click(Object sender, EventArgs e)
		{
  			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick"));
		}

		private void NSButton_CheckedChanged(Object sender, EventArgs e)
		{
			if(_evadeEvents)
				return;
			// _alreadyInCheckedChanged is static and shared by every NSButton. While one
			// checkbox's HandleClick is running, a CheckedChanged from any checkbox is therefore
			// dropped, for example when an action changes another checkbox's Checked property
			// directly.
			if (_alreadyInCheckedChanged)
				return;
			_alreadyInCheckedChanged = true;
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick"));
			_alreadyInCheckedChanged = false;
		}

		private static bool _alreadyInCheckedChanged = false;

		/// <summary>
		/// Pressing the LockButton's inner button makes this button the application's current view
		/// before its click is delivered.
		/// </summary>
		private void innerButton_MouseDown(Object sender, MouseEventArgs e)
		{
			NSApplication.NSApp.SetCurrentView(this);
		}
    }

	public class aMWCheckBox : NSButton
	{
		public aMWCheckBox(System.Windows.Forms.CheckBox checkBox, NSWindow parentWindow) : base(checkBox, parentWindow)
		{}
		public aMWCheckBox() : base(CreateCheckBox(), null)
		{}
         
		protected static System.Windows.Forms.CheckBox CreateCheckBox()
		{
	        return new System.Windows.Forms.CheckBox();
		}

		public new System.Windows.Forms.CheckBox checkBox
		{ get { return (System.Windows.Forms.CheckBox)base._winControl; } }

		/// <summary>
		/// This override is two-state only: every value except NSOnState, including NSMixedState,
		/// unchecks the box. Unlike the base method it skips the disposed check and does no toolbar
		/// image update, but it still suppresses CheckedChanged.
		/// </summary>
		public override void setState(eButtonStates value)
		{
			bool boolValue;
			if (value == eButtonStates.NSOnState)
				boolValue = true;
			else
				boolValue = false;
			_evadeEvents = true;
			checkBox.CheckState = boolValue ? CheckState.Checked : CheckState.Unchecked;
			_evadeEvents = false;
		}
	}
}

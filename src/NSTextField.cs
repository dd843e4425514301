namespace NextStep 
{
using System;
using System.ComponentModel;

using NextStep.Definitions;
	
	public class NSTextField : NSControl {

		private NSTextView _TextView;
		private NSString _value;
		
		public override bool HandlesKeyboardEvents {
			get {
				return true;
			}
			set {
				base.HandlesKeyboardEvents = value;
			}
		}
				
		public NSTextField(System.Windows.Forms.TextBox textbox, NSWindow parentWindow) : base (CreatePanel (textbox), parentWindow) {		
			_TextView = new NSTextView(textbox, parentWindow);
			_TextView.addSubview(this);
			setCell ((NSCell)new NSTextFieldCell (new NSString("")).init());
			addEventHandlers();
		}

		public System.Windows.Forms.TextBox textBox {
			get {
				return _TextView.textBox;
			}
		}
		
		public NSTextField() : base (NSView.CreatePanel(), null) {
			_TextView = new NSTextView(CreateTextField(), null);
			addEventHandlers();
		}
		
		void addEventHandlers() {
			textBox.TextChanged += new EventHandler (this.textBox_TextChanged);
			textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
			textBox.Leave += new EventHandler(this.textBox_Leave);
			textBox.Enter += new EventHandler(this.textBox_Enter);
		}
		
		public void setEditable (bool value) {
			_TextView.winControl.ReadOnly = !value;
		}

		public override void setEnabled (bool flag ) {
			_TextView.winControl.Enabled = flag;
		}
		
		public override bool isEnabled () {
			return _TextView.winControl.Enabled;
		}
						
		protected static System.Windows.Forms.TextBox CreateTextField() {
			return new System.Windows.Forms.TextBox ();
		}
		
		protected static System.Windows.Forms.Panel CreatePanel (System.Windows.Forms.TextBox toWrapTextBox) {
			System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel ();
			toWrapTextBox.Parent.Controls.Add (panel);

			panel.Top = toWrapTextBox.Top;
			panel.Left = toWrapTextBox.Left;
			panel.Width = toWrapTextBox.Width;
			panel.Height = toWrapTextBox.Height;
			return panel;
		}
        public override int tag()
		{
			int value=0;
			try
			{
				value = System.Convert.ToInt32 (System.Convert.ToString(_TextView.winControl.Tag));
			}
			catch (System.FormatException)
			{
				value = 0;
			}
			return value;
		}

        public override int intValue() {
			int value=0;
			try
			{
				value = System.Convert.ToInt32 (_TextView.winControl.Text.ToString());
			}
			catch (System.FormatException)
			{
				try
				{
					value = (int)System.Convert.ToDouble (_TextView.winControl.Text.ToString());
				}
				catch (System.FormatException)
				{
					value = 0;
				}
			}
			return value;
		}

        public override void setStringValue (string value) {
			_value = value;
			_TextView.winControl.Text = _value;
        }

        public override void setIntValue(int value) {
			_value = value.ToString();
			_TextView.winControl.Text = _value;
        }

	
        public override NSString stringValue() {
			return new NSString (_TextView.winControl.Text);
        }

        public void setTextColor(NSColor aColor) {
			_TextView.winControl.ForeColor = aColor.winColour;
       }

        public override void setDoubleValue(double value) {
			_value = value.ToString ();
			_TextView.winControl.Text = _value;
        }

        public override double doubleValue() {
         	double value=0.00;
			try
			{
				value = System.Convert.ToDouble (_TextView.winControl.Text.ToString());
			}
			catch (System.FormatException)
			{
				value = 0.00;
			}
			return value;
		}

        public virtual double doubleValue(out bool valueOk) {
         	double value=0.00;
			try
			{
				value = System.Convert.ToDouble (_TextView.winControl.Text.ToString());
				valueOk = true;
			}
			catch (System.FormatException)
			{
				value = 0.00;
				valueOk = false;
			}
			return value;
		}
		
		void textBox_TextChanged (object sender, EventArgs e) {
			NSApplication.NSApp.ProcessWindowsEvent (this, new SEL ("TextChanged"), new object[0]);
		}

		public void TextChanged() {	
			NSNotification notification = new NSNotification (Constants_NS.NSControlTextDidChangeNotification, this, null);
			SEL selector = new SEL("controlTextDidChange:");
			
			if( _delegate != null && _delegate.respondsToSelector(selector)) {
				_delegate.call(selector, notification);
			}
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSControlTextDidChangeNotification, this);
		}
		
		public virtual void CheckAndCallTargetAndAction () {
			if (_cell.formatter() is NSNumberFormatter)
			{
				bool valueOk;
				NSNumberFormatter numberFormatter = (NSNumberFormatter)_cell.formatter();
				double minValue = numberFormatter.minimum;
				double maxValue = numberFormatter.maximum;
				
				double userValue = doubleValue(out valueOk);
				if (! valueOk) {
					textBox.Text = (string) _value;
				}
				else if ((userValue >= minValue) && (userValue <= maxValue))
				{
					FormatText ();
					callTargetAndAction();
					_value = textBox.Text;
				}
				else if (userValue < minValue)
				{
					textBox.Text = minValue.ToString ();
					FormatText ();
					callTargetAndAction();
					_value = textBox.Text;
				}
				else if (userValue > maxValue)
				{
					textBox.Text = maxValue.ToString ();
					FormatText ();
					callTargetAndAction();
					_value = textBox.Text;
				}
				else textBox.Text = (string) _value;
			}
			else callTargetAndAction();
		}

		private void FormatText () {
			int numDecimalPoints;
			string decimalFormat;
			decimalFormat = (string)((NSNumberFormatter)_cell.formatter()).positiveFormat;
			
			//	find the decimal point index
			int indexOfDecimalPoint = decimalFormat.IndexOf ('.');

			// no decimal point, so just show whole (cast to int) value
			if (indexOfDecimalPoint == -1) {
				numDecimalPoints = 0;
				textBox.Text = intValue().ToString();
			}
			else {
				numDecimalPoints = decimalFormat.Length - indexOfDecimalPoint - 1;
#if COCA_MAC
#else
				if (numDecimalPoints == 1) textBox.Text = string.Format ("{0:f1}", doubleValue());
				else if (numDecimalPoints == 2) textBox.Text = string.Format ("{0:f2}", doubleValue());
				else textBox.Text = doubleValue().ToString ();
#endif
			}
			
			
		}
		
		void textBox_KeyPress (object sender, System.Windows.Forms.KeyPressEventArgs e) {
			if (e.KeyChar == 13) {
				e.Handled = true;
				NSApplication.NSApp.ProcessWindowsEvent (this, new SEL ("CheckAndCallTargetAndAction"), new object[0]);
			}
		}
		
		void textBox_Leave(object sender, EventArgs e) {
			if (_cell.formatter () != null)
				NSApplication.NSApp.ProcessWindowsEvent (this, new SEL ("CheckAndCallTargetAndAction"), new object[0]);
		}
		
		void textBox_Enter(object sender, EventArgs e) {
			_value = textBox.Text;
		}
	}
}

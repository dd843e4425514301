/*
 * Turns a custom up/down button into a stepper whose value lives in a plain field, not in the
 * control. Each up or down click moves that value by the increment and dispatches
 * callTargetAndAction through NSApp.ProcessWindowsEvent. setIntValue wraps values outside its
 * accepted range into 0 to 255. Minimum, maximum and increment default to 0, 59 and 1.
 */
using System;
using System.Windows.Forms;
using NextStep.Controls;
using System.Data.SqlTypes;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSStepper.
	/// </summary>
	public class NSStepper : NSControl
	{
		/// <summary>
		/// This field is the stepper's only value store; currentValue reads and writes it without
		/// looking at the stored bounds.
		/// </summary>
		public double _currentStepperValue = 0.0;
		protected double _maxValue = maxValueDefault;
		protected double _minValue = minValueDefault;
		protected double _currentIncrement = incrementDefault;		
		/// <summary>
		/// When false, setIntValue drops values outside its accepted range instead of wrapping
		/// them.
		/// </summary>
		protected bool autorepeats = true;
				
		public NSStepper (NextStep.Controls.UpDown upDownButton, NSWindow parentWindow) : base (upDownButton, parentWindow)  {
			winControl.upClick += new NextStep.Controls.UpDown.UpClickEvent (winControl_upClick);
			winControl.downClick += new NextStep.Controls.UpDown.DownClickEvent (winControl_downClick);
		}
		
		public double currentValue {
			get {
				return this._currentStepperValue;
			}
			
			set {
				this._currentStepperValue = value;
			}	
		}
		
		protected const double maxValueDefault = 59.0;
		protected const double minValueDefault = 0.0;
		protected const double incrementDefault = 1.0;
		
		public NSStepper():base(NSStepper.CreateStepper(),null)
		{
		}
		 
		protected static NextStep.Controls.UpDown CreateStepper()
		{
			return new NextStep.Controls.UpDown();
		}
		
		public NextStep.Controls.UpDown winControl {
			get {
				return ((NextStep.Controls.UpDown)base.winControl);
			}
		}
		
		public double increment() {
			return _currentIncrement;
		}
		
		public double maxValue() {
			return _maxValue;
		}
		
		public double minValue() {
			return _minValue;
		}
			
		public void setIncrement(double increment) {
			_currentIncrement = increment;
		}
		
		public void setMaxValue(double maxValue)
		{
			_maxValue=maxValue;
		}
		
		public void setMinValue(double minValue)
		{
			_minValue=minValue;
		}
		
		public override int intValue () {
			// Convert.ToInt32 rounds half to even, so 2.5 reads as 2 and 3.5 as 4.
			return Convert.ToInt32(currentValue);
		}

		public override void setIntValue (int value) {
				// Values from _minValue to 255 are stored silently. Any other value wraps modulo
				// 256 and then fires the action. SqlInt32.Mod keeps the sign of the dividend, so
				// 300 becomes 44, and -3 gives -3, which the negative branch turns into 253.
				if ((value >= this._minValue) && (value <= (255))) 
					currentValue = value;
				else {
 					if (autorepeats == true) {
						int intRemainder = SqlInt32.Mod(value, 256).Value;

						if (intRemainder >= 0) 
							currentValue = intRemainder;						
						else {
							currentValue = 256 - Math.Abs(intRemainder);
						}
						processEvent();
 					}
 				}
		}
		
		public void processEvent () {
			NSApplication.NSApp.ProcessWindowsEvent (this, new SEL ("callTargetAndAction"), new object[0]);
		}
		
		public void SetValue () {
			callTargetAndAction();
		}
		
		public override double doubleValue () {
			return this.currentValue;
		}
		
 		/// <summary>
 		/// Moves by the increment and dispatches the action; _maxValue and _minValue are not
 		/// consulted here.
 		/// </summary>
 		private void winControl_upClick (object sender) {
			currentValue = currentValue + _currentIncrement;
			
			processEvent();
		}
		
		private void winControl_downClick(object sender) {
 			currentValue = currentValue - _currentIncrement;
 			processEvent();
 		}
 	}
}

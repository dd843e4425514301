/*
 * Drives a Windows track bar as a slider with fractional values. The track bar holds only
 * integers, so every value is stored multiplied by ValueMultiplier and divided back when read.
 * Setters clamp to the track bar's Minimum and Maximum. floatValue and doubleValue snap the
 * position to SmallChange. Each user scroll goes through NSApp.ProcessWindowsEvent to
 * HandleScroll, which calls the control's target and action.
 */
using System;
using System.Windows.Forms;


namespace NextStep
{
	/// <summary>
	/// Summary description for NSSlider.
	/// </summary>
	public class NSSlider  : NSControl
	{
		/// <summary>
		/// Scale between slider values and integer track bar positions. At 1000, setMinValue(2.5)
		/// stores 2500 and a position of 2750 reads back as 2.75, so steps finer than 0.001 are
		/// lost.
		/// </summary>
		private int Coca_Windows_ValueMultiplier = 1000;

		public int ValueMultiplier {
			get {
				return Coca_Windows_ValueMultiplier;
			}
			set {
				Coca_Windows_ValueMultiplier = value;
			}
		}	
		public NSSlider (System.Windows.Forms.TrackBar trackBar, NSWindow parentWindow):base(trackBar,parentWindow)			
		{
			this.winTrackBar.Scroll += new EventHandler (this.winTrackBar_Scroll);
		}
		
		public System.Windows.Forms.TrackBar winTrackBar {
			get {
				return ((System.Windows.Forms.TrackBar)_winControl);
			}
		}		

		public NSSlider():base(NSSlider.CreateSlider(),null)
		{
			this.winTrackBar.Scroll += new EventHandler (this.winTrackBar_Scroll);
		}
		
		protected static System.Windows.Forms.TrackBar CreateSlider()
		{
			return new System.Windows.Forms.TrackBar();
		}
		
		/// <summary>
		/// Walks tick positions from Minimum upward by TickFrequency until the first one above the
		/// scaled value, then returns the nearer of that tick and the one before it, the lower one
		/// on a tie. Example: multiplier 1000, Minimum 0, frequency 250 and value 0.6 give 600; the
		/// ticks are 0, 250, 500 and 750; at 750 the distances are 150 and 100, so 500 is chosen
		/// and 0.5 returned.
		/// </summary>
		public double closestTickMarkValueToValue(double value) {
			double returnValue;
			int userSelectedValue = (int)(value * Coca_Windows_ValueMultiplier);
			int windowsMax =  winTrackBar.Maximum;
			int windowsMin =  winTrackBar.Minimum;
			int windowsTickMarkFreq =  winTrackBar.TickFrequency;

			int tick = windowsMin;
			int closestTick;
			int previousTick;
			returnValue = (double)windowsMin/Coca_Windows_ValueMultiplier;
			while (tick <= windowsMax + windowsTickMarkFreq) {
				if (userSelectedValue < tick) {
					closestTick = tick;
					previousTick = tick - windowsTickMarkFreq;
					if (System.Math.Abs (tick - userSelectedValue) < System.Math.Abs (tick - windowsTickMarkFreq - userSelectedValue))
					    closestTick = closestTick;
					else
					    closestTick = previousTick;  // keeps first tick mark instead of second
					returnValue = (double)closestTick /Coca_Windows_ValueMultiplier;
					break;
				}
				tick = tick + windowsTickMarkFreq;

			}
			return returnValue;
		}
		
		
		/// <summary>
		/// Spreads the marks evenly across the range, so n marks need n-1 gaps. A range of 10000
		/// with 5 marks gives a frequency of 2500, truncated by integer division. One mark or fewer
		/// leaves the frequency unchanged.
		/// </summary>
		public void setNumberOfTickMarks(int value) {
			int range = winTrackBar.Maximum - winTrackBar.Minimum;
				
			int denominator = value - 1;
			
			if (denominator > 0)
				winTrackBar.TickFrequency = range/denominator;
		}
		
		public void setMinValue(double value) {
			winTrackBar.Minimum = (int)(value * Coca_Windows_ValueMultiplier);
		}		
		
		public void setMaxValue(double value) {
			winTrackBar.Maximum = (int)(value * Coca_Windows_ValueMultiplier);
		}	

		/// <summary>
		/// Truncates toward zero: a position of 2750 at multiplier 1000 gives 2.
		/// </summary>
		public override int intValue ()   {
			return (int)((double)winTrackBar.Value / (double)Coca_Windows_ValueMultiplier);
		}
		
		/// <summary>
		/// Out-of-range values are clamped to the nearest bound instead of being handed to
		/// TrackBar.Value, which rejects them. No target and action is called from here.
		/// </summary>
		public override void setIntValue (int value) {
			int i = value*Coca_Windows_ValueMultiplier;
			if (i <= winTrackBar.Maximum && i >= winTrackBar.Minimum)
				winTrackBar.Value = value * Coca_Windows_ValueMultiplier;
			else if (i < winTrackBar.Minimum)
				winTrackBar.Value =  winTrackBar.Minimum;
			else if (i > winTrackBar.Maximum)
				winTrackBar.Value = winTrackBar.Maximum;
		}

		/// <summary>
		/// The cast truncates, so 1.2345 at multiplier 1000 becomes 1234 before the same clamping
		/// as setIntValue.
		/// </summary>
		public override void setDoubleValue (double value) {
			int i = (int)(value*Coca_Windows_ValueMultiplier);
			if (i <= winTrackBar.Maximum && i >= winTrackBar.Minimum)
				winTrackBar.Value = (int)(value*Coca_Windows_ValueMultiplier);
			else if (i < winTrackBar.Minimum)
				winTrackBar.Value =  winTrackBar.Minimum;
			else if (i > winTrackBar.Maximum)
				winTrackBar.Value = winTrackBar.Maximum;
		}
		
		public void setFloatValue (float value) {
			int i = (int)(value*Coca_Windows_ValueMultiplier);
			if (i <= winTrackBar.Maximum && i >= winTrackBar.Minimum)
				winTrackBar.Value = (int)(value*Coca_Windows_ValueMultiplier);
			else if (i < winTrackBar.Minimum)
				winTrackBar.Value =  winTrackBar.Minimum;
			else if (i > winTrackBar.Maximum)
				winTrackBar.Value = winTrackBar.Maximum;
		}

		public override float floatValue() {
			// Rounds the position down to a multiple of SmallChange and writes it back to the
			// control before scaling, so reading moves the slider. With SmallChange 250, a
			// position of 780 becomes 750 and 0.75 is returned.
			winTrackBar.Value = (winTrackBar.Value / winTrackBar.SmallChange) * winTrackBar.SmallChange;
			return (float)winTrackBar.Value/(float)Coca_Windows_ValueMultiplier;
		}

		/// <summary>
		/// Performs the same snap and write-back as floatValue before dividing by the multiplier.
		/// </summary>
		public override double doubleValue() {
			winTrackBar.Value = (winTrackBar.Value / winTrackBar.SmallChange) * winTrackBar.SmallChange;
			return (double)winTrackBar.Value/(double)Coca_Windows_ValueMultiplier;
		}
		
		public int value {
			get {
				return (int)((double)winTrackBar.Value / (double)Coca_Windows_ValueMultiplier);
			}
		}


		/// <summary>
		/// The scroll is dispatched under the selector HandleScroll, so an override of HandleScroll
		/// in a subclass is what runs.
		/// </summary>
		void winTrackBar_Scroll(object sender, EventArgs e) {
			NSApplication.NSApp.ProcessWindowsEvent (this, new SEL ("HandleScroll"), new object[0]);
		}
		
		public virtual void HandleScroll () {
			callTargetAndAction();
		}
	}
}

/*
 * An NSColor subtype that NSColor.description treats as already calibrated RGB.
 */
using System.Drawing;

namespace NextStep {

	public class NSCalibratedRGBColorSpace : NSColor {
		
		public NSCalibratedRGBColorSpace(Color colour) : base(colour) {
		}
	}
}

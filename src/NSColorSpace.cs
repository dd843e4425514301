/*
 * deviceRGBColorSpace hands back a new instance; the private constructor leaves _color unset.
 */
namespace NextStep
{
	public class NSColorSpace : NSObject
	{
		private	NSColor _color;

		private NSColorSpace() {
			}

		public static NSColorSpace deviceRGBColorSpace() {
		  return new NSColorSpace();
		}
	}
}

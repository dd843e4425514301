/*
 * Wraps Windows Forms screens. screens lists every attached display, visibleFrame gives a screen's
 * working area, and mainScreen builds a new wrapper for the primary display on each call.
 */
using NextStep.Definitions;
using SWF = System.Windows.Forms;

namespace NextStep
{
	public class NSScreen : NSObject
	{
		private SWF.Screen _screen;

		public static NSArray screens()
		{
			NSArray rv = new NSArray();

			foreach( SWF.Screen screen in SWF.Screen.AllScreens )
				rv.addObject( new NSScreen( screen ) );

			return rv;
		}
		public NSScreen( SWF.Screen screen ) { _screen = screen; }

		public NSRect visibleFrame() { return new NSRect( _screen.WorkingArea ); }

		public static NSScreen mainScreen() { return new NSScreen( SWF.Screen.PrimaryScreen ); }
	}
}

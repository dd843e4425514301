/*
 * Wraps a Windows Forms cursor. set records the cursor in a static slot that currentCursor returns
 * and passes it to the application. hide and unhide call the Windows cursor directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NextStep.Definitions;

namespace NextStep
{
	public class NSCursor : NSObject
	{
		System.Windows.Forms.Cursor _winCursor;
		static NSCursor _currentCursor;
		
		public NSCursor(Cursor cursor) : base() {
			_winCursor = cursor;
		}
		
		public NSCursor() : base() {
			_winCursor = System.Windows.Forms.Cursors.Default;
		}
		
		public System.Windows.Forms.Cursor winCursor {get{return _winCursor;}}
		
		public static NSCursor currentCursor() {
			// Stays null until some cursor's set has been called.
			return _currentCursor;
		}
		
		public void set() {
			_currentCursor = this;
			NSApplication.NSApp.setCurrentCursor(this);
		}
		
		public static void hide() {
			System.Windows.Forms.Cursor.Hide();
		}
		public static void unhide() {
			System.Windows.Forms.Cursor.Show();
		}		
		public NSCursor initWithImage(NSImage image, NSPoint hotSpot) {
			// The hot spot is not used; only the image is taken.
			return this.initWithImage(image);
		}
		public NSCursor initWithImage(NSImage image) {
			// Only the first representation is examined, and its image must be a Cursor or an
			// exception is thrown.
			NSImageRep imageRep = (NSImageRep) image.representations().objectAtIndex(0);
			if (!(imageRep.winImage is Cursor))
				throw new Exception("Image being passed to NSImage.initWithImage is NOT a cursor.  The NSImage object probably contaings a bitmap.");
			_winCursor = imageRep.winCursor;

			return this;
		}
		
		public static NSCursor arrowCursor() {
			return new NSCursor(System.Windows.Forms.Cursors.Default);			
		}
	}
}

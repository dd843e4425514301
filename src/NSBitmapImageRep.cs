/*
 * Wraps a System.Drawing image for Cocoa-style image drawing. NSImageRep stores the image as a
 * plain object, so winBitmap and size check whether it is a Bitmap or a Cursor. drawInRect passes
 * a target rectangle to draw by temporarily setting the size and location fields. NSBitmapImageRep
 * overrides draw to send the whole bitmap to the current graphics context. It can create its
 * bitmap blank or by copying part of the current context's bitmap, and it exposes raw pixel memory
 * through a bitmapData and unlockBitmapData pair.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using NextStep.Definitions;
using System.Windows.Forms;

namespace NextStep
{
	//--------------------------------------------------
	// Class NSImageRep
	//--------------------------------------------------

	public class NSImageRep : NSObject
	{
		protected bool _hasAlpha;
		protected object _image;
		/// <summary>
		/// Boxed NSSize and NSPoint that drawInRect sets for the length of one draw() call.
		/// </summary>
		protected object _sizeToDraw;
		protected object _locationToDraw;

		public void setAlpha(bool value) { _hasAlpha = value; }

		public NSImageRep(object image)
		{
			_image = image;
		}

		public NSImageRep()
		{
			// Placeholder 10 by 10 bitmap, so winBitmap is not null after this constructor.
			_image = new Bitmap(10, 10);
		}

		public Bitmap winBitmap
		{
			get
			{
				if (_image is Bitmap)
					return (Bitmap)_image;
				else
					return null;
			}
		}

		public object winImage
		{
			get { return _image; }
		}

		public Cursor winCursor
		{
			// Only valid when the image is a Cursor; any other type throws InvalidCastException.
			get { return (Cursor)_image; }
		}

		public NSSize size()
		{
			if (_image is Bitmap)
				return winBitmap.Size;
			else
				if (_image is Cursor)
					return winCursor.Size;
				else
					return Constants_NS.NSZeroSize;
		}

		/// <summary>
		/// Saves and restores the previous size and location, so a nested drawInRect inside draw()
		/// does not leave its rectangle behind.
		/// </summary>
		public bool drawInRect(NSRect rect)
		{
			object OldSizeToDraw = _sizeToDraw;
			object oldLocationToDraw = _locationToDraw;
			_sizeToDraw = rect.size;
			_locationToDraw = rect.origin;
			bool retVal = draw();
			_sizeToDraw = OldSizeToDraw;
			_locationToDraw = oldLocationToDraw;
			return retVal;
		}

		virtual public bool draw()
		{
			return true;
		}
	}

	//--------------------------------------------------
	// Class NSBitmapImageRep
	//--------------------------------------------------

	public class NSBitmapImageRep : NSImageRep
	{
		bool _isPlanar = false;
		int _samplesPerPixel = 4;
		bool _lockedBits = false;
		System.Drawing.Imaging.BitmapData _bitmapData = null;

		public NSBitmapImageRep(Bitmap bitmap)
			: base(bitmap)
		{
		}

		public NSBitmapImageRep()
		{
		}

		public NSBitmapImageRep initWithFocusedViewRect(NSRect rect)
		{
			// Width and height are truncated to whole pixels: 10.7 by 5.2 gives a 10 by 5 bitmap.
			// The source y is passed through FlipY_RectOrigin together with the rect height and
			// the context's draw area size.
			_image = new Bitmap((int)rect.size.width, (int)rect.size.height);
			Graphics winGraph = Graphics.FromImage(winBitmap);
			Rectangle destRect = new System.Drawing.Rectangle(0, 0, (int)rect.size.width, (int)rect.size.height);
			winGraph.DrawImage(NSGraphicsContext.currentContext().currentWinBitmap, destRect,
				(int)rect.origin.x,
				(int)NSGraphicsContext.FlipY_RectOrigin(rect.origin.y, rect.size.height, NSGraphicsContext.currentContext().drawAreaSize),
				(int)rect.size.width, (int)rect.size.height, GraphicsUnit.Pixel);
			return this;
		}
		public NSObject initWithBitmapDataPlanes(byte[][] planes, int width, int height, int bitsPerSample, int samplesPerPixel, bool hasAlpha, bool isPlanar, NSString colorSpaceName, int bytesPerRow, int bitsPerPixel)
		{
			// Only the form without plane data is supported; the bitmap is created blank, as 32bpp
			// ARGB when hasAlpha is set and as 24bpp RGB otherwise.
			if (planes != null)
				throw new System.Exception("Method not implemented");

			_isPlanar = isPlanar;
			_samplesPerPixel = samplesPerPixel;
			setAlpha(hasAlpha);
			_image = new Bitmap(width, height, hasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
			return this;
		}


		public override bool draw()
		{
			NSPoint p;
			//Check to see if the point and size are set, if so, use them to draw the image and overload what is in the bitmap
			NSSize s;
			// Without drawInRect, size and location default to zero, which gives an empty target
			// rectangle at the origin.
			if (_sizeToDraw != null)
				s = (NSSize)_sizeToDraw;
			else
				s = new NSSize();
			if (_locationToDraw != null)
				p = (NSPoint)_locationToDraw;
			else
				p = new NSPoint();

			NSRect r = new NSRect(p.x, p.y, s.width, s.height);
			// The source rectangle covers the whole bitmap.
			NSRect b = new NSRect(0, 0, winBitmap.Size.Width, winBitmap.Size.Height);

			NSGraphicsContext.currentContext().drawImage(this, r, b,
			NSCompositingOperation.NSCompositeCopy);
			return true;
		}

		public IntPtr bitmapData()
		{
			// Calls must alternate with unlockBitmapData; locking a second time without unlocking
			// throws.
			if (_lockedBits) throw new Exception("bitmapData() bits are already locked, call unlockBitmapData() first");
			Rectangle bitmapRect = new Rectangle(0, 0, winBitmap.Width, winBitmap.Height);
			// The pixel layout follows the lock format. 24bpp rows are padded to a multiple of
			// four bytes, so a width of 3 gives 9 bytes of pixels in a 12-byte row; use the
			// Stride.
			_bitmapData = winBitmap.LockBits(bitmapRect, ImageLockMode.ReadWrite, _hasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
			_lockedBits = true;
			return _bitmapData.Scan0;
		}

		public void unlockBitmapData()
		{
			// Unlocking when nothing is locked does nothing.
			if (!_lockedBits) return;
			winBitmap.UnlockBits(_bitmapData);
			_lockedBits = false;
		}

		public bool isPlanar()
		{
			return _isPlanar;
		}

		public int samplesPerPixel()
		{
			return _samplesPerPixel;
		}
	}
}

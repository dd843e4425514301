/*
 * Tests how NSImage loads files, composites into images and views, writes TIFF, copies, flips and
 * resizes, plus bitmap image reps and the BitmapUtils pixel conversion. Test images are written
 * into the program's Contents/Resources folder so that imageNamed can find them by name. Pixels
 * are compared as ARGB integers, and the coordinates passed to At count y upward from the bottom,
 * as the expected colours show.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class ImageTests
	{
		/// <summary>
		/// Lime is full-intensity green, which the tests expect from greenColor.
		/// </summary>
		static readonly int Red = Color.Red.ToArgb(), Blue = Color.Blue.ToArgb(), Lime = Color.Lime.ToArgb();
		static readonly string Resources = Path.Combine(ExtraMethods.GetAppFolder(), "Contents", "Resources");

		static int At(Bitmap bitmap, int x, int y) { return DrawView.At(bitmap, x, y).ToArgb(); }

		/// <summary>
		/// The program's resource "halves": 4 x 6 pixels, the top half red and the bottom half blue.
		/// </summary>
		static NSImage Halves()
		{
			// The resource folder may not exist yet, so it is created first.
			Directory.CreateDirectory(Resources);
			using (Bitmap bitmap = new Bitmap(4, 6))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					// The whole bitmap is cleared to blue, then its top three rows are painted
					// red.
					g.Clear(Color.Blue);
					g.FillRectangle(Brushes.Red, 0, 0, 4, 3);
				}
				bitmap.Save(Path.Combine(Resources, "halves.bmp"), ImageFormat.Bmp);
			}
			// The name is given without the .bmp extension.
			return NSImage.imageNamed("halves");
		}

		/// <summary>
		/// A 16 x 16 cursor file of 32-bit pixels.
		/// </summary>
		static byte[] CursorFile()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			// This is the icon-directory header with a reserved 0, type 2 for a cursor and one
			// image.
			w.Write((short)0); w.Write((short)2); w.Write((short)1);
			// The directory entry holds a width and height of 16, one zero short covering both the
			// colour count and the reserved byte, and a hotspot at (1, 1).
			w.Write((byte)16); w.Write((byte)16); w.Write((short)0); w.Write((short)1); w.Write((short)1);
			// The image size is the 40-byte header plus 1024 pixel bytes plus a 64-byte mask. The
			// data starts at 22, after the 6-byte header and the 16-byte entry.
			w.Write(40 + 16 * 16 * 4 + 16 * 4); w.Write(22);
			// In the bitmap header the height is 32, twice 16, because the colour pixels and the
			// mask are stacked. The image has 1 plane and 32 bits per pixel.
			w.Write(40); w.Write(16); w.Write(32); w.Write((short)1); w.Write((short)32);
			// The remaining header fields are zero.
			w.Write(new byte[24]);
			// Every pixel is opaque black.
			for (int i = 0; i < 16 * 16; i++) w.Write(unchecked((int)0xFF000000));
			// The mask has 16 rows of 4 bytes each.
			w.Write(new byte[16 * 4]);
			return stream.ToArray();
		}

		[Fact]
		public void ImagesLoadAndDrawWholeOrInPartsIntoImages()
		{
			NSImage halves = Halves();
			Assert.Equal(new SizeF(4, 6), (SizeF)halves.size());
			File.WriteAllBytes(Path.Combine(Resources, "pointer.cur"), CursorFile());
			NSImage pointer = (NSImage)new NSImage().initWithContentsOfFile(Path.Combine(Resources, "pointer.cur"));
			Assert.Equal(new SizeF(16, 16), (SizeF)pointer.size());
			Assert.NotNull(new NSCursor().initWithImage(pointer));
			NSImage fromFile = (NSImage)new NSImage().initWithContentsOfFile(Path.Combine(Resources, "halves.bmp"));
			Assert.Equal(Red, fromFile.winBitmap.GetPixel(0, 0).ToArgb());
			// The setSize call affects only this image, so the named image still holds one
			// representation.
			fromFile.setSize(new NSSize(2, 2)); // leaves the resource as loaded
			Assert.Equal(1, NSImage.imageNamed("halves").representations().count());

			NSImage canvas = new NSImage().initWithSize(new NSSize(22, 6));
			canvas.lockFocus();
			NSColor.greenColor().set();
			NSGraphicsContext.currentContext().RectFill(0, 0, 22, 6);
			NSGraphicsContext.currentContext().saveGraphicsState();
			NSGraphicsContext.currentContext().restoreGraphicsState(); // drawing still goes into the image
			// The whole image lands at x 0, with its blue bottom half at y 1 and its red top half
			// at y 4.
			halves.compositeToPoint(new NSPoint(0, 0), NSCompositingOperation.NSCompositeCopy);
			// The source rectangle (0, 0, 4, 3) is the blue half, so only the lower rows of the
			// canvas change and green stays above.
			halves.compositeToPoint(new NSPoint(5, 0), new NSRect(0, 0, 4, 3), NSCompositingOperation.NSCompositeCopy);
			// The red half is drawn at the bottom, with green left above it.
			halves.compositeToPoint(new NSPoint(10, 0), new NSRect(0, 3, 4, 3), NSCompositingOperation.NSCompositeCopy);
			NSImageRep rep = (NSImageRep)halves.representations().objectAtIndex(0);
			// The blue half is stretched into an 8 x 6 area, so the whole area turns blue.
			NSGraphicsContext.currentContext().drawImage(rep, new NSRect(14, 0, 8, 6), new NSRect(0, 0, 4, 3), NSCompositingOperation.NSCompositeCopy);
			canvas.unlockFocus();

			Bitmap b = canvas.winBitmap;
			Assert.Equal(Blue, At(b, 1, 1));
			Assert.Equal(Red, At(b, 1, 4));
			Assert.Equal(Blue, At(b, 6, 1));
			Assert.Equal(Lime, At(b, 6, 4));
			Assert.Equal(Red, At(b, 11, 1));
			Assert.Equal(Lime, At(b, 11, 4));
			Assert.Equal(Blue, At(b, 17, 2));
			Assert.Equal(Blue, At(b, 18, 3));
			// Compositing leaves the source bitmap unchanged.
			Assert.Equal(Red, halves.winBitmap.GetPixel(0, 0).ToArgb());
		}

		[Fact]
		public void ImagesConvertCopyFlipAndResize()
		{
			NSImage halves = Halves();
			// The value returned by description is taken back as an image with the same pixels.
			NSImage back = halves.description();
			Assert.Equal(Red, back.winBitmap.GetPixel(1, 1).ToArgb());
			Assert.Equal(Blue, back.winBitmap.GetPixel(1, 4).ToArgb());

			byte[] tiff = halves.TIFFRepresentation().bytes();
			// Every TIFF starts with the byte-order mark "II" or "MM".
			Assert.True(tiff[0] == 'I' || tiff[0] == 'M');
			using (Bitmap read = new Bitmap(new MemoryStream(tiff)))
				Assert.Equal(Blue, read.GetPixel(1, 4).ToArgb());
			// Two callers at once each get their own image.
			NSImage[] images = { halves, new NSImage(new NSBitmapImageRep(new Bitmap(300, 200))) };
			System.Threading.Tasks.Parallel.For(0, 2, i => {
				for (int n = 0; n < 20; n++)
					using (Bitmap read = new Bitmap(new MemoryStream(images[i].TIFFRepresentation().bytes())))
						Assert.Equal(images[i].winBitmap.Size, read.Size);
			});

			// The copy gets its own bitmap, so flipping it leaves the original with red at the
			// top.
			NSImage copy = halves.copyWithZone(null);
			Assert.NotSame(halves.winBitmap, copy.winBitmap);
			copy.setFlipped(true);
			Assert.Equal(Blue, copy.winBitmap.GetPixel(1, 1).ToArgb());
			Assert.Equal(Red, halves.winBitmap.GetPixel(1, 1).ToArgb());

			// The size set on the copy survives a lockFocus and unlockFocus pair.
			copy.setSize(new NSSize(3, 2));
			copy.lockFocus();
			copy.unlockFocus();
			Assert.Equal(new SizeF(3, 2), (SizeF)copy.size());
		}

		[Fact]
		public void ViewDrawsAnImageAndItsPixelsAreCaptured()
		{
			NSImage halves = Halves();
			// The drawing block clears the view to white, draws the image at (10, 5), then paints
			// green into the corner. CallDrawRect_private runs it once.
			DrawView view = DrawView.Show(40, 20, rect => {
				NSGraphicsContext.currentContext().clear(NSColor.whiteColor());
				halves.compositeToPoint(new NSPoint(10, 5), NSCompositingOperation.NSCompositeCopy);
				NSColor.greenColor().set();
				NSGraphicsContext.currentContext().RectFill(0, 0, 5, 5);
			});
			view.CallDrawRect_private(null, null);

			// Drawing after the image still goes to the view, not into the image.
			Bitmap b = NSGraphicsContext.currentContext().currentWinBitmap;
			Assert.Equal(new Size(40, 20), b.Size);
			Assert.Equal(Lime, At(b, 1, 1));
			// The image's own bitmap still shows blue, so the green drawn after it went to the
			// view.
			Assert.Equal(Blue, halves.winBitmap.GetPixel(0, 5).ToArgb());

			view.lockFocus();
			// The captured rectangle matches where the image was drawn. Row 0 of the captured
			// bitmap is red and row 5 is blue.
			NSBitmapImageRep captured = new NSBitmapImageRep().initWithFocusedViewRect(new NSRect(10, 5, 4, 6));
			view.unlockFocus();
			Assert.Equal(Red, captured.winBitmap.GetPixel(0, 0).ToArgb());
			Assert.Equal(Blue, captured.winBitmap.GetPixel(0, 5).ToArgb());
			IntPtr bits = captured.bitmapData();
			int stride = 12; // 4 pixels of 3 bytes, blue first
			// Pixel bytes are read straight from memory, row 0 first and then row 5 at five
			// strides in. Red reads as 0, 0, 255 because blue comes first.
			Assert.Equal(new byte[] { 0, 0, 255 }, new byte[] { Marshal.ReadByte(bits, 0), Marshal.ReadByte(bits, 1), Marshal.ReadByte(bits, 2) });
			Assert.Equal(new byte[] { 255, 0, 0 }, new byte[] { Marshal.ReadByte(bits, 5 * stride), Marshal.ReadByte(bits, 5 * stride + 1), Marshal.ReadByte(bits, 5 * stride + 2) });
			// The data must be unlocked after reading.
			captured.unlockBitmapData();

			// Four samples with alpha are four bytes a pixel, blue first.
			NSBitmapImageRep rgba = (NSBitmapImageRep)new NSBitmapImageRep().initWithBitmapDataPlanes(null, 2, 1, 8, 4, true, false, Constants_NS.NSCalibratedRGBColorSpace, 8, 32);
			// The first pixel is red with alpha 128 and the second is opaque blue, each written
			// blue first. Unlocking the data puts the bytes into winBitmap.
			Marshal.Copy(new byte[] { 0, 0, 255, 128, 255, 0, 0, 255 }, 0, rgba.bitmapData(), 8);
			rgba.unlockBitmapData();
			Assert.Equal(Color.FromArgb(128, 255, 0, 0), rgba.winBitmap.GetPixel(0, 0));
			Assert.Equal(Blue, rgba.winBitmap.GetPixel(1, 0).ToArgb());
			view.window().close();
		}

		[Fact]
		public void BitmapUtilsGiveThePixelsRowByRow()
		{
			Bitmap bitmap = new Bitmap(2, 2);
			bitmap.SetPixel(0, 0, Color.Red);
			bitmap.SetPixel(1, 0, Color.Lime);
			bitmap.SetPixel(0, 1, Color.Blue);
			bitmap.SetPixel(1, 1, Color.FromArgb(128, 255, 255, 255));
			// Each pixel is packed as alpha, red, green, blue from the top byte down, and rows are
			// read top to bottom.
			Assert.Equal(new uint[] { 0xFFFF0000, 0xFF00FF00, 0xFF0000FF, 0x80FFFFFF }, Exocortex.Drawing.BitmapUtils.ConvertBitmapToRGBAArray(bitmap));
		}
	}
}

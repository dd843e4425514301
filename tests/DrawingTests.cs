/*
 * Paints into library views and reads the resulting pixels back to check the graphics context,
 * text, Bézier paths and affine transforms. DrawView runs a supplied drawing inside drawRect. Show
 * places the view in a new window, and Draw also triggers the paint, closes the window and returns
 * the context's back buffer. Pixel positions are given from the bottom left, as the drawing code
 * uses them, and At flips them to bitmap rows. Colours are compared as ARGB integers, so named and
 * built colours match.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	/// <summary>
	/// A view whose drawRect runs the given drawing, shown as the content of a new window.
	/// </summary>
	public class DrawView : NSView
	{
		public Action<NSRect> draw;
		public override void drawRect(NSRect rect) { draw(rect); }

		public static DrawView Show(int width, int height, Action<NSRect> draw)
		{
			DrawView view = new DrawView();
			view.draw = draw;
			TestHost.NewWindow().setContentView(view);
			view.setFrame(new NSRect(0, 100, width, height)); // well inside the window
			Application.DoEvents();
			return view;
		}

		/// <summary>
		/// Draws the view through the library's paint entry, closes its window and returns its back buffer.
		/// </summary>
		public static Bitmap Draw(int width, int height, Action<NSRect> draw)
		{
			DrawView view = Show(width, height, draw);
			// Paints synchronously instead of waiting for a paint message, so the bitmap is
			// complete when it is read.
			view.CallDrawRect_private(null, null);
			view.window().close();
			// The current context still holds the painted bitmap after the window has closed.
			return NSGraphicsContext.currentContext().currentWinBitmap;
		}

		/// <summary>
		/// The pixel at a point given from the bottom left.
		/// </summary>
		public static Color At(Bitmap bitmap, int x, int y)
		{
			// Bitmap rows run from the top, so at height 60, y = 6 reads row 53.
			return bitmap.GetPixel(x, bitmap.Height - 1 - y);
		}
	}

	public class DrawingTests
	{
		static readonly int Red = Color.Red.ToArgb(), Blue = Color.Blue.ToArgb(), White = Color.White.ToArgb(),
			Lime = Color.Lime.ToArgb(), Black = Color.Black.ToArgb();

		static int At(Bitmap bitmap, int x, int y) { return DrawView.At(bitmap, x, y).ToArgb(); }

		[Fact]
		public void ContextDrawsFromTheBottomLeftWithColourClipAndSavedState()
		{
			DrawView view = DrawView.Show(100, 60, rect => {
				NSGraphicsContext g = NSGraphicsContext.currentContext();
				g.clear(NSColor.whiteColor());
				NSColor.redColor().set();
				// Fills x 10–29 and y 5–14, so (12, 6) is red and (12, 16), just above, is white.
				g.RectFill(10, 5, 20, 10);
				NSColor.blueColor().set();
				// Draws only an outline: (40, 10) on the left edge is blue, while (45, 10) inside
				// stays white.
				Methods_NS.NSFrameRect(new NSRect(40, 5, 20, 20));
				g.DrawRect(0, 40, 5, 5);
				g.saveGraphicsState();
				NSColor.greenColor().set();
				g.clipRect(new RectangleF(70, 5, 10, 10));
				// The fill spans 65–95, but the clip keeps only 70–79 × 5–14, so (75, 10) is lime
				// and (67, 2) is white.
				Methods_NS.NSRectFill(new NSRect(65, 0, 30, 30));
				NSGraphicsContext.currentContext().saveGraphicsState();
				NSColor.redColor().set();
				NSGraphicsContext.currentContext().restoreGraphicsState();
				// Each restore undoes its own save, so the colour returns to blue and the clip is
				// lifted.
				g.restoreGraphicsState();
				g = NSGraphicsContext.currentContext();
				g.RectFill(85, 40, 10, 10); // nested states restored in turn, and the clip with them
				g.setClip(new RectangleF(0, 0, 100, 60));
				g.RectFill(70, 40, 10, 10);
				GraphicsPath topLeft = new GraphicsPath();
				topLeft.AddRectangle(new RectangleF(0, 50, 30, 10));
				// addClip intersects with the current clip, leaving only x 0–29, y 50–59 for the
				// red fill: (10, 55) is red and (40, 55) is white.
				g.addClip(topLeft);
				NSColor.redColor().set();
				g.RectFill(0, 30, 100, 30);
				g.setClip(new RectangleF(0, 0, 100, 60));
				NSColor.clearColor().set();
				// A clear fill replaces the red pixels with transparency instead of blending over
				// them, so (17, 10) has alpha 0.
				g.RectFill(15, 8, 5, 4);
			});
			view.CallDrawRect_private(null, null);
			Bitmap b = NSGraphicsContext.currentContext().currentWinBitmap;
			Assert.Equal(Red, At(b, 12, 6));
			Assert.Equal(White, At(b, 12, 16));
			Assert.Equal(Blue, At(b, 40, 10));
			Assert.Equal(White, At(b, 45, 10));
			Assert.Equal(Blue, At(b, 5, 42));
			Assert.Equal(Lime, At(b, 75, 10));
			Assert.Equal(White, At(b, 67, 2));
			Assert.Equal(Blue, At(b, 75, 45));
			Assert.Equal(Blue, At(b, 90, 45));
			Assert.Equal(Red, At(b, 10, 55));
			Assert.Equal(White, At(b, 40, 55));
			Assert.Equal(0, DrawView.At(b, 17, 10).A);

			// FlipY maps y 10 in a 60-high area to 60 − 10 = 50; a rect at y 5 with height 10
			// moves to 60 − 5 − 10 = 45.
			Assert.Equal(50f, NSGraphicsContext.FlipY(10, new SizeF(100, 60)));
			Assert.Equal(new RectangleF(10, 45, 20, 10), (RectangleF)NSGraphicsContext.FlipY_Rect(new RectangleF(10, 5, 20, 10), new SizeF(100, 60)));

			// The drawing was flushed to the window on the screen.
			Bitmap screen = new Bitmap(100, 60);
			// Reads the screen at the view's position to show that the buffer was flushed to the
			// window, not only drawn.
			using (Graphics g = Graphics.FromImage(screen))
				g.CopyFromScreen(view.winControl.PointToScreen(Point.Empty), Point.Empty, screen.Size);
			Assert.Equal(Red, At(screen, 12, 6));
			Assert.Equal(Lime, At(screen, 75, 10));
			view.window().close();
		}

		[Fact]
		public void TextDrawsAndMeasuresWithTheFontAndColourOfItsAttributes()
		{
			NSFont font = NSFont.fontWithName("DejaVu Sans", 24);
			NSMutableDictionary attributes = new NSMutableDictionary();
			attributes.setObject(font, Constants_NS.NSFontAttributeName);
			attributes.setObject(NSColor.redColor(), Constants_NS.NSForegroundColorAttributeName);
			NSSize size = new NSSize(), plain = new NSSize();
			Bitmap b = DrawView.Draw(200, 60, rect => {
				NSGraphicsContext g = NSGraphicsContext.currentContext();
				g.clear(NSColor.whiteColor());
				((NSString)"Hello").drawAtPoint(new NSPoint(10, 10), attributes);
				NSColor.blueColor().set();
				g.drawTextAtPoint("Hi", new NSPoint(150, 30));
				size = ((NSString)"Hello").sizeWithAttributes(attributes);
				// With no attributes the default font is used, and it is expected to measure under
				// half as wide as the 24-point one.
				plain = g.SizeOfStringWithAttributes("Hello", null);
				Assert.Equal(size.width, g.WidthOfString(font, "Hello"));
				Assert.Equal(size.height, g.HeightOfString(font, "Hello"));
			});

			// Red ink only in the measured box above the point, blue ink only from the second point.
			int left = 200, right = 0, bottom = 60, top = 0, blue = 0;
			for (int x = 0; x < 200; x++)
				for (int y = 0; y < 60; y++) {
					Color c = DrawView.At(b, x, y);
					// Loose thresholds accept anti-aliased edge pixels as red or blue ink.
					if (c.R > 200 && c.G < 80 && c.B < 80) {
						left = Math.Min(left, x); right = Math.Max(right, x);
						bottom = Math.Min(bottom, y); top = Math.Max(top, y);
					}
					if (c.B > 200 && c.R < 80 && c.G < 80) {
						Assert.True(x >= 150 && y >= 30);
						blue++;
					}
				}
			// The red ink lies within the measured box from (10, 10) and spans more than half of
			// its width and a third of its height.
			Assert.True(left >= 10 && right < 10 + size.width && bottom >= 10 && top < 10 + size.height);
			Assert.True(right - left > size.width / 2 && top - bottom > size.height / 3);
			Assert.True(blue > 0);
			Assert.True(plain.width < size.width / 2);
		}

		[Fact]
		public void BezierPathsFillStrokeAndClip()
		{
			NSRect lineBounds = new NSRect();
			Bitmap b = DrawView.Draw(100, 60, rect => {
				NSGraphicsContext.currentContext().clear(NSColor.whiteColor());
				NSColor.redColor().set();
				NSBezierPath.bezierPathWithRect(new NSRect(5, 5, 20, 10)).fill();
				NSColor.blueColor().set();
				NSBezierPath.bezierPathWithOvalInRect(new NSRect(40, 5, 20, 20)).fill();
				NSBezierPath line = new NSBezierPath();
				line.moveToPoint(70, 10);
				line.lineToPoint(90, 10);
				line.relativeLineToPoint(new NSPoint(0, 20));
				line.closePath();
				line.setLineWidth(3);
				NSColor.blackColor().set();
				// The triangle (70,10)–(90,10)–(90,30) is stroked 3 wide and not filled. (80, 20)
				// lies on the diagonal y = x − 60 and is drawn, while (86, 15) is inside the
				// triangle and stays white.
				line.stroke();
				// bounds covers only the points, not the line width, which gives (70, 10, 20, 20).
				lineBounds = line.bounds();
				NSBezierPath.bezierPathWithRect(new NSRect(5, 40, 10, 10)).setClip();
				// clipRect intersects with the path clip, leaving x 5–9 of the 10-wide square, so
				// (7, 45) is lime and (12, 45) is white.
				NSBezierPath.clipRect(new NSRect(5, 40, 5, 10));
				NSColor.greenColor().set();
				NSBezierPath.bezierPathWithRect(new NSRect(0, 30, 100, 30)).fill();
			});

			Assert.Equal(Red, At(b, 20, 10));
			Assert.Equal(White, At(b, 27, 10));
			Assert.Equal(Blue, At(b, 50, 15));
			Assert.Equal(White, At(b, 41, 6));
			Assert.Equal(Black, At(b, 80, 10));
			Assert.Equal(Black, At(b, 90, 25));
			Assert.Equal(Black, At(b, 80, 20));
			Assert.Equal(White, At(b, 86, 15));
			Assert.Equal(Lime, At(b, 7, 45));
			Assert.Equal(White, At(b, 12, 45));
			Assert.Equal(new RectangleF(70, 10, 20, 20), (RectangleF)lineBounds);
			NSBezierPath oval = NSBezierPath.bezierPathWithOvalInRect(new NSRect(40, 5, 20, 20));
			Assert.True(oval.containsPoint(new NSPoint(50, 15)));
			Assert.False(oval.containsPoint(new NSPoint(41, 6)));
			NSBezierPath steps = new NSBezierPath();
			steps.moveToPoint(0, 0);
			// Four half steps must sum to exactly 2 without losing any fraction.
			for (int i = 0; i < 4; i++) steps.relativeLineToPoint(new NSPoint(0.5f, 0.5f));
			Assert.Equal(new RectangleF(0, 0, 2, 2), (RectangleF)steps.bounds()); // fractions add up
			Assert.Equal(new RectangleF(0.5f, 1.25f, 10.5f, 4.75f), (RectangleF)NSBezierPath.bezierPathWithRect(new NSRect(0.5f, 1.25f, 10.5f, 4.75f)).bounds());
			Assert.Equal(new RectangleF(0.5f, 1.5f, 3, 2), (RectangleF)NSBezierPath.bezierPathWithOvalInRect(new NSRect(0.5f, 1.5f, 3, 2)).bounds());
		}

		[Fact]
		public void AffineTransformTranslatesLaterDrawingInWindowCoordinates()
		{
			Bitmap b = DrawView.Draw(100, 60, rect => {
				NSGraphicsContext.currentContext().clear(NSColor.whiteColor());
				NSAffineTransform transform = NSAffineTransform.transform();
				transform.translateXBy(30, 20);
				NSColor.redColor().set();
				NSGraphicsContext.currentContext().saveGraphicsState();
				// The concat happens inside a saved state, so the restore drops the translation.
				transform.concat();
				NSGraphicsContext.currentContext().RectFill(0, 30, 10, 10);
				NSGraphicsContext.currentContext().restoreGraphicsState();
				NSGraphicsContext.currentContext().RectFill(0, 0, 10, 10);
			});

			// As written, the translation applies after the flip: 30 to the right and 20 down.
			Assert.Equal(Red, b.GetPixel(35, 45).ToArgb());
			// Raw GetPixel rows run from the top. The translated rect (0, 30, 10, 10) flips to
			// rows 20–29 and would sit at (5, 25) untranslated; after the shift it covers x 30–39,
			// rows 40–49.
			Assert.Equal(White, b.GetPixel(5, 25).ToArgb());
			Assert.Equal(Red, b.GetPixel(5, 55).ToArgb()); // the saved state is restored untranslated
		}
	}
}

/*
 * Checks a horizontal ruler over a scroll view by measuring screen captures. Baseline finds the
 * rule's line as the darkest row, Marks finds tick columns of a given length above it, and Spaced
 * checks that they fall at even gaps. Drawn finds a coloured marker below the line. The first test
 * cycles through the units and scrolls. The second drags markers to move, remove and add them,
 * while Page logs each delegate call so the order of calls can be asserted.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class RulerTests
	{
		/// <summary>The ruler's client: logs what the ruler asks and tells, and adds a marker on a click in the rule.</summary>
		class Page : NSView
		{
			public ArrayList log = new ArrayList();
			/// <summary>
			/// Each callback logs its name and allows the action, returning locations unchanged.
			/// </summary>
			public bool rulerView_shouldMoveMarker(NSRulerView r, NSRulerMarker m) { log.Add("shouldMove"); return true; }
			public float rulerView_willMoveMarker_toLocation(NSRulerView r, NSRulerMarker m, float l) { log.Add("willMove"); return l; }
			public void rulerView_didMoveMarker(NSRulerView r, NSRulerMarker m) { log.Add("didMove"); }
			public bool rulerView_shouldRemoveMarker(NSRulerView r, NSRulerMarker m) { log.Add("shouldRemove"); return true; }
			public void rulerView_didRemoveMarker(NSRulerView r, NSRulerMarker m) { log.Add("didRemove"); }
			public bool rulerView_shouldAddMarker(NSRulerView r, NSRulerMarker m) { log.Add("shouldAdd"); return true; }
			public float rulerView_willAddMarker_atLocation(NSRulerView r, NSRulerMarker m, float l) { log.Add("willAdd"); return l; }
			public void rulerView_didAddMarker(NSRulerView r, NSRulerMarker m) { log.Add("didAdd"); }
			/// <summary>
			/// A mouse-down in the rule starts tracking a new lime marker at location 0, which a
			/// drag onto the marker band then adds.
			/// </summary>
			public void rulerView_handleMouseDown(NSRulerView r, NSEvent e) { r.trackMarker(Marker(r, 0, Color.Lime), e); }
		}

		static NSRulerMarker Marker(NSRulerView ruler, float location, Color colour)
		{
			// A solid 9 by 8 image; the image origin (4, 0) puts its middle column on the marker's
			// location.
			Bitmap b = new Bitmap(9, 8);
			using (Graphics g = Graphics.FromImage(b)) g.FillRectangle(new SolidBrush(colour), 0, 0, 9, 8);
			return (NSRulerMarker)new NSRulerMarker().initWithRulerView(ruler, location, new NSImage(new NSBitmapImageRep(b)), new NSPoint(4, 0));
		}

		/// <summary>A horizontal ruler over a scroll view whose page is 1000 points wide.</summary>
		static NSRulerView Ruler(NSWindow window, Page page)
		{
			NSView root = new NSView();
			window.setContentView(root);
			root.setFrame(new NSRect(0, 0, 420, 280));
			NSScrollView scroll = new NSScrollView();
			root.addSubview(scroll);
			scroll.setFrame(new NSRect(10, 10, 400, 200));
			scroll.setDocumentView(page);
			page.setFrameSize(new NSSize(1000, 600));
			NSRulerView ruler = new NSRulerView(new PictureBox(), window);
			scroll.addSubview(ruler);
			ruler.initWithScrollView(scroll, NSRulerOrientation.NSHorizontalRuler);
			ruler.setClientView(page);
			// The ruler takes 31 points at the top of the 200-high scroll view, and the content
			// view shrinks by the same amount.
			Assert.Equal(new NSRect(0, 200 - 31, 400, 31), ruler.frame());
			Assert.Equal(200 - 31, scroll.contentView().frame().size.height);
			return ruler;
		}

		static Bitmap Shot(NSView view)
		{
			// Copies the control's area from the screen, so the window has to be showing and
			// uncovered.
			Bitmap b = new Bitmap(view.winControl.Width, view.winControl.Height);
			using (Graphics g = Graphics.FromImage(b))
				g.CopyFromScreen(view.winControl.PointToScreen(Point.Empty), Point.Empty, b.Size);
			return b;
		}

		/// <summary>
		/// Marker colours count too: red 255, 0, 0 sums to 255, which is under 300.
		/// </summary>
		static bool Dark(Color c) { return c.R + c.G + c.B < 300; }

		/// <summary>The rule's line: the row with the most dark pixels.</summary>
		static int Baseline(Bitmap b)
		{
			// most starts at -1, so the first row wins even with no dark pixels, and on a tie the
			// upper row is kept.
			int best = 0, most = -1;
			for (int y = 0; y < b.Height; y++)
			{
				int n = 0;
				for (int x = 0; x < b.Width; x++) if (Dark(b.GetPixel(x, y))) n++;
				if (n > most) { most = n; best = y; }
			}
			return best;
		}

		/// <summary>Columns dark from row top to row bottom: from the line up, every mark is 2 long, a labelled one 11.</summary>
		static ArrayList Marks(Bitmap b, int length)
		{
			int line = Baseline(b);
			ArrayList xs = new ArrayList();
			for (int x = 0; x < b.Width; x++)
			{
				bool mark = true;
				// The line's own row is excluded, so a length of 11 tests the ten rows above the
				// line and a length of 2 tests only the row just above it.
				for (int y = Math.Max(0, line - length + 1); y < line; y++) mark &= Dark(b.GetPixel(x, y));
				if (mark) xs.Add(x);
			}
			return xs;
		}

		/// <summary>Whether the marks are at first + k * gap (give or take a pixel), counting count of them.</summary>
		static bool Spaced(ArrayList xs, float first, float gap, int count)
		{
			// Marks beyond count are ignored, but the check starts at index 0, so a stray dark
			// column left of the first mark fails it.
			if (xs.Count < count) return false;
			for (int k = 0; k < count; k++)
				if (Math.Abs((int)xs[k] - (first + k * gap)) > 1) return false;
			return true;
		}

		/// <summary>The middle column of a marker's colour below the line, or -1.</summary>
		static float Drawn(Bitmap b, Color colour)
		{
			int line = Baseline(b), sum = 0, n = 0;
			for (int x = 0; x < b.Width; x++)
				for (int y = line + 1; y < b.Height; y++)
					if (b.GetPixel(x, y).ToArgb() == colour.ToArgb()) { sum += x; n++; break; }
			return n == 0 ? -1 : (float)sum / n;
		}

		[Fact]
		public void RulerDrawsMarksAndLabelsInItsUnitAndFollowsTheScroll()
		{
			NSWindow window = TableUi.Window();
			try
			{
				Page page = new Page();
				NSRulerView ruler = Ruler(window, page);
				// The page origin in ruler coordinates, where the ruler's zero sits.
				int origin = (int)ruler.convertPoint_fromView(page.bounds().origin, page).x;
				string[] units = { "Points", "Inches", "Centimeters", "Picas" };
				// An inch is 72 points, so inch labels are 72 apart with a tick every 9. A
				// centimetre is about 28.35 points, so labels every 56.7 mark two centimetres and
				// ticks every 14.175 mark half of one. Picas of 12 points are labelled every 4 and
				// ticked every half pica.
				float[] labels = { 100, 72, 56.7f, 48 }, marks = { 10, 9, 14.175f, 6 };
				for (int i = 0; i < units.Length; i++)
				{
					TableUi.Event(ruler, "setMeasurementUnits:", NSObject.ns(units[i]));
					Assert.Equal(units[i], (string)ruler.measurementUnits());
					float label = labels[i], mark = marks[i];
					// The unit's name is the failure message, so a failure shows which unit went
					// wrong.
					Assert.True(TestHost.Pump(() => Spaced(Marks(Shot(ruler), 11), origin, label, 4) && Spaced(Marks(Shot(ruler), 2), origin, mark, 20)), units[i]);
				}

				// A label's text stands right of its mark, above the line.
				Bitmap shot = Shot(ruler);
				int line = Baseline(shot), text = 0;
				// Picas are the last unit set, so the first label past zero is at origin + 48, and
				// its text is sought in the 18 columns after it, above line - 4.
				for (int x = origin + 48 + 2; x < origin + 48 + 20; x++)
					for (int y = 0; y < line - 4; y++)
						if (Dark(shot.GetPixel(x, y))) text++;
				Assert.True(text > 5);

				TableUi.Event(ruler, "setMeasurementUnits:", NSObject.ns("Points"));
				TableUi.Event(((NSScrollView)ruler.scrollView()).contentView(), "scrollToPoint:", new NSPoint(30, 0));
				// Scrolling by 30 moves the content left, so the label at 100 now shows at origin
				// + 70.
				Assert.True(TestHost.Pump(() => Spaced(Marks(Shot(ruler), 11), origin + 70, 100, 3)));
				Assert.Throws<NSException>(() => ruler.setMeasurementUnits(NSObject.ns("Furlongs")));
			}
			finally { TableUi.Close(window); }
		}

		[Fact]
		public void MarkersAreDrawnDraggedRemovedAndAdded()
		{
			NSWindow window = TableUi.Window();
			try
			{
				Page page = new Page();
				NSRulerView ruler = Ruler(window, page);
				int origin = (int)ruler.convertPoint_fromView(page.bounds().origin, page).x;
				// Red is not removable, so only blue can be dragged off the ruler.
				NSRulerMarker red = Marker(ruler, 72, Color.Red), blue = Marker(ruler, 200, Color.Blue);
				blue.setRemovable(true);
				ruler.setMarkers(NSArray.arrayWithObjects(red));
				TableUi.Event(ruler, "addMarker:", blue);
				Assert.True(TestHost.Pump(() => Math.Abs(Drawn(Shot(ruler), Color.Red) - (origin + 72)) <= 1 && Math.Abs(Drawn(Shot(ruler), Color.Blue) - (origin + 200)) <= 1));
				// Four pixels below the line lies the marker band, where a press hits a marker.
				int band = Baseline(Shot(ruler)) + 4;

				// A removable marker dragged along the ruler moves; dragged off it, it goes.
				PictureBox box = ruler.winControl;
				// Two moves with pauses, to 240 and then 241, each give willMove, and the release
				// gives didMove.
				TestHost.Xdo("mousemove " + TableUi.At(box, origin + 200, band) + " mousedown 1 sleep 0.2 mousemove " + TableUi.At(box, origin + 240, band)
					+ " sleep 0.2 mousemove " + TableUi.At(box, origin + 241, band) + " sleep 0.2 mouseup 1");
				Assert.True(TestHost.Pump(() => page.log.Contains("didMove")));
				Assert.Equal("shouldMove willMove willMove didMove", string.Join(" ", page.log.ToArray()));
				Assert.InRange(blue.markerLocation(), 240, 242);
				Assert.True(TestHost.Pump(() => Math.Abs(Drawn(Shot(ruler), Color.Blue) - (origin + 241)) <= 1));
				page.log.Clear();
				// y -20 is above the ruler, so the removable blue marker is removed, and no
				// willMove is logged.
				TestHost.Xdo("mousemove " + TableUi.At(box, origin + 241, band) + " mousedown 1 sleep 0.2 mousemove " + TableUi.At(box, origin + 241, -20)
					+ " sleep 0.2 mousemove " + TableUi.At(box, origin + 242, -20) + " sleep 0.2 mouseup 1");
				Assert.True(TestHost.Pump(() => page.log.Contains("didRemove")));
				Assert.Equal("shouldMove shouldRemove didRemove", string.Join(" ", page.log.ToArray()));
				Assert.Equal(1, ruler.markers().count());
				Assert.True(TestHost.Pump(() => Drawn(Shot(ruler), Color.Blue) < 0));

				// A click in the rule starts a new marker, put on the ruler by dragging it to the markers.
				page.log.Clear();
				// The press starts 10 pixels above the band, in the rule, so handleMouseDown makes
				// the lime marker; dragging down to the band adds it at about 301.
				TestHost.Xdo("mousemove " + TableUi.At(box, origin + 300, band - 10) + " mousedown 1 sleep 0.2 mousemove " + TableUi.At(box, origin + 300, band)
					+ " sleep 0.2 mousemove " + TableUi.At(box, origin + 301, band) + " sleep 0.2 mouseup 1");
				Assert.True(TestHost.Pump(() => page.log.Contains("didAdd")));
				Assert.Equal("shouldAdd willAdd willAdd didAdd", string.Join(" ", page.log.ToArray()));
				Assert.Equal(2, ruler.markers().count());
				// The new marker is appended after red, at index 1.
				Assert.InRange(((NSRulerMarker)ruler.markers().objectAtIndex(1)).markerLocation(), 300, 302);

				TableUi.Event(ruler, "removeMarker:", red);
				// After red is removed, only lime is still drawn, at origin + 301.
				Assert.True(TestHost.Pump(() => Drawn(Shot(ruler), Color.Red) < 0 && Math.Abs(Drawn(Shot(ruler), Color.Lime) - (origin + 301)) <= 1));
			}
			finally { TableUi.Close(window); }
		}
	}
}

/*
 * Tests NSView over WinForms controls. Adding and removing subviews keeps the control tree, window
 * and responder chain in step. Frames use bottom-left coordinates mapped onto top-left control
 * bounds, and post frame and bounds notifications separately. Autoresizing masks follow a
 * superview's resize, points and rects convert between views and the window, and drawRect output
 * reaches the screen, where it is read back pixel by pixel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	/// <summary>
	/// Views of a host window: a root view as the window's content, 200 x 150 at the bottom left.
	/// </summary>
	static class Views
	{
		/// <summary>
		/// The root's frame is 200 x 150, so a child's control top is 150 less the child's y and
		/// height.
		/// </summary>
		public static NSView Root(NSWindow window)
		{
			NSView root = new NSView();
			window.setContentView(root);
			root.setFrame(new NSRect(0, 0, 200, 150));
			return root;
		}

		public static NSView Add(NSView parent, float x, float y, float w, float h)
		{
			NSView view = new NSView().initWithFrame(new NSRect(x, y, w, h));
			parent.addSubview(view);
			return view;
		}
	}

	public class ViewTests
	{
		class Counter : NSObject
		{
			/// <summary>
			/// Count the frame and bounds notifications received.
			/// </summary>
			public int frames, bounds;
			public void frame(NSNotification n) { frames++; }
			public void bound(NSNotification n) { bounds++; }
		}

		class RedBox : NSView
		{
			/// <summary>
			/// draws counts calls. fail makes the next draw throw once, and is then cleared.
			/// </summary>
			public int draws;
			public bool fail;
			public RedBox() { implementsDrawRect = true; }
			public override void drawRect(NSRect rect)
			{
				draws++;
				if (fail) { fail = false; throw new InvalidOperationException(); }
				NSColor.whiteColor().set();
				// Fills the given rect white, then a 30 x 20 red rect at (10, 10) in the view's
				// own bottom-left coordinates.
				Methods_NS.NSRectFill(rect);
				NSColor.redColor().set();
				Methods_NS.NSRectFill(new NSRect(10, 10, 30, 20));
			}
		}

		[Fact]
		public void SubviewsJoinControlsWindowAndResponderChain()
		{
			NSWindow window = TestHost.NewWindow();
			NSView root = Views.Root(window);
			NSView a = Views.Add(root, 20, 30, 100, 80);
			NSView b = Views.Add(a, 5, 6, 10, 10);
			Assert.Same(root.winControl, a.winControl.Parent);
			Assert.Same(window, b.window());
			Assert.Same(a, b.superView());
			// A view's next responder is its superview.
			Assert.Same(a, b.nextResponder());
			Assert.True(a.subviews().containsObject(b));
			Assert.True(b.isDescendantOf(root));
			Assert.False(root.isDescendantOf(b));

			// A tree built apart gets the window when its root joins one, and leaves it when removed.
			NSView apart = new NSView();
			NSTextView editor = new NSTextView();
			apart.addSubview(editor);
			root.addSubview(apart);
			Assert.Same(window, editor.window());
			// Inside the window, the text view's box is the window's field editor control.
			Assert.Same(window.fieldEditor(true, null).winControl, editor.textBox);
			apart.removeSubview(editor);
			Assert.Null(editor.window());

			NSView c = new NSView();
			// replaceSubview detaches a completely: from its superview, its window, its control
			// parent and the subviews list.
			root.replaceSubview(a, c);
			Assert.Null(a.superView());
			Assert.Null(a.window());
			Assert.False(root.winControl.Controls.Contains(a.winControl));
			Assert.True(root.subviews().containsObject(c));
			Assert.False(root.subviews().containsObject(a));
			// b is still in a, which is now detached, and removing b leaves a with no subviews.
			b.removeFromSuperview();
			Assert.Equal(0, a.subviews().count());
			Assert.Null(b.superView());
		}

		[Fact]
		public void FrameAndBoundsAreBottomLeftAndPostTheirOwnNotifications()
		{
			NSView root = Views.Root(TestHost.NewWindow());
			NSView view = Views.Add(root, 20, 30, 50, 40);
			// In the 150-high root, the control's top is 150 - 30 - 40 = 80.
			Assert.Equal(new Rectangle(20, 80, 50, 40), view.winControl.Bounds);
			Assert.Equal(new NSRect(0, 0, 50, 40), view.bounds());

			Counter counter = new Counter();
			NSNotificationCenter.defaultCenter().addObserver(counter, counter.frame, Constants_NS.NSViewFrameDidChangeNotification, view);
			NSNotificationCenter.defaultCenter().addObserver(counter, counter.bound, Constants_NS.NSViewBoundsDidChangeNotification, view);
			view.setPostsFrameChangedNotifications(true);
			view.setPostsBoundsChangedNotifications(true);
			// With posting turned on, moving the origin posts one frame notification.
			view.setFrameOrigin(new NSPoint(10, 10));
			Assert.Equal(1, counter.frames);
			view.setFrameSize(new NSSize(60, 50));
			Assert.Equal(new NSRect(10, 10, 60, 50), view.frame());
			// The new top is 150 - 10 - 50 = 90, and no bounds notification has been posted.
			Assert.Equal(new Rectangle(10, 90, 60, 50), view.winControl.Bounds);
			Assert.Equal(0, counter.bounds);
			int frames = counter.frames;

			// Each bounds change posts one bounds notification and leaves the frame unchanged, so
			// setBounds and setBoundsOrigin give two.
			view.setBounds(new NSRect(5, 5, 120, 100));
			view.setBoundsOrigin(new NSPoint(0, 0));
			Assert.Equal(new NSRect(0, 0, 120, 100), view.bounds());
			Assert.Equal(new NSRect(10, 10, 60, 50), view.frame());
			Assert.Equal(frames, counter.frames);
			Assert.Equal(2, counter.bounds);

			view.setFrame(new NSRect(170, 120, 60, 50));
			// The frame at (170, 120) runs past the root's 200 x 150. That leaves 200 - 170 = 30
			// by 150 - 120 = 30 visible, from (0, 0) in the view's own coordinates.
			Assert.Equal(new NSRect(0, 0, 30, 30), view.visibleRect());
			Assert.Equal(frames + 1, counter.frames);
			NSNotificationCenter.defaultCenter().removeObserver(counter);
		}

		[Fact]
		public void ResizingTheSuperviewFollowsMarginsAndSizableFlags()
		{
			NSView root = Views.Root(TestHost.NewWindow());
			NSView parent = Views.Add(root, 0, 0, 200, 100);
			NSView topWide = Views.Add(parent, 20, 30, 50, 40);
			NSView centredTall = Views.Add(parent, 20, 30, 50, 40);
			NSView fixedView = Views.Add(parent, 20, 30, 50, 40);
			topWide.setAutoresizingMask(Constants_NS.NSViewMinYMargin | Constants_NS.NSViewWidthSizable);
			centredTall.setAutoresizingMask(Constants_NS.NSViewMinXMargin | Constants_NS.NSViewMaxXMargin | Constants_NS.NSViewHeightSizable);

			// The parent grows by 100 x 50. topWide's width takes all 100, to 150, and its bottom
			// margin all 50, to y 80, so its control top stays at 150 - 80 - 40 = 30. centredTall
			// splits the 100 between its side margins, moving x from 20 to 70, and its height
			// takes the 50, to 90. fixedView keeps its frame, so its control top becomes 150 - 30
			// - 40 = 80.
			parent.setFrameSize(new NSSize(300, 150));
			Assert.Equal(new NSRect(20, 80, 150, 40), topWide.frame());
			Assert.Equal(new Point(20, 30), topWide.winControl.Location);
			Assert.Equal(new NSRect(70, 30, 50, 90), centredTall.frame());
			Assert.Equal(new NSRect(20, 30, 50, 40), fixedView.frame());
			Assert.Equal(new Point(20, 80), fixedView.winControl.Location);

			// A flipped clip view moves a view with a flexible bottom margin down.
			FlippedClip clip = new FlippedClip();
			new NSScrollView().addSubview(clip);
			NSView doc = new NSView().initWithFrame(new NSRect(0, 0, 10, 10));
			// Because the clip is flipped, the flexible max-Y margin takes the clip's added
			// height, which moves the document's origin from y 0 to 30.
			doc.setAutoresizingMask(Constants_NS.NSViewMaxYMargin);
			clip.setDocumentView(doc);
			clip.setFrameSize(new NSSize(200, 130));
			Assert.Equal(30, doc.frame().origin.y);
		}

		class FlippedClip : NSClipView
		{
			public FlippedClip() : base(new Panel(), null) { }
			public override bool isFlipped() { return true; }
		}

		[Fact]
		public void PointsAndRectsConvertBetweenViewsAndWindow()
		{
			NSView root = Views.Root(TestHost.NewWindow());
			NSView a = Views.Add(root, 20, 30, 100, 80);
			NSView b = Views.Add(a, 5, 6, 10, 10);
			// b sits at (5, 6) in a, which is at (20, 30) in the root. So (1, 2) in b is (1 + 5 +
			// 20, 2 + 6 + 30) = (26, 38) in the root, and the reverse conversions undo this.
			Assert.Equal(new NSPoint(26, 38), b.convertPoint_toView(new NSPoint(1, 2), root));
			Assert.Equal(new NSPoint(6, 8), a.convertPoint_fromView(new NSPoint(1, 2), b));
			Assert.Equal(new NSPoint(1, 2), b.convertPoint_fromView(new NSPoint(26, 38), root));
			Assert.Equal(new NSRect(26, 38, 4, 3), b.convertRect_toView(new NSRect(1, 2, 4, 3), root));
			Assert.Equal(new NSRect(1, 2, 4, 3), b.convertRect_fromView(new NSRect(26, 38, 4, 3), root));
			// A null view stands for the window. Here it gives the same points as the root, whose
			// frame starts at (0, 0).
			Assert.Equal(new NSPoint(26, 38), b.convertPoint_toView(new NSPoint(1, 2), null));
			Assert.Equal(new NSPoint(1, 2), b.convertPoint_fromView(new NSPoint(26, 38), null));
		}

		[Fact]
		public void DrawRectIsPaintedOnScreenAfterSetNeedsDisplay()
		{
			// Brings the main window to the front, so its pixels can be read from the screen.
			TestHost.mainController.window().makeKeyAndOrderFront(null);
			NSWindow window = TestHost.mainController.window();
			NSView root = Views.Root(window);
			RedBox box = new RedBox();
			box.initWithFrame(new NSRect(20, 20, 100, 80));
			root.addSubview(box);
			Application.DoEvents();
			int before = box.draws;
			// The redraw is requested through the event path, as it would be from the program's
			// handlers.
			NSApplication.NSApp.ProcessWindowsEvent(box, new SEL("setNeedsDisplay:"), true);

			// The fill at (10, 10, 30, 20) of an 80 high view is 50 to 70 down from its top; the rect given is the whole view.
			Assert.True(TestHost.Pump(() => box.draws > before && ScreenArgb(box, 25, 60) == Color.Red.ToArgb()));
			// (3, 77) is near the view's bottom-left corner, inside the white fill and outside the
			// red rect.
			Assert.Equal(Color.White.ToArgb(), ScreenArgb(box, 3, 77));

			// Drawing under lockFocus reaches the screen when the window is flushed.
			box.lockFocus();
			NSColor.blueColor().set();
			// In the 80-high view, the 20 x 20 blue square at (50, 10) lies 50 to 70 down and 50
			// to 70 across from the top-left, so (60, 60) falls inside it.
			Methods_NS.NSRectFill(new NSRect(50, 10, 20, 20));
			box.unlockFocus();
			window.flushWindow();
			Assert.True(TestHost.Pump(() => ScreenArgb(box, 60, 60) == Color.Blue.ToArgb()));

			// A draw that throws leaves the view drawn again the next time.
			box.fail = true;
			// Calling the paint handler directly with fail set throws out of drawRect, and the
			// application is left outside its paint event.
			Assert.Throws<InvalidOperationException>(() => box.CallDrawRect_private(null, null));
			Assert.False(NSApplication.NSApp.isInPaintEvent);
			before = box.draws;
			box.CallDrawRect_private(null, null);
			Assert.Equal(before + 1, box.draws);
		}

		/// <summary>
		/// Copies the single screen pixel at (x, y) of the view's control, in top-left control
		/// coordinates, and returns its ARGB value. It reads whatever is on screen there, so the
		/// window must be showing and uncovered.
		/// </summary>
		internal static int ScreenArgb(NSView view, int x, int y)
		{
			using (Bitmap pixel = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(pixel))
			{
				g.CopyFromScreen(view.winControl.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
				return pixel.GetPixel(0, 0).ToArgb();
			}
		}
	}
}

/*
 * Tests NSWindow's behavior on top of Windows Forms: nib loading and the order of awakeFromNib
 * calls, frames in bottom-left screen coordinates and frames saved by name, main and key
 * notifications, delegate-controlled closing, repainting with and without a window manager, and
 * borderless windows made from a content rectangle. The small classes only log calls or return a
 * set answer.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppWindowTests
	{
		class Nib : NSObject
		{
			public ArrayList log;
			public override void awakeFromNib() { log.Add("object"); }
		}

		class View : NSView
		{
			public ArrayList log;
			public override void awakeFromNib() { log.Add("view"); }
		}

		class Controller : NSWindowController
		{
			public ArrayList log = new ArrayList();
			public override void awakeFromNib() { log.Add("controller"); }
			public override void windowDidLoad() { log.Add("didLoad"); }
		}

		class Delegate : NSObject
		{
			public bool answer;
			public bool windowShouldClose(NSObject sender) { return answer; }
		}

		class Observer : NSObject
		{
			public ArrayList names = new ArrayList();
			public void note(NSNotification n) { names.Add((string)n.name()); }
		}

		[Fact]
		public void NibWindowLoadsAwakesAndShows()
		{
			Controller controller = new Controller();
			AppHost.Load(controller);
			AppForm form = (AppForm)controller.getWindow().winForm;
			// The nib objects are set after loading, and the log is still empty before showWindow.
			// Showing wakes the nib objects, then the views, then the controller, and calls
			// windowDidLoad last.
			form.nibObjects = new ArrayList { new Nib { log = controller.log } };
			controller.getWindow().addSubView(new View { log = controller.log });
			Assert.Empty(controller.log);
			controller.showWindow(null);
			Assert.Equal(new[] { "object", "view", "controller", "didLoad" }, controller.log.ToArray());
			Assert.True(form.Visible);
			Assert.Same(controller, form.controller);
		}

		[Fact]
		public void FrameIsInBottomLeftScreenCoordinatesAndKeptByName()
		{
			NSWindow window = AppHost.Window(new NSWindowController());
			float screen = NSScreen.mainScreen().visibleFrame().size.height;
			// A frame at y 100 with height 200 has its top 300 above the bottom of the screen, so
			// the form's top is the screen height minus 300.
			window.setFrame(new NSRect(40, 100, 300, 200), false);
			Assert.Equal(new System.Drawing.Rectangle(40, (int)screen - 300, 300, 200), window.winForm.Bounds);
			Assert.Equal(new NSRect(40, 100, 300, 200), window.frame());
			window.setFrameOrigin(new NSPoint(60, 120));
			Assert.Equal(new NSRect(60, 120, 300, 200), window.frame());
			// A top-left point at y 500 with height 200 gives an origin y of 300.
			window.setFrameTopLeftPoint(new NSPoint(20, 500));
			Assert.Equal(new NSRect(20, 300, 300, 200), window.frame());
			// The frame is saved under a name and restored from it after being changed.
			window.saveFrameUsingName("AppWindowTests");
			window.setFrame(new NSRect(0, 0, 150, 150), false);
			window.setFrameUsingName("AppWindowTests");
			Assert.Equal(new NSRect(20, 300, 300, 200), window.frame());
			window.performClose(null);
			NSWindow hidden = AppHost.Load(new NSWindowController()).getWindow();
			hidden.Maximize();
			Assert.True(hidden.isMaximized());
		}

		[Fact]
		public void NotificationsAndDelegateDecideClosing()
		{
			Observer observer = new Observer();
			NSWindow window = AppHost.Window(new NSWindowController());
			// Allowed to become main, so activating it posts the main-window notifications.
			window.CanBeMainWindow = true;
			foreach (NSString name in new[] { Constants_NS.NSWindowDidBecomeMainNotification, Constants_NS.NSWindowDidResignMainNotification,
				Constants_NS.NSWindowDidResizeNotification, Constants_NS.NSWindowWillCloseNotification })
				NSNotificationCenter.defaultCenter().addObserver(observer, new NotificationEvent(observer.note), name, window);
			AppForm form = (AppForm)window.winForm;
			form.RaiseActivated();
			form.RaiseDeactivate();
			// A width change of the form posts the resize notification.
			window.winForm.Width += 10;
			Assert.Equal(new[] { "NSWindowDidBecomeMainNotification", "NSWindowDidResignMainNotification", "NSWindowDidResizeNotification" }, observer.names.ToArray());
			Assert.Same(window, NSApplication.NSApp.keyWindow());

			Delegate del = new Delegate();
			window.setDelegate(del);
			// The delegate answers false, so the window stays open.
			window.performClose(null);
			Assert.True(form.Visible);
			del.answer = true;
			window.performClose(null);
			Assert.True(window.isWindowClosed);
			// Closing posts will-close as the fourth notification and removes the window from the
			// application's windows.
			Assert.Equal("NSWindowWillCloseNotification", observer.names[3]);
			Assert.False(NSApplication.NSApp.windows().winArray.Contains(window));
			Assert.Empty(AppHost.errors);
		}

		class Canvas : NSView
		{
			public int draws;
			public override void drawRect(NSRect rect) { draws++; }
		}

		/// <summary>A view asking for display repaints when its window is in the windows' z-order, also under a window manager.</summary>
		[Fact]
		public void ViewsOfWindowsInTheStackingOrderRepaint()
		{
			Canvas[] canvases = { new Canvas(), new Canvas() };
			foreach (Canvas canvas in canvases)
			{
				NSWindow window = AppHost.Window(new NSWindowController());
				window.setContentView(canvas);
				window.addSubView(canvas);
			}
			// Waits 200 ms, zeroes both counts, marks both canvases as needing display and sends a
			// needsDisplay event via the first canvas only. It then reports whether both canvases
			// redrew.
			Func<bool> repaint = () =>
			{
				TestHost.Pump(() => false, 200);
				canvases[0].draws = canvases[1].draws = 0;
				foreach (Canvas canvas in canvases) canvas.setNeedsDisplay(true);
				NSApplication.NSApp.ProcessWindowsEvent(canvases[0], new SEL("needsDisplay"));
				return TestHost.Pump(() => canvases[0].draws > 0 && canvases[1].draws > 0);
			};
			Assert.True(repaint());
			// openbox frames the windows before it runs its startup command.
			Process wm = AppHost.Run("openbox", "--startup \"echo up\"");
			try
			{
				string line;
				// Reads lines until "up" or the end of the output, so the assert fails if openbox
				// stops first.
				while ((line = wm.StandardOutput.ReadLine()) != null && line != "up") { }
				Assert.Equal("up", line);
				Assert.True(repaint());
			}
			finally { AppHost.Run("openbox", "--exit").WaitForExit(); wm.WaitForExit(); }
			Assert.Empty(AppHost.errors);
		}

		[Fact]
		public void BorderlessWindowFromContentRect()
		{
			AppHost.errors.Clear();
			// A style mask of 0 gives a borderless form, and its content view has the rectangle's
			// size. The window is registered with the application before it is shown.
			NSWindow window = new NSWindow().initWithContentRect(new NSRect(10, 20, 200, 100), 0, NSBackingStoreType.NSBackingStoreBuffered, false);
			Assert.Equal(FormBorderStyle.None, window.winForm.FormBorderStyle);
			Assert.Equal(new NSSize(200, 100), window.contentView().frame().size);
			Assert.True(NSApplication.NSApp.windows().winArray.Contains(window));
			window.show();
			Assert.True(window.isVisible());
			Assert.Equal(new NSRect(10, 20, 200, 100), window.frame());
			// Closing the form directly also marks the window closed.
			window.winForm.Close();
			Assert.True(window.isWindowClosed);
			Assert.Empty(AppHost.errors);
		}
	}
}

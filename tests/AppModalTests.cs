/*
 * Tests modal runs, sheets, NSTimer, cursors and screens. A modal run blocks the caller, so the
 * action that ends it is scheduled beforehand with Later, a one-shot 0.1 s timer that fires inside
 * the modal loop. Ticker counts timer calls and records what a sheet's end callback receives.
 */
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppModalTests
	{
		class Ticker : NSObject
		{
			public int ticks;
			public System.Action then;
			/// <summary>
			/// Counts the call, then runs the optional action.
			/// </summary>
			public void tick(NSTimer timer) { ticks++; if (then != null) then(); }
			public NSWindow sheet;
			public int code;
			public object context;
			public void sheetDidEnd_returnCode_contextInfo(NSWindow sheet, int code, object context)
			{
				this.sheet = sheet; this.code = code; this.context = context;
			}
		}

		/// <summary>
		/// Schedules the action once after 0.1 s on the run loop, so it can end a modal run or
		/// sheet that is already blocking.
		/// </summary>
		static void Later(System.Action action)
		{
			NSTimer.scheduledTimerWithTimeInterval(0.1, new Ticker { then = action }, new SEL("tick:"), null, false);
		}

		[Fact]
		public void ModalWindowsAndSheetsEndWithTheirCodes()
		{
			NSWindowController modal = AppHost.Load(new NSWindowController());
			Later(() => NSApplication.NSApp.stopModal(modal));
			// stopModal makes runModalForWindow return -1000 and hides the window; abortModal
			// makes it return -1001.
			Assert.Equal(-1000, NSApplication.NSApp.runModalForWindow(modal.window()));
			Assert.False(modal.window().isVisible());

			modal = AppHost.Load(new NSWindowController());
			Later(() => NSApplication.NSApp.abortModal(modal));
			Assert.Equal(-1001, NSApplication.NSApp.runModalForWindow(modal.window()));

			NSWindow docWindow = AppHost.Window(new NSWindowController());
			NSWindow sheet = AppHost.Load(new NSWindowController()).window();
			Ticker del = new Ticker();
			Later(() => NSApplication.NSApp.endSheet(sheet, 7));
			// beginSheet returns once the sheet has ended. The delegate then has the sheet, the
			// code 7 and the context; the sheet's form carries the document window's controller;
			// and the document window is enabled again.
			NSApplication.NSApp.beginSheet(sheet, docWindow, del, new SEL("sheetDidEnd:returnCode:contextInfo:"), "context");
			Assert.Same(sheet, del.sheet);
			Assert.Equal(7, del.code);
			Assert.Equal("context", del.context);
			Assert.Same(docWindow.windowController(), ((AppForm)sheet.winForm).controller);
			Assert.False(sheet.isVisible());
			Assert.True(docWindow.winForm.Enabled);
			Assert.Empty(AppHost.errors);
		}

		[Fact]
		public void TimersCursorsAndScreens()
		{
			Ticker ticker = new Ticker(), once = new Ticker();
			NSTimer timer = NSTimer.scheduledTimerWithTimeInterval(0.02, ticker, new SEL("tick:"), null, true);
			NSTimer.scheduledTimerWithTimeInterval(0.02, once, new SEL("tick:"), null, false);
			// Waits until the repeating timer has fired at least three times; the non-repeating
			// one fires exactly once.
			Assert.True(TestHost.Pump(() => ticker.ticks >= 3));
			timer.invalidate();
			int ticks = ticker.ticks;
			// Pumps for a fixed 200 ms with a condition that never holds, to show that the
			// invalidated timer fires no more.
			TestHost.Pump(() => false, 200);
			Assert.Equal(ticks, ticker.ticks);
			Assert.Equal(1, once.ticks);
			NSException caught = null; // a timer's method runs in the run loop, which hands on its exception
			Methods_NS.NSSetUncaughtExceptionHandler(e => caught = e);
			Later(() => NSException.raise("Timer", "failed"));
			Assert.True(TestHost.Pump(() => caught != null));
			// Removes the handler again so later tests do not use it.
			Methods_NS.NSSetUncaughtExceptionHandler(null);

			NSWindow window = AppHost.Window(new NSWindowController());
			NSCursor hand = new NSCursor().initWithImage(new NSImage(new NSImageRep(Cursors.Hand)));
			// Setting a cursor makes it current and applies it to the key window's form.
			hand.set();
			Assert.Same(hand, NSCursor.currentCursor());
			Assert.Equal(Cursors.Hand, window.winForm.Cursor);
			NSCursor.arrowCursor().set();
			Assert.Equal(Cursors.Default, window.winForm.Cursor);
			// An image made from a plain bitmap cannot become a cursor.
			Assert.ThrowsAny<System.Exception>(() => new NSCursor().initWithImage(new NSImage(new NSImageRep(new System.Drawing.Bitmap(4, 4)))));

			// The main screen's visible frame equals the primary screen's working area.
			Assert.Equal(new NSRect(Screen.PrimaryScreen.WorkingArea), NSScreen.mainScreen().visibleFrame());
			Assert.Equal(Screen.AllScreens.Length, NSScreen.screens().count());
		}
	}
}

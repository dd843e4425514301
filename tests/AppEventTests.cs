/*
 * Sends real mouse and key input through the X server and checks which responder methods receive
 * it and with which event types. Pad logs every mouse call and the filtered key-downs, and can
 * track a drag itself by pulling events from the run loop. Controller logs the key-ups passed on
 * to it. Lines reads a log and empties it between steps.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppEventTests
	{
		class PadControl : Control
		{
			/// <summary>
			/// Selectable, so the control can take focus and receive key events.
			/// </summary>
			public PadControl() { SetStyle(ControlStyles.Selectable, true); }
		}

		class Pad : NSView
		{
			public ArrayList log = new ArrayList();
			public bool track;
			public Pad(NSWindow window) : base(new PadControl(), window) { }
			/// <summary>
			/// Records the method name and event type, and keeps the event for the location check.
			/// </summary>
			void Note(string name, NSEvent e) { log.Add(name + " " + e.type()); last = e; }
			public NSEvent last;
			public override void mouseDown(NSEvent e)
			{
				Note("mouseDown", e);
				// The mask admits only left-button up and left-drag events.
				int mask = (int)(NSEvent.NSEventMaskFromType(NSEventType.NSLeftMouseUp) | NSEvent.NSEventMaskFromType(NSEventType.NSLeftMouseDragged));
				// While tracking, mouseDown pulls the following events itself until the button
				// goes up, so they are logged as "tracked" and never reach mouseDragged or
				// mouseUp.
				while (track && e.type() != NSEventType.NSLeftMouseUp)
					Note("tracked", e = NSApplication.NSApp.nextEventMatchingMask(mask, NSDate.distantFuture(), Constants_NS.NSEventTrackingRunLoopMode, true));
			}
			public override void mouseUp(NSEvent e) { Note("mouseUp", e); }
			public override void mouseDragged(NSEvent e) { Note("mouseDragged", e); }
			public override void rightMouseDown(NSEvent e) { Note("rightMouseDown", e); }
			public override void rightMouseUp(NSEvent e) { Note("rightMouseUp", e); }
			public override void rightMouseDragged(NSEvent e) { Note("rightMouseDragged", e); }
			/// <summary>
			/// Logs the characters without modifiers and only the shift and alternate bits of the
			/// flags; keyUp is not overridden, so key-ups go on to the controller.
			/// </summary>
			public override void keyDown(NSEvent e) { if (e.keyCode() > 0x20) Note("keyDown " + (string)e.charactersIgnoringModifiers() + " " + (e.modifierFlags() & (Constants_NS.NSShiftKeyMask | Constants_NS.NSAlternateKeyMask)), e); }
		}

		class Controller : NSWindowController
		{
			public ArrayList log = new ArrayList();
			public override void keyUp(NSEvent e) { log.Add(e.type() + " " + e.keyCode()); }
		}

		/// <summary>
		/// Joins the log with newlines and clears it, so each step's assertion sees only its own
		/// events.
		/// </summary>
		static string Lines(ArrayList log) { string s = string.Join("\n", (string[])log.ToArray(typeof(string))); log.Clear(); return s; }

		[Fact]
		public void InputReachesRespondersThroughTheRunLoop()
		{
			Controller controller = new Controller();
			NSWindow window = AppHost.Window(controller);
			window.winForm.SetBounds(30, 30, 300, 200);
			Pad pad = new Pad(window);
			pad.winControl.SetBounds(0, 0, 200, 100);
			window.setContentView(pad);
			window.addSubView(pad);
			// Waits up to 1000 ms until the control is visible and has a handle, which
			// PointToScreen needs.
			TestHost.Pump(() => pad.winControl.Visible && pad.winControl.IsHandleCreated, 1000);
			Point p = pad.winControl.PointToScreen(new Point(50, 40));
			string at = p.X + " " + p.Y, by = (p.X + 20) + " " + (p.Y + 10);

			TestHost.Xdo("mousemove " + at + " mousedown 1 mousemove " + by + " mouseup 1");
			TestHost.Pump(() => pad.log.Count == 3);
			Assert.Equal("mouseDown NSLeftMouseDown\nmouseDragged NSLeftMouseDragged\nmouseUp NSLeftMouseUp", Lines(pad.log));
			// The drag ends 20 right and 10 down from (50, 40). In bottom-left window coordinates
			// that gives x 70 and y equal to the client height minus 50.
			Assert.Equal(new NSPoint(70, window.winForm.ClientSize.Height - 50), pad.last.locationInWindow());
			Assert.Same(pad, window.firstResponder());

			TestHost.Xdo("mousemove " + at + " mousedown 3 mousemove " + by + " mouseup 3");
			TestHost.Pump(() => pad.log.Count == 3);
			Assert.Equal("rightMouseDown NSRightMouseDown\nrightMouseDragged NSRightMouseDragged\nrightMouseUp NSRightMouseUp", Lines(pad.log));

			pad.track = true; // paced as a hand moves, so each event comes on its own
			// The pauses make each event arrive separately, so the tracking loop picks up the drag
			// and the button-up one at a time.
			TestHost.Xdo("mousemove " + at + " mousedown 1 sleep 0.2 mousemove " + by + " sleep 0.2 mouseup 1");
			TestHost.Pump(() => pad.log.Count == 3);
			Assert.Equal("mouseDown NSLeftMouseDown\ntracked NSLeftMouseDragged\ntracked NSLeftMouseUp", Lines(pad.log));

			// Shift is read from the X server when the key is handled, so it stays held until then.
			TestHost.Xdo("windowfocus " + window.winForm.Handle + " keydown shift sleep 0.2 key a sleep 0.2 keyup shift keydown alt key b keyup alt");
			TestHost.Pump(() => pad.log.Count == 2);
			// Shift gives "A" with only the shift mask set, and alt gives "B" with only the
			// alternate mask set.
			Assert.Equal("keyDown A " + Constants_NS.NSShiftKeyMask + " NSKeyDown\nkeyDown B " + Constants_NS.NSAlternateKeyMask + " NSKeyDown", Lines(pad.log));
			Assert.Single(controller.log.ToArray(), "NSKeyUp 65"); // passed on by the pad, once
			Assert.Empty(AppHost.errors);
		}
	}
}

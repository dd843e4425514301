/*
 * Performs a real file drag across the screen. A source view starts a file drag when pressed, and
 * a target view registered for file names records the drag info it receives when the drag
 * concludes. Pointer input comes from the external xdotool program on a worker thread, while the
 * test thread pumps Windows Forms messages because the drag and its events run on the UI thread.
 * Flags that one thread sets and the other polls are volatile.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class DragTests
	{
		public class FileSource : NSView
		{
			public volatile bool dragging;
			public override void mouseDown(NSEvent theEvent)
			{
				dragging = true;
				dragFile((NSString)"/tmp/dragged.txt", frame(), true, theEvent);
			}
		}

		public class DropTarget : NSView
		{
			public volatile bool over;
			public NSDraggingInfo concluded;
			public void concludeDragOperation(NSDraggingInfo sender) { concluded = sender; }
		}

		/// <summary>
		/// Runs one xdotool command and waits for it to finish, so each pointer step completes
		/// before the next one starts.
		/// </summary>
		static void Xdotool(string args) { Process.Start("xdotool", args).WaitForExit(); }

		[Fact]
		public void DraggingAFileOntoARegisteredViewConcludesWithTheFileAndPlace()
		{
			NSWindow window = TestHost.NewWindow();
			window.winForm.SetBounds(0, 0, 400, 300);
			// A host's window has its menu, which lies in the window's frame, like a window manager's title bar.
			window.winForm.Menu = new MainMenu();
			window.winForm.Menu.MenuItems.Add("&File");
			NSView content = new NSView();
			content.winControl.Dock = DockStyle.Fill;
			window.setContentView(content);
			FileSource source = new FileSource();
			content.addSubview(source);
			source.setFrame(Methods_NS.NSMakeRect(10, 10, 100, 100));
			DropTarget target = new DropTarget();
			content.addSubview(target);
			target.setFrame(Methods_NS.NSMakeRect(200, 50, 150, 150));
			target.registerForDraggedTypes(new NSArray((NSObject)Constants_NS.NSFilenamesPboardType));
			target.winControl.DragOver += delegate { target.over = true; };
			// Lets the layout settle so that the screen points below match where the views are
			// actually shown.
			Application.DoEvents();
			Point from = source.winControl.PointToScreen(new Point(50, 50));
			Point to = target.winControl.PointToScreen(new Point(30, 40));

			// The user presses on the source, moves onto the target and lets go there.
			Thread user = new Thread(() => {
				Xdotool("mousemove " + from.X + " " + from.Y + " mousedown 1");
				// Waits up to 10 s (200 × 50 ms) for the source to start dragging before moving
				// the pointer.
				for (int i = 0; i < 200 && !source.dragging; i++) Thread.Sleep(50);
				for (int i = 0; i < 200 && !target.over; i++) {
					// Alternating by one pixel keeps producing motion, which drag-over depends on,
					// until the target reports it.
					Xdotool("mousemove " + (to.X + i % 2) + " " + to.Y);
					Thread.Sleep(50);
				}
				Xdotool("mouseup 1");
			});
			user.Start();
			Stopwatch wait = Stopwatch.StartNew();
			while (target.concluded == null && wait.ElapsedMilliseconds < 30000) Application.DoEvents();
			user.Join();

			Assert.NotNull(target.concluded);
			// After the drop, the application's own key state no longer records the left button as
			// held.
			Assert.False(NSApplication.NSApp.currentKeyState.leftMouseIsDown);
			NSArray files = (NSArray)target.concluded.draggingPasteboard().propertyListForType(Constants_NS.NSFilenamesPboardType);
			Assert.Equal("/tmp/dragged.txt", (string)(NSString)files.objectAtIndex(0));
			NSPoint at = target.concluded.draggingLocation();
			Assert.Equal(30f, at.x, 0);
			// The native point (30, 40) is measured from the target's top left; in its 150-high,
			// bottom-left frame, y becomes 150 − 40 = 110.
			Assert.Equal(150f - 40f, at.y, 0);
			window.winForm.Close();
		}
	}
}

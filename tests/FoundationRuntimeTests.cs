/*
 * Exercises the runtime side of the NextStep layer: notifications, undo managers, user defaults
 * saved to an ini file, archiving, the file manager, exception routing, geometry and a number
 * formatter on a WinForms text box. Several tests share process-wide objects: the default
 * notification center, the standard user defaults, the default file manager and the
 * uncaught-exception handler. Each test that registers an observer, writes a file or installs a
 * handler therefore undoes it in a finally block. Send delivers a selector through
 * NSApplication.NSApp.ProcessWindowsEvent, which is how the undo and exception tests make calls
 * that each run as their own event. The nested Listener, Model, Handler and KeyBox classes are
 * fixtures for these tests.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class FoundationRuntimeTests
	{
		/// <summary>
		/// Records each notification it hears as "name/object/info", where info is the userInfo
		/// value under key "k". Concatenating a null gives an empty string, so "TestNote/one/"
		/// means the notification carried no info.
		/// </summary>
		class Listener : NSObject
		{
			public ArrayList heard = new ArrayList();
			public void hear(NSNotification n)
			{
				// Notifications posted without a dictionary have a null userInfo, so it is checked
				// before the lookup.
				NSObject info = n.userInfo() == null ? null : n.userInfo().objectForKey((NSString)"k");
				heard.Add(n.name() + "/" + n.object_() + "/" + info);
			}
		}

		/// <summary>A document-like model whose edits register their own undo.</summary>
		class Model : NSObject
		{
			/// <summary>
			/// Each setter registers its undo before it assigns, so the registration captures the
			/// old value. Undoing replays the same setter, which registers again while the undo
			/// runs, and the test below expects redo to bring the new values back.
			/// </summary>
			public NSUndoManager undoManager = new NSUndoManager();
			public int value;
			public string name = "";
			/// <summary>
			/// Uses the short form, which passes only the target and the old value.
			/// </summary>
			public void setValue(int v) { undoManager.prepareWithInvocationTarget(this, value); value = v; }
			/// <summary>
			/// Uses the manual form, which names the "setName:" selector and passes the old name as
			/// an NSString.
			/// </summary>
			public void setName(NSString aName) { undoManager.prepareWithInvocationTarget_Manual(this, new SEL("setName:"), (NSString)name); name = aName; }
			/// <summary>
			/// One edit registers two steps, the value and the name, under the action name
			/// "Typing". The test shows that a single undo reverts both. The value goes up by one
			/// on each edit, so it counts the edits that are still applied.
			/// </summary>
			public void edit(NSString aName) { setValue(value + 1); setName(aName); undoManager.setActionName("Typing"); }
			public void undo() { undoManager.undo(); }
			public void redo() { undoManager.redo(); }
			public void forget() { undoManager.removeAllActions(); }
			/// <summary>
			/// The raised exception prints as "Failure: the callback failed", which the exception
			/// test compares against.
			/// </summary>
			public void fail() { NSException.raise("Failure", "the callback failed"); }
		}

		class Handler : NSObject
		{
			public NSDictionary error;
			/// <summary>
			/// Keeps the error dictionary for inspection and returns false, so the file manager is
			/// told not to go on after the failure.
			/// </summary>
			public bool fileManager_shouldProceedAfterError(NSFileManager manager, NSDictionary errorInfo) { error = errorInfo; return false; }
		}

		/// <summary>
		/// Routes the call through the application's event dispatch instead of calling the method
		/// directly. Undo grouping and uncaught-exception routing are tested along this path.
		/// </summary>
		static void Send(NSObject target, string selector, params object[] args)
		{
			NSApplication.NSApp.ProcessWindowsEvent(target, new SEL(selector), args);
		}

		[Fact]
		public void DatesCompareAndFormat()
		{
			// 86400 + 3600 seconds is one day and one hour after the epoch, which gives 1970-01-02
			// 01:00.
			NSDate day = NSDate.dateWithTimeIntervalSince1970(86400 + 3600);
			Assert.Equal("1970-01-02 01:00", (string)day.descriptionWithCalendarFormat("yyyy-MM-dd HH:mm", null, null));
			Assert.Equal(NSComparisonResult.NSOrderedAscending, NSDate.distantPast().compare(day));
			Assert.Equal(NSComparisonResult.NSOrderedDescending, NSDate.distantFuture().compare(NSDate.date()));
			// 90000 is the same 86400 + 3600, so the two dates compare as the same.
			Assert.Equal(NSComparisonResult.NSOrderedSame, day.compare(NSDate.dateWithTimeIntervalSince1970(90000)));
			// The cast to DateTime only has to land within a minute of the local clock.
			Assert.True(Math.Abs((DateTime.Now - (DateTime)NSDate.date()).TotalSeconds) < 60);
			Assert.Equal("2020/05/06", new NSCalendarDate(new DateTime(2020, 5, 6)).descriptionWithCalendarFormat("yyyy/MM/dd"));
		}

		[Fact]
		public void NotificationsReachTheMatchingObservers()
		{
			// This is the shared default center, so both observers are removed before the test
			// ends.
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			Listener any = new Listener(), fromOne = new Listener();
			NSObject one = (NSString)"one", two = (NSString)"two";
			// A null object means any poster matches, while fromOne only hears notifications whose
			// object is "one".
			center.addObserver(any, new NotificationEvent(any.hear), "TestNote", null);
			center.addObserver(fromOne, new NotificationEvent(fromOne.hear), "TestNote", one);
			// The object comes before its key, and the trailing null ends the list. The first post
			// comes from "two", so only "any" hears it, and it carries the info.
			center.postNotificationName("TestNote", two, new NSDictionary().initWithObjectsAndKeys((NSString)"info", (NSString)"k", null));
			center.postNotificationName("TestNote", one);
			// A different name reaches neither observer.
			center.postNotificationName("OtherNote", one);
			// After this call only fromOne still hears "TestNote" from "one". The narrower removal
			// on the later line then silences fromOne as well.
			center.removeObserver(any);
			center.postNotificationName("TestNote", one);
			center.removeObserver(fromOne, "TestNote", one);
			center.postNotificationName("TestNote", one);
			Assert.Equal(new object[] { "TestNote/two/info", "TestNote/one/" }, any.heard.ToArray());
			Assert.Equal(new object[] { "TestNote/one/", "TestNote/one/" }, fromOne.heard.ToArray());
		}

		[Fact]
		public void UndoGroupsFollowTheRunLoop()
		{
			NSWindow window = TestHost.NewWindow();
			// The window takes first responder before any events are sent to the model.
			window.makeFirstResponder(window);
			Model model = new Model();
			NSUndoManager manager = model.undoManager;
			Listener listener = new Listener();
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			// Observes will-close, did-undo and did-redo, but only when they come from this
			// model's manager.
			foreach (string note in new string[] { Constants_NS.NSUndoManagerWillCloseUndoGroupNotification,
				Constants_NS.NSUndoManagerDidUndoChangeNotification, Constants_NS.NSUndoManagerDidRedoChangeNotification })
				center.addObserver(listener, new NotificationEvent(listener.hear), note, manager);
			try
			{
				Assert.False(manager.canUndo());
				// Each Send is its own event, so each edit forms its own undo group. That is why
				// two undos are needed to return to 0.
				Send(model, "edit:", (NSString)"first");
				Send(model, "edit:", (NSString)"second");
				Assert.Equal(2, model.value);
				Assert.True(manager.canUndo());
				Assert.False(manager.canRedo());
				// The title is the "&Undo" access-key prefix followed by the action name.
				Assert.Equal("&Undo Typing", (string)manager.undoMenuItemTitle());

				Send(model, "undo");
				Assert.Equal(1, model.value);
				Assert.Equal("first", model.name);
				Assert.True(manager.canRedo());
				Assert.Equal("&Redo Typing", (string)manager.redoMenuItemTitle());
				Send(model, "undo");
				Assert.Equal(0, model.value);
				Assert.Equal("", model.name);
				Assert.False(manager.canUndo());

				Send(model, "redo");
				Send(model, "redo");
				Assert.Equal(2, model.value);
				Assert.Equal("second", model.name);
				Assert.False(manager.canRedo());
				// The two edits closed two groups, followed by two undos and two redos. Each
				// notification text is reduced to one tag, keeping that order.
				Assert.Equal(new string[] { "Close", "Close", "Undo", "Undo", "Redo", "Redo" },
					Array.ConvertAll(listener.heard.ToArray(), h => ((string)h).Contains("WillClose") ? "Close" : ((string)h).Contains("DidUndo") ? "Undo" : "Redo"));

				// A new edit made after an undo empties the redo list.
				Send(model, "undo");
				Send(model, "edit:", (NSString)"third");
				Assert.False(manager.canRedo());
				Send(model, "forget");
				Assert.False(manager.canUndo());
				// With nothing left to undo, the title falls back to "&Undo" with no action name.
				Assert.Equal("&Undo", (string)manager.undoMenuItemTitle());

				// and between passes
				Send(model, "edit:", (NSString)"fourth");
				Send(model, "undo");
				// forget and edit are called directly rather than through Send, so they run
				// outside any event. The checks show that clearing works there and that a direct
				// edit still applies.
				model.forget();
				Assert.False(manager.canUndo());
				Assert.False(manager.canRedo());
				model.edit("fifth");
				Assert.Equal("fifth", model.name);
			}
			finally
			{
				// The default center outlives the test, so the listener is removed to keep later
				// posts from reaching it.
				center.removeObserver(listener);
				window.close();
			}
		}

		[Fact]
		public void UserDefaultsPersistInTheProgramFolder()
		{
			// The defaults file sits in the program folder and is named after the current user, so
			// it is deleted in the finally block.
			string file = ExtraMethods.GetAppFolder() + "/" + Environment.UserName + "_preferences.ini";
			NSUserDefaults defaults = NSUserDefaults.standardUserDefaults();
			try
			{
				defaults.registerDefaults(new NSDictionary().initWithObjectsAndKeys(NSNumber.numberWithBool(true), (NSString)"test.flag",
					NSNumber.numberWithInt(3), (NSString)"test.count", NSNumber.numberWithFloat(0.5f), (NSString)"test.ratio", null));
				Assert.True(defaults.boolForKey("test.flag"));
				// An integer default also reads back as a string, here "3".
				Assert.Equal("3", (string)defaults.stringForKey("test.count"));
				Assert.Equal(3, defaults.integerForKey("test.count"));
				Assert.Equal(0.5f, defaults.floatForKey("test.ratio"));
				defaults.setBool(false, "test.flag");
				defaults.setInteger(42, "test.count");
				defaults.setFloat(1.5f, "test.ratio");
				defaults.setObject((NSString)"hello; there", "test.text");
				defaults.setObject((NSString)"gone", "test.removed");
				defaults.removeObjectForKey("test.removed");
				// Values that were set win over registered defaults, so registering 9 again leaves
				// 42 in place.
				defaults.registerDefaults(new NSDictionary().initWithObjectsAndKeys(NSNumber.numberWithInt(9), (NSString)"test.count", null));
				Assert.Equal(42, defaults.integerForKey("test.count"));
				Assert.Null(defaults.objectForKey("test.removed"));
				// A key with no value at all reads as false.
				Assert.False(defaults.boolForKey("test.missing"));

				Assert.True(defaults.synchronize());
				Assert.True(File.Exists(file));
				// A fresh instance reads the file written by synchronize. The semicolon in "hello;
				// there" survives, and the removed key is not stored.
				NSUserDefaults reread = new NSUserDefaults();
				Assert.False(reread.boolForKey("test.flag"));
				Assert.Equal(42, reread.integerForKey("test.count"));
				Assert.Equal(1.5f, reread.floatForKey("test.ratio"));
				Assert.Equal("hello; there", (string)reread.stringForKey("test.text"));
				Assert.Null(reread.objectForKey("test.removed"));

				// Removing the domain deletes the file, and a later synchronize does not write it
				// back.
				defaults.removePersistentDomainForName("test");
				Assert.False(File.Exists(file));
				defaults.synchronize();
				Assert.False(File.Exists(file));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void ArchivesRoundTrip()
		{
			// The quotes and the semicolon in the string must survive the archive round trip.
			NSData archived = NSArchiver.archivedDataWithRootObject((NSString)"some \"text\"; here");
			Assert.Equal("some \"text\"; here", (string)NSUnarchiver.unarchiveObjectWithData(archived));
			// Lengths 0 to 4 cover each padding case of Base64, and 10 and 100 cover longer runs.
			// The encoding must match Convert.ToBase64String exactly.
			foreach (int length in new int[] { 0, 1, 2, 3, 4, 10, 100 })
			{
				byte[] bytes = new byte[length];
				// i * 37 is cut to its low byte, so the values vary across the whole byte range.
				for (int i = 0; i < length; i++) bytes[i] = (byte)(i * 37);
				string text = NSArchiver.EncodeToString(bytes);
				Assert.Equal(Convert.ToBase64String(bytes), text);
				Assert.Equal(bytes, NSUnarchiver.DecodeFromString(text));
			}
			// Line breaks of either kind between groups are skipped when decoding.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, NSUnarchiver.DecodeFromString("AQID\nBAUG\r\nBwgJ"));
		}

		[Fact]
		public void FileManagerCopiesListsAndRemoves()
		{
			NSFileManager manager = NSFileManager.defaultManager();
			// A fresh folder under the temp path keeps runs apart, and the finally block deletes
			// it with everything inside.
			string root = Path.Combine(Path.GetTempPath(), "nsfm-" + Guid.NewGuid().ToString("N"));
			try
			{
				// Creates the missing "folder" parent along with "inner".
				Assert.True(manager.createDirectoryAtPath(root + "/folder/inner", null));
				File.WriteAllText(root + "/a.txt", "x");
				File.WriteAllText(root + "/folder/inner/deep.txt", "y");
				Assert.True(manager.copyPath(root + "/a.txt", root + "/b.txt", null));
				// Copying a folder copies its whole tree, as the deep file under "copy" shows.
				Assert.True(manager.copyPath(root + "/folder", root + "/copy", null));
				Assert.Equal("y", File.ReadAllText(root + "/copy/inner/deep.txt"));
				// The names come back sorted alphabetically and joined with commas.
				Assert.Equal("a.txt,b.txt,copy,folder", (string)manager.directoryContentsAtPath(root).componentsJoinedByString(","));
				// isDirectory starts as true, so the false result for b.txt shows that the call
				// overwrote it.
				bool isDirectory = true;
				Assert.True(manager.fileExistsAtPath(root + "/b.txt", ref isDirectory));
				Assert.False(isDirectory);
				Assert.True(manager.fileExistsAtPath(root + "/copy", ref isDirectory));
				Assert.True(isDirectory);
				Assert.True(manager.fileExistsAtPath(root + "/copy"));
				Assert.True(manager.fileExistsAtPath(root + "/b.txt"));
				Assert.False(manager.fileExistsAtPath(root + "/none"));
				Assert.False(manager.fileExistsAtPath(root + "/none", ref isDirectory));
				Assert.True(manager.removeFileAtPath(root + "/copy", null));
				Assert.True(manager.removeFileAtPath(root + "/b.txt", null));
				Assert.Equal("a.txt,folder", (string)manager.directoryContentsAtPath(root).componentsJoinedByString(","));
				// A missing folder yields an empty array rather than null.
				Assert.Equal(0, manager.directoryContentsAtPath(root + "/none").count());
			}
			finally { Directory.Delete(root, true); }
		}

		[Fact]
		public void FailingFileCallsReachTheHandler()
		{
			NSFileManager manager = NSFileManager.defaultManager();
			// The random name contains "missing", so the message check passes whenever the message
			// includes the path.
			string missing = Path.Combine(Path.GetTempPath(), "nsfm-missing-" + Guid.NewGuid().ToString("N"));
			Handler handler = new Handler();
			Assert.False(manager.copyPath(missing, missing + ".copy", handler));
			Assert.Contains("missing", handler.error.objectForKey((NSString)"message").ToString());
			// Clearing the field makes sure the second check sees only the error from the removal.
			handler.error = null;
			Assert.False(manager.removeFileAtPath(missing, handler));
			Assert.Contains("missing", handler.error.objectForKey((NSString)"message").ToString());
		}

		[Fact]
		public void RunLoopExceptionsReachTheUncaughtHandler()
		{
			NSException caught = null;
			// While a handler is installed, an exception raised inside dispatched events goes to
			// it and is not thrown.
			Methods_NS.NSSetUncaughtExceptionHandler(e => caught = e);
			try
			{
				Send(new Model(), "fail");
				Assert.Equal("Failure: the callback failed", caught.ToString());
				NSException made = NSException.exceptionWithName("Name", "Reason", null);
				Assert.Equal("Name: Reason", made.ToString());
				// A direct call does not pass through event dispatch, so the exception is thrown
				// to the caller.
				Assert.Equal("Failure: the callback failed", Assert.Throws<NSException>(() => new Model().call(new SEL("fail"))).ToString());
				Assert.Equal("Model", (string)Methods_NS.NSStringFromClass(new Model()));
				Assert.Equal("NSMutableArray", (string)Methods_NS.NSStringFromClass(typeof(NSMutableArray)));
			}
			finally { Methods_NS.NSSetUncaughtExceptionHandler(null); }
			// With the handler cleared, the same dispatched call throws.
			Assert.Throws<NSException>(() => Send(new Model(), "fail"));
		}

		[Fact]
		public void GeometryHelpers()
		{
			NSRect a = Methods_NS.NSMakeRect(0, 0, 10, 10), b = Methods_NS.NSMakeRect(5, 5, 10, 10);
			// b spans 5 to 15 on both axes, so its middle is 10 and its size is 10.
			Assert.Equal(new double[] { 5, 15, 5, 15, 10, 10, 10, 10 }, new double[] { Methods_NS.NSMinX(b), Methods_NS.NSMaxX(b),
				Methods_NS.NSMinY(b), Methods_NS.NSMaxY(b), Methods_NS.NSMidX(b), Methods_NS.NSMidY(b), Methods_NS.NSWidth(b), Methods_NS.NSHeight(b) });
			Assert.Equal(new NSPoint(1, 2), Methods_NS.NSMakePoint(1, 2));
			Assert.Equal(new NSSize(3, 4), Methods_NS.NSMakeSize(3, 4));
			Assert.Equal(4, Methods_NS.NSMakeRange(3, 4).length);
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(0, 0, 15, 15), Methods_NS.NSUnionRect(a, b)));
			// The zero-width rectangle counts as empty and leaves the union equal to a.
			Assert.True(Methods_NS.NSEqualRects(a, Methods_NS.NSUnionRect(a, Methods_NS.NSMakeRect(50, 50, 0, 3))));
			Assert.True(Methods_NS.NSEqualRects(b, Methods_NS.NSUnionRect(Methods_NS.NSMakeRect(0, 0, 0, 0), b)));
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(5, 5, 5, 5), Methods_NS.NSIntersectionRect(a, b)));
			// Rectangles that only share the edge at x = 10 have an empty intersection.
			Assert.True(Methods_NS.NSIsEmptyRect(Methods_NS.NSIntersectionRect(a, Methods_NS.NSMakeRect(10, 0, 5, 5))));
			Assert.True(Methods_NS.NSIntersectsRect(a, b));
			Assert.False(Methods_NS.NSIntersectsRect(a, Methods_NS.NSMakeRect(20, 20, 1, 1)));
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(1, 2, 8, 6), Methods_NS.NSInsetRect(a, 1, 2)));
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(1, 2, 10, 10), Methods_NS.NSOffsetRect(a, 1, 2)));
			NSRect slice, rest;
			// A 3-wide slice is cut from the left of a 10 x 4 rectangle, leaving the 7-wide rest
			// that starts at x = 3.
			Methods_NS.NSDivideRect(Methods_NS.NSMakeRect(0, 0, 10, 4), out slice, out rest, 3, NSRectEdge.NSMinXEdge);
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(0, 0, 3, 4), slice) && Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(3, 0, 7, 4), rest));
			// Cutting 3 from the MaxY edge keeps the slice at y 1 to 4 and leaves the rest at y 0
			// to 1.
			Methods_NS.NSDivideRect(Methods_NS.NSMakeRect(0, 0, 10, 4), out slice, out rest, 3, NSRectEdge.NSMaxYEdge);
			Assert.True(Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(0, 1, 10, 3), slice) && Methods_NS.NSEqualRects(Methods_NS.NSMakeRect(0, 0, 10, 1), rest));
			// A zero-width source yields two empty rectangles.
			Methods_NS.NSDivideRect(Methods_NS.NSMakeRect(0, 0, 0, 4), out slice, out rest, 3, NSRectEdge.NSMinXEdge);
			Assert.True(Methods_NS.NSIsEmptyRect(slice) && Methods_NS.NSIsEmptyRect(rest));
			// The edge at y = 10 counts as inside, but the edge at x = 10 does not.
			Assert.True(Methods_NS.NSPointInRect(Methods_NS.NSMakePoint(0, 10), a));
			Assert.False(Methods_NS.NSPointInRect(Methods_NS.NSMakePoint(10, 5), a));
			// The point (0, 0) counts as inside only when the flipped flag is true.
			Assert.True(Methods_NS.NSMouseInRect(Methods_NS.NSMakePoint(0, 0), a, true));
			Assert.False(Methods_NS.NSMouseInRect(Methods_NS.NSMakePoint(0, 0), a, false));
			Assert.False(Methods_NS.NSEqualRects(a, b));
			Assert.False(Methods_NS.NSIsEmptyRect(a));
		}

		/// <summary>
		/// Exposes the protected OnKeyPress so the test can fake pressing Enter.
		/// </summary>
		class KeyBox : TextBox
		{
			public void Press(char key) { OnKeyPress(new KeyPressEventArgs(key)); }
		}

		[Fact]
		public void ANumberFormatterOnATextFieldClampsAndFormats()
		{
			NSWindow window = TestHost.NewWindow();
			try
			{
				KeyBox box = new KeyBox();
				window.winForm.Controls.Add(box);
				NSTextField field = new NSTextField(box, window);
				NSNumberFormatter formatter = new NSNumberFormatter();
				formatter.minimum = 0;
				formatter.maximum = 100;
				formatter.positiveFormat = "0.00";
				field.cell().setFormatter(formatter);
				// Processes pending window messages before the first key is pressed.
				Application.DoEvents();
				// 150 is clamped to 100. "abc" cannot be parsed and leaves 100.00 in place. -5 is
				// clamped to 0, and 42.5 is written with two decimals.
				foreach (string[] typed in new string[][] { new[] { "150", "100.00" }, new[] { "abc", "100.00" }, new[] { "-5", "0.00" }, new[] { "42.5", "42.50" } })
				{
					box.Text = typed[0];
					box.Press('\r');
					Assert.Equal(typed[1], box.Text);
				}
				// With the format "0", 7.9 becomes 7, which shows the value is truncated and not
				// rounded.
				formatter.positiveFormat = "0";
				box.Text = "7.9";
				box.Press('\r');
				Assert.Equal("7", box.Text);
			}
			finally { window.close(); }
		}
	}
}

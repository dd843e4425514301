/*
 * Tests the document architecture from start to finish. A Note document keeps its contents in a
 * string, loads and saves that string as its data, and registers undo for setText:. A Notes
 * controller opens a file by building a Note and its window controllers. The tests open temp files
 * and send actions through NSApplication's event path. Modal panels are answered by AppHost.Answer
 * timers, which must start before the action that blocks on the panel. The tests then check the
 * text, the file contents, the window title's " *" marker and the recent-documents menu.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppDocumentTests
	{
		/// <summary>
		/// Document whose content is the text field. Its nib name starts with "App", so AppHost's
		/// factory builds an AppForm for its window.
		/// </summary>
		class Note : NSDocument
		{
			public string text = "";
			public override NSString windowNibName() { return "AppNote"; }
			/// <summary>
			/// Loading takes the data's string form as the text and always reports success.
			/// </summary>
			public override bool loadDataRepresentation(NSData data, NSString type) { text = data.ToString(); return true; }
			public override NSData dataRepresentationOfType(NSString type) { return new NSData(text); }
			public void setText(NSString value)
			{
				// Registers setText: with the old text before overwriting it, so undo restores the
				// previous value; running that undo is what lets redo reapply "two" below.
				undoManager().prepareWithInvocationTarget_Manual(this, new SEL("setText:"), new NSString(text));
				text = value;
			}
		}

		/// <summary>
		/// Opens a file as type "Text" and builds its window controllers itself, so the document
		/// has a window before the caller shows it.
		/// </summary>
		class Notes : NSDocumentController
		{
			public override NSObject openDocumentWithContentsOfFile(NSString fileName, bool flag)
			{
				Note doc = (Note)new Note().initWithContentsOfFile(fileName, "Text");
				doc.makeWindowControllers();
				return doc;
			}
		}

		/// <summary>
		/// Writes the text to a randomly named .hof file in the temp directory and returns its
		/// path.
		/// </summary>
		static string NewFile(string text)
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hof");
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// Opening must report success. The new document is taken as the controller's last one, and
		/// its first window controller is shown and activated, so the window becomes key as under a
		/// window manager.
		/// </summary>
		static Note Open(Notes notes, string path)
		{
			Assert.True(notes._window_openDocument(path));
			Note doc = (Note)notes.documents().lastObject();
			NSWindowController controller = (NSWindowController)doc.windowControllers().objectAtIndex(0);
			controller.showWindow(null);
			((AppForm)controller.window().winForm).RaiseActivated();
			return doc;
		}

		static void Send(NSObject target, string action, object argument = null)
		{
			// Without an argument, the target itself is passed as the action's argument.
			NSApplication.NSApp.ProcessWindowsEvent(target, new SEL(action), argument ?? target);
		}

		[Fact]
		public void DocumentReadsEditsUndoesSavesAndReverts()
		{
			// Cleared first so the final Assert.Empty sees only exceptions raised by event
			// handlers during this test.
			AppHost.errors.Clear();
			Notes notes = new Notes();
			NSDocumentController.setSharedDocumentController(notes);
			string path = NewFile("one");
			Note doc = Open(notes, path);
			Form form = ((NSWindowController)doc.windowControllers().objectAtIndex(0)).window().winForm;
			Assert.Equal("one", doc.text);
			Assert.Equal(path, (string)doc.fileName());
			Assert.False(doc.isDocumentEdited());

			// An edit marks the document edited and appends " *" to the form's title.
			Send(doc, "setText:", new NSString("two"));
			Assert.True(doc.isDocumentEdited());
			Assert.EndsWith(" *", form.Text);
			// Undo brings the text back to "one", and the change count back to clean, which also
			// removes the " *" marker.
			Send(doc, "undo:");
			Assert.Equal("one", doc.text);
			Assert.False(doc.isDocumentEdited());
			Assert.False(form.Text.EndsWith(" *"));
			Send(doc, "redo:");
			Assert.Equal("two", doc.text);
			Assert.True(doc.isDocumentEdited());

			// A document with a file name saves in place without a panel, and saving clears the
			// edited state.
			Send(doc, "saveDocument:");
			Assert.Equal("two", File.ReadAllText(path));
			Assert.False(doc.isDocumentEdited());

			Send(doc, "setText:", new NSString("three"));
			// The revert asks through a modal panel, so the OK answer is armed first; the reverted
			// text is the saved "two", not the unsaved "three".
			AppHost.Answer("OK");
			Send(doc, "revertDocumentToSaved:");
			Assert.Equal("two", doc.text);
			Assert.False(doc.isDocumentEdited());

			// Untitled display names start with "Untitled", stay the same for one document and
			// differ between two documents.
			Note untitled = new Note(), other = new Note();
			Assert.StartsWith("Untitled", (string)untitled.displayName());
			Assert.Equal((string)untitled.displayName(), (string)untitled.displayName());
			Assert.NotEqual((string)untitled.displayName(), (string)other.displayName());
			Assert.Empty(AppHost.errors);
		}

		[Fact]
		public void UntitledDocumentSavesThroughThePanel()
		{
			AppHost.errors.Clear();
			Notes notes = new Notes();
			NSDocumentController.setSharedDocumentController(notes);
			Note doc = new Note();
			// Marks a change by hand, so the document counts as edited without ever having had a
			// file.
			doc.updateChangeCount(NSDocumentChangeType.NSChangeDone);
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			doc.text = "saved";

			// Cancelling the save panel leaves the document edited.
			AppHost.Answer("Cancel");
			Send(doc, "saveDocument:");
			Assert.True(doc.isDocumentEdited());
			// A directory at path + ".hof" makes the save fail. After the Save answer clicks and
			// its timer is disposed, the chained OK answer dismisses the panel that follows, and
			// the document stays edited.
			Directory.CreateDirectory(path + ".hof");
			AppHost.Answer("Save", path).Disposed += delegate { AppHost.Answer("OK"); };
			Send(doc, "saveDocumentAs:");
			Assert.True(doc.isDocumentEdited());
			Directory.Delete(path + ".hof");
			// With the directory gone, the same bare path is saved with ".hof" appended, and the
			// document is no longer edited.
			AppHost.Answer("Save", path);
			Send(doc, "saveDocumentAs:");
			Assert.Equal(path + ".hof", (string)doc.fileName());
			Assert.Equal("saved", File.ReadAllText(path + ".hof"));
			Assert.False(doc.isDocumentEdited());

			// A .txt document saved under a bare name ends up in the temp directory with a .hof
			// extension, and the window title becomes that bare name.
			File.WriteAllText(path + ".txt", "opened");
			Note opened = Open(notes, path + ".txt");
			// The "7" suffix keeps this name apart from the file saved just above.
			string name = Path.GetFileNameWithoutExtension(path) + "7";
			AppHost.Answer("Save", name);
			Send(opened, "saveDocumentAs:");
			Assert.Equal(Path.Combine(Path.GetTempPath(), name + ".hof"), (string)opened.fileName());
			Assert.Equal(name, ((NSWindowController)opened.windowControllers().objectAtIndex(0)).window().winForm.Text);
		}

		[Fact]
		public void ClosingAnEditedDocumentAsksToSave()
		{
			AppHost.errors.Clear();
			Notes notes = new Notes();
			NSDocumentController.setSharedDocumentController(notes);
			string path = NewFile("one");
			Note doc = Open(notes, path);
			NSWindow window = ((NSWindowController)doc.windowControllers().objectAtIndex(0)).window();
			Send(doc, "setText:", new NSString("two"));

			// Cancel at the close prompt leaves the window visible and the document edited.
			AppHost.Answer("Cancel");
			window.performClose(null);
			Assert.True(window.isVisible());
			Assert.True(doc.isDocumentEdited());
			// A save that is denied keeps the window and its edits.
			doc.setFileName(Path.GetTempPath());
			// A directory path cannot be written as a file, so answering Yes leads to a failure
			// panel, which the chained OK answer closes.
			AppHost.Answer("Yes").Disposed += delegate { AppHost.Answer("OK"); };
			window.performClose(null);
			Assert.True(window.isVisible());
			Assert.True(doc.isDocumentEdited());
			// With a writable path, Yes saves "two", closes the window and removes the document
			// from the controller.
			doc.setFileName(path);
			AppHost.Answer("Yes");
			window.performClose(null);
			Assert.True(window.isWindowClosed);
			Assert.Equal("two", File.ReadAllText(path));
			Assert.Equal(0, notes.documents().count());
			Assert.Empty(AppHost.errors);
		}

		[Fact]
		public void ControllerOpensSavesAllAsksBeforeQuittingAndKeepsRecentDocuments()
		{
			AppHost.errors.Clear();
			Notes notes = new Notes();
			NSDocumentController.setSharedDocumentController(notes);
			Assert.Same(notes, NSDocumentController.sharedDocumentController());
			// The recent menu item is set before opening, so the opened path is listed in it.
			notes.recentMenuItem = new MenuItem("Recent");
			string path = NewFile("one");
			// openDocument shows an open panel, which is answered with the path.
			AppHost.Answer("Open", path);
			notes.openDocument(null);
			Note doc = (Note)notes.documents().objectAtIndex(0);
			Assert.Equal(path, (string)doc.fileName());
			// Reopening an open path returns false, and adding the same document again does not
			// duplicate it.
			Assert.False(notes._window_openDocument(path));
			notes.addDocument(doc);
			Assert.Equal(1, notes.documents().count());
			Assert.Equal(new[] { path, "Clear All" }, Titles(notes.recentMenuItem));

			// With nothing edited there is no prompt and the call returns true; the unused Cancel
			// timer is disposed so it cannot click a later panel.
			Timer guard = AppHost.Answer("Cancel");
			Assert.True(notes.win_autoSaveAllDocuments(null));
			guard.Dispose();
			Send(doc, "setText:", new NSString("two"));
			// With one edited document, Cancel at its prompt makes the call return false.
			AppHost.Answer("Cancel");
			Assert.False(notes.win_autoSaveAllDocuments(null));
			// "No" for the first and "Cancel" for the second keeps both edited; "No" for both quits.
			Note other = Open(notes, NewFile("three"));
			Send(other, "setText:", new NSString("four"));
			AppHost.Answer("No").Disposed += delegate { AppHost.Answer("Cancel"); };
			Assert.False(notes.win_autoSaveAllDocuments(null));
			Assert.True(doc.isDocumentEdited());
			// Each prompt takes the next answer in the chain, one per edited document.
			AppHost.Answer("No").Disposed += delegate { AppHost.Answer("No"); };
			Assert.True(notes.win_autoSaveAllDocuments(null));
			Assert.False(doc.isDocumentEdited());
			Assert.False(other.isDocumentEdited());
			Send(notes, "saveAllDocuments:");
			Assert.Equal("two", File.ReadAllText(path));
			Assert.True(notes.win_autoSaveAllDocuments(null));

			// A new controller loads the recent list kept by the earlier one, newest first, with
			// "Clear All" last.
			Notes next = new Notes();
			next.recentMenuItem = new MenuItem("Recent");
			next._windows_Load_Recent();
			Assert.Equal(new[] { (string)other.fileName(), path, "Clear All" }, Titles(next.recentMenuItem));
			// Clearing empties the menu, and the cleared list is what another new controller
			// loads.
			next.clearRecentDocuments(null);
			Assert.Empty(Titles(next.recentMenuItem));
			Notes last = new Notes();
			last.recentMenuItem = new MenuItem("Recent");
			last._windows_Load_Recent();
			Assert.Empty(Titles(last.recentMenuItem));
		}

		/// <summary>
		/// Returns the texts of the menu's direct children in order.
		/// </summary>
		static string[] Titles(MenuItem menu)
		{
			string[] titles = new string[menu.MenuItems.Count];
			for (int i = 0; i < titles.Length; i++) titles[i] = menu.MenuItems[i].Text;
			return titles;
		}
	}
}

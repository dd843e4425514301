/*
 * The example program: a plain text editor built on the library. It does the host program's
 * part and no more: a nib factory, a Form for the windows, a document class, a document
 * controller that is also the application delegate, then NSApp's start.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace TextEdit
{
	/// <summary>The window of a document, with the main menu; the first one is the main form.</summary>
	public class EditorForm : Form, INibCodeSheet
	{
		private FormInfo _formInfo = new FormInfo();
		public TextBox text = new TextBox();
		private NSWindowController _controller;

		public EditorForm()
		{
			text.Multiline = true;
			text.Dock = DockStyle.Fill;
			Controls.Add(text);
			SetBounds(100, 100, 480, 320);
		}

		public FormInfo formInfo { get { return _formInfo; } }
		public void DisplayModal() { ShowDialog(); }
		public ArrayList GetAllFreezeDriedObjects() { return null; }

		/// <summary>What loading the nib does: builds and registers the menu, wraps the text box.</summary>
		public void initialize(NSWindowController controller)
		{
			_controller = controller;
			Menu = new MainMenu();
			NSMenu menu = new NSMenu(Menu);
			MenuItem file = Submenu(menu, "&File"), edit = Submenu(menu, "&Edit");
			Item(menu, file, "&New", Shortcut.CtrlN, "newDocument:");
			Item(menu, file, "&Open...", Shortcut.CtrlO, "openDocument:");
			Item(menu, file, "&Save", Shortcut.CtrlS, "saveDocument:");
			Item(menu, file, "Save &As...", Shortcut.CtrlShiftS, "saveDocumentAs:");
			Item(menu, file, "&Close", Shortcut.CtrlW, "performClose:");
			Item(menu, file, "&Quit", Shortcut.CtrlQ, "terminate:");
			Item(menu, edit, "&Undo", Shortcut.CtrlZ, "undo:");
			Item(menu, edit, "&Redo", Shortcut.CtrlY, "redo:");
			controller.setMenu(menu);
			controller.getWindow().addSubView(new NSView(text, controller.getWindow()));
			text.TextChanged += new EventHandler(text_TextChanged);
		}

		private static MenuItem Submenu(NSMenu menu, string title)
		{
			MenuItem item = menu.winMenu.MenuItems.Add(title);
			menu.RegisterWindowsMenuItem(item);
			return item;
		}

		// Each action goes along the responder chain: window, document, application, delegate.
		private static void Item(NSMenu menu, MenuItem parent, string title, Shortcut key, string action)
		{
			MenuItem item = parent.MenuItems.Add(title);
			item.Shortcut = key;
			menu.RegisterWindowsMenuItem(item, action);
		}

		// An edit goes through the run loop, so that the document's undo manager groups it.
		private void text_TextChanged(object sender, EventArgs e)
		{
			TextDocument doc = (TextDocument)_controller.document();
			if (doc != null && text.Text != doc.text)
				NSApplication.NSApp.ProcessWindowsEvent(doc, new SEL("setText:"), new NSString(text.Text));
		}
	}

	/// <summary>A plain text document.</summary>
	public class TextDocument : NSDocument
	{
		public string text = "";

		public override NSString windowNibName() { return "TextDocument"; }

		public override bool loadDataRepresentation(NSData data, NSString type)
		{
			text = data.ToString();
			ShowText();
			return true;
		}

		public override NSData dataRepresentationOfType(NSString type) { return new NSData(text); }

		/// <summary>Changes the text as an undoable action.</summary>
		public void setText(NSString value)
		{
			undoManager().prepareWithInvocationTarget_Manual(this, new SEL("setText:"), new NSString(text));
			undoManager().setActionName("Typing");
			text = value;
			ShowText();
		}

		public void ShowText()
		{
			foreach (NSWindowController controller in windowControllers().winArray)
				((EditorForm)controller.getWindow().winForm).text.Text = text;
		}
	}

	/// <summary>
	/// New and open make the document and show its window. It is also the application delegate,
	/// which puts it in the responder chain: it opens the file given on the command line or an
	/// untitled document, and asks to save edited documents before quitting.
	/// </summary>
	public class TextDocumentController : NSDocumentController
	{
		public override NSObject newDocument(NSObject sender)
		{
			TextDocument doc = new TextDocument();
			addDocument(doc);
			Show(doc);
			return doc;
		}

		public override NSObject openDocumentWithContentsOfFile(NSString fileName, bool flag)
		{
			TextDocument doc = (TextDocument)new TextDocument().initWithContentsOfFile(fileName, "Text");
			if (doc == null) return null;
			addDocument(doc);
			if (flag) Show(doc);
			return doc;
		}

		private void Show(TextDocument doc)
		{
			doc.makeWindowControllers();
			doc.ShowText();
			NSWindowController controller = (NSWindowController)doc.windowControllers().objectAtIndex(0);
			controller.window().setTitle(doc.displayName());
			controller.showWindow(this);
		}

		public override bool applicationOpenUntitledFile(NSApplication sender)
		{
			return newDocument(sender) != null;
		}

		public override bool application_openFile(NSApplication sender, NSString filename)
		{
			return _window_openDocument(filename);
		}

		public override NSApplicationTerminateReply applicationShouldTerminate(NSApplication sender)
		{
			if (win_autoSaveAllDocuments(sender))
				return NSApplicationTerminateReply.NSTerminateNow;
			return NSApplicationTerminateReply.NSTerminateCancel;
		}
	}

	/// <summary>Hands out the main form first, then a new form for each further window.</summary>
	public class NibFactory : INibFactory
	{
		public EditorForm mainForm = new EditorForm();
		private bool _mainFormGiven;

		public INibCode CreateNibFormObject(string nibName, NSWindowController parent)
		{
			if (_mainFormGiven) return new EditorForm();
			_mainFormGiven = true;
			return mainForm;
		}
	}

	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			TextDocumentController documents = new TextDocumentController();
			NSDocumentController.setSharedDocumentController(documents);
			NibFactory factory = new NibFactory();
			NSApplication.NSApp.initialize(factory, factory.mainForm);
			NSApplication.NSApp.setDelegate(documents);
			NSApplication.NSApp.GO();
			Application.Run(factory.mainForm);
		}
	}
}

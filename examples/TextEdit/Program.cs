/*
 * The example program: a plain text editor built on the library. It does the host program's
 * part and no more: a nib factory, a Form for the windows, a document class, a document
 * controller and an application delegate, then NSApp's start.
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
			NSObject documents = NSDocumentController.sharedDocumentController();
			MenuItem file = Submenu(menu, "&File"), edit = Submenu(menu, "&Edit");
			Item(menu, file, "&New", Shortcut.CtrlN, documents, "newDocument:");
			Item(menu, file, "&Open...", Shortcut.CtrlO, documents, "openDocument:");
			Item(menu, file, "&Save", Shortcut.CtrlS, null, "saveDocument:");
			Item(menu, file, "Save &As...", Shortcut.CtrlShiftS, null, "saveDocumentAs:");
			Item(menu, file, "&Close", Shortcut.CtrlW, null, "performClose:");
			Item(menu, file, "&Quit", Shortcut.CtrlQ, null, "terminate:");
			Item(menu, edit, "&Undo", Shortcut.CtrlZ, null, "undo:");
			Item(menu, edit, "&Redo", Shortcut.CtrlY, null, "redo:");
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

		private static void Item(NSMenu menu, MenuItem parent, string title, Shortcut key, NSObject target, string action)
		{
			MenuItem item = parent.MenuItems.Add(title);
			item.Shortcut = key;
			if (target != null) menu.RegisterWindowsMenuItem(item, target, action);
			else menu.RegisterWindowsMenuItem(item, action);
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

	/// <summary>New and open make the document and show its window.</summary>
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
	}

	/// <summary>Opens the file given on the command line, or an untitled document.</summary>
	public class AppDelegate : NSObject
	{
		public override bool applicationOpenUntitledFile(NSApplication sender)
		{
			return NSDocumentController.sharedDocumentController().newDocument(sender) != null;
		}

		public override bool application_openFile(NSApplication sender, NSString filename)
		{
			return NSDocumentController.sharedDocumentController()._window_openDocument(filename);
		}

		public override NSApplicationTerminateReply applicationShouldTerminate(NSApplication sender)
		{
			if (NSDocumentController.sharedDocumentController().win_autoSaveAllDocuments(sender))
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
			NSDocumentController.setSharedDocumentController(new TextDocumentController());
			NibFactory factory = new NibFactory();
			NSApplication.NSApp.initialize(factory, factory.mainForm);
			NSApplication.NSApp.setDelegate(new AppDelegate());
			NSApplication.NSApp.GO();
			Application.Run(factory.mainForm);
		}
	}
}

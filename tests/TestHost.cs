using System.Collections;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

// WinForms and NSApp are shared by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NextStep.Tests
{
	/// <summary>
	/// The host program's form: what a nib factory hands out.
	/// </summary>
	public class TestForm : Form, INibCodeSheet
	{
		private FormInfo _formInfo = new FormInfo();
		public NSWindowController controller;
		public void initialize(NSWindowController windowController) { controller = windowController; }
		public FormInfo formInfo { get { return _formInfo; } }
		public void DisplayModal() { ShowDialog(); }
		public ArrayList GetAllFreezeDriedObjects() { return null; }
	}

	/// <summary>
	/// The host program's part, done once for the test process: a nib factory, and NSApp
	/// initialized with a main form whose window comes from the nib "Main".
	/// </summary>
	public class TestHost : INibFactory
	{
		public static readonly TestForm mainForm = new TestForm();
		public static readonly NSWindowController mainController;

		static TestHost()
		{
			NSApplication.NSApp.initialize(new TestHost(), mainForm);
			mainController = new NSWindowController().initWithWindowNibName("Main");
		}

		public INibCode CreateNibFormObject(string nibName, NSWindowController parent)
		{
			if (nibName == "Main")
				return mainForm;
			return new TestForm();
		}

		/// <summary>
		/// A new window from the factory, shown, as a document window of the program.
		/// </summary>
		public static NSWindow NewWindow()
		{
			NSWindowController controller = new NSWindowController().initWithWindowNibName("Window");
			controller.showWindow(null);
			return controller.window();
		}
	}
}

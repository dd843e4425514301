using System;
using System.Collections;
using System.Diagnostics;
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
			// Mono's file dialogs open in the folder they last showed, kept in ~/.mono/mwf_config. When
			// that folder is gone they open on the desktop and refuse the full paths the tests type.
			string dialogs = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono/mwf_config");
			if (System.IO.File.Exists(dialogs)) System.IO.File.Delete(dialogs);
			NSApplication.NSApp.initialize(new TestHost(), mainForm);
			mainController = new NSWindowController().initWithWindowNibName("Main");
		}

		public INibCode CreateNibFormObject(string nibName, NSWindowController parent)
		{
			if (nibName == "Main")
				return mainForm;
			return new TestForm();
		}

		/// <summary>Pumps messages until the condition holds, for at most ms milliseconds.</summary>
		public static bool Pump(Func<bool> done, int ms = 5000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
			return done();
		}

		/// <summary>Input through the X server (xdotool), pumping messages while it runs, so paced input comes event by event.</summary>
		public static void Xdo(string args)
		{
			ProcessStartInfo info = new ProcessStartInfo("xdotool", args);
			info.UseShellExecute = false;
			Process xdo = Process.Start(info);
			Pump(() => xdo.HasExited, 60000);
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

using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	/// <summary>A host's nib form whose activation the tests raise, as a window manager would.</summary>
	public class AppForm : TestForm, INibCode
	{
		public ArrayList nibObjects;
		ArrayList INibCode.GetAllFreezeDriedObjects() { return nibObjects; }
		public void RaiseActivated() { OnActivated(EventArgs.Empty); }
		public void RaiseDeactivate() { OnDeactivate(EventArgs.Empty); }
	}

	/// <summary>
	/// The host's part for the application tests: a nib factory that makes an AppForm for nibs named
	/// "App..." and hands the rest to TestHost's; a shared document controller; helpers that pump
	/// the message loop, answer modal panels, and send input through the X server.
	/// </summary>
	public class AppHost : INibFactory
	{
		static INibFactory _testHost;
		/// <summary>Exceptions thrown by event handlers, which the message loop hands on.</summary>
		public static ArrayList errors = new ArrayList();

		static AppHost()
		{
			NSWindowController main = TestHost.mainController;
			_testHost = NSApplication.NSApp.nibFactory();
			NSApplication.NSApp.initialize(new AppHost(), TestHost.mainForm);
			NSDocumentController.setSharedDocumentController(new NSDocumentController());
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { errors.Add(e.Exception); };
		}

		public INibCode CreateNibFormObject(string nibName, NSWindowController parent)
		{
			if (nibName.StartsWith("App")) return new AppForm();
			return _testHost.CreateNibFormObject(nibName, parent);
		}

		public static NSWindowController Load(NSWindowController controller)
		{
			errors.Clear();
			return controller.initWithWindowNibName("App");
		}

		/// <summary>A shown window from the factory, made the key window.</summary>
		public static NSWindow Window(NSWindowController controller)
		{
			Load(controller).showWindow(null);
			((AppForm)controller.window().winForm).RaiseActivated();
			return controller.window();
		}

		/// <summary>When a modal form shows, fills in its file name (if given) and clicks the button.</summary>
		public static Timer Answer(string button, string fileName = null)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate {
				foreach (Form form in new ArrayList(Application.OpenForms))
				{
					if (!form.Modal) continue;
					foreach (Control c in form.Controls)
						if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown && fileName != null) c.Text = fileName;
					foreach (Control c in form.Controls)
						if (c is Button && c.Text == button) { timer.Dispose(); ((Button)c).PerformClick(); return; }
				}
			};
			timer.Start();
			return timer;
		}

		public static Process Run(string file, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			return Process.Start(info);
		}
	}
}

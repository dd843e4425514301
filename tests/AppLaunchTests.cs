using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class AppLaunchTests
	{
		class Launcher : NSObject
		{
			public ArrayList log = new ArrayList();
			public override void applicationWillFinishLaunching(NSNotification n) { log.Add("will"); }
			public override void applicationDidFinishLaunching(NSNotification n) { log.Add("did"); }
			public override bool applicationOpenUntitledFile(NSApplication sender) { log.Add("untitled"); return true; }
			public override bool application_openFile(NSApplication sender, NSString name) { log.Add("open " + (string)name); return true; }
			public override NSApplicationTerminateReply applicationShouldTerminate(NSApplication sender)
			{
				log.Add("should");
				return NSApplicationTerminateReply.NSTerminateCancel;
			}
		}

		[Fact]
		public void GoNotifiesTheDelegateAndOpensWhatTheCommandLineGives()
		{
			AppHost.errors.Clear();
			Launcher launcher = new Launcher();
			NSApplication.NSApp.setDelegate(launcher);
			try { NSApplication.NSApp.GO(); }
			finally { NSApplication.NSApp.setDelegate(null); }
			string[] args = Environment.GetCommandLineArgs();
			ArrayList expected = new ArrayList { "will", "did" };
			if (args.Length > 1 && File.Exists(args[1])) expected.Insert(1, "open " + args[1]);
			else expected.Insert(1, "untitled");
			Assert.Equal(expected.ToArray(), launcher.log.ToArray());
		}

		[Fact]
		public void CancelledTerminationKeepsTheProgramRunning()
		{
			AppHost.errors.Clear();
			TestHost.mainController.showWindow(null);
			Launcher launcher = new Launcher();
			NSApplication.NSApp.setDelegate(launcher);
			try { NSApplication.NSApp.terminate(null); }
			finally { NSApplication.NSApp.setDelegate(null); }
			Assert.Equal(new[] { "should" }, launcher.log.ToArray());
			Assert.True(TestHost.mainForm.Visible);
			Assert.Empty(AppHost.errors);
		}

		static string Windows(string name)
		{
			Process p = AppHost.Run("xdotool", "search --name \"^" + name + "$\"");
			string found = p.StandardOutput.ReadToEnd().Trim();
			p.WaitForExit();
			return found;
		}

		/// <summary>The example program, given a file: it opens it at launch, and quits on its Quit key.</summary>
		[Fact]
		public void ExampleOpensTheFileItIsGivenAndQuits()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "launched.hof");
			File.WriteAllText(file, "text");
			string exe = Path.Combine(Path.GetDirectoryName(typeof(AppLaunchTests).Assembly.Location), "TextEdit.exe");
			Process example = AppHost.Run("mono", "\"" + exe + "\" \"" + file + "\"");
			try
			{
				Assert.True(TestHost.Pump(() => Windows("launched") != "", 20000));
				string window = Windows("launched");
				TestHost.Xdo("mousemove --window " + window + " 200 150 click 1 windowfocus " + window + " sleep 0.3 key ctrl+q");
				Assert.True(example.WaitForExit(20000));
				Assert.Equal(0, example.ExitCode);
			}
			finally
			{
				if (!example.HasExited) example.Kill();
			}
		}
	}
}

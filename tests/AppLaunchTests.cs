/*
 * Checks the application delegate's callbacks around launching and termination, then starts the
 * TextEdit example under mono. The example is started with a file, with no file and with a missing
 * file, and each run must show the expected window and quit cleanly on ctrl+q.
 */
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
		/// <summary>
		/// Logs each delegate callback and always refuses termination.
		/// </summary>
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
		public void GoNotifiesTheDelegateBeforeAndAfterLaunching()
		{
			AppHost.errors.Clear();
			Launcher launcher = new Launcher();
			NSApplication.NSApp.setDelegate(launcher);
			// The delegate is reset in finally, so later tests run without it even if GO throws.
			try { NSApplication.NSApp.GO(); }
			finally { NSApplication.NSApp.setDelegate(null); }
			// Only the first and last entries are fixed; entries for opening files may come
			// between them.
			Assert.Equal("will", launcher.log[0]);
			Assert.Equal("did", launcher.log[launcher.log.Count - 1]);
		}

		[Fact]
		public void CancelledTerminationKeepsTheProgramRunning()
		{
			AppHost.errors.Clear();
			TestHost.mainController.showWindow(null);
			Launcher launcher = new Launcher();
			NSApplication.NSApp.setDelegate(launcher);
			// terminate asks the delegate, which cancels, so only "should" is logged and the main
			// form stays visible.
			try { NSApplication.NSApp.terminate(null); }
			finally { NSApplication.NSApp.setDelegate(null); }
			Assert.Equal(new[] { "should" }, launcher.log.ToArray());
			Assert.True(TestHost.mainForm.Visible);
			Assert.Empty(AppHost.errors);
		}

		static string Windows(string name)
		{
			// Searches for X windows whose name matches the whole anchored pattern and returns
			// their ids, or an empty string if there are none.
			Process p = AppHost.Run("xdotool", "search --name \"^" + name + "$\"");
			string found = p.StandardOutput.ReadToEnd().Trim();
			p.WaitForExit();
			return found;
		}

		/// <summary>The example program, started with a file, without one and with a missing one: it opens the file, or an untitled document, at launch, and quits on its Quit key.</summary>
		[Fact]
		public void ExampleOpensTheFileItIsGivenOrAnUntitledDocumentAndQuits()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "launched.hof");
			File.WriteAllText(file, "text");
			string exe = Path.Combine(Path.GetDirectoryName(typeof(AppLaunchTests).Assembly.Location), "TextEdit.exe");
			// Each case pairs the command-line argument with the expected window title: the file's
			// name without extension, or "Untitled1" when no file or a missing file is given.
			foreach (string[] start in new[] { new[] { "\"" + file + "\"", "launched" }, new[] { "", "Untitled1" }, new[] { "\"" + file + ".missing\"", "Untitled1" } })
			{
				Process example = AppHost.Run("mono", "\"" + exe + "\" " + start[0]);
				try
				{
					// Polls for up to 20000 ms until a window with that title exists.
					Assert.True(TestHost.Pump(() => Windows(start[1]) != "", 20000));
					string window = Windows(start[1]);
					// Clicks into the window and focuses it, then waits 0.3 s before ctrl+q so the
					// key reaches the focused window.
					TestHost.Xdo("mousemove --window " + window + " 200 150 click 1 windowfocus " + window + " sleep 0.3 key ctrl+q");
					Assert.True(example.WaitForExit(20000));
					Assert.Equal(0, example.ExitCode);
				}
				finally
				{
					// Kills a run that did not exit, so a failed case leaves no process behind.
					if (!example.HasExited) example.Kill();
				}
			}
		}
	}
}

/*
 * Prints to an installed PDF printer and inspects the files it writes. PrintedPages waits for a
 * new, complete PDF in the printer's folder, renders each page to a small greyscale image, and
 * returns the share of dark pixels on each page. The table test then reads word positions back out
 * of that same file. One test prints a 100-row table across two pages through a document. The
 * other draws a view into the print preview, then prints a very large view without panels.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class PrintTests
	{
		public class Rows : NSObject, INSTableDataSource
		{
			public int numberOfRowsInTableView(NSTableView aTableView) { return 100; }
			/// <summary>
			/// Each row's text begins with "Row", which the text extraction later counts.
			/// </summary>
			public NSObject tableView_objectValueforTableColumn_row(NSTableView aTableView, NSTableColumn aTableColumn, int rowIndex) { return (NSString)("Row " + rowIndex); }
		}

		/// <summary>A host's document: it prints its table straight to the printer.</summary>
		public class TableDocument : NSDocument
		{
			public NSTableView table;
			public NSWindow window;
			public bool askedForPanel;
			/// <summary>
			/// The flag is recorded so the test can see that printDocument reached this method
			/// asking for a panel. Panels are then turned off, so the run needs no input.
			/// </summary>
			public void printShowingPrintPanel(bool showPanel)
			{
				askedForPanel = showPanel;
				NSPrintOperation operation = NSPrintOperation.printOperationWithView(table, printInfo());
				operation.setShowPanels(false);
				operation.runOperationModalForWindow(window, this, null, null);
			}
		}

		public class Drawing : NSView
		{
			public NSRect drawn;
			public override void drawRect(NSRect rect)
			{
				drawn = rect;
				NSColor.blackColor().set();
				Methods_NS.NSRectFill(Methods_NS.NSMakeRect(0, 0, 50, 50));
			}
		}

		/// <summary>
		/// The folder under the home directory where the PDF printer writes its files.
		/// </summary>
		static string printed = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
		static string lastPrinted;

		/// <summary>Waits for the PDF printer's next file and gives the share of dark pixels on each page.</summary>
		static double[] PrintedPages(string[] before)
		{
			Stopwatch wait = Stopwatch.StartNew();
			string pdf = null;
			while (pdf == null && wait.ElapsedMilliseconds < 60000)
			{
				// Only files missing from the snapshot taken before printing count as new.
				pdf = Directory.Exists(printed) ? Directory.GetFiles(printed, "*.pdf").Except(before).FirstOrDefault() : null;
				// A file that is still being written lacks the end marker, so it is skipped until
				// it is complete.
				if (pdf != null && !File.ReadAllText(pdf).TrimEnd().EndsWith("%%EOF")) pdf = null;
				if (pdf == null) System.Threading.Thread.Sleep(200);
			}
			Assert.NotNull(pdf);
			lastPrinted = pdf;
			string prefix = Path.Combine(Path.GetTempPath(), "printed" + Guid.NewGuid());
			// Renders every page at 20 dpi in grey into numbered files that share a unique prefix.
			Process.Start(new ProcessStartInfo("pdftoppm", "-r 20 -gray \"" + pdf + "\" " + prefix) { UseShellExecute = false }).WaitForExit();
			return Directory.GetFiles(Path.GetDirectoryName(prefix), Path.GetFileName(prefix) + "*.pgm").OrderBy(f => f).Select(f => {
				byte[] pgm = File.ReadAllBytes(f);
				File.Delete(f);
				int start = pgm.Length, lines = 0;
				// A PGM header spans three lines (magic number, size, maximum value), so the pixel
				// bytes start after the third newline.
				for (int i = 0; lines < 3; i++) if (pgm[i] == '\n') { lines++; start = i + 1; }
				// Bytes below 224 count as dark, and the share is taken over all pixel bytes.
				return pgm.Skip(start).Count(b => b < 224) / (double)(pgm.Length - start);
			}).ToArray();
		}

		/// <summary>Without a printer the document would wait on a message box: fail instead.</summary>
		internal static void NeedPrinter()
		{
			Assert.True(System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0, "No printer: .ci/run starts the PDF printer.");
		}

		/// <summary>
		/// Snapshot of the existing PDFs; it is empty if the folder does not exist yet.
		/// </summary>
		static string[] PrintedBefore() { return Directory.Exists(printed) ? Directory.GetFiles(printed, "*.pdf") : new string[0]; }

		[Fact]
		public void PrintDocumentPrintsTheTablePageByPageOnThePrinter()
		{
			NeedPrinter();
			TableDocument document = new TableDocument();
			document.window = TestHost.NewWindow();
			document.table = new NSTableView();
			document.window.setContentView(document.table);
			document.table.addTableColumn(new NSTableColumn("Name", "name", 150));
			document.table.setDataSource(new Rows());
			document.table.BuildListCallback(null);
			// A margin box of 960 hundredths of an inch (691.2 points, the margin being cut to whole
			// hundredths), which 60 rows of 16 fill exactly.
			NSPrintInfo info = new NSPrintInfo();
			info.setBottomMargin(info.paperSize().height - info.topMargin() - 691.1f);
			document.setPrintInfo(info);
			Application.DoEvents();
			string[] before = PrintedBefore();

			document.printDocument(null);

			Assert.True(document.askedForPanel);
			double[] pages = PrintedPages(before);
			Assert.Equal(2, pages.Length);
			// Both pages carry some ink but are mostly blank.
			Assert.All(pages, dark => Assert.InRange(dark, 0.001, 0.2));
			// Each row printed once, and the column of 150 hundredths (108 points) centred.
			Process text = Process.Start(new ProcessStartInfo("pdftotext", "-bbox \"" + lastPrinted + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
			// Captures the left x, in points, of each "Row" word in the bounding-box output.
			MatchCollection rows = Regex.Matches(text.StandardOutput.ReadToEnd(), "xMin=\"([0-9.]+)\"[^>]*>Row<");
			Assert.Equal(100, rows.Count);
			// A 108-point column centred on the page starts at half the leftover width; for
			// example, 612-point paper gives 252.
			double left = (info.paperSize().width - 108) / 2;
			Assert.All(rows.Cast<Match>(), row => Assert.InRange(double.Parse(row.Groups[1].Value, CultureInfo.InvariantCulture), left - 2, left + 2));
			document.window.winForm.Close();
		}

		[Fact]
		public void TheViewIsDrawnIntoThePrintPreviewAndOnThePrinter()
		{
			NSWindow window = TestHost.NewWindow();
			Drawing view = new Drawing();
			window.setContentView(view);
			view.setFrame(Methods_NS.NSMakeRect(0, 0, 200, 100));
			NSPrintInfo info = NSPrintInfo.sharedPrintInfo();
			NSPrintOperation operation = NSPrintOperation.printOperationWithView(view, info);
			PrintPreviewDialog preview = null;
			Timer close = new Timer { Interval = 50 };
			close.Tick += delegate {
				preview = Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault();
				// Closes the preview only after drawRect has run, so the drawn size is known.
				if (preview != null && view.drawn.size.width > 0) { close.Stop(); preview.Close(); }
			};
			close.Start();

			operation.runOperationModalForWindow(window, null, null, null);

			Assert.NotNull(preview);
			NSSize page = info.paperSize();
			// The drawn rectangle equals the paper less its margins, to two decimal places.
			Assert.Equal(page.width - info.leftMargin() - info.rightMargin(), view.drawn.size.width, 2);
			Assert.Equal(page.height - info.topMargin() - info.bottomMargin(), view.drawn.size.height, 2);

			// Printed without panels, the program runs on when a collection or exit frees the view's
			// back buffer before its Graphics (a buffer this big is unmapped when freed).
			view.setFrame(Methods_NS.NSMakeRect(0, 0, 3000, 3000));
			string[] before = PrintedBefore();
			operation = NSPrintOperation.printOperationWithView(view, info);
			operation.setShowPanels(false);
			operation.runOperationModalForWindow(window, null, null, null);
			Assert.Single(PrintedPages(before));
			window.winForm.Close();
			// Reads the private fields by name; if a field were renamed, GetField would return
			// null and this line would throw.
			foreach (string buffer in new string[] { "_backBufferBitmap", "_backBufferContext" })
				((IDisposable)typeof(NSView).GetField(buffer, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).Dispose();
		}
	}
}

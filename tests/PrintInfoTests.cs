/*
 * Checks print settings. It covers orientation swapping the paper size, margins shaping the
 * imageable bounds, and settings surviving the dictionary form and a copy. It also checks that a
 * partial dictionary changes only its own keys, and that the page layout dialog gives a document a
 * new print info only when OK is pressed. Answer drives the modal dialog from a timer, because
 * runPageLayout blocks until the dialog closes.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class PrintInfoTests
	{
		[Fact]
		public void LandscapeSettingsSurviveDictionaryAndCopy()
		{
			Assert.Same(NSPrintInfo.sharedPrintInfo(), NSPrintInfo.sharedPrintInfo());
			NSPrintInfo info = new NSPrintInfo();
			info.setPaperSize(new NSSize(612, 792));
			Assert.Equal(new NSSize(612, 792), info.paperSize());
			info.setOrientation(NSPrintingOrientation.NSLandscapeOrientation);
			// Landscape swaps width and height, so 612 by 792 reads back as 792 by 612.
			Assert.Equal(new NSSize(792, 612), info.paperSize());
			info.setLeftMargin(36);
			info.setRightMargin(18);
			info.setTopMargin(72);
			info.setBottomMargin(54);
			info.setHorizontalPagination((NSPrintingPaginationMode)0);
			info.setHorizontallyCentered(true);
			info.setVerticallyCentered(false);
			// The left margin of 36 and bottom margin of 54 give the origin. The width is 792 - 36
			// - 18 = 738 and the height is 612 - 72 - 54 = 486.
			Assert.Equal(new NSRect(36, 54, 792 - 54, 612 - 126), info.imageablePageBounds());

			NSMutableDictionary dictionary = info.dictionary();
			// The printer entry is itself a nested dictionary.
			Assert.IsType<NSMutableDictionary>(dictionary.objectForKey((NSObject)"NSPrinter"));
			NSPrintInfo copy = (NSPrintInfo)info.copy();
			Assert.NotSame(info, copy);
			Assert.Equal(NSPrintingOrientation.NSLandscapeOrientation, copy.orientation());
			Assert.Equal(new NSSize(792, 612), copy.paperSize());
			Assert.Equal(info.imageablePageBounds(), copy.imageablePageBounds());
			NSMutableDictionary copied = copy.dictionary();
			// The pagination key is looked up under exactly this spelling, because keys must match
			// the dictionary's own.
			Assert.Equal(0, ((NSNumber)copied.objectForKey((NSObject)"NSHorizonalPagination")).intValue());
			Assert.False(((NSNumber)copied.objectForKey((NSObject)"NSVerticallyCentered")).boolValue());
			Assert.True(((NSNumber)copied.objectForKey((NSObject)"NSHorizontallyCentered")).boolValue());
		}

		[Fact]
		public void ADictionaryChangesOnlyWhatItHolds()
		{
			NSPrintInfo info = new NSPrintInfo();
			info.setPaperSize(new NSSize(612, 792));
			info.setTopMargin(36);
			NSMutableDictionary partial = new NSMutableDictionary();
			partial.setObject((NSObject)new NSNumber(18f), (NSObject)"NSLeftMargin");
			// Only the keys present are applied, so the top margin of 36 and portrait orientation
			// stay as they were.
			info.initWithDictionary(partial);
			Assert.Equal(18f, info.leftMargin());
			Assert.Equal(36f, info.topMargin());
			Assert.Equal(NSPrintingOrientation.NSPortraitOrientation, info.orientation());

			// Without an orientation, a sheet wider than tall is landscape and keeps its size.
			NSMutableDictionary wide = new NSMutableDictionary();
			wide.setObject((NSObject)NSValue.valueWithSize(new NSSize(792, 612)), (NSObject)"NSPaperSize");
			info.initWithDictionary(wide);
			Assert.Equal(NSPrintingOrientation.NSLandscapeOrientation, info.orientation());
			Assert.Equal(new NSSize(792, 612), info.paperSize());
		}

		/// <summary>Answers the next modal dialog: picks landscape and OK, or cancels.</summary>
		static void Answer(bool landscape)
		{
			// Polls every 50 ms until a modal form is open, then stops so that it answers only
			// once.
			Timer answer = new Timer { Interval = 50 };
			answer.Tick += delegate {
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (dialog == null) return;
				answer.Stop();
				// Flattens the controls one level deep, each child before its parent, so buttons
				// inside group boxes are found as well.
				Control[] all = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Concat(new[] { c })).ToArray();
				// Matching "andscape" catches the label whether or not it is capitalised.
				if (landscape) all.OfType<RadioButton>().First(r => r.Text.Contains("andscape")).Checked = true;
				all.OfType<Button>().First(b => b.Text == (landscape ? "OK" : "Cancel")).PerformClick();
			};
			answer.Start();
		}

		[Fact]
		public void PageLayoutGivesTheDocumentTheSettingsChosen()
		{
			PrintTests.NeedPrinter();
			TestHost.mainForm.Show();
			NSDocument document = new NSDocument();
			NSPrintInfo shared = NSPrintInfo.sharedPrintInfo();
			Answer(false);
			document.runPageLayout(null);
			// Cancel leaves the document on the shared print info.
			Assert.Same(shared, document.printInfo());

			Answer(true);
			document.runPageLayout(null);
			NSPrintInfo chosen = document.printInfo();
			Assert.NotSame(shared, chosen);
			Assert.Equal(NSPrintingOrientation.NSLandscapeOrientation, chosen.orientation());
			Assert.Equal(NSPrintingOrientation.NSPortraitOrientation, shared.orientation());
			// The landscape width equals the shared portrait height, allowing up to one point lost
			// to rounding.
			Assert.InRange(chosen.paperSize().width, shared.paperSize().height - 1, shared.paperSize().height);
			// Shown in millimetres, a margin comes back within rounding.
			Assert.InRange(chosen.leftMargin(), shared.leftMargin() - 2, shared.leftMargin() + 2);
		}
	}
}

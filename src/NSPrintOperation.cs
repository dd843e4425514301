/*
 * Prints or previews a view page by page through a Windows Forms PrintDocument.
 * printOperationWithView stores the view and print info, and copies the printer and page settings
 * into the document. runOperationModalForWindow then either opens a preview sized to the document
 * window or prints directly. Each page is produced by the PrintPage handler, which asks the view
 * to draw one page-sized rectangle. It uses a static page counter that is shared by all operations
 * and reset at the start of each run.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace NextStep
{
	/// <summary>
	/// 	<para>Bridge data class. Leave default.</para>
	/// </summary>
	public class PrintResults
	{
		/// <summary>
		/// Left false, a view's result ends printing after the current page.
		/// </summary>
		public bool hasMorePages = false;
		public bool usesOwnbitmap = true;
	}

	/// <summary>
	/// 	<para>Bridge Class - Does not entirely match .Net APIs</para>
	///     <para>You cannot obtain an NSPrintInfo object from NSDocument and use it for print preview and printing. Use NSPrintTarget instead.</para>
	///     <para>You cannot print a document by implementing a dictionary per NeXTStep specification.</para>
	/// </summary>
    public class NSPrintOperation
    {
		#region Variables
		private NSView _view = null;
		private NSPrintInfo _printInfo = null;
		private PrintDocument _printDocument = new PrintDocument();
		/// <summary>
		/// Static, so every NSPrintOperation shares one page counter.
		/// </summary>
		private static int _currentPrintPageNumber;
		private bool _showPanels = true;
		#endregion

		/// <summary>
		/// Default constructor - connects the page printing handler.
		/// </summary>
		public NSPrintOperation()
		{
			this._printDocument.PrintPage += new PrintPageEventHandler(this._printDocument_PrintPage);
		}

		#region Methods
		/// <summary>
		/// The rectangle starts at 0,0 and is the paper size minus the margins, in points. The view
		/// draws the page whose number the counter holds and reports whether more pages follow.
		/// </summary>
		private void _printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Mono draws images and text boxes wrongly on a printer in units of 1/100 inch; points
			// scaled by 0.72 give the same units.
			if (!_printDocument.PrintController.IsPreview)
			{
				e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
				e.Graphics.ResetTransform();
				e.Graphics.ScaleTransform(0.72f, 0.72f);
			}
			NextStep.Definitions.NSSize paperSize = _printInfo.paperSize();
			NextStep.Definitions.NSRect printRect = Methods_NS.NSMakeRect(0, 0, paperSize.width - (_printInfo.leftMargin() + _printInfo.rightMargin()), paperSize.height - (_printInfo.bottomMargin() + _printInfo.topMargin()));
			
			PrintResults pResults = _view.PrintRect(printRect, _printInfo, e, e.Graphics, _currentPrintPageNumber);

			e.HasMorePages = pResults.hasMorePages;
			// After the last page the counter returns to 0, so a later print from the preview
			// starts again at page 0.
			_currentPrintPageNumber++;
			if (!pResults.hasMorePages)
                _currentPrintPageNumber = 0;
		}
		public static NSPrintOperation PDFOperationWithView(NSView view, NextStep.Definitions.NSRect rect, NSMutableData data, NSPrintInfo printInfo)
		{
			return new NSPrintOperation();
		}
		public void setShowPanels(bool showPanels)
		{
			_showPanels = showPanels;
		}
		public bool runOperation()
		{
			return false;
		}
		public static NSPrintOperation printOperationWithView(NSView view, NSPrintInfo printInfo)
		{
			NSPrintOperation result = new NSPrintOperation();
			result._view = view;
			result._printInfo = printInfo;
			// The document takes the print info's printer and page settings, so paper, margins and
			// orientation match.
			result._printDocument.PrinterSettings = printInfo.PageSettings.PrinterSettings;
			result._printDocument.DefaultPageSettings = printInfo.PageSettings;
			_currentPrintPageNumber = 0;
            return result;
		}
		public void setCanSpawnSeparateThread(bool flag)
		{

		}
		public void runOperationModalForWindow(NSWindow docWindow, NSObject delegate_, SEL didRunSelector, NSObject contextInfo)
		{
			_currentPrintPageNumber = 0;
			// With panels shown, PrintPreviewDialog renders the pages through the same PrintPage
			// handler; otherwise Print sends them straight to the printer.
			if (_showPanels)
            {
				PrintPreviewDialog previewDlg = new PrintPreviewDialog();
				previewDlg.Document = _printDocument;
				System.Drawing.Rectangle bounds = docWindow.winForm.Bounds;
				previewDlg.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			    previewDlg.ShowDialog();
            }
            else
			    _printDocument.Print();
			return;
		}
		#endregion
    }
}

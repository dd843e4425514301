/*
 * Keeps one set of Windows Forms page settings and reports every size and margin in points.
 * PageSettings stores hundredths of an inch, so each value is divided by 100 and multiplied by 72;
 * for example, 100 hundredths become 72 points. Paper size and margins are read through caches.
 * The setters and initWithDictionary clear those caches through InvalidateCachedPrintInfo, so a
 * change made to PageSettings without one of those calls is not seen until the next invalidation.
 * dictionary() writes the settings out in points and initWithDictionary reads them back, which is
 * how copy rebuilds an instance. PageSetup edits the settings through the standard page setup
 * dialog.
 */
using NextStep.Definitions;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Globalization;

namespace NextStep
{
	/// <summary>
	/// 	<para>Bridge Class - Does not entirely match .Net APIs</para>
	///     <para>You cannot obtain an NSPrintInfo object from NSDocument and use it for print preview and printing. Use NSPrintTarget instead.</para>
	/// </summary>
	public class NSPrintInfo : NSObject
	{
		/// <summary>
		/// Pagination and centering are only stored here and written out by dictionary(); nothing
		/// in this class uses them to lay out pages.
		/// </summary>
		private NextStep.Definitions.NSPrintingPaginationMode _horizontalPagination;
		private NextStep.Definitions.NSPrintingPaginationMode _verticalPagination;
		private bool _horizontallyCentered;
		private bool _verticallyCentered;
		/// <summary>
		/// Paper size in points, trusted only while _cachedPaperSizeValid is true.
		/// </summary>
		private NextStep.Definitions.NSSize _cachedPaperSize;

		private bool _cachedPaperSizeValid = false;//true if _cachedPaperSize is up to date
		/// <summary>
		/// Guards _cachedMargins in the same way that _cachedPaperSizeValid guards
		/// _cachedPaperSize.
		/// </summary>
		private bool _cachedMarginsValid = false;

		/// <summary>
		/// Replaced in the constructor by the default printer's page settings.
		/// </summary>
		private PageSettings _pageSettings = new PageSettings();

		/// <summary>
		/// Paper size used when no printer is installed
		/// </summary>
		private PaperSize _defaultPaperSize = new PaperSize("DefaultPaperSize", 850, 1100);

		/// <summary>
		/// The page settings used for page setup, print preview and printing
		/// </summary>
		public PageSettings PageSettings
		{
			get { return _pageSettings; }
			// Replacing the settings object does not clear the cached paper size or margins.
			set { _pageSettings = value; }
		}

		/// <summary>
		/// 	<para>Cached margins in hundredths of an inch: left, top, right, bottom.</para>
		/// </summary>
		private int[] _cachedMargins = new int[4];

		/// <summary>
		/// Starts from the default page settings of a new PrinterSettings and forces portrait,
		/// whatever the printer's own default is.
		/// </summary>
		public NSPrintInfo()
		{
			_pageSettings = new PrinterSettings().DefaultPageSettings;
			_pageSettings.Landscape = false;
		}

		/// <summary>
		/// There is only one printer setting object
		/// </summary>
		private static NSPrintInfo _sharedPrintInfo = new NSPrintInfo();
		/// <summary>
		/// Job disposition and paper name are only stored and carried through dictionary() and
		/// initWithDictionary.
		/// </summary>
		private NSString _jobDisposition = (NSString)"";
		private NSString _paperName = (NSString)"";

		/// <summary>
		/// Returns the shared print info object.
		/// </summary>
		/// <returns></returns>
		public static NSPrintInfo sharedPrintInfo()
		{
			// Every caller gets the same instance, so a change made through one caller is seen by
			// all.
			return NSPrintInfo._sharedPrintInfo;
		}

		private static bool _DidCheckIfPrinterIsInstalled = false;
		private static bool _HasPrinterInstalled = false;

		/// <summary>
		/// The installed-printer query runs only once per process. If it throws, the exception is
		/// swallowed and the stored answer stays false. Later calls return the stored answer even
		/// if printers are added or removed afterwards.
		/// </summary>
		public static bool HasPrinterInstalled()
        {
			if (!_DidCheckIfPrinterIsInstalled)
            {
				try
				{
					_HasPrinterInstalled = PrinterSettings.InstalledPrinters.Count > 0;
				}
				catch{ }
				_DidCheckIfPrinterIsInstalled = true;
			}
			return _HasPrinterInstalled;
        }


		/// <summary>
		/// Should be updated and cached when settings are created
		/// or changed
		/// </summary>
		/// <returns></returns>
		public NextStep.Definitions.NSSize paperSize()
		{
			// Worked example: a Letter size of 850 by 1100 hundredths gives 8.5 by 11 inches,
			// which is 612 by 792 points. In landscape the two values swap to 792 by 612.
			NextStep.Definitions.NSSize result = _cachedPaperSize;
			if (!_cachedPaperSizeValid)
			{
				// Without a printer, the fixed 850 by 1100 default size is used instead of the
				// settings' own paper size.
				PaperSize pSize = HasPrinterInstalled() ? _pageSettings.PaperSize : _defaultPaperSize;
				// PaperSize always describes the sheet in portrait, so landscape swaps width and
				// height here.
				float w = _pageSettings.Landscape ? pSize.Height : pSize.Width;
				float h = _pageSettings.Landscape ? pSize.Width : pSize.Height;
				
				result.width = w ;
				//100 hundredths of an inch to inches
				result.width /= 100.0f;
				//times 72 = times 72 pts/inch
				result.width *= 72.0F;

				result.height = h ;
				result.height /= 100.0f;
				result.height *= 72.0F;

				_cachedPaperSizeValid = true;
				_cachedPaperSize = result;
			}
			return result;
		}
		/// <summary>
		/// Sets the paper size and invalidates the cached paper size and margins
		/// </summary>
		/// <param name="paperSize"></param>
		public void setPaperSize(NextStep.Definitions.NSSize paperSize)
		{
			// Converts points back to hundredths of an inch and truncates; for example, 612 by 792
			// points become 850 by 1100. The size is given as paperSize() reports it, so in
			// landscape it is swapped back to the portrait sheet.
			float w = _pageSettings.Landscape ? paperSize.height : paperSize.width;
			float h = _pageSettings.Landscape ? paperSize.width : paperSize.height;
			_pageSettings.PaperSize = new PaperSize("untitled", (int)(w / 72.0 * 100.0), (int)(h / 72.0 * 100.0));
			InvalidateCachedPrintInfo();
		}
		/// <summary>
		/// Left margin in points.
		/// </summary>
		/// <returns></returns>
		public float leftMargin()
		{			
			// _cachedMargins is ordered left, top, right, bottom, so the left margin is index 0. A
			// 100-hundredths margin gives 72 points.
			this.CachePageMargins();
			float hundreths = (float)(_cachedMargins[0]);
			float inches = hundreths / 100.0f;
			
			return inches * 72.0f;
		}
		/// <summary>
		/// Right margin in points
		/// </summary>
		/// <returns></returns>
		public float rightMargin()
		{
			this.CachePageMargins();
			float hundreths = (float)(_cachedMargins[2]);
			float inches = hundreths / 100.0f;

			return inches * 72.0f;
		}
		/// <summary>
		/// Top margin in points.
		/// </summary>
		/// <returns></returns>
		public float topMargin()
		{
			this.CachePageMargins();

			float hundreths = (float)(_cachedMargins[1]);
			float inches = hundreths / 100.0f;

			return inches * 72.0f;
		}
		/// <summary>
		/// Bottom margin in points
		/// </summary>
		/// <returns></returns>
		public float bottomMargin()
		{			
			this.CachePageMargins();

			float hundreths = (float)(_cachedMargins[3]);
			float inches = hundreths / 100.0f;
			
			return inches * 72.0f;
		}

		#region instance methods
		/// <summary>
		/// Returns true only when the key holds an NSNumber or an NSString. For a missing key, or a
		/// value of any other type, num stays 0 and the method returns false.
		/// </summary>
		private bool numberFromDictionaryKey(NSDictionary aDictionary, NSObject key, out float num)
		{
			num = 0;
			NSObject val = aDictionary.objectForKey(key);
			if (val != null)
			{
				if (val is NSNumber)
				{
					num = ((NSNumber)val).floatValue();
				}
				else if (val is NSString)
				{
					num = ((NSString)val).floatValue();
				}
				else
				{
					val = null;
				}
			}
			return val != null;
		}

		private int HundredthsToPoints(int hundredths)
		{
			 return (int)Math.Round(hundredths * 0.72);
		}

		public NSPrintInfo initWithDictionary(NSDictionary aDictionary)
		{
			float num = 0;
			NSObject val;
			// A missing or unusable pagination entry falls back to mode 1.
			this._horizontalPagination = (NextStep.Definitions.NSPrintingPaginationMode)(int)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSHorizonalPagination", out num) ? num : 1);
			// Centering is true when the key is missing, or when its number is greater than 0.
			this._horizontallyCentered = !this.numberFromDictionaryKey(aDictionary, (NSObject)"NSHorizontallyCentered", out  num) || (double)num > 0.0;
			// A missing job disposition or paper name becomes an empty string. A present value is
			// cast to NSString.
			this._jobDisposition = (val = aDictionary.objectForKey((NSObject)"NSJobDisposition")) != null ? (NSString)val : NSString.ns("");
			this._paperName = (val = aDictionary.objectForKey((NSObject)"NSPaperName")) != null ? (NSString)val : NSString.ns("");
			val = aDictionary.objectForKey((NSObject)"NSPaperSize");
			// A margin read from the dictionary, or the current one when the key is missing, is in
			// points and is stored in hundredths with rounding; for example, 36 points become 50.
			_pageSettings.Margins.Bottom = (int)Math.Round((double)((float)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSBottomMargin", out  num) ? (double)num : this.bottomMargin()) / 72f * 100f));
			_pageSettings.Margins.Left = (int)Math.Round((double)((float)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSLeftMargin", out  num) ? (double)num : this.leftMargin()) / 72f * 100f));
			_pageSettings.Margins.Right = (int)Math.Round((double)((float)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSRightMargin", out  num) ? (double)num : this.rightMargin()) / 72f * 100f));
			_pageSettings.Margins.Top = (int)Math.Round((double)((float)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSTopMargin", out  num) ? (double)num : this.topMargin()) / 72f * 100f));
			this._verticalPagination = (NextStep.Definitions.NSPrintingPaginationMode)(this.numberFromDictionaryKey(aDictionary, (NSObject)"NSVerticalPagination", out  num) ? (int)num : 1);
			this._verticallyCentered = !this.numberFromDictionaryKey(aDictionary, (NSObject)"NSVerticallyCentered", out  num) || (double)num > 0.0;
			try 
			{
				// An NSOrientation value of exactly 1 means landscape. Without that key, a sheet
				// that is wider than it is tall is treated as landscape.
				if (this.numberFromDictionaryKey(aDictionary, (NSObject)"NSOrientation", out  num))
					_pageSettings.Landscape = num == 1f;
				else if (val is NSValue ? ((NSValue)val).sizeValue().width > ((NSValue)val).sizeValue().height : _pageSettings.PaperSize.Width > _pageSettings.PaperSize.Height) 
					_pageSettings.Landscape = true;
				else
					_pageSettings.Landscape = false;

			}
			catch (Exception)
			{
			}
			// Only an NSValue entry sets the paper size. setPaperSize converts it from points to
			// hundredths, read in the orientation just set.
			if (val != null && val is NSValue)
			{
				this.setPaperSize(((NSValue)val).sizeValue());
			}
			// Clears both caches so the next size or margin query re-reads the new settings.
			InvalidateCachedPrintInfo();
			return this;
		}
		public override NSObject copy()
		{
			// Copies by writing this instance out with dictionary() and reading it back with
			// initWithDictionary. Only the keys that initWithDictionary reads carry over; the rest
			// of the new instance keeps the defaults from its constructor.
			NSPrintInfo nsPrintInfo = new NSPrintInfo();
			nsPrintInfo.initWithDictionary(this.dictionary());
			return nsPrintInfo;
		}

		protected void InvalidateCachedPrintInfo()
		{
			_cachedPaperSizeValid = false;
			_cachedMarginsValid = false;
		}
		public void setJobDisposition(NSString disposition)
		{
			this._jobDisposition = disposition;
		}
		/// <summary>
		/// Any orientation other than portrait is stored as landscape.
		/// </summary>
		public void setOrientation(NextStep.Definitions.NSPrintingOrientation orientation)
		{
			_pageSettings.Landscape = (int)orientation != (int)NextStep.Definitions.NSPrintingOrientation.NSPortraitOrientation;
			InvalidateCachedPrintInfo();
		}
		public NextStep.Definitions.NSPrintingOrientation orientation()
		{
			return _pageSettings.Landscape ? NextStep.Definitions.NSPrintingOrientation.NSLandscapeOrientation : NextStep.Definitions.NSPrintingOrientation.NSPortraitOrientation;
		}
		public void setHorizontalPagination(NextStep.Definitions.NSPrintingPaginationMode mode)
		{
			_horizontalPagination = mode;
			InvalidateCachedPrintInfo();
		}
		public void setVerticalPagination(NextStep.Definitions.NSPrintingPaginationMode mode)
		{
			this._verticalPagination = mode;
			InvalidateCachedPrintInfo();
		}
		public void setHorizontallyCentered(bool flag)
		{
			this._horizontallyCentered = flag;
			InvalidateCachedPrintInfo();
		}
		public void setVerticallyCentered(bool flag)
		{
			this._verticallyCentered = flag;
			InvalidateCachedPrintInfo();
		}
		public void setBottomMargin(float margin)
		{
			// Points are converted to hundredths and truncated, not rounded; for example, 36.5
			// points give 50.69, which becomes 50.
			_pageSettings.Margins.Bottom = (int)((margin / 72) * 100f);
			InvalidateCachedPrintInfo();
		}
		public void setRightMargin(float margin)
		{
			_pageSettings.Margins.Right = (int)((margin / 72) * 100f);
			InvalidateCachedPrintInfo();
		}
		public void setLeftMargin(float margin)
		{
			_pageSettings.Margins.Left = (int)((margin / 72) * 100f);
			InvalidateCachedPrintInfo();
		}
		public void setTopMargin(float margin)
		{
			_pageSettings.Margins.Top = (int)((margin / 72) * 100f);
			InvalidateCachedPrintInfo();
		}
		public void setPaperName(NSString name)
		{
			_paperName = name;
		}
		/// <summary>
		/// Builds the dictionary that initWithDictionary reads. Margins and paper size are written
		/// in points, and fields this class does not track are filled with fixed values.
		/// </summary>
		public NSMutableDictionary dictionary()
		{
			NSMutableDictionary result = new NSMutableDictionary();
			NSMutableDictionary deviceDescription = new NSMutableDictionary();
			NSMutableDictionary printer = new NSMutableDictionary();
			result.setObject((NSObject)new NSNumber(this.bottomMargin()), (NSObject)"NSBottomMargin");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSCopies");
			result.setObject((NSObject)new NSNumber(0), (NSObject)"NSDetailedErrorReporting");
			result.setObject((NSObject)NSString.ns(""), (NSObject)"NSFaxNumber");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSFirstPage");
			result.setObject((NSObject)new NSNumber((int)this._horizontalPagination), (NSObject)"NSHorizonalPagination");
			result.setObject((NSObject)new NSNumber(this._horizontallyCentered), (NSObject)"NSHorizontallyCentered");
			result.setObject((NSObject)this._jobDisposition, (NSObject)"NSJobDisposition");
			// The page range is written as 1 to int.MaxValue, which stands for all pages.
			result.setObject((NSObject)new NSNumber(int.MaxValue), (NSObject)"NSLastPage");
			result.setObject((NSObject)new NSNumber(this.leftMargin()), (NSObject)"NSLeftMargin");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSMustCollate");
			// The orientation is written as its enum's integer value.
			result.setObject((NSObject)new NSNumber((int)this.orientation()), (NSObject)"NSOrientation");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSPagesAcross");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSPagesDown");
			result.setObject((NSObject)this._paperName, (NSObject)"NSPaperName");
			result.setObject((NSObject)NSValue.valueWithSize(this.paperSize()), (NSObject)"NSPaperSize");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSPrintAllPages");
			result.setObject((NSObject)new NSNumber(0), (NSObject)"NSPrintProtected");
			// Stamps the current local time, formatted with the current culture.
			result.setObject((NSObject)NSString.ns(DateTime.Now.ToString()), (NSObject)"NSPrintTime");
			result.setObject((NSObject)NSString.ns(""), (NSObject)"NSPrinterName");
			result.setObject((NSObject)new NSNumber(this.rightMargin()), (NSObject)"NSRightMargin");
			result.setObject((NSObject)NSString.ns(""), (NSObject)"NSSavePath");
			result.setObject((NSObject)new NSNumber(1), (NSObject)"NSScalingFactor");
			result.setObject((NSObject)new NSNumber(this.topMargin()), (NSObject)"NSTopMargin");
			result.setObject((NSObject)new NSNumber((int)this._verticalPagination), (NSObject)"NSVerticalPagination");
			result.setObject((NSObject)new NSNumber(this._verticallyCentered), (NSObject)"NSVerticallyCentered");
			result.setObject((NSObject)printer, (NSObject)"NSPrinter");
			printer.setObject((NSObject)deviceDescription, (NSObject)"Device Description");
			deviceDescription.setObject((NSObject)NSString.ns("YES"), (NSObject)"NSDeviceIsPrinter ");
			printer.setObject((NSObject)new NSNumber(3), (NSObject)"Language Level");
			printer.setObject((NSObject)NSString.ns(""), (NSObject)"Name");
			printer.setObject((NSObject)NSString.ns(""), (NSObject)"Type");
			return result;
		}
		public NextStep.Definitions.NSRect imageablePageBounds()
		{
			// Example: a 612 by 792 point sheet with 72-point margins on every side gives origin
			// (72, 72) and size 468 by 648. The origin uses the bottom margin, which counts y from
			// the bottom of the page.
			NextStep.Definitions.NSRect result = default(NextStep.Definitions.NSRect);
			result.size = this.paperSize();
			result.origin.x = this.leftMargin();
			result.origin.y = this.bottomMargin();
			result.size.width -= (this.leftMargin() + this.rightMargin());
			result.size.height -= (this.bottomMargin() + this.topMargin());
			return result;
		}

		protected void CachePageMargins()
		{
			// Copies the four margins once, in the order left, top, right, bottom, and keeps them
			// until InvalidateCachedPrintInfo clears the flag.
			if (!_cachedMarginsValid)
			{
				_cachedMargins[0] = _pageSettings.Margins.Left;
				_cachedMargins[1] = _pageSettings.Margins.Top;
				_cachedMargins[2] = _pageSettings.Margins.Right;
				_cachedMargins[3] = _pageSettings.Margins.Bottom;
				_cachedMarginsValid = true;
			}
		}
		/// <summary>
		///		<para>Bridge Method</para>
		/// </summary>
		/// <param name="document"></param>
		/// <returns></returns>
		public bool PageSetup(NSDocument document)
		{
			// Returns true only when the user confirms with OK. In that case the dialog's settings
			// are adopted and the caches are cleared.
			bool result = false;
			PageSetupDialog pdialog = new PageSetupDialog();
			pdialog.PageSettings = this._pageSettings;
			pdialog.PrinterSettings = this._pageSettings.PrinterSettings;

			// In metric regions the dialog shows millimetres; it converts the margins, which are in
			// hundredths of an inch, to them and back (Mono's dialog always does).
			pdialog.EnableMetric = true;

			if (pdialog.ShowDialog() == DialogResult.OK)
			{
				this._pageSettings = pdialog.PageSettings;
				result = true;
				InvalidateCachedPrintInfo();
			}

			return result;
		}
		#endregion
	} 
}

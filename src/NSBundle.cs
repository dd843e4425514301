/*
 * Defines NSRange, a location and length pair compared field by field, and NSBundle, which holds a
 * folder path.
 */
using System.Windows.Forms;

using NextStep.Definitions;

namespace NextStep
{
	#region STRUCT NSRange
	//--------------------------------------------------
	// Class NSRange
	//--------------------------------------------------

	public struct NSRange
	{
		public int location;
		public int length;
		public NSRange(int x, int y) { location = x; length = y; }

		public bool isEqualTo(NSRange range)
		{
			return this.location == range.location
			&& this.length == range.length;
		}
	}
	#endregion

	#region CLASS NSBundle
	//--------------------------------------------------
	// Class NSBundle
	//--------------------------------------------------
	public class NSBundle
	{
		public string _path;

		public NSBundle(string path)
		{
			_path = path;
		}

        public static NSBundle mainBundle()
		{
			// Each call builds a new bundle for the application folder.
			return new NSBundle(ExtraMethods.GetAppFolder());
		}

		public NSString bundlePath()
		{
			return _path;
		}

		public NSString localizedStringForKey(NSString key, NSString value, NSString tableName)
		{
			// Returns the given value unchanged; the key and the table name play no part.
			return value;
		}
	}
	#endregion	//CLASS NSBundle
}

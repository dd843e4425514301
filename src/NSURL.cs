/*
 * Holds a URL as the string it was created from, without parsing it. copyWithZone ignores the zone
 * and builds a new instance from the same string.
 */
namespace NextStep
{
	/// <summary>
	/// Summary description for NSURL.
	/// </summary>
	public class NSURL : NSObject
	{
		private NSString _urlString;
		public NSObject initWithString(NSString URLString) {
			_urlString = URLString;
			return this;
		}

		public static NSURL URLWithString(NSString URLString) {
			return (NSURL)new NSURL().initWithString(URLString);
		}

		public virtual NSString absoluteString() {
			return _urlString;
		}

		public virtual NSObject copyWithZone(NSZone zone) {
			return URLWithString(_urlString);
		}
	}
}

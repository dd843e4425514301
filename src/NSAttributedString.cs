/*
 * Pairs a string with an attribute dictionary and passes measuring and drawing to the current
 * NSGraphicsContext; the one-argument initWithString leaves the attributes unchanged, which is
 * null if they were never set.
 */
using NextStep.Definitions;

namespace NextStep
{
	public class NSAttributedString : NSObject
	{
		protected NSDictionary _list;
		protected string _string;

		public int hash()
		{
			return _string.GetHashCode();
		}

		public NSAttributedString initWithString(NSString aString, NSDictionary attributes)
		{
			_string = aString;
			_list = attributes;
			return this;
		}

		public NSAttributedString initWithString(NSString aString)
		{
			_string = aString;
			return this;
		}

		public NSSize size()
		{
			return NSGraphicsContext.currentContext().SizeOfStringWithAttributes(_string, _list);
		}

		public void drawAtPoint(NSPoint point)
		{
			NSGraphicsContext.currentContext().drawTextAtPoint(_string, point, _list);
		}
	}
}

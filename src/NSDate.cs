/*
 * Wraps a DateTime for Cocoa-style creation, comparison, formatting and conversion from seconds
 * since the Unix epoch.
 */
using System;
using NextStep.Definitions;

namespace NextStep
{
	public class NSDate : NSObject
	{
		System.DateTime _date;
		public System.DateTime winDate {get{return _date;} set {_date = value;}}
		
		
		public NSDate(System.DateTime date) {
			winDate = date;
		}
		
		public static NSDate distantFuture() {
			// A fixed far-future date, built new on every call.
			return new NSDate(new System.DateTime(5000,1,1));
		}
 
		public static NSDate distantPast() {
			return new NSDate(System.DateTime.MinValue);
		}
		
				
		public static implicit operator System.DateTime (NSDate date) {
			// A null NSDate converts to DateTime(0), the same as DateTime.MinValue.
			if (date != null) return date.winDate;
			else return new System.DateTime(0);
		}
		
		public static NSDate date() {
			return new NSDate(System.DateTime.Now);
		}
		
		public virtual NSComparisonResult compare(NSDate anotherDate) {
			int comparison = System.DateTime.Compare(this.winDate, anotherDate.winDate);
			// When this date is later the result is NSOrderedDescending; when it is earlier the
			// result is NSOrderedAscending.
			if (comparison == 0)
				return NSComparisonResult.NSOrderedSame;
			else if (comparison > 0)
				return NSComparisonResult.NSOrderedDescending;
			else
				return NSComparisonResult.NSOrderedAscending;
		}
		
		public virtual NSString descriptionWithCalendarFormat(NSString format, NSTimeZone aTimeZone, NSDictionary localeDictionary) {
			// Only the format string is applied, as a .NET DateTime format; the time zone and
			// locale arguments have no effect.
			return (NSString) winDate.ToString(format.winString);
		}
		
		public static NSDate dateWithTimeIntervalSince1970(NSTimeInterval seconds)
		{
			NSDate date = new NSDate(new System.DateTime(1970, 1, 1));
			// Example: 86400 seconds gives one day after the epoch.
			date.winDate = date.winDate.AddSeconds(seconds.winValue);
			return date;
		}
	}
}

/*
 * Holds a single DateTime and converts it to DateTime, string and NSString, with equality and
 * hashing taken from that DateTime.
 */
using System;

namespace NextStep
{
	public class NSCalendarDate : NSObject
	{
		public System.DateTime _date;
		
		public System.DateTime winDateTime {
			get { return _date; }
			set { _date = value; }
		}
		
		public NSCalendarDate() : base () {
		}
		
		public NSCalendarDate(string date) : base () {
			try {
				// Parsing follows Convert.ToDateTime. If the text cannot be parsed, the exception
				// is swallowed and the date stays at the default DateTime.
				winDateTime = Convert.ToDateTime(date);
			} catch (Exception) {
			}
		}
		
		public NSCalendarDate(System.DateTime date){
			_date = date;
		}
		
		public static NSCalendarDate calendarDate() {
			return new NSCalendarDate(System.DateTime.Now);
		}
		
		/// <summary>
		/// The format is a .NET DateTime format string, handed unchanged to ToString.
		/// </summary>
		public string descriptionWithCalendarFormat(string windowsDateFormat) {
			return this._date.ToString(windowsDateFormat);
		}
		
		public override int GetHashCode()
		{
			return this._date.GetHashCode();
		}
		
		/// <summary>
		/// A null reference converts to the default DateTime rather than throwing; the string and
		/// NSString conversions give null instead.
		/// </summary>
		public static implicit operator System.DateTime(NSCalendarDate x) {
			if (x != null) return x.winDateTime;
			else return new System.DateTime();
		}
		
		public static implicit operator String(NSCalendarDate x) {
			if (x != null) return x.winDateTime.ToString();
			else return null;
		}
		
		public static implicit operator NSString(NSCalendarDate x) {
			if (x != null) return new NSString(x.winDateTime.ToString());
			else return null;
		}
		
		public override bool Equals(object obj)
		{
			if (obj != null) return ((NSCalendarDate) obj).winDateTime.Equals(this._date);
			return false;
		}
		
		public override String ToString() {
			return _date.ToString();
		}
	}
}

using System;

namespace NextStep
{
#region Summary
    ///<summary>
    /// Represent a character set in the Cocoa-World
    ///</summary>
#endregion
	public class NSCharacterSet : NSObject
	{
		protected string _string;
		
		public NSCharacterSet() : base()
		{
			_string = "";
		}
		public NSCharacterSet(string characters) : base()
		{
			_string = characters;
		}
		
		#region Summary
        ///<summary>
        /// Returns whether or not a character is in this character set
        ///</summary>
#endregion
		public bool characterIsMember(char character)
		{
			return _string.IndexOf(character, 0) != -1;
		}
		
		#region Summary
        ///<summary>
        /// Returns an NSCharacterSet with the letters and the decimal digits
        ///</summary>
#endregion
		public static NSCharacterSet alphanumericCharacterSet()
		{
			return new NSCharacterSet(letterCharacterSet().winString + decimalDigitCharacterSet().winString);
		}
		#region Summary
        ///<summary>
        /// Returns an NSCharacterSet with the space and tab characters
        ///</summary>
#endregion
		public static NSCharacterSet whitespaceCharacterSet()
		{
			return new NSCharacterSet(" \t");
		}
		#region Summary
        ///<summary>
        /// Returns an NSCharacterSet with the decimal digits 0-9
        ///</summary>
#endregion
		public static NSCharacterSet decimalDigitCharacterSet()
		{
			return new NSCharacterSet("1234567890");
		}
		#region Summary
        ///<summary>
        /// Returns a character set with 'letters'
        ///</summary>
#endregion
		public static NSCharacterSet letterCharacterSet()
		{
			return new NSCharacterSet("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
		}
		#region Summary
        ///<summary>
        /// Returns an empty character set
        ///</summary>
#endregion
        public static NSCharacterSet illegalCharacterSet()
        {
            return new NSCharacterSet("");
        }
		public static NSCharacterSet characterSetWithCharactersInString(NSString aString)
		{
			return new NSCharacterSet(aString);
		}
		
		#region Summary
        ///<summary>
        /// Return the underlying String
        ///</summary>
#endregion
		public string winString
		{
			get {return _string;}
		}
	}
}

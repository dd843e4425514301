/*
 * Carries number-formatting settings as plain properties, while its NSFormatter overrides do no
 * conversion. Validation, parsing and formatting return false or a new NSString without reading
 * their arguments.
 */
namespace NextStep
{
	/// <summary>
	/// Provides Cocoa applications with facilities for converting integer and floating-point numbers.
	/// </summary>
	public class NSNumberFormatter : NSFormatter
	{
		/// <summary>
		/// Read and written only through the minimum and maximum properties; nothing here checks
		/// values against them.
		/// </summary>
		protected double _minimum;
		protected double _maximum;
		protected bool _allowsFloats;
		protected NSString _negativeFormat;
		protected NSString _positiveFormat;

		public NSNumberFormatter()
		{
		}

		/// <summary>
		/// Reports every partial string as invalid and leaves proposedSelRangePtr unchanged.
		/// </summary>
		public override bool isPartialStringValid(NSString partialStringPtr, ref NSRange proposedSelRangePtr,NSString origString,NSRange origSelRange,NSString error)
		{
			return false;
		}

		public override bool getObjectValue(ref NSObject obj, NSString string_, NSString error)
		{
			return false;
		}
		public override NSString stringForObjectValue(NSObject obj)
		{
			return new NSString();
		}

		public double minimum
		{
			get { return _minimum; }
			set {_minimum = value;}
		}
		public double maximum
		{
			get { return _maximum; }
			set {_maximum = value;}
		}
		public NSString positiveFormat
		{
			get { return _positiveFormat; }
			set {_positiveFormat = value;}
		}
		public NSString negativeFormat
		{
			get { return _negativeFormat; }
			set {_negativeFormat = value;}
		}
	}
}

/*
 * Declares the contract that subclasses implement: turn object values into strings, parse strings
 * back through the ref object, and check partial edits, possibly adjusting the selection range.
 */
namespace NextStep {
	using NextStep.Definitions;
	
	public abstract class NSFormatter : NSObject {
		protected NSFormatter() {}
		
		#region Methods

		public abstract bool isPartialStringValid(NSString partialStringPtr, 
			ref NSRange proposedSelRangePtr, NSString origString, NSRange origSelRange, NSString error);
		
		public abstract bool getObjectValue(ref NSObject obj, NSString string_, NSString error);

		public abstract NSString stringForObjectValue(NSObject obj);
		#endregion
	}
}

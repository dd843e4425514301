/*
 * An NSObject subclass with no members beyond a parameterless constructor.
 */
namespace NextStep
{
	public class NSClassDescription : NSObject
	{
		public NSClassDescription() :
			base ()
		{}
	}
}

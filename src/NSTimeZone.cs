namespace NextStep
{
	/// <summary>
	/// Summary description for NSTimeZone.
	/// </summary>
	public class NSTimeZone : NSObject
	{
		public NSTimeZone()
		{
		}
	}
}

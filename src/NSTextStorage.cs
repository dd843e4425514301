namespace NextStep
{
	/// <summary>
	/// Summary description for NSTextStorage.
	/// </summary>
	public class NSTextStorage : NSObject
	{
		public NSTextStorage()
		{
		}
	}
}

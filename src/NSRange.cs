/*
 * A value pair holding a start location and a length.
 */
namespace NextStep
{
	public struct NSRange
	{
		public int location;
		public int length;

		public NSRange(int location, int length)
		{
			this.location = location;
			this.length = length;
		}
	}
}

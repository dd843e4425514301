/*
 * Declares an empty zone type with only a parameterless constructor.
 */
namespace NextStep
{
	public class NSZone
	{
		public NSZone()
		{

		}
	}
}

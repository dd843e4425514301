/*
 * Hands out one shared object that holds the operating system version string. The string is read
 * from Environment.OSVersion once, when that object is constructed.
 */
namespace NextStep
{
	/// <summary>
	///     <para>Bridge class - does not entirely match .Net APIs</para>
	/// </summary>
	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo _aProcessInfo = new NSProcessInfo();
		public string _operatingSystem;

		public static NSProcessInfo processInfo()
		{
			return NSProcessInfo._aProcessInfo;
		}

		public NSProcessInfo()
		{
			// The version is captured once here; later calls return this stored text.
			this._operatingSystem = System.Environment.OSVersion.ToString();
		}

		/// <summary>
		///     <para>Bridge 'storyboard' method - returns a string that is the system's operating version.</para>
		/// </summary>
		/// <returns></returns>
		public virtual NSString operatingSystemVersionString()
		{
			return _operatingSystem;
		}
	}
}

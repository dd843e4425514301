/*
 * Exposes one static workspace instance through sharedWorkspace; its openURL opens nothing and
 * returns false.
 */
namespace NextStep
{
	using System.Windows.Forms;
	using NextStep.Definitions;

	public class NSWorkspace : NSObject
	{
		private static NSWorkspace _sharedWorkspace = new NSWorkspace();
		public virtual bool openURL(NSURL url) 
		{ 
			return false; 
		}
		public static NSWorkspace sharedWorkspace()
		{
			return NSWorkspace._sharedWorkspace;
		}
	}
}

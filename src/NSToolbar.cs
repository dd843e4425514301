/*
 * Keeps no toolbar state: the setters store nothing, initWithIdentifier returns the same instance,
 * and items returns null.
 */
using NextStep.Definitions;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSToolbar.
	/// </summary>
	public class NSToolbar : NSObject
	{
		public NSToolbar()
		{
		}

		public NSToolbar initWithIdentifier(NSString identifier) {
			return this;
		}

		public void setAllowsUserCustomization(bool flag) {
		}

		public void setAutosavesConfiguration(bool flag) {
		}

		public void setDisplayMode(NSToolbarDisplayMode displayMode) {
		}

		public NSArray items() {
			return null;
		}
	}
}

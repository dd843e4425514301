/*
 * Empty NSWindow subclass for panel-style windows, adding no behaviour.
 */
namespace NextStep {
	using System.Windows.Forms;
	using NextStep.Definitions;
	
	public class NSPanel : NSWindow {
		public NSPanel () { }
	}
}

/*
 * Stand-in for DesIntControlLibrary.BlankForm, a designer library's empty form that is not
 * available here. NSWindow.initWithContentRect creates one as the window of a window built in
 * code and sets its border and taskbar style itself, so a plain Form is all it needs.
 */
using System.Windows.Forms;

namespace DesIntControlLibrary
{
	public class BlankForm : Form {
		public BlankForm() {
		}
	}
}

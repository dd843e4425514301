/*
 * Wraps a ToolBarButton. Enabled state, label and tool tip go straight to the button, while the
 * identifier, action and target are only stored on this object. setImage and setPaletteLabel do
 * nothing.
 */
using System.Windows.Forms;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSToolbarItem.
	/// </summary>
	public class NSToolbarItem : NSObject
	{
		private ToolBarButton _winControl;
		private NSString _itemIdentifier;
		private SEL _action;
		private NSObject _target;

		public NSToolbarItem()
		{
			_winControl = new ToolBarButton();
		}

		/// <summary>
		/// Adopts an existing button; the default constructor instead makes a new one that is not
		/// placed in any toolbar.
		/// </summary>
		public NSToolbarItem(ToolBarButton toolbarButton) {
			_winControl = toolbarButton;
		}

		public virtual void setEnabled(bool value)
		{
			_winControl.Enabled = value;
		}

		public virtual bool enabled()
		{
			return _winControl.Enabled;
		}

		public NSToolbarItem initWithItemIdentifier(NSString identifier) {
			_itemIdentifier = identifier;
			return this;
		}

		public void setLabel(NSString label) {
			_winControl.Text = label;
		}

		public void setToolTip(NSString toolTip) {
			_winControl.ToolTipText = toolTip;
		}

		public void setImage(NSImage image) {
		}

		public NSString itemIdentifier() {
			return _itemIdentifier;
		}

		public void setPaletteLabel(NSString paletteLabel) {
		}

		public void setAction(SEL action) {
			_action = action;
		}

		public void setTarget(NSObject target) {
			_target = target;

		}
	}
}

/*
 * Pairs a TabPage with an optional NSView. The identifier is kept as a string in the page's Tag,
 * which is what NSTabView compares to find a wrapper or an index.
 */
using System.Windows.Forms;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSTabViewItem.
	/// </summary>
	public class NSTabViewItem : NSObject
	{
		private System.Windows.Forms.TabPage _tabPage;

		public NSObject identifier() {
			return (NSString)(string)_tabPage.Tag;
		}

        private NSView _view = null;

        public NSView getView() {
            return _view;
        }

		public void setIdentifier(NSObject identifier) {
			_tabPage.Tag = identifier.ToString();
		}

		public NSTabViewItem(System.Windows.Forms.TabPage tabPage) : this(tabPage, null)
		{
		}

		public NSTabViewItem(System.Windows.Forms.TabPage tabPage, NSView view)
		{
			this._tabPage = tabPage;
            this._view = view;

		}

		public System.Windows.Forms.TabPage winTabPage() {
			return _tabPage;
		}

		public void setColor(NSColor color) {
			 
		}

		/// <summary>
		/// Wraps the page with no view and runs init; each cast makes a new wrapper.
		/// </summary>
		public static explicit operator NSTabViewItem(System.Windows.Forms.TabPage aTabPage)
		{
			return (NSTabViewItem)new NSTabViewItem(aTabPage).init();
		}
	}
}

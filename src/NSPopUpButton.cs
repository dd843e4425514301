/*
 * Presents a Windows Forms ComboBox as a pop-up button whose items are plain strings. Item and
 * selection queries read the combo box directly. User selection changes are forwarded through
 * NSApp.ProcessWindowsEvent to HandleIndexChanged, which invokes the target and action. The
 * inherited _evadeEvents flag suppresses that forwarding while selectItemAtIndex or removeAllItems
 * change the list.
 */
namespace NextStep {
	using System;
	using System.Windows.Forms;
	using NextStep.Definitions;
	
	public class NSPopUpButton : NSButton {
		public ComboBox comboBox { get { return (ComboBox) this.winControl; } }
		public NSPopUpButton (ComboBox comboBox, NSWindow parentWindow) : base (comboBox, parentWindow)
		{
			// Selection changes are only reported through this handler, so both constructors must
			// attach it.
			comboBox.SelectedIndexChanged  += new EventHandler(winControl_SelectedIndexChanged);
		}
		public NSPopUpButton () : base (CreateComboBox(), null)
		{
			comboBox.SelectedIndexChanged  += new EventHandler(winControl_SelectedIndexChanged);
		}
		protected static ComboBox CreateComboBox () { return new ComboBox(); }
		/// <summary>
		/// Matches titles exactly and stops at the first match. It leaves _evadeEvents unset, so
		/// the selection change still reaches the target.
		/// </summary>
		public void selectItemWithTitle (NSString title) {
			for (int i = 0; i < comboBox.Items.Count; i++)
				if (comboBox.Items[i].ToString() == (string) title) {
					comboBox.SelectedIndex = i;
					break;
				}
		}
		public int numberOfItems () { return  comboBox.Items.Count; }
		/// <summary>
		/// Returns -1 when no item's text equals the title.
		/// </summary>
		public int indexOfItemWithTitle (NSString title) {
			for (int i = 0; i < comboBox.Items.Count; i++)
				if (comboBox.Items[i].ToString() == (string) title)
					return i;
			return -1;
		}
		public void selectItemAtIndex (int index) {
			// An empty list is left untouched. Otherwise the index is set with events suppressed,
			// so the target is not called.
			_evadeEvents = true; if (comboBox.Items.Count > 0) { _evadeEvents = true; comboBox.SelectedIndex = index; _evadeEvents = false; };
			_evadeEvents = false;
		}
		public void removeAllItems () {
			_evadeEvents = true; comboBox.Items.Clear(); _evadeEvents = false;
		}
		/// <summary>
		/// Builds a new NSMenuItem on each call from the selected text and this button's action
		/// selector.
		/// </summary>
		public NSMenuItem selectedItem () {
			if (comboBox.SelectedItem != null) {
				MenuItem winMenu = new MenuItem(comboBox.SelectedItem.ToString());
				return new NSMenuItem(winMenu, new SEL(_targetEventActionMethod));
			}
			return null;
		}
		/// <summary>
		/// Returns null when index is at or past the item count.
		/// </summary>
		public NSMenuItem itemAtIndex (int index) {
			if (comboBox.Items.Count > index){
				MenuItem winMenu = new MenuItem(comboBox.Items[index].ToString());
				return new NSMenuItem(winMenu, new SEL(_targetEventActionMethod));
			}
			return null;
		}
		public void addItemsWithTitles (NSArray itemTitles) {
			foreach (NSObject o in itemTitles)
				comboBox.Items.Add(o.ToString());
		}
		/// <summary>
		/// A null title is stored as an empty item. The first item added to a list with no
		/// selection is selected quietly, so the list is never left unselected after an add.
		/// </summary>
		public void addItemWithTitle (NSString title) {
			if (title == null) title = "";
			int index = comboBox.Items.Add(title.ToString());
			if (comboBox.SelectedItem == null) selectItemAtIndex(index);
		}
		public int indexOfSelectedItem () { return comboBox.SelectedIndex; }
		public NSString titleOfSelectedItem () {
			if (comboBox.SelectedItem != null)
				return comboBox.SelectedItem.ToString();
			else return null;
		}
		private void winControl_SelectedIndexChanged (object sender, EventArgs e)
		{
			if (_evadeEvents) return;
			// Events raised while _evadeEvents is set are dropped. All others are dispatched by
			// selector name, so renaming HandleIndexChanged breaks this dispatch.
			NSApplication.NSApp.ProcessWindowsEvent(new NSEvent(NSEventType.NSMouseExited, e, (NSResponder)null), this, new SEL("HandleIndexChanged"));

		}
		public void HandleIndexChanged () {
			// A null selection, as after the list is cleared, does not call the target.
			if (comboBox.SelectedItem == null) return;
			callTargetAndAction(this);
		}
	}
}

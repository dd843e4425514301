/*
 * Tests the tab view and toolbar wrappers over WinForms controls. A tab view's delegate is asked
 * before each selection, whether it is made through the tab view or on the TabControl itself, and
 * can refuse it. Toolbar items are enabled or disabled when a windows event is processed, by
 * asking the current view along the responder chain. A progress indicator shows and hides its
 * picture box, and a box's title cell sets its group box's text.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class TabToolbarTests
	{
		/// <summary>
		/// Logs each call as "should", "will" or "did" followed by the item's identifier, and
		/// refuses only the item named "three".
		/// </summary>
		class TabDelegate : NSObject
		{
			public ArrayList log = new ArrayList();
			public bool tabView_shouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item)
			{
				log.Add("should " + item.identifier());
				return (string)(NSString)item.identifier() != "three";
			}
			public void tabView_willSelectTabViewItem(NSTabView tabView, NSTabViewItem item) { log.Add("will " + item.identifier()); }
			public void tabView_didSelectTabViewItem(NSTabView tabView, NSTabViewItem item) { log.Add("did " + item.identifier()); }
		}

		class Validator : NSView
		{
			public string allowed;
			/// <summary>
			/// Enables only the toolbar item whose identifier equals allowed.
			/// </summary>
			public override bool validateToolbarItem(NSToolbarItem item) { return (string)item.itemIdentifier() == allowed; }
		}

		[Fact]
		public void TabSelectionAsksTheDelegateThenSendsWillAndDid()
		{
			NSWindow window = TestHost.NewWindow();
			TabControl tabs = Controls.On(window, new TabControl());
			tabs.Size = new Size(200, 120);
			NSTabView tabView = new NSTabView(tabs, window);
			foreach (string name in new string[] { "one", "two", "three" })
			{
				NSTabViewItem item = new NSTabViewItem(new TabPage(name));
				item.setIdentifier((NSString)name);
				tabView.addTabViewItem(item);
			}
			TabDelegate tabDelegate = new TabDelegate();
			tabView.setDelegate(tabDelegate);
			Assert.Equal(1, tabView.indexOfTabViewItemWithIdentifier((NSString)"two"));

			// The delegate refuses this, so only the "should" is logged and the first tab stays
			// selected.
			tabView.selectTabViewItemAtIndex(2);
			Assert.Equal(new object[] { "should three" }, tabDelegate.log.ToArray());
			Assert.Equal(0, tabs.SelectedIndex);
			// Choosing the refused page on the control itself is also turned back to 0.
			tabs.SelectedIndex = 2;
			Assert.Equal(0, tabs.SelectedIndex);
			tabDelegate.log.Clear();
			// The allowed page gets all three calls, in the order should, will, did.
			tabs.SelectedIndex = 1;
			Assert.Equal(new object[] { "should two", "will two", "did two" }, tabDelegate.log.ToArray());
			tabView.selectTabViewItemAtIndex(0);
			Assert.Same(tabView.tabViewItemAtIndex(0), tabView.selectedTabViewItem());

			Rectangle page = tabs.TabPages[0].ClientRectangle;
			// The content rect is the page's client rectangle in bottom-left coordinates: its y is
			// the distance from the page's bottom to the tab control's bottom.
			Assert.Equal(new NSRect(page.X, tabs.Height - page.Bottom, page.Width, page.Height), tabView.contentRect());

			// A page the tab view holds no item for is selected, also when its window becomes main.
			TabPage four = new TabPage("four");
			four.Tag = "four";
			tabs.TabPages.Add(four);
			tabView.selectTabViewItemAtIndex(3);
			Assert.Equal(3, tabs.SelectedIndex);
			Assert.Null(tabView.selectedTabViewItem());
			tabView.setDelegate(window.windowController());
			tabView.documentWindowChanged(new NSNotification(Constants_NS.NSWindowDidBecomeMainNotification, window));
			// An item given no identifier is found by its page.
			NSTabViewItem five = new NSTabViewItem(new TabPage("five"));
			tabView.addTabViewItem(five);
			tabs.SelectedIndex = 4;
			Assert.Same(five, tabView.selectedTabViewItem());
		}

		[Fact]
		public void ToolbarItemsFollowValidationAlongTheResponderChain()
		{
			NSWindow window = TestHost.NewWindow();
			ToolBar toolBar = Controls.On(window, new ToolBar());
			NSToolbarItem save = ToolbarItem(toolBar, "Save");
			NSToolbarItem open = ToolbarItem(toolBar, "Open");
			window.toolbarButtons.Add(save);
			window.toolbarButtons.Add(open);

			NSView root = Views.Root(window);
			Validator validator = new Validator();
			validator.allowed = "Save";
			root.addSubview(validator);
			NSApplication.NSApp.SetCurrentView(validator);
			// Processing an event with no target or selector validates the window's toolbar
			// buttons against the current view.
			NSApplication.NSApp.ProcessWindowsEvent(null, null);
			Assert.True(save.enabled());
			Assert.False(open.enabled());
			validator.allowed = "Open";
			// With the root as current view, the validator is not on the responder chain, so
			// neither item is enabled.
			NSApplication.NSApp.SetCurrentView(root);
			NSApplication.NSApp.ProcessWindowsEvent(null, null);
			Assert.False(save.enabled());
			Assert.False(open.enabled());
			NSApplication.NSApp.SetCurrentView(validator);
			NSApplication.NSApp.ProcessWindowsEvent(null, null);
			Assert.True(open.enabled());
			// An item made without a button still keeps the enabled state it is given.
			NSToolbarItem bare = new NSToolbarItem().initWithItemIdentifier("Print");
			bare.setToolTip("Print");
			bare.setEnabled(false);
			Assert.False(bare.enabled());

			PictureBox picture = Controls.On(window, new PictureBox());
			NSProgressIndicator progress = new NSProgressIndicator(picture, window);
			progress.stopAnimation(null);
			Assert.False(picture.Visible);
			progress.startAnimation(null);
			Assert.True(picture.Visible);
			GroupBox group = Controls.On(window, new GroupBox());
			NSBox box = new NSBox(group, window);
			((NSCell)box.titleCell()).setTitle("Options");
			Assert.Equal("Options", group.Text);
		}

		/// <summary>
		/// Adds a new button to the toolbar and wraps it in an item with the given identifier.
		/// </summary>
		static NSToolbarItem ToolbarItem(ToolBar toolBar, string identifier)
		{
			ToolBarButton button = new ToolBarButton();
			toolBar.Buttons.Add(button);
			return new NSToolbarItem(button).initWithItemIdentifier(identifier);
		}
	}
}

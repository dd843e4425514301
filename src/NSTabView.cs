/*
 * Adapts a Windows Forms TabControl to the NSTabView interface. An array of NSTabViewItem wrappers
 * sits beside the control's TabPages, and GetNSTabViewItem maps a page back to its wrapper. When
 * the control's selection changes, _tab_SelectedIndexChanged points the application's
 * currentDocumentView at the selected item's view. It then dispatches IndexChanged through
 * NSApplication.ProcessWindowsEvent, which asks the delegate whether to allow the selection and
 * sends the will and did callbacks. iCurrentIndexOfWindowsTab holds the last accepted index so
 * that a vetoed selection can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NextStep
{
    using NextStep.Definitions;
    /// <summary>
    /// Summary description for NSTabView.
    /// </summary>
    public class NSTabView : NSView
    {
        private NSTabViewType tabViewType;
        /// <summary>
        /// Last accepted selection index. IndexChanged writes it back into SelectedIndex when
        /// tabView:shouldSelectTabViewItem: returns false, so it is refreshed after each accepted
        /// or programmatic change.
        /// </summary>
        private int iCurrentIndexOfWindowsTab;

        /// <summary>
        /// Typed view of the control given to the base constructor; the cast throws if that control
        /// is not a TabControl.
        /// </summary>
        public TabControl tabControl {
            get {
                return (TabControl)this._winControl;
            }
        }

        protected static TabControl CreateTabControl() {
            return new TabControl();
        }

        /// <summary>
        /// Wrappers added through addTabViewItem, searched in order by GetNSTabViewItem. Pages
        /// added to the TabControl by other means have no entry here, so lookups for them return
        /// null.
        /// </summary>
        private NSArray cocaTabsArr = new NSArray();

        /// <summary>
        /// Reentrancy guard for IndexChanged, set for the length of one call and cleared in its
        /// finally block.
        /// </summary>
        bool insideIndexChanged = false;

        public NSTabView() : base(CreateTabControl(), null)
        {
            this.addEventHandlers();

            this.SetCurrrentIndexOfWindowsTab();
        }

        public void SetCurrrentIndexOfWindowsTab()
        {
            this.iCurrentIndexOfWindowsTab = this.tabControl.SelectedIndex;
        }


        public void addObservers() {
            // documentWindowChanged runs only after this registration; it receives every
            // window-became-main notification and filters by window itself.
            NSNotificationCenter.defaultCenter().addObserver(this, new NotificationEvent(this.documentWindowChanged), Constants_NS.NSWindowDidBecomeMainNotification, null);
        }

        public void documentWindowChanged(NSNotification notification)
        {
            // Reacts only when the window that became main belongs to the delegate, which must be
            // an NSWindowController or the cast throws.
            if ((object)notification.object_() == (object)((NSWindowController)this._delegate).getWindow()) {
                NSTabViewItem tabItem = this.GetNSTabViewItem(this.tabControl.SelectedTab);
                if (tabItem != null && tabItem.getView() != null)
                    NSApplication.NSApp.currentDocumentView = tabItem.getView();
            }
        }


        private void addEventHandlers()
        {
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this._tab_SelectedIndexChanged);
            this.tabControl.VisibleChanged += new System.EventHandler(this._tab_VisibilityChanged);
        }

        public NSTabView(TabControl tab, NSWindow parentWindow) : base(tab, parentWindow)
        {
            this.addEventHandlers();

            this.SetCurrrentIndexOfWindowsTab();
        }

        /// <summary>
        /// With pages, uses the selected page's client rectangle; with none, trims the control's
        /// client rectangle by 8 in width and 26 in height, e.g. 300x200 becomes 292x174 at the
        /// same origin. FlipY_Rect then converts the result against the control's full size.
        /// </summary>
        public static NSRect GetContectRect(System.Windows.Forms.TabControl tab) {
            NSRect r;
            if (tab.TabCount > 0)
                r = tab.TabPages[tab.SelectedIndex].ClientRectangle;
            else {
                r = tab.ClientRectangle;
                r.origin.y = r.origin.y + 0.0f;
                r.origin.x = r.origin.x + 0.0f;
                r.size.width = r.size.width - 8.0f;
                r.size.height = r.size.height - 26.0f;
            }

            r = NextStep.NSGraphicsContext.FlipY_Rect(r, tab.Bounds.Size);

            return r;
        }

        public NSRect contentRect()
        {
            // Winforms allowing TabControls to draw around/outside their boundaries
            // Need to adjust our client rectangle
            return GetContectRect(this.tabControl);
        }

        public void setTabViewType(NSTabViewType atabViewType)
        {
            this.tabViewType = atabViewType;
        }

        /// <summary>
        /// Null when the selected page has no wrapper in the array.
        /// </summary>
        public NSTabViewItem selectedTabViewItem()
        {
            NSTabViewItem tabItem = GetNSTabViewItem(this.tabControl.SelectedTab);
            if (tabItem == null)
                return null;
            else
                return tabItem;
        }

        /// <summary>
        /// index goes straight to TabPages, so an out-of-range value throws from the collection
        /// rather than returning null.
        /// </summary>
        public NSTabViewItem tabViewItemAtIndex(int index)
        {
            NSTabViewItem tabItem = GetNSTabViewItem(this.tabControl.TabPages[index]);
            if (tabItem == null)
                return null;
            else
                return tabItem;
        }

        public void removeTabViewItem(NSTabViewItem item)
        {
            cocaTabsArr.removeObject(item);
            this.tabControl.TabPages.Remove(item.winTabPage());
        }

        /// <summary>
        /// The wrapper is appended on every call, but the page only when the control lacks it, so
        /// repeated adds leave duplicate wrappers that lookups resolve to the first. The item's
        /// view becomes the current document view although the selection is unchanged.
        /// </summary>
        public void addTabViewItem(NSTabViewItem item)
        {
            cocaTabsArr.addObject(item);
            if (!this.tabControl.TabPages.Contains(item.winTabPage()))
                this.tabControl.TabPages.Add(item.winTabPage());

            if (item.getView() != null)
                NSApplication.NSApp.currentDocumentView = item.getView();
        }

        /// <summary>
        /// Counts the control's pages, which can differ from the number of wrappers.
        /// </summary>
        public int numberOfTabViewItems()
        {
            return this.tabControl.TabPages.Count;
        }

        /// <summary>
        /// Assigning SelectedIndex may raise SelectedIndexChanged and start the delegate path. The
        /// stored index and document view are then set directly, without asking the delegate.
        /// </summary>
        public void selectTabViewItemAtIndex(int index)
        {
            this.tabControl.SelectedIndex = index;
            this.SetCurrrentIndexOfWindowsTab();
            NSTabViewItem tabItem = GetNSTabViewItem(this.tabControl.TabPages[index]);
            if (tabItem != null && tabItem.getView() != null)
                NSApplication.NSApp.currentDocumentView = tabItem.getView();
        }

        /// <summary>
        /// Compares against page Tag strings after deleting the first '&amp;', so "&amp;General"
        /// finds a page tagged "General". The identifier must be an NSString. Returns
        /// Int32.MaxValue, not -1, when nothing matches.
        /// </summary>
        public int indexOfTabViewItemWithIdentifier(NSObject identifier)
        {
            int index = 0;

            string str = (string)(NSString)identifier;
            int andIndex = str.IndexOf('&');
            if (andIndex >= 0)
                str = str.Remove(andIndex, 1);
            foreach( TabPage page in this.tabControl.TabPages) {
                if ((string)(page.Tag) == str)
                    return index;
                index++;
            }
            return Int32.MaxValue;
        }


        /// <summary>
        /// Returns the first wrapper whose page is the same object, or whose page Tag converts to
        /// the same string as this page's Tag. When this page's Tag is null or empty, only the
        /// reference test applies. Returns null if none match.
        /// </summary>
        public NSTabViewItem GetNSTabViewItem(TabPage tabPage) {
            NSTabViewItem tabItem = null;
            
            NSTabViewItem EqualItem = null;
            
            string tagForTabEquality;
            string identifierForTabPage;

            for (int i = 0; i < cocaTabsArr.count(); i++) {

                tabItem = (NSTabViewItem)cocaTabsArr.objectAtIndex(i);

                tagForTabEquality = Convert.ToString(((NSTabViewItem)cocaTabsArr.objectAtIndex(i)).winTabPage().Tag);
                identifierForTabPage = Convert.ToString(tabPage.Tag);

                if (tabItem.winTabPage() == tabPage || (identifierForTabPage != "" && tagForTabEquality == identifierForTabPage))
                {
                    EqualItem = tabItem;
                    // found the correct tab item to assign.
                    break;
                }
            }

            return EqualItem;
        }


        private void _tab_VisibilityChanged(System.Object sender, System.EventArgs e)
        {
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("VisibilityChanged"));
        }

        /// <summary>
        /// Treats a visibility change as a resize. The delegate gets windowDidResize: if it answers
        /// to it, and NSWindowDidResizeNotification is posted either way.
        /// </summary>
        public virtual void VisibilityChanged() {
            if (this._delegate != null)
            {
                NSNotification notification = new NSNotification(Constants_NS.NSWindowDidResizeNotification, this);
                SEL selector = new SEL("windowDidResize:");
                if (this._delegate.respondsToSelector(selector))
                {
                    this._delegate.call(selector, notification);
                }
            }

            NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidResizeNotification, this);
        }


        /// <summary>
        /// The document view switches before IndexChanged consults the delegate.
        /// </summary>
        private void _tab_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
            NSTabViewItem tabItem = GetNSTabViewItem(this.tabControl.SelectedTab);
            if (tabItem != null && tabItem.getView() != null)
                NSApplication.NSApp.currentDocumentView = tabItem.getView();

            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("IndexChanged"));
        }

        /// <summary>
        /// Example: with tab 0 accepted, the user clicks tab 2. If shouldSelect returns false,
        /// SelectedIndex goes back to 0 and neither willSelect nor didSelect is sent. If it returns
        /// true, or the delegate lacks it, index 2 is stored and willSelect then didSelect follow.
        /// </summary>
        public virtual void IndexChanged()
        {
            // Setting SelectedIndex back during a veto can re-enter this method; the guard makes
            // such a nested call return at once.
            if (insideIndexChanged)
                return;
            else
                insideIndexChanged = true;

            try {
                NSTabViewItem tabItem = GetNSTabViewItem(this.tabControl.SelectedTab);
                if (tabItem != null)
                {	

                    #region /* Ask the delegate if we can select the corresponding NSTabViewItem */

                    SEL tabShouldSelect = new SEL("tabView:shouldSelectTabViewItem:");
                    bool shouldSelect = true;

                    if (_delegate != null && tabShouldSelect.respondsToSelector(_delegate))
                    {
                        if (!(bool)tabShouldSelect.performSelectorWithParams(_delegate, this, tabItem))
                        {
                            this.tabControl.SelectedIndex = iCurrentIndexOfWindowsTab;
                            shouldSelect = false;
                        }
                        else
                            SetCurrrentIndexOfWindowsTab();
                    }

                    #endregion

                    if (!shouldSelect)
                        return;
                    SetCurrrentIndexOfWindowsTab();

                    #region /* Will select TabViewItem */
                    
                    SEL tabWillSelect = new SEL("tabView:willSelectTabViewItem:");
                    
                    if (_delegate != null && tabWillSelect.respondsToSelector(_delegate))
                    {
                        tabWillSelect.performSelectorWithParams(_delegate, this, tabItem);
                        if (shouldSelect)
                        {
                            SetCurrrentIndexOfWindowsTab();
                        }
                    }
                    #endregion

                    #region /* Did select TabViewItem */
                    SEL tabDidSelect = new SEL("tabView:didSelectTabViewItem:");
                    if (_delegate != null && tabDidSelect.respondsToSelector(_delegate))
                    {
                        tabDidSelect.performSelectorWithParams (_delegate, this, tabItem);
                        if (shouldSelect) {
                            SetCurrrentIndexOfWindowsTab();

                        }
                    }
                    #endregion
                }
            }
            catch (System.Exception err) {
                throw err;
            }
            finally {
                // Cleared in finally, so an exception from a delegate does not leave later
                // selections ignored.
                this.insideIndexChanged = false;
            }
        }
    }
}

 /*
  * Shows a tree from an outline data source as a flat DataGrid table. ForceBuildHierarchy asks the
  * data source for root items (parent null) and, recursively, their children, wrapping each one in
  * an OutlineViewItem kept both in the tree under _rows and in _allItemsFlattened. UpdateView then
  * walks that tree through PopulateView_Recursive and keeps _itemsVisibleAndFlattened and the data
  * table rows in step, so that only items whose ancestors are all expanded get a row. Public
  * queries call ensureLoaded first, so the tree is built lazily once a data source exists, while
  * reloadData and reloadItem defer a rebuild to the run loop callback.
  */
 using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using NextStep.Definitions;
namespace NextStep {
	public class NSOutlineView : NSTableView {
		/// <summary>
		/// Provides child counts, children and expandability; while it is null nothing is built and
		/// queries see an empty outline.
		/// </summary>
		public INSOutlineViewDataSource _outlineDataSource;
		/// <summary>
		/// Holds every wrapper. Roots come before their subtrees, but a nested child is added only
		/// after its own descendants; BuildHierarchyCallback restores expanded flags by position in
		/// this list.
		/// </summary>
		public ArrayList _allItemsFlattened = new ArrayList();
        /// <summary>
        /// Index i here matches data table row i and grid row i; it stays null until the first
        /// ForceBuildHierarchy.
        /// </summary>
        public ArrayList _itemsVisibleAndFlattened;
        
        public float _indentationPerLevel = 10.0f;
		private bool _hasBeenLoaded = false;
        /// <summary>
        /// Guards BuildHierarchyCallback against re-entry while a rebuild triggered from inside it
        /// is still running.
        /// </summary>
        private bool _alreadyInBuildHierarchyMethod = false;
        private bool _alreadyInUpdateView = false;
		/// <summary>
		/// Remembers the item that was selected before a refresh, so its new row can be found once
		/// rows above it are inserted or removed.
		/// </summary>
		private NSObject lastItemBeforeCollapseExpand = null;

		public NSOutlineView() : this(CreateDataGrid(), null) {}
		/// <summary>
		/// Builds only once; after that, rebuilding happens only through the BuildHierarchy path.
		/// </summary>
		private void ensureLoaded() {
			if (!_hasBeenLoaded && _outlineDataSource!=null) {
				ForceBuildHierarchy();
				_hasBeenLoaded = true;
			}
		}
		/// <summary>
		/// Returns the depth of the wrapper shown at the row (roots are 0), or -1 past the end; a
		/// negative row is not checked and makes the ArrayList indexer throw.
		/// </summary>
		public int levelForRow(int row) {
			ensureLoaded();
			if (row < _itemsVisibleAndFlattened.Count) {
				OutlineViewItem item = (OutlineViewItem)_itemsVisibleAndFlattened[row];
				return item.indentLevel;
			} else {
				return -1;
			}
		}
		/// <summary>
		/// Compares by reference and returns -1 both for unknown items and for items hidden under a
		/// collapsed ancestor.
		/// </summary>
		public int rowForItem(NSObject item) {
			ensureLoaded();
			int row = 0;
			foreach (OutlineViewItem viewItem in _itemsVisibleAndFlattened) {
				if (item==viewItem.item) return row;
				row++;
			}
			return -1;
		}
		/// <summary>
		/// The column is added only when _columns does not already hold the hash of its identifier,
		/// but a redraw is requested even for a null column.
		/// </summary>
		public void setOutlineTableColumn(NSTableColumn column) {
			if (column!=null) {
				if (!_columns.Contains(((NSString)column.identifier()).GetHashCode())) {
					this.AddColumn(column);
				}	
    		}
			setNeedsDisplay(true);
		}
		/// <summary>
		/// With collapseChildren true all descendants are collapsed too, so they stay closed when
		/// this item is expanded again.
		/// </summary>
		public virtual void collapseItem(NSObject item, bool collapseChildren) {
			ensureLoaded();
			OutlineViewItem tableItem = GetItemWrapperByItem(item);
			if (tableItem!=null) {
				this.SetExpandedRecursive(tableItem, false, collapseChildren);
				this.UpdateView();
			}
		}
		/// <summary>
		/// Every reloadItem overload ignores its item and flag and schedules a full rebuild, the
		/// same as reloadData.
		/// </summary>
		public void reloadItem(NSObject item) {
			this.reloadItem(item, false);
		}
		public override void reloadData() {
			this.BuildHierarchy();
		}
		public void reloadItem(NSObject item, bool reloadChildren) {
			this.BuildHierarchy();
		}
		#region Helper Methods
		
		#region Constructor
		
		public NSOutlineView(DataGrid control, NSWindow parentWindow) : base(control, parentWindow) {
			winControl.DoubleClick += new EventHandler(this.winControl_DoubleClick);
		}
		
		#endregion
		
		#endregion
		public override ArrayList visibleRows {
			get { return _itemsVisibleAndFlattened; }
		}
		
		/// <summary>
		/// Row -1 returns null without loading; a row past the end also clears
		/// _currentlySelectedRow. A wrapper with a null item falls back to the item in row 0.
		/// </summary>
		public NSObject itemAtRow(int row) {
			NSObject retval;
			if (row==-1) return null;
			
			ensureLoaded();
			
			if (_itemsVisibleAndFlattened.Count==0 || _itemsVisibleAndFlattened.Count<=row) {
				_currentlySelectedRow = -1;
				return null;
			} else {
				retval = ((OutlineViewItem)_itemsVisibleAndFlattened[row]).item;
				if (retval==null) retval = ((OutlineViewItem)_itemsVisibleAndFlattened[0]).item;
				return retval;
			}
		}
		public int numberOfRows() {
			ensureLoaded();
			return this.visibleRows.Count;
		}
		/// <summary>
		/// Does not call ensureLoaded, so it answers false before the tree is first built.
		/// </summary>
		public bool isExpandable(NSObject item) {
			OutlineViewItem viewItem = GetItemWrapperByItem(item);
			if (viewItem!=null) {
				return viewItem.isExpandable;
			}
			return false;
		}
		private OutlineViewItem GetItemWrapperByItem(NSObject item) {
			foreach (OutlineViewItem viewItem in _allItemsFlattened) {
				if (viewItem.item==item) return viewItem;
			}
			return null;
		}
		public void expandItem(NSObject item) {
			ensureLoaded();
			OutlineViewItem viewItem = GetItemWrapperByItem(item);
			if (viewItem!=null && !viewItem.isExpanded) {
				this.expandItem_expandChildren(item, false);
					
				this.UpdateView();
			}
		}
		/// <summary>
		/// Example: rows [A, B, C] with B selected (row 1); expanding A with two children gives [A,
		/// a1, a2, B, C], so countBefore is 3, countAfter is 5, and B is found again at row 3.
		/// </summary>
		protected override void UpdateView() {
			try {
                _evadeEvents = true;
					
				// Both cell values are read before the null check below, so they come from the
				// grid even when nothing is listed yet.
				int oldSelectedRowCurrentCell = winControl.CurrentRowIndex;
				int oldSelectedColumnCurrentCell = winControl.CurrentCell.ColumnNumber;

				// An early return still passes through finally, which clears _evadeEvents.
				if (this._itemsVisibleAndFlattened == null) return;
				int countBefore = this._itemsVisibleAndFlattened.Count;
				int originalSelectedRow = _currentlySelectedRow;

				//The .NET datagrid control uses its "current cell" to determine which cell is currently selected.  When deleting rows, the
				//  .NET control tries to refresh itself automatically, and throws exceptions about current cells. Therefore, we're going
				//  to manually remember which cell is currently "face-up" and select it after our refresh is done.
				if (_currentlySelectedRow!=-1 &&_currentlySelectedRow<_itemsVisibleAndFlattened.Count) {
					lastItemBeforeCollapseExpand = ((OutlineViewItem)_itemsVisibleAndFlattened[_currentlySelectedRow]).item;
				}

				//Dynamically add the columns back into the tables if they got deleted somehow.
				if (_dataTable.Columns.Count-1 != _columns.Count) {
					this.SetUpColumns(true);
					_itemsVisibleAndFlattened = new ArrayList();
				}
					
				//Iterate through the tree nodes and create a correlating row in the table.
				//  It skips children that are children of nodes which are collaped, to accurately reflect
				//  whether that table row is displayed.
				int newCurrentRowIndex = 0;
				// Starts at the roots, at depth 0, with the parent treated as expanded.
				this.PopulateView_Recursive(_rows, 0, true, ref newCurrentRowIndex);
					
                this.winControl.DataSource = this._dataTable;
					
				int countAfter = this._itemsVisibleAndFlattened.Count;
					
				//If a new node was expanded or collapsed, adjust our index like the .NET control does to reflect the
				//  fact that we now have a new list of items that are new indexes, but displayed in the same order and the same rows.
				if (countBefore != countAfter && lastItemBeforeCollapseExpand != null) {
					// If the remembered item is no longer visible, the selection stays -1.
					this._currentlySelectedRow = -1;
					for (int i=0; i<countAfter; i++) {
						if (lastItemBeforeCollapseExpand==((OutlineViewItem)_itemsVisibleAndFlattened[i]).item) {
							_currentlySelectedRow = i;
							break;
						}
					}
        			
				}
					
				//This is the one of the main reasons we re-select the item that was selected the last 
				//  time the control is refreshed
				if (oldSelectedRowCurrentCell > 0 &&
					oldSelectedRowCurrentCell < this._dataTable.Rows.Count &&
					!winControl.IsDisposed) {
					DataGridCell c = winControl.CurrentCell;
					c.RowNumber = oldSelectedRowCurrentCell;
					c.ColumnNumber = oldSelectedColumnCurrentCell;
						
					// Exceptions from assigning the cell are ignored, so a failed restore leaves
					// whatever cell the grid chose.
					try {
						winControl.CurrentCell = c;
					} catch(Exception) {
					}
				}
            } catch (Exception ex) {
            	throw ex;
            } finally {
            	_evadeEvents = false;
            }
		}
		public void setIndentationPerLevel(float value) {
			_indentationPerLevel = value;
		}
		public int rowAtPoint(NSPoint point) {
			ensureLoaded();
			// The y value is converted with the frame size before grid hit testing; a miss (row
			// -1) is reported as row 0.
			point.y = NSGraphicsContext.FlipY(point.y, this.frame().size);
			int row = this.winControl.HitTest(point).Row;
			
			if (row < 0) row = 0;
			return row;
		}
		/// <summary>
		/// currentRowIndex counts the visible items in tree order. Items already listed keep their
		/// row, new ones are inserted at that index, and hidden ones are removed at it without
		/// advancing. Example: [A, a1, a2, B] with A collapsed: A stays at 0, a1 is removed at 1,
		/// then a2 at 1, leaving [A, B].
		/// </summary>
		private void PopulateView_Recursive(ArrayList childNodesToAdd, int recursionLevel, bool parentExpanded, ref int currentRowIndex) {
			foreach (OutlineViewItem viewChildNode in childNodesToAdd) {
				if (parentExpanded) {
					if(!_itemsVisibleAndFlattened.Contains(viewChildNode)) {
						//Add the items to the y table
						DataRow r = this._dataTable.NewRow();
						viewChildNode.indentLevel = recursionLevel;
						viewChildNode.row = r;
						viewChildNode.rowIndex = currentRowIndex;
                    
						if (currentRowIndex>=this._itemsVisibleAndFlattened.Count) {
							//Add to the end of the list
							this._itemsVisibleAndFlattened.Add(viewChildNode);
							this._dataTable.Rows.Add(r);
						} else {
							//Insert in the middle
							this._itemsVisibleAndFlattened.Insert(currentRowIndex, viewChildNode);
							this._dataTable.Rows.InsertAt(r, currentRowIndex);
						}
					} else {
						viewChildNode.rowIndex = currentRowIndex;
					}
					currentRowIndex++;
				} else {
					if (_itemsVisibleAndFlattened.Contains(viewChildNode)) {
						// Removal assumes the hidden item sits exactly at currentRowIndex, which
						// holds when the list was built by this same walk.
						_itemsVisibleAndFlattened.RemoveAt(currentRowIndex);
						_dataTable.Rows.RemoveAt(currentRowIndex);
					}
				}
				
				bool expandThisChild = parentExpanded;
				// Children of a non-expandable item inherit its parent's visibility, so they show
				// whenever that item shows.
				if (!viewChildNode.isExpanded && viewChildNode.isExpandable) expandThisChild = false;
				this.PopulateView_Recursive(viewChildNode.rows, recursionLevel+1, expandThisChild, ref currentRowIndex);
			}
		}
		private void ForceBuildHierarchy() {
			if (_outlineDataSource==null) return;
			
			_rows.Clear();
			_allItemsFlattened.Clear();
			int childNodeCount = this._outlineDataSource.outlineView_numberOfChildrenOfItem(this, null);
			for (int i=0; i<childNodeCount; i++) {
				NSObject child = _outlineDataSource.outlineView_child_ofItem(this, i, null);
				if (child != null) {
					OutlineViewItem newWrapper = new OutlineViewItem(child);
					_rows.Add(newWrapper);
					this._allItemsFlattened.Add(newWrapper);
					this.BuildHierarchy_Recursive(newWrapper);
				}
			}
			setNeedsDisplay(true);
			this._hasBeenLoaded = true;
			//UpdateView reads the rows shown until now to keep the selected item, then lists the new ones
			if (this._itemsVisibleAndFlattened == null) this._itemsVisibleAndFlattened = new ArrayList();
			this.UpdateView();
		}
		/// <summary>
		/// Expanded flags are saved by position and restored only when the rebuilt tree has the
		/// same item count, so a reorder with the same count moves the flags onto different items.
		/// </summary>
		private void BuildHierarchyCallback(object contextInfo) {
			this._editingMode = false;
			if (_outlineDataSource==null) return;
			if (this._alreadyInBuildHierarchyMethod) return;
            _alreadyInBuildHierarchyMethod = true;
            
            try {

				bool[] oldExpandedItems = new bool[_allItemsFlattened.Count];
				int i = 0;
				int oldItemTotal = this._allItemsFlattened.Count;
				foreach (OutlineViewItem item in this._allItemsFlattened) {
					oldExpandedItems[i] = item.isExpanded;
					i++;
				}
        		
				// ForceBuildHierarchy already runs UpdateView with every expandable item
				// collapsed.
				this.ForceBuildHierarchy();
        
				if (oldItemTotal==this._allItemsFlattened.Count) {
					i = 0;
					foreach (OutlineViewItem item in this._allItemsFlattened) {
						if (oldExpandedItems.Length > i) {
							item.isExpanded = oldExpandedItems[i];
						}
						i++;
					}
				}
        		
				// This second refresh applies the restored expanded flags to the rows.
				UpdateView();
			} catch (Exception ex) {
				throw ex;
			} finally {
				_alreadyInBuildHierarchyMethod = false;
			}
        	
		}
		/// <summary>
		/// The rebuild runs after the current run loop pass, so several reload calls in one pass
		/// each register a callback rather than rebuilding at once.
		/// </summary>
		private void BuildHierarchy() {
			NSApplication.NSApp.RegisterMethodForCallbackAfterRunloop(new RunLoopCallback(this.BuildHierarchyCallback), null);
		}
		/// <summary>
		/// Besides expandability, each wrapper gets one TableViewCell per column, with editability
		/// and selectability asked from the delegate only if it responds to those selectors.
		/// </summary>
		private void BuildHierarchy_Recursive(OutlineViewItem parentWrapper) {
			parentWrapper.isExpandable = _outlineDataSource.outlineView_isItemExpandable(this, parentWrapper.item);
			SEL editableCellHook = NSObject.sel_registerName("outlineView:shouldEditTableColumn:item:");
			
			parentWrapper.cells = new ArrayList();
			foreach (NSTableColumn column in this._columnsInArray) {
				TableViewCell cell = new TableViewCell();
				parentWrapper.cells.Add(cell);
				if (this._delegate!=null && this._delegate.respondsToSelector(editableCellHook)) {
					cell.isEditable = (bool)_delegate.call(editableCellHook, new object[] {this, column, parentWrapper.item});
				}
			}
			if (this._delegate!=null) {
				SEL canSelectItemHook = NSObject.sel_registerName("outlineView:shouldSelectItem:");
				if (_delegate.respondsToSelector(canSelectItemHook)) {
					parentWrapper.canSelectItem = (bool)_delegate.call(canSelectItemHook, new object[] {this, parentWrapper.item});
				}
			}
			// A new expandable wrapper starts collapsed.
			if (parentWrapper.isExpandable) parentWrapper.isExpanded = false;
				
				
			int childNodeCount = this._outlineDataSource.outlineView_numberOfChildrenOfItem(this, parentWrapper.item);
			for (int i=0; i<childNodeCount; i++) {
				NSObject childNode = _outlineDataSource.outlineView_child_ofItem(this, i, parentWrapper.item);
				if (childNode != null) {
					OutlineViewItem childWrapperItem = new OutlineViewItem(childNode);
					BuildHierarchy_Recursive(childWrapperItem);
					// The child's subtree is built before the child is listed, which gives
					// _allItemsFlattened its order.
					parentWrapper.rows.Add(childWrapperItem);
					this._allItemsFlattened.Add(childWrapperItem);
				}
			}
		}
		/// <summary>
		/// With flag true all descendants are expanded too; nothing happens if the item itself is
		/// already expanded, even when descendants are still collapsed.
		/// </summary>
		public void expandItem_expandChildren(NSObject item, bool flag) {
			OutlineViewItem viewItem = GetItemWrapperByItem(item);
			if (viewItem!=null && !viewItem.isExpanded) {
				this.SetExpandedRecursive(viewItem, true, flag);
				this.UpdateView();
			}
		}
		/// <summary>
		/// Non-expandable nodes keep their flag, but recursion still continues through their
		/// children.
		/// </summary>
		private void SetExpandedRecursive(OutlineViewItem parent, bool expanded, bool recurseChildren) {
			ensureLoaded();
			if (!needsDisplay()) setNeedsDisplay(true);
			if (parent.isExpandable) parent.isExpanded = expanded;
			if (recurseChildren) {
				foreach (OutlineViewItem child in parent.rows) {
					this.SetExpandedRecursive(child, expanded, true);
				}
			}
		}
		public bool isItemExpanded(NSObject item) {
			ensureLoaded();
			OutlineViewItem viewItem = GetItemWrapperByItem(item);
			if (viewItem!=null) {
				return viewItem.isExpanded;
			}
			return false;
		}
		public void setOutlineTableColumn(NSString identifier, NSString displayText, NSCell headerCell, NSCell dataCell, float width) {
			NSTableColumn column = (NSTableColumn)new NSTableColumn(displayText, identifier, width).init();
			column.setHeaderCell(headerCell);
			column.setDataCell(dataCell);
			setOutlineTableColumn(column);
		}
		/// <summary>
		/// Because _hasBeenLoaded is not reset here, a tree that has already been built shows the
		/// new source only after reloadData.
		/// </summary>
		public virtual void setDataSource(NextStep.Definitions.INSOutlineViewDataSource anObject) {
			this._outlineDataSource = anObject;
			this.setNeedsDisplay(true);
		}
		public override void setDelegate(NSObject anObject) {
			base.setDelegate(anObject);
		}
		public override System.Object dataSource() {
			return _outlineDataSource;
		}
		/// <summary>
		/// The first permitted draw triggers the lazy build.
		/// </summary>
		public override void drawRect(NSRect rect) {
			if (!this.isOkayToRefresh) return;
			this.ensureLoaded();
			if (this.debug_id=="newDocOutlineView") {
				Console.WriteLine("");
			}
		}
		
		#region Event Handlers
		
		#region winControl events
		
		/// <summary>
		/// Routes the grid's double click through the application's event processing, which is
		/// expected to call HandleDoubleClick: on this view.
		/// </summary>
		private void winControl_DoubleClick(object sender, EventArgs e) {
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleDoubleClick:"), new object[] {e});
		}
		/// <summary>
		/// Only a double click in the first column toggles expansion, and only for an expandable
		/// item.
		/// </summary>
		public void HandleDoubleClick(EventArgs e) {
			if (winControl.CurrentCell.ColumnNumber==0) {
				if (_itemsVisibleAndFlattened==null || _itemsVisibleAndFlattened.Count==0) return;
				OutlineViewItem item = (OutlineViewItem)_itemsVisibleAndFlattened[winControl.CurrentCell.RowNumber];
				if (item!=null && item.isExpandable) {
					item.isExpanded = !item.isExpanded;
					this.UpdateView();
				}
			}
		}
		/// <summary>
		/// A click in the first column toggles an expandable item when X lies within 12 px after
		/// indentLevel * 15; for depth 2 that band is 30 to 42. The click count is reset after a
		/// toggle or a column callback.
		/// </summary>
		public override void HandleClick(MouseEventArgs e) {
			if (winControl.CurrentCell.ColumnNumber==0) {
				if (this.visibleRows==null || this.visibleRows.Count==0) return;
				OutlineViewItem item = (OutlineViewItem)visibleRows[winControl.CurrentCell.RowNumber];
				
				if (item!=null) {
					if (item.isExpandable && e.X >= (item.indentLevel * 15) && e.X <= (item.indentLevel * 15) + 12) {
						item.isExpanded = !item.isExpanded;
						this.UpdateView();
						this._mouseClickCount = 0;
					}
				
					if (this._delegate!=null) {
						SEL didClickTableColumnHook = new SEL("outlineView:didClickTableColumn:");
						if (_delegate.respondsToSelector(didClickTableColumnHook)) {
							NSTableColumn column = (NSTableColumn)_columnsInArray.objectAtIndex(winControl.CurrentCell.ColumnNumber);
							if (column!=null) {
								_delegate.call(didClickTableColumnHook, new object[] {this, column});
								this._mouseClickCount = 0;
							}
						}
					}
					
				}
				
			}
		}

		#endregion #winControl events
		
		#region SuperClass Overrides
		
		/// <summary>
		/// Rows whose delegate refused selection leave the selection unchanged; notifications are
		/// not sent while _evadeEvents is set, as during UpdateView.
		/// </summary>
		public override void HandleCellChanged() {
			OutlineViewItem viewItem = (OutlineViewItem)this._itemsVisibleAndFlattened[winControl.CurrentCell.RowNumber];
			if (viewItem.canSelectItem) {
				this._currentlySelectedRow = winControl.CurrentCell.RowNumber;
				this.toggleRowSelected(this._currentlySelectedRow);
				
				if (!this._evadeEvents) {
					if (this._delegate!=null) {
						NSNotification notification = new NSNotification(Constants_NS.NSOutlineViewSelectionDidChangeNotification, this, null);
						SEL selectionDidChangeHook = new SEL("outlineViewSelectionDidChange:");
						if (_delegate.respondsToSelector(selectionDidChangeHook)) {
							_delegate.call(selectionDidChangeHook, new object[] {notification});
						}
					}
                	
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSOutlineViewSelectionDidChangeNotification, this);
				}
			}
		}
		/// <summary>
		/// Edits are ignored unless editing mode is on (BuildHierarchyCallback turns it off). The
		/// committed text is passed to the delegate together with the column and the item of the
		/// visible row.
		/// </summary>
		internal override void CellTextEdited(DataGridTextStyle sender, int row, int col) {
			if (!this._editingMode) return;
			string displayedString = sender.EndEdit();

			SEL setObjectValueHook = new SEL("outlineView:setObjectValue:forTableColumn:byItem:");
			if (this._delegate!=null) {
				OutlineViewItem rowItem = (OutlineViewItem)this.visibleRows[row];
				if (_delegate.respondsToSelector(setObjectValueHook)) {
					_delegate.call(setObjectValueHook, new object[] {this, NSObject.ns(displayedString), _columnsInArray.winArray[col], rowItem.item});
				}
			}
		}
		
		#endregion
		
		#endregion Event Handlers

	}
}

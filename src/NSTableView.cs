/*
 * Shows rows and columns in a WinForms DataGrid, driven by a data source, a delegate and column
 * objects. Columns are kept both in a hash table keyed by identifier hash and in an ordered array.
 * reloadData defers BuildListCallback until after the run loop. That callback asks the data source
 * for a row count and builds one TableViewItem per row with one cell per column; UpdateView then
 * maps the columns onto a single grid table style and fills the bound DataTable with empty
 * placeholder rows. Grid events are routed back through NSApp.ProcessWindowsEvent by selector
 * name. Selection is a list of row items, reported to the delegate and notification center unless
 * _evadeEvents is set during programmatic row moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

using NextStep.Definitions;

namespace NextStep
{
    public class NSTableView : NSControl
    {
        protected INSTableDataSource _dataSource;
        public DataTable _dataTable = new DataTable("main");
        /// <summary>
        /// Maps identifier hash code to column; AddColumn uses Hashtable.Add, so a second column
        /// whose identifier has the same hash throws instead of being added.
        /// </summary>
        protected Hashtable _columns = new Hashtable();
        /// <summary>
        /// Column order as shown; index i here matches grid column style i and DataTable column i
        /// after SetUpColumns.
        /// </summary>
        protected NSArray _columnsInArray  = new NSArray();
        /// <summary>
        /// One TableViewItem per data-source row, rebuilt by BuildListCallback; row indexes into
        /// the grid index this list.
        /// </summary>
        public ArrayList _rows  = new ArrayList();
        /// <summary>
        /// Holds TableViewItem objects rather than indexes, in the order they were selected.
        /// </summary>
        protected ArrayList  _selectedRows = new ArrayList();
		/// <summary>
		/// Row last made current by a cell change or by a non-extending selectRow; -1 means none.
		/// </summary>
		public int _currentlySelectedRow = -1;
        public bool _editingMode = false;
        protected INSTableDataSource _tableDataSource;
        /// <summary>
        /// Cell of the previous accepted click, compared against the current cell to decide whether
        /// a follow-up click counts.
        /// </summary>
        protected DataGridCell _lastCellOfMouseClick;


        public override bool HandlesKeyboardEvents
        {
            // Reports true only while editing mode is on; an assigned value is passed to the base,
            // but this getter keeps returning _editingMode.
            get
            {
                return this._editingMode;
            }
            set
            {
                base.HandlesKeyboardEvents = value;
            }
        }
        public NSTableView() : this(CreateDataGrid(), null) {}


        public NSTableView(DataGrid control, NSWindow parentWindow) : base(control, parentWindow) 
        {
            // The grid is bound to the shared DataTable from the start and kept read-only; editing
            // is started explicitly on double-click through the column style.
            control.DataSource = _dataTable;
            winControl.AllowSorting = false;
            winControl.AllowNavigation = false;
            winControl.ReadOnly = true;

            winControl.MouseUp         += new MouseEventHandler(winControl_MouseUp);
            winControl.CurrentCellChanged += new EventHandler(winControl_CurrentCellChanged);
            winControl.Resize += new EventHandler(winControl_Resize);
            winControl.DoubleClick += new EventHandler(winControl_DoubleClick);

            
            // Marks the view as drawing itself, so drawRect is used to rebuild the grid when a
            // redisplay is requested.
            this.implementsDrawRect = true;
        }
        public ArrayList selectedRows
        {
            get
            {
                return this._selectedRows;
            }
        }
        /// <summary>
        /// Prints rows page by page by painting each grid column style into page coordinates. All
        /// rows are laid out from y = 0 and shifted up by pageNumber * pageHeight, so each call
        /// draws only the rows whose top falls inside the margins.
        /// </summary>
        public override PrintResults PrintRect(NSRect rect, NSPrintInfo info, PrintPageEventArgs e, Graphics g, int currentPrintPageNumber)
        {
            try
            {
                PrintResults results = new PrintResults();
                NSRect eachRect= new NSRect();
                int width, height;
                int x=0, y = 0, row = 0;
                // Set for the whole call and cleared in the finally block, even when painting
                // throws.
                this._isInMiddleOfPrint = true;

                //get the height of each paged rect
                float pageHeight = e.MarginBounds.Height;
                float pageWidth = e.MarginBounds.Width;

                //get top
                float pageTopOffset = currentPrintPageNumber * pageHeight;

                float totalWidth = 0;


                float startX;
                //figure out how wide the columns are in total
                foreach (DataGridTextStyle eachColumn in this.winControl.TableStyles[0].GridColumnStyles)
                {
                    totalWidth += eachColumn.Width;
                }
                // Centres the columns horizontally, e.g. a 600-wide page with columns of 100 and
                // 200 gives startX = 150; a table wider than the page starts at the left margin.
                startX = (pageWidth - totalWidth) / 2;
                if (startX < 0) startX = 0;

                height = winControl.PreferredRowHeight;
                foreach (TableViewItem eachItem in this.visibleRows)
                {
                    x = 0;
                    foreach (DataGridTextStyle eachColumn in this.winControl.TableStyles[0].GridColumnStyles)
                    {
                        width = eachColumn.Width;
                        eachRect.origin.x = x + e.MarginBounds.Left + startX;
                        eachRect.origin.y = y - pageTopOffset + e.MarginBounds.Top;

                        eachRect.size.width = width;
                        eachRect.size.height = height;
                        //Drop the line if it is outside the page.
                        if (eachRect.origin.y >= e.MarginBounds.Top)
                        {
                            if (eachRect.origin.y < e.MarginBounds.Bottom)
                            {
                                // A cell is painted only when its top edge lies within the margin
                                // bounds, so a row straddling the bottom is left for the next
                                // page.
                                eachColumn.Paint(g, (Rectangle)eachRect, row);

                            }
                        }


                        x += width;
                    }
                    y += height;
                    row++;
                }
                // Continues while the laid-out rows extend past this page, e.g. 50 rows of 20 give
                // y = 1000; with a 700 page height page 0 reports more pages, and page 1 (1000 -
                // 700 = 300) does not.
                if (y - pageTopOffset > pageHeight)
                    results.hasMorePages = true;
                else
                    results.hasMorePages = false;


                return results;
            }
            finally
            {
                this._isInMiddleOfPrint = false;
            }
        }


        /// <summary>
        /// Once a click sequence has started, a further click is passed to the base only if it
        /// lands on the same cell as the previous one, so clicks on two different cells are not
        /// counted together as a double click.
        /// </summary>
        protected override void _winControl_MouseClick(object sender, EventArgs e)
        {
            bool shouldProceed = true;
            if (this._mouseClickCount > 0)
            {
                if (this._lastCellOfMouseClick.RowNumber != winControl.CurrentCell.RowNumber ||
                    this._lastCellOfMouseClick.ColumnNumber != winControl.CurrentCell.ColumnNumber 
                    )
                {
                    shouldProceed = false;
                }
            }

            if (shouldProceed)
            {
                this._lastCellOfMouseClick = winControl.CurrentCell;
                base._winControl_MouseClick(sender, e);
            }

        }


        static protected DataGrid CreateDataGrid()
        {
            return new DataGrid();
        }

        public new DataGrid winControl
        {
            get
            {
                return (DataGrid)base.winControl;
            }
        }

        public int selectedRow()
        {
            return _currentlySelectedRow;
        }
        /// <summary>
        /// Walks column widths cumulatively; a point exactly on a border belongs to the left
        /// column, e.g. widths 100 and 50 give column 0 for x = 100, column 1 for x = 120, and -1
        /// beyond 150.
        /// </summary>
        public int columnAtPoint(NSPoint point)
        {
            float cumWidth = 0;
            int colNumber = 0;

            foreach (NSTableColumn eachColumn in this._columnsInArray.winArray)
            {
                cumWidth += eachColumn.width();
                if (point.x <= cumWidth) return colNumber;
                colNumber++;
            }
            return -1;
        }

        private bool _alreadyInSelectionChangeEvent = false;
        /// <summary>
        /// The flag stops re-entry while HandleCellChanged runs, since that handler can itself make
        /// the grid's current cell change again.
        /// </summary>
        private void winControl_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this._alreadyInSelectionChangeEvent) return;
            this._alreadyInSelectionChangeEvent = true;
            try
            {
                // Dispatches by selector name to HandleCellChanged, which does the selection work
                // and the delegate calls.
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleCellChanged"), e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Reset in finally so a thrown exception does not leave cell-change events
                // permanently ignored.
                this._alreadyInSelectionChangeEvent = false;
            }
        }


        /// <summary>
        /// WARNING - 0 Base
        /// </summary>
        /// <param name="rowNumber"></param>
        protected void toggleRowSelected(int rowNumber)
        {
            // Treats rowNumber as an index into visibleRows; rows whose item cannot be selected
            // leave the selection untouched.
            TableViewItem toToggle = (TableViewItem)this.visibleRows[rowNumber];

            if (toToggle.canSelectItem)
            {
                bool resetSelection = false;

                //if ctrl is down, then add it to the list or remove it from the list if its there
                if (NSApplication.NSApp.currentKeyState.ctrlIsDown)
                {
                    // Ctrl toggles membership of the clicked row and keeps every other selected
                    // row.
                    if (_selectedRows.Contains(toToggle))
                        _selectedRows.Remove(toToggle);
                    else
                        _selectedRows.Add(toToggle);
                }
				else if (NSApplication.NSApp.currentKeyState.shiftIsDown)
				{
                    // Shift with an empty selection acts like a plain click.
                    if (this.selectedRows.Count == 0)
			    		resetSelection = true;
                    else
                    {
                        //get them all inbetween
                        bool inString = false;
                        bool harvestRows = false;

                        // The most recently added selection entry is the anchor of the range.
                        TableViewItem firstSelected = (TableViewItem)this.selectedRows[this.selectedRows.Count - 1];

                        foreach (TableViewItem eachItem in this.visibleRows)
                        {
                            // Entering the range at either end sets inString; meeting the other
                            // end clears it but sets harvestRows so that closing row is still
                            // added, making the range inclusive at both ends.
                            if (eachItem == toToggle || eachItem == firstSelected)
                            {
                                if (inString)
                                {
                                    inString = false;
                                    harvestRows = true;
                                }
                                else
                                {
                                    inString = true;
                                }
                            }

                            if (inString || harvestRows)
                            {
                                harvestRows = false;
                                // Rows already selected are not added twice, and unselectable rows
                                // inside the range are skipped; shift never removes earlier
                                // selections.
                                if (!this._selectedRows.Contains(eachItem))
                                    if (eachItem.canSelectItem)
                                        _selectedRows.Add(eachItem);
                            }
                        }

                    }
				}
				else
					resetSelection = true;

				// A plain click, or a shift-click with nothing selected, leaves exactly the
				// clicked row selected.
				if (resetSelection)
				{
					_selectedRows.Clear();
					_selectedRows.Add(toToggle);
				}

                this.winControl.Invalidate();
            }


        }


        /// <summary>
        /// Subclasses can override this to show a different row list; printing, selection and
        /// double-click index through it.
        /// </summary>
        public virtual ArrayList visibleRows
        {
            get
            {
                return this._rows;
            }
        }

        /// <summary>
        /// Runs through NSApp after the grid's current cell changes: it records the row, updates
        /// the selection, and then, unless _evadeEvents is set, tells the column style, the
        /// delegate and the notification center.
        /// </summary>
        public virtual void HandleCellChanged()
        {
            TableViewItem row = (TableViewItem)_rows[winControl.CurrentCell.RowNumber];

            if (row.canSelectItem)
            {
                _currentlySelectedRow = winControl.CurrentCell.RowNumber;
                this.toggleRowSelected(_currentlySelectedRow);
                if (!_evadeEvents)
                {

                    //call our delegate
                    DataGridTextStyle curColumn = (DataGridTextStyle)this.winControl.TableStyles[0].GridColumnStyles[winControl.CurrentCell.ColumnNumber];
                    // Lets the current column style fetch the row's data and update the delegate
                    // before the selection notifications go out.
                    curColumn.GetDataAndUpdateDelegate(_currentlySelectedRow);

                    if (_delegate != null)
                    {
                        NSNotification notification = new NSNotification(
                            Constants_NS.NSTableViewSelectionDidChangeNotification, 
                            this, 
                            null);

                        SEL anSEL = new SEL("tableViewSelectionDidChange:");
                        if (_delegate.respondsToSelector(anSEL))
                            _delegate.call(anSEL, notification);
                    }

                    NSNotificationCenter.defaultCenter().postNotificationName(
                        Constants_NS.NSTableViewSelectionDidChangeNotification,
                        this
                        );


					// Only a change made while a mouse button is down fires the clicked cell's
					// control target and action, so keyboard moves and programmatic changes do
					// not.
					if (NSApplication.NSApp.currentKeyState.leftMouseIsDown || NSApplication.NSApp.currentKeyState.rightMouseIsDown) 
					{
                        TableViewCell cell = (TableViewCell)((TableViewItem)this.visibleRows[winControl.CurrentCell.RowNumber]).cells[winControl.CurrentCell.ColumnNumber];
                        if (cell.dataCell != null && cell.dataCell.controlView() != null && cell.dataCell.controlView() is NSControl)
                        {
                            ((NSControl)cell.dataCell.controlView()).callTargetAndAction();
                        }
					}
                }

            }
        }


        public override void setDelegate(NSObject anObject)
        {
            base.setDelegate(anObject);
            // Forces a redisplay so drawRect rebuilds the grid, since delegate answers such as
            // editability are read when rows are built.
            this.setNeedsDisplay(true);
        }
        protected bool isOkayToRefresh
        {
            get
            {
                return true;
            }
        }

        public override void drawRect(NSRect rect)
        {
            // Rebuilding is skipped unless a redisplay was requested.
            if (this._needsDisplay) UpdateView();
        }

        public void addTableColumn(NSTableColumn column)
        {
            this.AddColumn(column);
        }
        public void removeTableColumn(NSTableColumn column)
        {
            //An unnamed column is in the grid under the artificial name SetUpColumns gave it
            string id = column.identifier().ToString();
            // The count includes the column being removed, so the first unnamed column maps to
            // "__1", matching the numbering SetUpColumns starts at 1; e.g. columns A, "", "", B
            // and removing the third gives "__2".
            int unnamedColumnCount = 0;
            // Must run before the column leaves _columnsInArray, since the name depends on its
            // position among the unnamed columns.
            foreach (NSTableColumn col in _columnsInArray)
            {
                if (col.identifier().ToString() == "") unnamedColumnCount++;
                if (col == column) break;
            }
            if (id == "") id = "__" + unnamedColumnCount.ToString();

            this._columns.Remove(column.identifier().GetHashCode());
            this._columnsInArray.removeObject(column);
            


            // The DataTable column and the grid column style are both found by the same name,
            // which SetUpColumns used as their mapping name.
            if (this._dataTable.Columns.Count > 0)
                this._dataTable.Columns.Remove(id);

            if (this.winControl.TableStyles.Count > 0 && 
                this.winControl.TableStyles[0].GridColumnStyles.Count > 0)
            {
                DataGridColumnStyle toRemove = this.winControl.TableStyles[0].GridColumnStyles[id];
                this.winControl.TableStyles[0].GridColumnStyles.RemoveAt(this.winControl.TableStyles[0].GridColumnStyles.IndexOf(toRemove));
            }
        }
        /// <summary>
        /// Matches by identifier hash code and returns the position in column order, or -1 if none
        /// matches.
        /// </summary>
        public int columnWithIdentifier(NSObject identifier)
        {
            int i = 0;
            foreach (NSTableColumn eachColumn in this._columnsInArray.winArray)
            {
                if (eachColumn.identifier().GetHashCode() == identifier.GetHashCode())
                    return i;
                i++;
            }
            return -1;
        }

        public int numberOfSelectedRows()
        {
            return _selectedRows.Count;
        }


        /// <summary>
        /// Recreates the grid's column mapping from _columnsInArray. Each column gets a
        /// DataGridTextStyle, which knows its index and whether it serves an outline view, and a
        /// DataTable column with the same name, which is how the grid pairs them.
        /// </summary>
        protected virtual void SetUpColumns(bool isForOutlineView)
        {
            if (this._dataTable.Columns.Count-1 != this._columns.Count)
            {
                // The grid is detached while the table is cleared; UpdateView rebinds it
                // afterwards.
                winControl.DataSource = null;
                try
                {
                    this._dataTable.Clear();
                }
                catch (Exception)
                {
                }
                this._dataTable.Columns.Clear();

                winControl.RowHeadersVisible = false;
                winControl.AllowSorting = false;

                //The one table style is kept: Mono's grid stays bound to a removed style of the same name
                if (winControl.TableStyles.Count == 0)
                    winControl.TableStyles.Add(new DataGridTableStyle());
                // Column styles are cleared and re-added in column order, so style index i
                // corresponds to column i in _columnsInArray.
                winControl.TableStyles[0].GridColumnStyles.Clear();
                winControl.TableStyles[0].AllowSorting = false;
                winControl.TableStyles[0].ReadOnly = true;
                winControl.TableStyles[0].RowHeadersVisible = false;

                this._dataTable.TableName = "main";
                // The style's mapping name must equal the DataTable name for the grid to apply
                // this style to the bound table.
                winControl.TableStyles[0].MappingName = "main";

                int unnamedColumnCount = 1;

                int i = 0;
                foreach (NSTableColumn col in _columnsInArray)
                {
                    try
                    {
                        // i counts only columns set up without error, and is passed as the index
                        // the column style uses to find its column.
                        DataGridTextStyle gridColumn = new DataGridTextStyle(this, i, isForOutlineView);
                        winControl.TableStyles[0].GridColumnStyles.Add(gridColumn);

                        string id = col.identifier().ToString();

                        //Because columns .net API doesnt allow no names, we need to make an artificial
                        //name for the unnamed columns
                        if (id == "")
                        {
                            id = "__" + unnamedColumnCount.ToString();
                            unnamedColumnCount++;
                        }

                        gridColumn.MappingName = id;
                        gridColumn.HeaderText = col.columnDescription;
                        gridColumn.Width = (int)col.width();
                        gridColumn.ReadOnly = true;
                        gridColumn.Alignment = col.alignment();

                        this._dataTable.Columns.Add(id);

                        i++;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        // Errors are written to the console and then propagated, so a failed
                        // column aborts the whole set-up.
                        throw e;
                    }
                }
            }
        }


        /// <summary>
        /// Fits all columns into the control's client width less 5 pixels. Fixed-width columns keep
        /// their width, and live-resizable columns share what remains in proportion to their
        /// current widths.
        /// </summary>
        public override void sizeToFit()
        {
            float totalWidth = this._winControl.ClientRectangle.Width - 5;
            float nonResizableWidth = 0;
            float resizableWidth = 0;
            float availableResizableWidth = 0;

            // The loops count with _columns but index _columnsInArray; AddColumn and
            // removeTableColumn change both together, so the counts stay equal.
            for (int x = 0; x <= this._columns.Count - 1; x++)
            {
                NSTableColumn column = (NSTableColumn)this._columnsInArray.objectAtIndex(x);
                if (!column.LiveResizable)
                    nonResizableWidth += column.width();
            }

            availableResizableWidth = totalWidth - nonResizableWidth;

            for (int x = 0; x <= this._columns.Count - 1; x++)
            {
                NSTableColumn column = (NSTableColumn)this._columnsInArray.objectAtIndex(x);
                if (column.LiveResizable)
                    resizableWidth += column.width();
            }

            for (int x = 0; x <= this._columns.Count - 1; x++)
            {
                NSTableColumn column = (NSTableColumn)this._columnsInArray.objectAtIndex(x);
                if (column.LiveResizable)
                {
                    // E.g. a 405-wide client gives 400; with a fixed 100 column, resizable columns
                    // of 50 and 150 take 0.25 and 0.75 of the remaining 300, becoming 75 and 225.
                    float columnScale = column.width() / resizableWidth;
                    column.setWidth(columnScale * availableResizableWidth);
                }
            }

            this.UpdateView();
        }
        /// <summary>
        /// Gives the last column whatever width the others leave, e.g. a 300-wide client with
        /// columns 120 and 100 makes the last one 300 - 220 - 5 = 75, never less than 1.
        /// </summary>
        public void sizeLastColumnToFit()
        {
            float totalWidthBeforeLast = 0;
            for (int x = 0; x < this._columns.Count - 1; x++)
            {
                NSTableColumn column = (NSTableColumn)this._columnsInArray.objectAtIndex(x);
                totalWidthBeforeLast += column.width();
            }

            NSTableColumn lastColumn = (NSTableColumn)this._columnsInArray.objectAtIndex(_columns.Count-1);

            float newWidth = this._winControl.ClientRectangle.Width - totalWidthBeforeLast - 5;
            if (newWidth < 1) newWidth = 1;

            lastColumn.setWidth(newWidth);

            this.UpdateView();
        }

        /// <summary>
        /// Rebuilds the grid from _rows: it re-creates columns, adds one empty DataRow per item,
        /// rebinds the grid and restores the previously current row.
        /// </summary>
        protected virtual void UpdateView()
        {
            if (!this.isOkayToRefresh) return;

            if (_rows.Count > 0)
            {
                // If the first row's cell count no longer matches the columns, columns were added
                // or removed since the last build, so rows are rebuilt first. That rebuild calls
                // this method again, and this call then goes on with the new rows.
                TableViewItem tableItem = (TableViewItem)_rows[0];
                if (tableItem.cells.Count != this.tableColumns().count())
                    this.BuildListCallback(null);
            }

            // Captured before the DataSource is reset, because rebinding moves the grid's current
            // row.
            int currentRow = winControl.CurrentRowIndex;

            SetUpColumns(false);

            _dataTable.Rows.Clear();
            int rowNumber = 0;
            DataRow row;
            foreach (TableViewItem eachItem in _rows)
            {
                // The DataRows stay empty; each item keeps a reference to its row, and the grid
                // uses them only as row placeholders.
                row = _dataTable.NewRow();
                eachItem.row = row;
                _dataTable.Rows.Add(row);
                rowNumber++;
            }

            winControl.DataSource = _dataTable;

            if (currentRow >= 0 && currentRow < this._dataTable.Rows.Count)
            {
                // Restoring the row is programmatic, so _evadeEvents keeps HandleCellChanged from
                // notifying the delegate or firing cell actions.
                this._evadeEvents = true;
                winControl.CurrentRowIndex = currentRow;
                this._evadeEvents = false;
            }
        }
        /// <summary>
        /// Moves the grid's current row to rowIndex, which scrolls it into view, without firing
        /// selection notifications.
        /// </summary>
        public void scrollRowToVisible(int rowIndex)
        {
            try
            {
                this._evadeEvents = true;
                winControl.CurrentRowIndex = rowIndex;
                this._evadeEvents = false;
            }
            catch (Exception)
            {
                // The flag is also reset on failure, e.g. for an index out of range, so later real
                // selection changes still notify.
                this._evadeEvents = false;
                //The error is harmless
            }
        }


        public virtual void setDataSource(INSTableDataSource anObject)
        {
            this._tableDataSource = anObject;
        }

        public void deselectRow(int row)
        {
            // Does nothing if the row is not selected; _currentlySelectedRow is left unchanged.
            TableViewItem toTurnOff = (TableViewItem)this.visibleRows[row];
            if (_selectedRows.Contains(toTurnOff))
            {
                _selectedRows.Remove(toTurnOff);
                NSGraphicsContext.currentContext().InvalidateControl(this.winControl);
            }

        }

        public virtual void reloadData()
        {
            // Rebuilding is deferred through the run loop rather than done immediately.
            this.BuildList();
        }


        public void BuildList()
        {
            // BuildListCallback runs after the current run-loop pass instead of within the caller.
            NSApplication.NSApp.RegisterMethodForCallbackAfterRunloop(
                new RunLoopCallback(
                    BuildListCallback
                ), null);
        }

        public void BuildListCallback(object info)
        {

            // With no data source set, the existing rows and grid are left as they are.
            if (this._tableDataSource == null) return;

            // Any edit in progress is dropped, since the rows it referred to are about to be
            // replaced.
            this._editingMode = false;

            _rows.Clear();
            int numRows = this._tableDataSource.numberOfRowsInTableView(this);

            for (int i = 0; i < numRows; i++)
            {
                TableViewItem newRow = new TableViewItem();
                newRow.cells = new ArrayList();
                // rowIndex is the data-source row number, reported by selectedRowEnumerator and
                // used when editing starts.
                newRow.rowIndex = i;

                this._rows.Add(newRow);

                SEL shouldEditSEL = new SEL("tableView:shouldEditTableColumn:row:");
                foreach (NSTableColumn eachColumn in this._columnsInArray)
                {
                    TableViewCell newCell = new TableViewCell();
                    newRow.cells.Add(newCell);

                    if (_delegate != null && _delegate.respondsToSelector(shouldEditSEL))
                    {
                        // Editability is asked per cell; if the delegate does not answer the
                        // selector, the cell keeps TableViewCell's default.
                        newCell.isEditable = (bool)this._delegate.call(shouldEditSEL, 
                            this, eachColumn, i
                            );
                    }
                }
            }
            // Rows are rebuilt before the grid is refreshed, so UpdateView sees cell counts that
            // match the columns.
            this.UpdateView();
        }

        public virtual object dataSource()
        {
            return this._tableDataSource;
        }
        /// <summary>
        /// Registers the column under its identifier's hash and at the end of the display order;
        /// the caller must request a redisplay for it to appear.
        /// </summary>
        internal void AddColumn(NSTableColumn col)
        {
            this._columns.Add(col.identifier().GetHashCode(), col);
            this._columnsInArray.addObject(col);
        }

        public NSArray tableColumns()
        {
            return this._columnsInArray;
        }
        public NSTableColumn tableColumnWithIdentifier(NSObject anObject)
        {
            // Looks up by hash code only, and returns null if no column was registered under that
            // hash.
            return (NSTableColumn)this._columns[anObject.GetHashCode()];
        }

        /// <summary>
        /// Yields the data-source row numbers of the selected rows in the order they were selected,
        /// not in table order.
        /// </summary>
        public NSEnumerator selectedRowEnumerator()
        {
            ArrayList list = new ArrayList();

            foreach (TableViewItem item in selectedRows)
            {
                list.Add(new NSNumber(item.rowIndex));
            }

            return new NSEnumerator(list);
        }
        public void deselectAll(NSObject sender)
        {
            // Clears the selection list only; _currentlySelectedRow and the grid's current cell
            // stay as they were.
            selectedRows.Clear();
            NSGraphicsContext.currentContext().InvalidateControl(this._winControl);
        }

        public void selectRow(int row, bool extend)
        {
            TableViewItem tableItem = (TableViewItem)this.visibleRows[row];
            // Extending adds the row if it is missing and leaves the current row unchanged;
            // otherwise the row becomes the only selection and the current row.
            if (extend)
            {
                if (!this._selectedRows.Contains(tableItem))
                    this._selectedRows.Add(tableItem);
            }
            else
            {
                this._currentlySelectedRow = row;
                this._selectedRows.Clear();
                this._selectedRows.Add(tableItem);
            }
            // Only the drawing is refreshed; neither the grid's current cell nor the delegate is
            // told of the change.
            NSGraphicsContext.currentContext().InvalidateControl(this._winControl);
        }

        private void winControl_MouseUp(object sender, MouseEventArgs e)
        {
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick:"), e);
        }

        /// <summary>
        /// Reports a click to the delegate as a click on the grid's current column, then resets the
        /// click count so the click does not join a multi-click sequence.
        /// </summary>
        public virtual void HandleClick(MouseEventArgs e)
        {
            if (this._delegate != null)
            {
                SEL tableColumnClickSEL = new SEL("tableView:didClickTableColumn:");
                if (this._delegate.respondsToSelector(tableColumnClickSEL))
                {
                    NSTableColumn col = (NSTableColumn)this._columnsInArray.objectAtIndex(winControl.CurrentCell.ColumnNumber);
                    if (col != null)
                    {
                        this._delegate.call(tableColumnClickSEL, this, col);
                        this._mouseClickCount = 0;
                    }
                }
            }
        }

        private void winControl_Resize(object sender, EventArgs e)
        {
            // Every resize refits the columns to the new width through sizeToFit.
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("sizeToFit"), e);
        }

        /// <summary>
        /// Called by a column style when its text edit ends; outside editing mode the edit is
        /// ignored. Otherwise the text is passed to the delegate with the column object and the row
        /// number.
        /// </summary>
        internal virtual void CellTextEdited(DataGridTextStyle sender, int row, int col)
        {
            if (!this._editingMode) return;
            string value = sender.EndEdit();

            SEL setObjectValueSEL = new SEL("tableView:setObjectValue:forTableColumn:row:");

            if (this._delegate != null && this._delegate.respondsToSelector(setObjectValueSEL))
            {
                this._delegate.call(
                    setObjectValueSEL,
                    this, NSObject.ns(value), this._columnsInArray.winArray[col], row);
            }

        }

        private void winControl_DoubleClick(object sender, EventArgs e)
        {
            // Ignores double-clicks when no valid row is current, and only opens an editor when
            // the cell under the current column was marked editable in BuildListCallback.
            if (this.selectedRow() > -1 && this.selectedRow() < this.visibleRows.Count)
            {
                TableViewItem curItem = (TableViewItem)this.visibleRows[this.selectedRow()];

                int col = winControl.CurrentCell.ColumnNumber;

                if (curItem.cells != null && col > -1 && col < curItem.cells.Count)
                {
                    TableViewCell curCell = (TableViewCell)curItem.cells[col];
                    if (curCell.isEditable)
                    {
                        DataGridTextStyle curColumn = (DataGridTextStyle)this.winControl.TableStyles[0].GridColumnStyles[col];
                        // Editing is started by the column style at the item's data-source row
                        // number, not the grid row.
                        curColumn.Edit(curItem.rowIndex);
                    }
                }
            }
        }
        public int fontSizeToUse;
        /// <summary>
        /// True while the current row is being set in code, so HandleCellChanged skips the delegate
        /// call, the notifications and the cell actions.
        /// </summary>
        public bool _evadeEvents = false;
        /// <summary>
        /// True only while PrintRect is running.
        /// </summary>
        public bool _isInMiddleOfPrint = false;
    }
}

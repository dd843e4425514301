/*
 * Column style that lets a Windows Forms DataGrid show table and outline views without data
 * binding. It ignores the CurrencyManager, fetches each cell's value from the owning table's data
 * source and paints the cell itself. It edits by laying a borderless TextBox over the cell.
 * Painting stores each cell's rectangle, text and data cell in its TableViewCell, and Edit later
 * reads these to place the box. Pressing Enter, leaving the box, or focus moving to another
 * control dispatches FinishEditingText, which reports the edit to the table and then removes the
 * box through EndEdit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using NextStep.Definitions;

namespace NextStep
{
	public class DataGridTextStyle: DataGridColumnStyle {
		private NSTableView _parent;
		private int _colIndex;
		private bool _isForOutlineView;
		/// <summary>
		/// Static, so one editing box is shared by every column style; starting an edit in any
		/// column disposes whatever box is still open.
		/// </summary>
		private static System.Windows.Forms.TextBox _text;
		/// <summary>
		/// This row number is what CellTextEdited receives when the edit finishes.
		/// </summary>
		private int _currentRowBeingEdited;
		/// <summary>
		/// Set for the whole of FinishEditingText, so a Leave raised while it runs does not
		/// dispatch a second finish.
		/// </summary>
		private bool _alreadyInLeaveEvent;
		


		/// <summary>
		/// Expects an open box. It reads the box's text, hides, removes and disposes the box,
		/// drops the reference, stops listening for focus changes and clears the table's editing
		/// mode, then returns the text.
		/// </summary>
		public string EndEdit() {
			string str = _text.Text;

			// change and then reset the location of the column appearing in the
			// datagrid to produce a datagrid redraw
			_text.Visible  = false;
			try 
			{
			}
			catch (Exception e1) {}
			_text.Parent.Controls.Remove(_text);
			_text.Dispose();
			_text = null;
			NSApplication.NSApp.controlGotFocus -= new  NSApplication.ControlGotFocusEventHandler (NSApp_controlGotFocus);
			_parent._editingMode = false;

			return str;
		}
		
		/// <summary>
		/// Starts an in-place edit only for a cell that has been painted and whose column uses a
		/// text field cell.
		/// </summary>
		public void Edit(int row) {
			
			TableViewCell cell = (TableViewCell) ((TableViewItem)_parent.visibleRows[row]).cells[_colIndex];

			if (cell.dataCell == null) return;
			
			NSTableColumn col = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);
			
			if (! (col.dataCell() is NSTextFieldCell))
			{
				return;
			}
			
			System.Windows.Forms.TextBox text = new System.Windows.Forms.TextBox();
			
			_currentRowBeingEdited = row;
			
			// In my observations, it appears that the following causes
			// the CurrencyManager to remove this _text from its
			// the datagridtextcell.
			if (_text != null) {
				_text.Parent.Controls.Remove(_text);
				_text.Dispose(); 
				 
			}
			
			_text = text;
			_text.Leave += new EventHandler(_text_Leave);
			_text.KeyPress += new KeyPressEventHandler(_text_KeyPress);
			// Lets focus moving to another control end the edit; see NSApp_controlGotFocus.
			NSApplication.NSApp.controlGotFocus += new  NSApplication.ControlGotFocusEventHandler (NSApp_controlGotFocus);
			

			// The table stays in editing mode until EndEdit clears it.
			_parent._editingMode = true;

			// The box is a sibling of the grid, so the cell rectangle, which is relative to the
			// grid, is shifted by the grid's Left and Top. A cell at 40,18 in a grid at 10,100
			// gets a box at 50,118, two pixels taller than the cell.
			_parent.winControl.Parent.Controls.Add(text);
			text.BorderStyle = System.Windows.Forms.BorderStyle.None;
									
			Rectangle r = cell.rect;

			text.Width = r.Width;
			text.Height = r.Height + 2;
			text.Left = r.Left + _parent.winControl.Left;
			text.Top = r.Top + _parent.winControl.Top;
			text.Text = cell.text;
			text.Visible=true;
			text.SelectAll();
			text.BringToFront();

		}


		protected override int GetMinimumHeight() {
			return 10;
		}


		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		protected override bool Commit(CurrencyManager dataSource, int rowNum) {
			// never call this
			return true;
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="bounds"></param>
		/// <param name="readOnly"></param>
		protected override void Edit(CurrencyManager source, int rowNum,
			Rectangle bounds, bool readOnly) {
				// Never call this
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="bounds"></param>
		/// <param name="readOnly"></param>
		/// <param name="instantText"></param>
		protected override void Edit (CurrencyManager source, int rowNum,
			Rectangle bounds, bool readOnly, string instantText) {
			// Never call this
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="bounds"></param>
		/// <param name="readOnly"></param>
		/// <param name="instantText"></param>
		/// <param name="cellIsVisible"></param>
		protected override void Edit (CurrencyManager source,
			int rowNum, Rectangle bounds, bool readOnly, string instantText,
			bool cellIsVisible) {
			// Never call this
		}


		/// <summary>
		/// colIndex picks this column from the table's tableColumns. With isForOutlineView set, the
		/// table is treated as an NSOutlineView and its rows as OutlineViewItems.
		/// </summary>
		public DataGridTextStyle (NSTableView parent, int colIndex, bool isForOutlineView) {
			_parent = parent;
			_colIndex = colIndex;
			_isForOutlineView = isForOutlineView;
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="alignToRight"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source, int rowNum, bool alignToRight) {
			// All of the grid's own Paint overloads forward here, ignoring the CurrencyManager and
			// any supplied brushes.
			Paint (g, bounds, rowNum);
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		/// <param name="backBrush"></param>
		/// <param name="foreBrush"></param>
		/// <param name="alignToRight"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source, int rowNum, Brush backBrush,
			Brush foreBrush, bool alignToRight) {
			Paint (g, bounds, rowNum);
		}

		private void DrawCell(Graphics g, Rectangle r, int row, TableViewItem wrapper, string text) {
			
            try {
				bool drawTriangle = _isForOutlineView && (_colIndex==0);
				
				// A font size of 0 is treated as unset and is replaced by 8 on the table itself.
				if (_parent.fontSizeToUse == 0) _parent.fontSizeToUse = 8;
				Font font = new Font ("Arial", _parent.fontSizeToUse);
				NSColor backColor = null;
				NSCell dataCell = ((NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex)).dataCell();
				
				// Background priority: the data cell's own background colour, then light grey for
				// expandable outline rows, pale red for other outline rows, and white for plain
				// tables.
				if (dataCell is NSTextFieldCell && ((NSTextFieldCell)dataCell).backgroundColor() != null) 
						backColor = ((NSTextFieldCell)dataCell).backgroundColor();
				else if (_isForOutlineView && ((OutlineViewItem)wrapper).isExpandable) 
							backColor = Color.LightGray;
					 else if (_isForOutlineView) 
							backColor = Color.FromArgb(255,220,220);
						  else backColor = Color.White;
						  
               if (wrapper != null) {
					
					if (_parent.selectedRows.Contains (wrapper) && wrapper.canSelectItem && row < 2)
						System.Console.WriteLine ("less tahn 2");

					Brush brush;
					// Selected, selectable rows paint white on blue, except while the table is
					// evading events or printing. Clear fills only this cell because Paint has
					// already clipped to it.
					if (_parent.selectedRows.Contains (wrapper) && wrapper.canSelectItem
									&& ! _parent._evadeEvents && ! _parent._isInMiddleOfPrint) {
						g.Clear (Color.Blue);
						brush = Brushes.White;
					} else {
						g.Clear(backColor);
						brush = Brushes.Black;
					}
							
					
					RectangleF r1;
					// Only the first column of an outline draws the disclosure triangle, inside an
					// 11-pixel box at the cell's top left; it points down when expanded and right
					// when collapsed. The text moves 14 pixels right even for rows without a
					// triangle, so the column's text lines up.
					if (drawTriangle)
					{
						if (((OutlineViewItem)wrapper).isExpandable)
						{
							if (((OutlineViewItem)wrapper).isExpanded) {
								GraphicsPath pathDown = new GraphicsPath ();
 								pathDown.StartFigure ();
								pathDown.AddLine (r.Left + 1, r.Top + 1,r.Left + 11, r.Top + 1);
 
								pathDown.AddLine (r.Left + 11, r.Top + 1, r.Left + 6, r.Top + 11);
 
								pathDown.AddLine (r.Left + 6, r.Top + 11, r.Left + 1, r.Top + 1);
								
								pathDown.CloseAllFigures ();
								g.FillPath(Brushes.DarkGray, pathDown);
							} else {
								GraphicsPath pathRight = new GraphicsPath ();
 								pathRight.StartFigure ();
								pathRight.AddLine (r.Left + 1, r.Top + 1,r.Left + 11, r.Top + 6);
 
								pathRight.AddLine (r.Left + 11, r.Top + 6, r.Left + 1, r.Top + 11);
 
								pathRight.AddLine (r.Left + 1, r.Top + 11, r.Left + 1, r.Top + 1);
								
								pathRight.CloseAllFigures ();
								g.FillPath(Brushes.DarkGray, pathRight);
							}
						
						}
					    r1 = new RectangleF (r.X + 14, r.Y, r.Width,r.Height);
					} else 
					    r1 = new RectangleF (r.X, r.Y, r.Width,r.Height);

					g.DrawString (text, font, brush, r1);
				}
			}
			catch (Exception e) {
				throw e;
			}
		}

		/// <summary>
		/// Lets a custom data cell draw itself. The table's back buffer context is swapped for this
		/// Graphics during the call. The clip rectangle is converted with FlipY_Rect against the
		/// grid's size. The previous context is put back afterward.
		/// </summary>
		private void DrawOtherCell (Graphics g, Rectangle rClip, int row, NSTableColumn col, TableViewItem wrapper, string text) {
			NSCell cell = col.dataCell();
			Graphics oldContext;
			if (cell != null) {
				oldContext = _parent._backBufferContext;

		            	_parent._backBufferContext = g;
				
                	   	  	NSRect cellRect = NSGraphicsContext.FlipY_Rect (rClip, _parent.winControl.Bounds.Size);
				
				cell._currentContextForDrawing = g;
 	                	cell.drawWithFrame (cellRect, _parent);
 	                       cell._currentContextForDrawing = null;
			

				_parent._backBufferContext = oldContext;
			}

		}

		/// <summary>
		/// Asks the data source for this row and column: an outline passes the row's item, a plain
		/// table passes the row index. Rows with no row object yield an empty string without
		/// asking. Null or DBNull values yield Constants_NS.EmptyString. The data source must
		/// implement the matching interface, or the cast throws.
		/// </summary>
		public string GetDataAndUpdateDelegate(int row) {
			string text = "";
			TableViewItem wrapper;
			if (_isForOutlineView) {
                        wrapper = (TableViewItem)((NSOutlineView)_parent).visibleRows[row];
						
			} else  	{
				wrapper = (TableViewItem)_parent.visibleRows[row];

			}

			if (wrapper.row != null) {
				object objectValue; 
				if (_isForOutlineView)
					objectValue = ((NextStep.Definitions.INSOutlineViewDataSource)((NSOutlineView)_parent).dataSource()).outlineView_objectValueForTableColumn_byItem ((NSOutlineView)_parent, (NSTableColumn)_parent.tableColumns().objectAtIndex (_colIndex), ((OutlineViewItem)wrapper).item);
				else 
					objectValue =((NextStep.Definitions.INSTableDataSource)_parent.dataSource()).tableView_objectValueforTableColumn_row(_parent, (NSTableColumn)_parent.tableColumns().objectAtIndex (_colIndex), row);


				text = (string)Constants_NS.EmptyString;
			
				if (objectValue != System.DBNull.Value && objectValue != null) {
					text = objectValue.ToString ();
				}
			}
			return text;
		}

		/// <summary>
		/// Clips to the cell, clears it to white, works out the text rectangle, records it for
		/// editing, draws the text, and lets non-text cells draw over it.
		/// </summary>
		internal void Paint(Graphics g, Rectangle rClip, int row) {
			NSTableColumn col = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);

			if (_parent.visibleRows.Count == 0) return;
			Region oldRegion = g.Clip;
			g.Clip = new Region (rClip);
			
			g.Clear(Color.White);

			Rectangle r;
			TableViewItem wrapper;

			if (_isForOutlineView && (_colIndex == 0)) {
				if (row >= ((NSOutlineView)_parent).visibleRows.Count) return;
					wrapper  = (TableViewItem) ((NSOutlineView)_parent).visibleRows[row];

			        // In the first column, outline rows are indented 15 pixels per level: level 2
			        // moves the text 30 pixels right and narrows it by 30.
			        int indent = ((OutlineViewItem)wrapper).indentLevel * 15;
					r = new Rectangle (rClip.X + indent, rClip.Y, rClip.Width - indent, rClip.Height);
			} else  	{
					if (row >= _parent.visibleRows.Count) return;
					wrapper  = (TableViewItem) _parent.visibleRows[row];
					r = new Rectangle (rClip.X, rClip.Y, rClip.Width, rClip.Height);
			}
			string text = GetDataAndUpdateDelegate(row);
			
			
			// Store the cell paint information we computed here for later use in hit detection			
			if (((TableViewItem)_parent.visibleRows[row]).cells != null) {
				TableViewCell cell = (TableViewCell)((TableViewItem)_parent.visibleRows[row]).cells[_colIndex];
				// Edit relies on these three values, so a row that has never been painted cannot
				// be edited.
				cell.rect = r;
				cell.text = text;
				cell.dataCell = col.dataCell();
			}
				
			DrawCell(g, r, row, wrapper, text);
			
			// The type-name test is exact, so subclasses of NSTextFieldCell or NSCell draw
			// themselves on top of the text already drawn; only those two classes show text alone.
			if (! col.dataCell().GetType().Name.Equals ("NSTextFieldCell") && ! col.dataCell().GetType().Name.Equals ("NSCell"))
			    DrawOtherCell (g, r, row, col, wrapper, text);
			g.Clip = oldRegion;
		}


		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="g"></param>
		/// <param name="bounds"></param>
		/// <param name="source"></param>
		/// <param name="rowNum"></param>
		protected override void Paint(Graphics g, Rectangle bounds,
		    CurrencyManager source, int rowNum)
		{
		    Paint(g, bounds, rowNum);
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="rowNum"></param>
		protected override void Abort(int rowNum) {

		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override int GetPreferredHeight(Graphics g, object value) {
			// Fixed sizes, independent of the value passed in.
			return 10;
		}

		/// <summary>
		/// Abstract method of DataGridColumnStyle
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override Size GetPreferredSize(Graphics g, object value) {
			return new Size (10,10);
		}
		
		
		private void _text_Leave(object sender, EventArgs e) {
			
			// For some reason, this code is called twice the first
			// time we do this operation: Once on _text_leave, and
			// once when _parent._datagridview sends a MouseUp to
			// this class, which in turn calls back to EndEdit, which
			// also dispose _text.
			// Apparently 'BeginInvoke' tries to add _text to the control
			// a second time which is not allowed because its been
			// disposed.  So I included a test in EndEdit if there
			// is a null _text, and in this event we protect against
			// calling this multiple times with a flag.
			 
			if (_alreadyInLeaveEvent) return;
				
			SEL finishEditingText = new SEL ("FinishEditingText");

			NSApplication.NSApp.ProcessWindowsEvent (this, finishEditingText, new object[0]);				
		}
		
		private void _text_KeyPress(object sender, KeyPressEventArgs e) {

			// understand '\r' is (char)13
			if (e.KeyChar == 13) {
				// Enter finishes the edit the same way leaving the box does.
				SEL finishEditingText = new SEL ("FinishEditingText");

				NSApplication.NSApp.ProcessWindowsEvent (this, finishEditingText, new object[0]);				
			}

		
		}
		
		/// <summary>
		/// Reports the edit to the table while the box still exists, and only then closes it. The
		/// flag is cleared in finally, so a throwing CellTextEdited does not block later Leave
		/// events.
		/// </summary>
		public void FinishEditingText() {
			
			// See comment in _text_Leave as to why we use this flag
			try {
				this._alreadyInLeaveEvent = true;
				_parent.CellTextEdited (this, _currentRowBeingEdited, _colIndex);
				if (_text != null) 
					EndEdit();
				
			}
			finally {
				_alreadyInLeaveEvent = false;
			}
			
		}
		
		/// <summary>
		/// Does nothing when no edit is open. Otherwise it ends the edit only when there is a
		/// current event and that event is not a left mouse up. Focus changes with no current
		/// event, or during a left mouse up, leave the edit open.
		/// </summary>
		private void NSApp_controlGotFocus (NSObject sender) {
			if (_text == null) return;
			
			if (NSApplication.NSApp.currentEvent () != null && NSApplication.NSApp.currentEvent().type() != NSEventType.NSLeftMouseUp)
				FinishEditingText ();
		}
			
		
	}
}

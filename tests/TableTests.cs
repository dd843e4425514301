/*
 * Drives NSTableView on a real DataGrid in a shown window. Data comes from a data source of
 * space-separated words, and input is real mouse and key events sent through xdotool. Each check
 * waits by pumping messages until the grid has painted or the delegate has logged. TableUi places
 * the window and reads back what was painted, selected or opened for editing. The Table helper
 * builds a two-column table and waits for its first paint before a test goes on. The tests cover
 * painting and column lookup, click selection with modifier keys, in-place editing, and column
 * widths.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	/// <summary>
	/// The host's part for the table, outline and ruler tests: a window at a known place, events
	/// run through the run loop, input sent through the X server while the messages are pumped.
	/// </summary>
	static class TableUi
	{
		/// <summary>
		/// Parks the mouse first so the new window does not open under it. The window then goes to
		/// a fixed screen place, so that cell coordinates turned into screen points land on the
		/// grid.
		/// </summary>
		public static NSWindow Window()
		{
			Park();
			NSWindow window = TestHost.NewWindow();
			window.winForm.SetBounds(40, 40, 420, 320);
			return window;
		}

		public static void Close(NSWindow window)
		{
			// Parking again after the close keeps the pointer off the next test's window.
			window.performClose(null);
			Park();
		}

		/// <summary>Leaves the mouse in a corner, away from views a window might open under it.</summary>
		static void Park()
		{
			// The bottom-right pixel of the primary screen.
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			TestHost.Xdo("mousemove " + (screen.Right - 1) + " " + (screen.Bottom - 1));
		}

		/// <summary>Calls a method the way the program's event handlers are called.</summary>
		public static void Event(object target, string selector, params object[] args)
		{
			// Goes through NSApp rather than calling the method directly, so the call runs as it
			// would from one of the program's event handlers.
			NSApplication.NSApp.ProcessWindowsEvent(target, new SEL(selector), args);
		}

		/// <summary>"X Y" on the screen of a point in a control.</summary>
		public static string At(Control control, int x, int y)
		{
			Point p = control.PointToScreen(new Point(x, y));
			return p.X + " " + p.Y;
		}

		public static string Cell(DataGrid grid, int row, int column)
		{
			Rectangle cell = grid.GetCellBounds(row, column);
			// Aims 20 pixels in from the cell's left edge at its vertical middle, clear of the
			// cell's edges.
			return At(grid, cell.X + 20, cell.Y + cell.Height / 2);
		}

		/// <summary>The text a cell was last painted with, or null.</summary>
		public static string Painted(NSTableView table, int row, int column)
		{
			// Returns null for a row not yet painted, a row with no cells, or a column past the
			// cells, so that Pump can wait for a non-null result.
			if (row >= table.visibleRows.Count) return null;
			ArrayList cells = ((TableViewItem)table.visibleRows[row]).cells;
			return cells == null || column >= cells.Count ? null : ((TableViewCell)cells[column]).text;
		}

		public static string Selected(NSTableView table)
		{
			// Rows come in the enumerator's order joined by single spaces, for example "1 3 4". An
			// empty selection gives an empty string.
			string rows = "";
			NSEnumerator e = table.selectedRowEnumerator();
			NSNumber row;
			while ((row = (NSNumber)e.nextObject()) != null) rows += row.intValue() + " ";
			return rows.Trim();
		}

		/// <summary>The edit box a double-click opens over a cell, if it shows.</summary>
		public static TextBox Editor(NSTableView table)
		{
			// The editor is a sibling of the grid, so the grid parent's controls are searched for
			// the first visible TextBox.
			foreach (Control c in table.winControl.Parent.Controls)
				if (c is TextBox && c.Visible) return (TextBox)c;
			return null;
		}
	}

	public class TableTests
	{
		/// <summary>Rows of words; the column "name" shows the first, "colour" the second.</summary>
		class Fruit : NSObject, INSTableDataSource
		{
			public ArrayList rows = new ArrayList();
			/// <summary>
			/// Each line is split on single spaces, so "apple red" becomes { "apple", "red" }.
			/// </summary>
			public Fruit(params string[] lines) { foreach (string l in lines) rows.Add(l.Split(' ')); }
			public int numberOfRowsInTableView(NSTableView t) { return rows.Count; }
			public NSObject tableView_objectValueforTableColumn_row(NSTableView t, NSTableColumn c, int row)
			{
				string id = (string)(NSString)c.identifier();
				// A column with an empty identifier shows "#" and the row number, such as "#3".
				// Any identifier other than "name" reads the second word.
				return NSObject.ns(id == "" ? "#" + row : ((string[])rows[row])[id == "name" ? 0 : 1]);
			}
		}

		/// <summary>
		/// Logs selection changes, column clicks and edits, and allows every cell to be edited. An
		/// edited value is written back into data, which the Table helper sets.
		/// </summary>
		class FruitDelegate : NSObject
		{
			public ArrayList log = new ArrayList();
			public Fruit data;
			public void tableViewSelectionDidChange(NSNotification n) { log.Add("changed " + ((NSTableView)n.object_()).selectedRow()); }
			public void tableView_didClickTableColumn(NSTableView t, NSTableColumn c) { log.Add("clicked " + (string)(NSString)c.identifier()); }
			public bool tableView_shouldEditTableColumn_row(NSTableView t, NSTableColumn c, int row) { return true; }
			public void tableView_setObjectValue_forTableColumn_row(NSTableView t, NSObject value, NSTableColumn c, int row)
			{
				string id = (string)(NSString)c.identifier();
				log.Add("set " + (string)(NSString)value + " " + id + " " + row);
				((string[])data.rows[row])[id == "name" ? 0 : 1] = (string)(NSString)value;
				// The new word goes into the row's array before the reload, so the grid repaints
				// with it.
				t.reloadData();
			}
			/// <summary>
			/// Called through TableUi.Event as "removeAndReload::", so the removal runs as it would
			/// from an event handler.
			/// </summary>
			public void removeAndReload(NSTableView t, NSTableColumn c) { t.removeTableColumn(c); t.reloadData(); }
		}

		/// <summary>
		/// Builds a table on a new DataGrid at (10, 10), 330 x 200, with "name" and "colour"
		/// columns 100 wide each. It sets the data source and, when given, the delegate, then waits
		/// until the last row's second cell is painted. If that takes over five seconds, Pump
		/// returns false and the assert fails.
		/// </summary>
		static NSTableView Table(NSWindow window, Fruit data, FruitDelegate del)
		{
			NSTableView table = new NSTableView(new DataGrid(), window);
			table.winControl.SetBounds(10, 10, 330, 200);
			window.winForm.Controls.Add(table.winControl);
			table.addTableColumn(new NSTableColumn("Name", "name", 100));
			table.addTableColumn(new NSTableColumn("Colour", "colour", 100));
			table.setDataSource(data);
			if (del != null) { del.data = data; table.setDelegate(del); }
			TableUi.Event(table, "reloadData");
			Assert.True(TestHost.Pump(() => TableUi.Painted(table, data.rows.Count - 1, 1) != null));
			return table;
		}

		[Fact]
		public void TableShowsItsDataSourceAndItsColumns()
		{
			NSWindow window = TableUi.Window();
			try
			{
				Fruit data = new Fruit("apple red", "pear green", "plum purple");
				NSTableView table = Table(window, data, null);
				Assert.Equal("apple", TableUi.Painted(table, 0, 0));
				Assert.Equal("purple", TableUi.Painted(table, 2, 1));

				data.rows.Add(new string[] { "kiwi", "brown" });
				((string[])data.rows[0])[1] = "green";
				TableUi.Event(table, "reloadData");
				// Waits for the repaint that picks up both the added row and the changed word.
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 3, 0) == "kiwi"));
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 0, 1) == "green"));

				NSTableColumn colour = table.tableColumnWithIdentifier(NSObject.ns("colour"));
				Assert.Same(table.tableColumns().objectAtIndex(1), colour);
				Assert.Equal(1, table.columnWithIdentifier(NSObject.ns("colour")));
				Assert.Equal(-1, table.columnWithIdentifier(NSObject.ns("size")));
				// The two 100-wide columns cover x from 0 to 200, so 99 falls in the first, 150 in
				// the second and 250 in neither.
				Assert.Equal(0, table.columnAtPoint(new NSPoint(99, 5)));
				Assert.Equal(1, table.columnAtPoint(new NSPoint(150, 5)));
				Assert.Equal(-1, table.columnAtPoint(new NSPoint(250, 5)));

				// An unnamed column is shown, and removed again from the grid as well.
				NSTableColumn unnamed = new NSTableColumn();
				table.addTableColumn(unnamed);
				TableUi.Event(table, "reloadData");
				// The unnamed column is third and shows "#3" for row 3, through Fruit's
				// empty-identifier case.
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 3, 2) == "#3"));
				TableUi.Event(new FruitDelegate(), "removeAndReload::", table, unnamed);
				Assert.Equal(2, table.tableColumns().count());
				// Removing a column also drops its column style from the grid, not only from the
				// table's columns.
				Assert.Equal(2, table.winControl.TableStyles[0].GridColumnStyles.Count);
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 3, 1) == "brown"));
				TableUi.Event(new FruitDelegate(), "removeAndReload::", table, colour);
				Assert.Null(table.tableColumnWithIdentifier(NSObject.ns("colour")));
				// Once colour is removed, only the name style is left.
				Assert.Equal("name", table.winControl.TableStyles[0].GridColumnStyles[0].MappingName);
				Assert.Single(table.winControl.TableStyles[0].GridColumnStyles);
			}
			finally { TableUi.Close(window); }
		}

		[Fact]
		public void ClicksSelectRowsAndTellTheDelegate()
		{
			NSWindow window = TableUi.Window();
			try
			{
				FruitDelegate del = new FruitDelegate();
				NSTableView table = Table(window, new Fruit("a 1", "b 2", "c 3", "d 4", "e 5"), del);
				// posted counts the selection notifications sent through the notification center,
				// apart from the delegate's log.
				int posted = 0;
				NSNotificationCenter.defaultCenter().addObserver(del, delegate(NSNotification n) { posted++; }, Constants_NS.NSTableViewSelectionDidChangeNotification, table);
				DataGrid grid = table.winControl;

				// The row selected at the reload is painted selected, and stays so when clicked.
				Rectangle first = grid.GetCellBounds(0, 0);
				Assert.Equal("0", TableUi.Selected(table));
				// The pixel 3 in from the first cell's top-right corner is blue while row 0 shows
				// as selected.
				Assert.True(TestHost.Pump(() => ViewTests.ScreenArgb(table, first.Right - 3, first.Y + 3) == Color.Blue.ToArgb()));
				// A click on the row that is already selected logs a single entry, where a click
				// on another row logs two, and the row stays blue.
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 0, 0) + " click 1");
				Assert.True(TestHost.Pump(() => del.log.Count == 1));
				Assert.True(TestHost.Pump(() => ViewTests.ScreenArgb(table, first.Right - 3, first.Y + 3) == Color.Blue.ToArgb()));
				del.log.Clear();
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 1, 0) + " click 1");
				Assert.True(TestHost.Pump(() => del.log.Count == 2));
				// The selection change is logged before the column click.
				Assert.Equal("changed 1,clicked name", string.Join(",", del.log.ToArray()));
				Assert.Equal(1, posted);
				Assert.Equal(1, table.selectedRow());
				Assert.Equal("1", TableUi.Selected(table));

				// Ctrl-click adds row 3. Shift-click on row 4 then extends the selection, and
				// ctrl-click on row 3 again removes it. Each of the three changes posts, taking
				// posted from 1 to 4.
				TestHost.Xdo("keydown ctrl mousemove " + TableUi.Cell(grid, 3, 0) + " click 1");
				Assert.True(TestHost.Pump(() => TableUi.Selected(table) == "1 3"));
				TestHost.Xdo("keyup ctrl keydown shift mousemove " + TableUi.Cell(grid, 4, 1) + " click 1");
				Assert.True(TestHost.Pump(() => TableUi.Selected(table) == "1 3 4"));
				TestHost.Xdo("keyup shift keydown ctrl mousemove " + TableUi.Cell(grid, 3, 0) + " click 1");
				Assert.True(TestHost.Pump(() => TableUi.Selected(table) == "1 4"));
				// Ctrl is released so that later input carries no modifier.
				TestHost.Xdo("keyup ctrl");
				Assert.Equal(2, table.numberOfSelectedRows());
				Assert.Equal(4, posted);

				// selectRow with false replaces the selection and with true extends it. The
				// enumerator keeps the order in which rows were added, and selectedRow answers 2.
				table.selectRow(2, false);
				table.selectRow(0, true);
				Assert.Equal("2 0", TableUi.Selected(table));
				Assert.Equal(2, table.selectedRow());
				table.deselectRow(2);
				Assert.Equal("0", TableUi.Selected(table));
				Assert.True(TestHost.Pump(() => ViewTests.ScreenArgb(table, first.Right - 3, first.Y + 3) == Color.Blue.ToArgb()));
				table.deselectAll(null);
				Assert.Equal(0, table.numberOfSelectedRows());
				// With nothing selected, the first cell paints white again.
				Assert.True(TestHost.Pump(() => ViewTests.ScreenArgb(table, first.Right - 3, first.Y + 3) == Color.White.ToArgb()));

				// A table made with no arguments is set up as one made on a grid: a click selects.
				NSView root = new NSView();
				window.setContentView(root);
				root.setFrame(new NSRect(0, 0, 420, 280));
				// Bringing the root to the front keeps the earlier grid from taking the click
				// meant for the new table.
				root.winControl.BringToFront();
				NSTableView plain = new NSTableView();
				root.addSubview(plain);
				plain.winControl.SetBounds(10, 10, 330, 200);
				plain.addTableColumn(new NSTableColumn("Name", "name", 100));
				plain.setDataSource(new Fruit("x 1", "y 2"));
				TableUi.Event(plain, "reloadData");
				TestHost.Xdo("mousemove " + TableUi.Cell(plain.winControl, 1, 0) + " click 1");
				Assert.True(TestHost.Pump(() => plain.selectedRow() == 1));
			}
			finally { TableUi.Close(window); }
		}

		[Fact]
		public void DoubleClickEditsACellAndTheDelegateGetsTheText()
		{
			NSWindow window = TableUi.Window();
			try
			{
				FruitDelegate del = new FruitDelegate();
				NSTableView table = Table(window, new Fruit("apple red", "pear green", "plum purple"), del);
				DataGrid grid = table.winControl;
				// pad is a plain panel view beside the grid, a view that takes no keys, clicked
				// later to end an edit.
				NSView pad = new NSView(new Panel(), window);
				pad.winControl.SetBounds(360, 10, 40, 40);
				window.winForm.Controls.Add(pad.winControl);
				// The control count before editing, used at the end to check that closed editor
				// boxes were removed.
				int controls = grid.Parent.Controls.Count;

				// Two clicks 80 ms apart on row 2, column 1 make a double-click, which opens the
				// editor over that cell.
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 2, 1) + " click --repeat 2 --delay 80 1");
				Assert.True(TestHost.Pump(() => TableUi.Editor(table) != null));
				TextBox editor = TableUi.Editor(table);
				Rectangle cell = grid.GetCellBounds(2, 1);
				// The editor sits over the cell: the cell's offset within the grid added to the
				// grid's position in its parent.
				Assert.Equal(new Point(grid.Left + cell.X, grid.Top + cell.Y), editor.Location);
				Assert.Equal("purple", editor.Text);
				// Clicking into the box, selecting all and typing replaces its text. Return then
				// ends the edit.
				TestHost.Xdo("mousemove " + TableUi.At(editor, 5, 5) + " click 1 key ctrl+a type violet");
				TestHost.Xdo("key Return");
				// The delegate gets the new text together with the column identifier and the row,
				// and the grid repaints it after the delegate's reload.
				Assert.True(TestHost.Pump(() => del.log.Contains("set violet colour 2")));
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 2, 1) == "violet"));

				// Leaving the box ends the edit too.
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 0, 0) + " click --repeat 2 --delay 80 1");
				Assert.True(TestHost.Pump(() => TableUi.Editor(table) != null && TableUi.Editor(table).Text == "apple"));
				TestHost.Xdo("mousemove " + TableUi.At(TableUi.Editor(table), 5, 5) + " click 1 key ctrl+a type fig");
				// A click on another cell of the grid ends the edit of cell (0, 0).
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 1, 1) + " click 1");
				Assert.True(TestHost.Pump(() => del.log.Contains("set fig name 0")));
				Assert.True(TestHost.Pump(() => TableUi.Painted(table, 0, 0) == "fig"));

				// So does a click on a view that takes no keys; each edit is reported for its own
				// cell, and the boxes closed are gone.
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 1, 0) + " click --repeat 2 --delay 80 1");
				Assert.True(TestHost.Pump(() => TableUi.Editor(table) != null && TableUi.Editor(table).Text == "pear"));
				TestHost.Xdo("mousemove " + TableUi.At(TableUi.Editor(table), 5, 5) + " click 1 key ctrl+a type kiwi");
				// A click on the pad ends the third edit.
				TestHost.Xdo("mousemove " + TableUi.At(pad.winControl, 20, 20) + " click 1");
				Assert.True(TestHost.Pump(() => del.log.Contains("set kiwi name 1")));
				Assert.Equal(controls, grid.Parent.Controls.Count);
			}
			finally { TableUi.Close(window); }
		}

		[Fact]
		public void ColumnsFitTheTable()
		{
			NSWindow window = TableUi.Window();
			try
			{
				// Name and colour take 200 of the width, and the 50-wide note column is added as
				// the third.
				NSTableView table = Table(window, new Fruit("apple red"), null);
				NSTableColumn note = new NSTableColumn("Note", "note", 50);
				table.addTableColumn(note);
				NSTableColumn name = (NSTableColumn)table.tableColumns().objectAtIndex(0);
				NSTableColumn colour = (NSTableColumn)table.tableColumns().objectAtIndex(1);
				// Through the event path, the last column gets the client width less 5 and less
				// the 200 of the first two. With a client width of 326, that is 121.
				TableUi.Event(table, "sizeLastColumnToFit");
				float client = table.winControl.ClientRectangle.Width;
				Assert.Equal(client - 5 - 200, note.width());
				// The grid's column style takes the width truncated to an int.
				Assert.Equal((int)note.width(), table.winControl.TableStyles[0].GridColumnStyles[2].Width);

				// Resizing the table shares the room left by fixed columns among live-resizable
				// ones, in proportion to their widths.
				name.LiveResizable = true;
				colour.LiveResizable = true;
				colour.setWidth(300);
				table.winControl.SetBounds(10, 10, 380, 200);
				float live = table.winControl.ClientRectangle.Width - 5 - note.width();
				Assert.Equal(live / 4, name.width());
				Assert.Equal(live * 3 / 4, colour.width());
				Assert.Equal(client - 5 - 200, note.width());
				Assert.Equal((int)(live * 3 / 4), table.winControl.TableStyles[0].GridColumnStyles[1].Width);
			}
			finally { TableUi.Close(window); }
		}
	}
}

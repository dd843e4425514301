/*
 * Drives an outline view over a small in-memory tree through a data source and a delegate. It
 * checks rows, levels, expansion, selection kept across reloads, triangle clicks, and editing with
 * real mouse and key input. Rows flattens the visible items into one string in which dashes give
 * each row's level, so a single assertion checks both order and depth. The delegate logs selection
 * changes and edits, while a notification observer counts the posts separately.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class OutlineTests
	{
		class Node : NSObject
		{
			public string name;
			public ArrayList kids = new ArrayList();
			public Node(string name, params Node[] kids) { this.name = name; this.kids.AddRange(kids); }
		}

		/// <summary>A tree of nodes; the column "name" shows a node's name, "kids" its number of children.</summary>
		class Tree : NSObject, INSOutlineViewDataSource
		{
			public Node root;
			/// <summary>
			/// A null item stands for the invisible root, whose children are the top-level rows;
			/// every data-source method resolves items here.
			/// </summary>
			Node N(NSObject item) { return item == null ? root : (Node)item; }
			public NSObject outlineView_child_ofItem(NSOutlineView o, int index, NSObject item) { return (Node)N(item).kids[index]; }
			public bool outlineView_isItemExpandable(NSOutlineView o, NSObject item) { return N(item).kids.Count > 0; }
			public int outlineView_numberOfChildrenOfItem(NSOutlineView o, NSObject item) { return N(item).kids.Count; }
			public NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView o, NSTableColumn c, NSObject item)
			{
				// The column identifier picks the field; any column other than "name" shows the
				// child count as text.
				return NSObject.ns((string)(NSString)c.identifier() == "name" ? N(item).name : N(item).kids.Count.ToString());
			}
		}

		class TreeDelegate : NSObject
		{
			public ArrayList log = new ArrayList();
			/// <summary>
			/// Reads the new selection back from the view that posted the notification, so the log
			/// holds the item's name rather than a row number.
			/// </summary>
			public void outlineViewSelectionDidChange(NSNotification n) { NSOutlineView o = (NSOutlineView)n.object_(); log.Add("changed " + ((Node)o.itemAtRow(o.selectedRow())).name); }
			/// <summary>
			/// Only the "kids" column is editable, so the double-click near the end opens an editor
			/// in column 1 and not in column 0.
			/// </summary>
			public bool outlineView_shouldEditTableColumn_item(NSOutlineView o, NSTableColumn c, NSObject item) { return (string)(NSString)c.identifier() == "kids"; }
			public void outlineView_setObjectValue_forTableColumn_byItem(NSOutlineView o, NSObject value, NSTableColumn c, NSObject item)
			{
				log.Add("set " + (string)(NSString)value + " " + (string)(NSString)c.identifier() + " " + ((Node)item).name);
			}
		}

		/// <summary>
		/// Example: with Fruit expanded this gives "Fruit -apple -pear Veg Nuts", with one dash per
		/// level.
		/// </summary>
		static string Rows(NSOutlineView outline)
		{
			string rows = "";
			for (int i = 0; i < outline.numberOfRows(); i++)
				rows += new string('-', outline.levelForRow(i)) + ((Node)outline.itemAtRow(i)).name + " ";
			// Trim drops the trailing space the loop leaves; an outline with no rows gives an
			// empty string.
			return rows.Trim();
		}

		[Fact]
		public void OutlineShowsItemsByLevelAndExpandsThem()
		{
			NSWindow window = TableUi.Window();
			try
			{
				Node pear = new Node("pear", new Node("conference"), new Node("williams"));
				Node fruit = new Node("Fruit", new Node("apple"), pear), veg = new Node("Veg", new Node("leek"));
				Tree tree = new Tree();
				tree.root = new Node("", fruit, veg, new Node("Nuts"));
				TreeDelegate del = new TreeDelegate();
				// Made with no arguments, it is set up as one made on a grid.
				NSView root = new NSView();
				window.setContentView(root);
				root.setFrame(new NSRect(0, 0, 420, 280));
				NSOutlineView outline = new NSOutlineView();
				root.addSubview(outline);
				outline.winControl.SetBounds(10, 10, 300, 250);
				outline.setOutlineTableColumn(new NSTableColumn("Name", "name", 150));
				outline.addTableColumn(new NSTableColumn("Kids", "kids", 60));
				// Drawn and double-clicked before it has a data source, it loads the one it gets later.
				TableUi.Event(outline, "setNeedsDisplay:", true);
				// Waits until the pending redraw is done while there is still no data source.
				Assert.True(TestHost.Pump(() => !outline.needsDisplay()));
				TestHost.Xdo("mousemove " + TableUi.At(outline.winControl, 30, 60) + " click --repeat 2 --delay 80 1");
				outline.setDataSource(tree);
				// The root node has three children, so there are three top-level rows.
				Assert.Equal(3, outline.numberOfRows());
				outline.setDelegate(del);
				int posted = 0;
				NSNotificationCenter.defaultCenter().addObserver(del, delegate(NSNotification n) { posted++; }, Constants_NS.NSOutlineViewSelectionDidChangeNotification, outline);
				TableUi.Event(outline, "reloadData");
				DataGrid grid = outline.winControl;

				Assert.Equal("Fruit Veg Nuts", Rows(outline));
				// Row 2 is Nuts, and its kids column (column 1) paints "0" because Nuts has no
				// children.
				Assert.True(TestHost.Pump(() => TableUi.Painted(outline, 2, 1) == "0"));
				Assert.False(outline.isItemExpanded(fruit));
				Assert.Equal(1, outline.rowForItem(veg));

				outline.expandItem(fruit);
				Assert.Equal("Fruit -apple -pear Veg Nuts", Rows(outline));
				Assert.True(outline.isItemExpanded(fruit));
				Assert.Same(pear, outline.itemAtRow(2));
				Assert.True(TestHost.Pump(() => TableUi.Painted(outline, 1, 0) == "apple"));
				TableViewCell apple = (TableViewCell)((TableViewItem)outline.visibleRows[1]).cells[0];
				// A level-1 item in the outline column is drawn 15 pixels in from the cell's left
				// edge.
				Assert.Equal(grid.GetCellBounds(1, 0).X + 15, apple.rect.X);
				// A reload keeps the selected item.
				outline.selectRow(4, false);
				TableUi.Event(outline, "reloadData");
				Assert.Equal("Nuts", ((Node)outline.itemAtRow(outline.selectedRow())).name);

				outline.collapseItem(fruit, false);
				Assert.Equal("Fruit Veg Nuts", Rows(outline));
				// Expanding with children also opens pear, which adds its two children at level 2.
				outline.expandItem_expandChildren(fruit, true);
				Assert.Equal("Fruit -apple -pear --conference --williams Veg Nuts", Rows(outline));

				// A click on Veg's triangle selects it and expands it; a double-click collapses it.
				Rectangle vegCell = grid.GetCellBounds(5, 0);
				TestHost.Xdo("mousemove " + TableUi.At(grid, vegCell.X + 5, vegCell.Y + 5) + " click 1");
				Assert.True(TestHost.Pump(() => outline.isItemExpanded(veg)));
				Assert.Equal("Fruit -apple -pear --conference --williams Veg -leek Nuts", Rows(outline));
				Assert.Equal("changed Veg", string.Join(",", del.log.ToArray()));
				Assert.Equal(1, posted);
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 5, 0) + " click --repeat 2 --delay 80 1");
				Assert.True(TestHost.Pump(() => !outline.isItemExpanded(veg)));
				// Seven rows remain: Fruit and its four descendants, then Veg and Nuts, with leek
				// hidden again.
				Assert.Equal(7, outline.numberOfRows());

				Rectangle appleCell = grid.GetCellBounds(1, 0);
				// rowAtPoint takes y counted from the bottom, so the grid's top-down y is flipped
				// against the grid's height.
				Assert.Equal(1, outline.rowAtPoint(new NSPoint(appleCell.X + 5, grid.Height - appleCell.Y - 5)));

				// Row 1, column 1 is apple's kids cell, the only column the delegate lets be
				// edited.
				TestHost.Xdo("mousemove " + TableUi.Cell(grid, 1, 1) + " click --repeat 2 --delay 80 1");
				Assert.True(TestHost.Pump(() => TableUi.Editor(outline) != null));
				TestHost.Xdo("mousemove " + TableUi.At(TableUi.Editor(outline), 5, 5) + " click 1 key ctrl+a type 9");
				TestHost.Xdo("key Return");
				// Typing 9 over the selected text and pressing Return reaches the delegate as "set
				// 9 kids apple".
				Assert.True(TestHost.Pump(() => del.log.Contains("set 9 kids apple")));
			}
			finally { TableUi.Close(window); }
		}
	}
}

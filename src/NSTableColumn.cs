/*
 * Describes one table column: a header cell holding its title, a data cell used to draw and edit
 * its values, an identifier, a width, an alignment, and editing and resizing flags. TableViewCell
 * records where a grid cell was last painted and with what text and data cell, for later hit
 * detection and in-place editing.
 */
using System.Windows.Forms;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSTableColumn.
	/// </summary>
	public class NSTableColumn : NSObject
	{
		/// <summary>
		/// Each column gets its own empty text cells, so setting the title on one column never
		/// touches another.
		/// </summary>
		protected NSCell _cell=(NSCell)new NSTextFieldCell(new NSString("")).init();
		private int _colNumber;
		protected NSCell _headerCell=(NSCell)new NSTextFieldCell(new NSString("")).init();
		private NSObject _columnIdentifier;
		private float _width;
		private HorizontalAlignment _alignment;
		
		private bool _editable= false;
		private bool _liveResizable= false;
		private bool _userResizable= false;
		
		public bool Editable {
			get {
				return this._editable;
			}
			
			set {
				this._editable = value;
			}
		
		}

		public bool LiveResizable {
			get {
				return this._liveResizable;
			}
			
			set {
				this._liveResizable = value;
			}		
		}
		

		public bool UserResizable {
			get {
				return this._userResizable;
			}
			
			set {
				this._userResizable = value;
			}
		
		}
	
        public NSCell headerCell()  {
                return this._headerCell;
        }

        /// <summary>
        /// The outgoing header's title is copied into the new cell before it replaces the old one,
        /// so swapping in a different header cell keeps the column title. A null cell just clears
        /// the header.
        /// </summary>
        public void setHeaderCell (NSCell cell)  {
                if (cell != null) {
                        if (this._headerCell != null)   {
                                cell.setStringValue (this._headerCell.stringValue());
                        }
                }
                this._headerCell=cell;
         }

        public float width()    {       
			return this._width;
		}
        public HorizontalAlignment alignment() {
			return this._alignment;
		}
        public void setWidth(float value)       {
			this._width=value;
		}
        public NSObject identifier()    {       
			return this._columnIdentifier;
		}

        public void setIdentifier (NSObject anObject) {
			_columnIdentifier= anObject;
        }
		
        public NSTableColumn(string sColumnDescription, string identifier, float width) 
		: this (sColumnDescription, identifier, width, HorizontalAlignment.Left) {}
			
        /// <summary>
        /// Defaults to left alignment, an empty title and identifier, and a width of 30.
        /// </summary>
        public NSTableColumn() {
			_alignment = HorizontalAlignment.Left;
            _headerCell.setStringValue ("");
            _columnIdentifier="";
			_width = 30.0f;
			
        }
		
		public NSTableColumn(string sColumnDescription, string identifier, float width, HorizontalAlignment alignment) {
			
			_alignment = alignment;
            // Create the header cell for this column
            _headerCell.setStringValue (sColumnDescription);
            // Wraps the identifier string in an NSString, so identifier() returns an NSString for
            // columns built this way.
            _columnIdentifier=new NSString (identifier);
			_width = width;			
        }

        public NSCell dataCell()        {
                return _cell;
		}

		public string columnDescription {
			get {
				return (string)_headerCell.stringValue ();
			}
		}


        public void setResizable ( bool flag )  {
        }

        public void setDataCell(NSCell cell)    {
                _cell=cell;
        }
	}
	
	/// <summary>
	/// Filled in when DataGridTextStyle paints a cell, with the cell's rectangle relative to the
	/// grid, its displayed text and the column's data cell. A null dataCell means the cell has not
	/// been painted yet, and Edit then refuses it.
	/// </summary>
	public class TableViewCell {
		
		public bool isEditable;
		public System.Drawing.Rectangle rect;
		public string text;
		public NSCell dataCell;
		
		public TableViewCell() {
			
		}
	}
}

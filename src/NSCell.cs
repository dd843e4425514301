/*
 * Models a Cocoa-style cell on top of an optional Windows Forms control. SetNewValue stores values
 * of any type in _value_ and also writes their text into the control when one exists. The typed
 * getters read _value_ back through ToString and Convert. Tags live on the control's Tag as a
 * string, or in a fallback field when there is no control. selectWithFrame redirects the cell to a
 * text editor's control, and controlView finds the owning view through the parent matrix, the
 * stored view or the application's current view.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using Microsoft.VisualBasic;
using NextStep.Controls;
using NextStep.Definitions;

namespace NextStep
{
	#region CLASS NSCell
	//--------------------------------------------------
	// Class NSCell
	//--------------------------------------------------
	public class NSCell : NSObject
	{
		#region FIELDS
		protected object _value_;
		protected NSFont _font;
		protected NSObject _formatter;

		protected NSCellType _cellType;
		protected NSControlSize _size;

		protected bool _editiable;
		protected bool _enabled;

		public int cellRow;
		public int cellColumn;

		internal NSMatrix _parentMatrix = null;
		protected Control _winControl;

		protected int _tagIfNoWincontrolExists = 0;

		protected string _alternateTitle = null;

        internal Graphics _currentContextForDrawing;

        private NSView _controlView = null; // view that we are in - there are some methods no implimented that only work on the cell level
        private NSText _textObj = null;
        public void setControlView(NSView view) { _controlView = view; }
		#endregion

		#region PROPERTIES
		public NSMatrix parentMatrix
		{
			get{return _parentMatrix;}
			set{_parentMatrix = value;}
		}

		/// <summary>
		/// Each assignment reruns AddEventHandlers, so an overriding subclass can hook the new
		/// control.
		/// </summary>
		public virtual Control winControl
		{
			get { return _winControl; }
			set
			{
				_winControl = value;
				AddEventHandlers();
			}
		}
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Reads the control's text, not _value_; throws NullReferenceException when there is no
		/// control.
		/// </summary>
		public virtual NSString title()
		{
			// Do what a type test here
			if (winControl is MWToolBarButton)
				return ((MWToolBarButton)winControl).toolBarButton.Text;
			else
				return winControl.Text;
		}

		public virtual void setAlignment(NSTextAlignment mode)
		{
		}

		public virtual int state()
		{
			return 0;
		}

		public virtual void performClick(NSObject sender)
		{
            // In the base cell, the only effect is asking the owning matrix to select this cell.
            if (parentMatrix != null) parentMatrix.SetNewSelectedCell(this);
		}

		public virtual void setEnabled(bool value)
		{
			_enabled = value;
		}



        public virtual void endEditing(NSText textObj)
        {
        }

		public virtual void drawWithFrame(NSRect cellFrame, NSView controlView)
		{
		}

        /// <summary>
        /// Sets up a cell to use a View (textobject) to edit the cell
        /// </summary>
        /// <param name="inView">the Bounding rectangle (not used)</param>
        /// <param name="controlView">the NSView (Table in this case) that has table delagate methods</param>
        /// <param name="textObj">the NSText subclass that is hooking up the visual part. THis one is the labeltextbox</param>
        /// <param name="anObjectDelegate">the object that has delegate methods this on is the window. Can be used for interpreter
        ///         to figure out instances and client data</param>
        /// <param name="selStart">range where activity is NSNotATTribute??</param>
        /// <param name="selLength">range where activity is</param>
		public virtual void selectWithFrame(NSRect inView, NSView controlView, NSText textObj, NSObject anObjectDelegate, int selStart, int selLength)
        {
            // The editor receives the current string value first; afterwards _winControl points at
            // the editor's control, so later value setters write into the editor.
            textObj.winControl.Text = this.stringValue();
            _controlView = controlView;
            _textObj = textObj;
            _winControl = textObj.winControl;

            _textObj.setDelegate(anObjectDelegate);
            System.Windows.Forms.Control winControl = textObj.GetWinControl();
            if (winControl is System.Windows.Forms.TextBox)
            {
                System.Windows.Forms.TextBox winTextBox = (System.Windows.Forms.TextBox)winControl;
                // Clamping example: with text "abc", selStart 5 and selLength 2 become start 2 and
                // length 1, which selects just "c"; with empty text and start 0, the length is cut
                // to 0.
                if (selStart >= winTextBox.Text.Length && selStart > 0) selStart = winTextBox.Text.Length - 1; // keeps .net from erroring out
                if (selStart + selLength > winTextBox.Text.Length) selLength = winTextBox.Text.Length - selStart; // keeps .net from erroring out
                // A negative length left over after clamping leaves the selection untouched.
                if (selLength >= 0)
                {
                    winTextBox.SelectionStart = selStart;
                    winTextBox.SelectionLength = selLength;
                }
            }
		}

		public virtual void setState(eButtonStates value)
		{
		}

        public virtual void setBordered(bool flag)
		{
		}

		public virtual void setEditable(bool value)
		{
			_editiable = value;
		}

		public NSCell(NSString identifier)
		{
			// No control exists yet, so only the value is stored.
			SetNewValue(identifier);
			AddEventHandlers();
		}

		protected virtual void AddEventHandlers()
		{
		}

		public NSCell(System.Windows.Forms.Control control)
		{
			_winControl = control;
			AddEventHandlers();
		}

		public NSCell()
		{
			AddEventHandlers();
		}

        public virtual void setControlSize(NSControlSize size)
		{
			_size = size;
		}

		public virtual void setType(NSCellType aType)
		{
			_cellType = aType;
		}

		public virtual void setObjectValue(NSObject value)
		{
			SetNewValue(value);
		}

		public virtual NSObject objectValue()
		{
			return (NSObject)_value_;
		}

		public virtual void setIntValue(int value)
		{
			SetNewValue(value);
		}

		public virtual int intValue()
		{
			// Parses through double and truncates toward zero: "3.9" gives 3 and "-2.5" gives -2;
			// text that is not a number throws FormatException.
			if (_value_ != null)
				return (int)System.Convert.ToDouble(_value_.ToString());
			else
				return 0;
		}

		public virtual void setStringValue(NSString value)
		{
			SetNewValue(value);
		}

		protected virtual void SetNewValue(object value)
		{
			// Convert.ToString turns null into an empty string, so clearing the value also blanks
			// the control's text.
			_value_ = value;
			if (_winControl != null)
				_winControl.Text = System.Convert.ToString(value);
		}

		public virtual NSString stringValue()
		{
			if (_value_ != null)
				return _value_.ToString();
			else
				return "";
		}

		public virtual void setDoubleValue(double value)
		{
			SetNewValue(value);
		}

		public virtual double doubleValue()
		{
			if (_value_ != null)
				return System.Convert.ToDouble(_value_.ToString());
			else
				return 0;

		}

		public virtual void setFloatvalue(float value)
		{
			SetNewValue(value);
		}

		public virtual float floatValue()
		{
			return (float)doubleValue();
		}

		public virtual void setFont(NSFont font)
		{
			_font = font;
		}

		public virtual NSFont font()
		{
			return _font;
		}

		public virtual bool hasValidObjectValue()
		{
			return(_value_ != null);
		}

		public virtual NSObject formatter()
		{
			return _formatter;
		}

		public virtual void setFormatter(NSObject formatter)
		{
			_formatter = formatter;
		}

		public virtual NSSize cellSize()
		{
			// The control's size takes precedence; otherwise an NSString value is measured with
			// the cell font, and any other value gives a zero size.
			NSSize size = Constants_NS.NSZeroSize;
			if (winControl != null)
				size = winControl.Size;
			else
				if (_value_ is NSString)
				{
					NSDictionary d = new NSDictionary();
                    NSDictionary attributes = d.initWithObjectsAndKeys(_font, Constants_NS.NSFontAttributeName, null);
					size = ((NSString)_value_).sizeWithAttributes(attributes);
				}
			return size;
		}

		public virtual int tag()
		{
			if (winControl != null)
			{
				// The Tag is read as text: "7" gives 7, while a null or non-numeric Tag gives 0.
				string str = System.Convert.ToString(winControl.Tag);
				if (Information.IsNumeric(str))
					return System.Convert.ToInt32(str);
				else
					return 0;
			}
			// Without a control, the value kept by setTag is returned.
			return _tagIfNoWincontrolExists;
		}

		public virtual void setTag(int value)
		{
			// The tag is stored as a string so that tag() can parse it back.
			if (winControl != null)
				winControl.Tag = value.ToString();
			else
				_tagIfNoWincontrolExists = value;
		}

		public virtual void setTitle(NSString aString)
		{
			// Changes only the control's text; _value_ and stringValue keep their old content.
			winControl.Text = aString;
		}

        // sets color to foreground
		public virtual void setTextColor(NSColor color)
		{
			winControl.ForeColor = (Color)color;
		}

		public virtual void setAlternateTitle(NSString title)
		{
			_alternateTitle = title;
		}

		public virtual void setAllowsMixedState(bool flag)
		{
		}

		public virtual NSView controlView()
		{
			// Lookup order: the parent matrix's view, then a view set by setControlView or
			// selectWithFrame, then the application's current view when it is an NSButton,
			// otherwise null.
			if ((parentMatrix != null) && (parentMatrix.parentView != null))
				return parentMatrix.parentView;
            else if (_controlView != null) 
                return _controlView;
            else if(NSApplication.NSApp.currentView is NSButton)
                    return NSApplication.NSApp.currentView;
            else
				return null;
		}
		#endregion
	}
	#endregion //CLASS NSCell

	#region CLASS NSActionCell
	//--------------------------------------------------
	// Class NSActionCell
	//--------------------------------------------------
	public class NSActionCell : NSCell
	{
		/// <summary>
		/// Wraps the given control as the cell's control.
		/// </summary>
		public NSActionCell(Control buttonCell, NSWindow parentWindow): base(buttonCell)
		{
		}

		public NSActionCell()
		{
		}
	}
	#endregion //CLASS NSActionCell
}

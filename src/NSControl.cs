using System;
using System.Windows.Forms;

namespace NextStep
{
	public class NSControl : NSView
	{
		protected NSObject _targetEventObject;
		protected NextStep.Definitions.IBActionEvent _targetEventActionMethod;
		protected NextStep.NSCell _cell;
		protected static Type cellClass_ = typeof(NextStep.NSCell);

		public NSControl(System.Windows.Forms.Control control, NSWindow parentWindow) : base(control, parentWindow)
		{
			Initialize();		
		}

		public NSControl(System.Windows.Forms.Control control) : this(control, null) { }

		private void Initialize()
		{
			NextStep.NSCell aCell;
			aCell = (NextStep.NSCell)Activator.CreateInstance(cellClass_, new object[0]);
			aCell.winControl = winControl;
			setCell(aCell);
		}

		/// <remarks>Original Signature: -(NSCell)selectedCell </remarks>
		public virtual NSCell selectedCell()
		{
			return _cell;
		}

		/// <remarks>Original Signature: -(float)floatValue </remarks>
		public virtual float floatValue()
		{
			return (float)doubleValue();
		}

		/// <remarks>Original Signature: -(void)setIntValue()Parameter type not specified!: value </remarks>
		public virtual void setIntValue(int value)
		{
			_cell.setIntValue(value);
		}

		/// <remarks>Original Signature: -(NSString *)stringValue </remarks>
		public virtual NSString stringValue()
		{
			return new NSString(winControl.Text);
		}

		/// <remarks>Original Signature: -(void)setDoubleValue()Parameter type not specified!: value </remarks>
		public virtual void setDoubleValue(double value)
		{
			_cell.setDoubleValue(value);
		}

		/// <remarks>Original Signature: -(double)doubleValue </remarks>
		public virtual double doubleValue()
		{
			double doubleValue;			
			try
			{
				doubleValue = Convert.ToDouble(winControl.Text.ToString());
			}
			catch(FormatException)
			{
				doubleValue = 0.0;
			}
			return doubleValue;
		}

		/// <remarks>Original Signature: -(void)setFormatter()Parameter type not specified!: id</remarks> 
		public void setFormatter(NSObject newFormatter)
		{
			if (_cell)	_cell.setFormatter(newFormatter);
		}

		/// <remarks>Original Signature: -(void)setStringValue()Parameter type not specified!: value </remarks>
		public virtual void setStringValue(string value)
		{
			_cell.setStringValue(value);
		}

		/// <remarks>Original Signature: -(int)intValue </remarks>
		public virtual int intValue()
		{
			int intValue;
			try
			{
				intValue = (int)Convert.ToDouble(winControl.Text.ToString());
			}
			catch(FormatException)
			{
				intValue = 0;
			}
			return intValue;
		}

		public virtual void sizeToFit()
		{}

		public NSControl() 
		{
			Initialize();		
		}

		public static void setCellClass(Type cellClass)
		{
			cellClass_ = cellClass;
		}

		/// <remarks>DIFFERS FROM NEXTSTEP setCell Parameter type not specified!: id
		/// </remarks>
		public virtual void setCell(NSCell cell)
		{
			_cell = cell;
			cell.setControlView(this);
		}

		/// <remarks>DIFFERS FROM NEXTSTEP</remarks>
		public virtual NSCell cell()
		{
			return _cell;
		}

		/// <remarks>Original Signature: -(int)tag </remarks>
		public virtual int tag()
		{
			int tag;
			try
			{
				tag = Convert.ToInt32(Convert.ToString(winControl.Tag));
			}
			catch(FormatException)
			{
				tag = 0;
			}
			return tag;
		}

		/// <remarks>Original Signature: -(void)setTarget()Parameter type not specified!: id</remarks>
		public virtual void setTarget(NSObject obj)
		{
			_targetEventObject = obj;
		}

		/// <remarks>Original Signature: -(void)setTargetAndAction()Parameter type not specified!: SEL, targetObject()Parameter type not specified!: id</remarks>
		public void setTargetAndAction(NSObject targetObject, NextStep.Definitions.IBActionEvent actionMethodName)
		{
			setTarget(targetObject);
			setAction(actionMethodName);
		}

		public void callTargetAndAction()
		{
			try
			{
				callTargetAndAction(this);
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
				throw new Exception("error from callTargetAndAction", e);
			}
		}
		

		public void callTargetAndAction(NSObject sender)
		{
			if((_targetEventObject != null) && (_targetEventActionMethod != null))
			{
				_targetEventActionMethod(sender);
			}
			else
			{
				if (_targetEventActionMethod != null)
				{
					SEL evSel = new SEL(_targetEventActionMethod.Method);
					NSObject target = NSApplication.NSApp.targetForAction(evSel);
					if (target != null) target.call(evSel, sender);
				}
			}
		}

		/// <remarks>Original Signature: -(void)setEnabled()Parameter type not specified!: flag </remarks>
		public virtual void setEnabled(bool flag)
		{
			winControl.Enabled = flag;
		}

		/// <remarks>Original Signature: -(BOOL)isEnabled </remarks>
		public virtual bool isEnabled()
		{
			return winControl.Enabled;
		}

		/// <remarks>Original Signature: -(void)setAction()Parameter type not specified!: SEL</remarks>
		public virtual void setAction(NextStep.Definitions.IBActionEvent evt)
		{
			_targetEventActionMethod = evt;
		}

		public NextStep.Definitions.IBActionEvent action()
		{
			return _targetEventActionMethod;
		}

		/// <remarks>Original Signature: -()Parameter type not specified!: id
		/// </remarks>
		public NSObject target()
		{
			return _targetEventObject;
		}

		/// <remarks>Original Signature: -(BOOL)abortEditing </remarks>
		public bool abortEditing()
		{
			return true;
		}

		/// <remarks>Original Signature: -(void)setIgnoresMultiClick()Parameter type not specified!: flag </remarks>
		public void setIgnoresMultiClick(bool flag)
		{}
	}
}

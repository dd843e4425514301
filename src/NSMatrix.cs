using System;
using System.Drawing;
using System.Windows.Forms;
using NextStep.Controls;
using NextStep.Definitions;

namespace NextStep
{
/// <summary>
/// Represents a grid of cells, each able to have their own user interface objects.
/// </summary>
public class NSMatrix : NSControl
{
    protected NSCell[,] _controls;
	protected NSView _parentView;
	public NSView parentView
	{
		get { return _parentView; }
	}
	///Description: 
	///Each control is given its matrix index as row and column, and this matrix as its parent matrix.
    public NSMatrix(NSView parentView, NSCell[,] controls)
    {
        _parentView = parentView;
        _controls = controls;
        for (int iRow = 0; iRow <= controls.GetUpperBound(0); iRow++)
        {
            for (int iCol = 0; iCol <= controls.GetUpperBound(1); iCol++)
            {
                controls[iRow, iCol].cellRow = iRow;
                controls[iRow, iCol].cellColumn = iCol;
                controls[iRow, iCol]._parentMatrix = this;
            }
        }
    }

    /// <summary>
    /// The currently selected cell.
    /// </summary>
	protected NSCell _currentCell = null;

    public override void setEnabled(bool flag)
    {
        for (int iRow = 0; iRow <= _controls.GetUpperBound(0); iRow++)
        {
            for (int iCol = 0; iCol <= _controls.GetUpperBound(1); iCol++)
                _controls[iRow, iCol].winControl.Enabled = flag;
        }
    }

    /// <summary>
    /// Gets the NSCell at the given row and column.
    /// </summary>
	public NSCell cellAtRow(int row, int col)
	{
		return _controls[row, col];
	}

    /// <summary>
    /// Gets the column of the selected cell, or -1 when no cell is selected.
    /// </summary>
	public int selectedColumn()
	{
		if(_currentCell != null)
			return _currentCell.cellColumn;
		else
			return -1;
	}

    /// <summary>
    /// Gets the row of the selected cell, or -1 when no cell is selected or it is not in the grid.
    /// </summary>
	public int selectedRow()
	{
		if(_currentCell == null)
			return -1;
		
		for(int i = 0; i <= _controls.GetUpperBound(0); i++)
		{	
			for(int j = 0; j <= _controls.GetUpperBound(1); j++)
				if(_controls[i,j] == _currentCell)
					return i;
		}
			
		return -1;
	}

    /// <summary>
    /// Selects the cell at the given row and column, if it exists.
    /// </summary>
	public void selectCellAtRow(int row, int column)
	{		
	  try {
	  NSCell cell = _controls[row, column];
	
	  if(cell != selectedCell())
		SetCellValueOnly(cell); 
	  	}
	  		catch
	  		{	
	  		}
	}

    /// <summary>
    /// Causes the selected cell to become null.
    /// </summary>
	public void deselectAllCells()
	{
		SetCellValueOnly(null);
	}

    public NSCell cellWithTag(int anInt)
    {
        NSCell selectedCell = null;
        for (int i = 0; i <= _controls.GetUpperBound(0); i++)
        {
            for (int j = 0; j <= _controls.GetUpperBound(1); j++)
                if (_controls[i, j].tag() == anInt)
                    selectedCell = _controls[i,j];
        }
        
        return selectedCell;
    }

    public bool selectCellWithTag(int anInt)
    {
        NSCell cell = cellWithTag(anInt);
        
        if (cell != null)
        {
            if (cell != selectedCell())
                SetCellValueOnly(cell);
            return true; 
        }
        return false;
    }

    /// <summary>
    /// Gets the cell currently selected in the matrix.
    /// </summary>
    public override NSCell selectedCell()
    {
        return _currentCell;
    }

    /// <summary>
    /// Selects the cell as if it had been clicked, by having HandleClick processed by the application.
    /// Nested calls are ignored.
    /// </summary>
    public void SetNewSelectedCell(NSCell cell)
    {
        NSEvent fakeEvent = new NSEvent(NSEventType.NSLeftMouseUp, null, this);
        if (_alreadyInSetNewSelectedCell)
            return;

        _alreadyInSetNewSelectedCell = true;
        try
        {
            NSApplication.NSApp.ProcessWindowsEvent(fakeEvent, this, new SEL("HandleClick:"), new object[] {cell});
        }
        finally
        {
            _alreadyInSetNewSelectedCell = false;
        }
    }
    
    private bool _alreadyInSetNewSelectedCell;

    /// <summary>
    /// Only sets the values of any selected row or column but ensures no matrix events are triggered by the change.
    /// </summary>
    public void SetCellValueOnly(NSCell cell)
    {
        if(_currentCell != null)
            if(_currentCell.winControl is MWToolBarButton)
                ((MWToolBarButton)_currentCell.winControl).toolBarButton.Pushed = false;
            else if (_currentCell.winControl is Button)
            {
                Button aBtn = (Button)_currentCell.winControl;

                if (aBtn.Image == null)
                    ((Button)_currentCell.winControl).FlatStyle = FlatStyle.Standard;
            }
                                                           
        _currentCell = cell;		
		
		if(cell != null && selectedRow() == -1)
			throw new Exception("the cell set in nsmatrix is not in the grid");
									
		if(_currentCell != null)
			if(_currentCell.winControl is MWToolBarButton)
			
				((MWToolBarButton)_currentCell.winControl).toolBarButton.Pushed = true;
		
			else if (_currentCell.winControl is Button) //note: straight/Win control check - since mcoca toolbars can contain classic buttons.
			{
				Button theControl = (Button)_currentCell.winControl;

                //if the button is solely a text button, only then do we worry if it should be flat or not.
				if(theControl.Image == null)
    				((Button)_currentCell.winControl).FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			}
					     else if(_currentCell.winControl is System.Windows.Forms.CheckBox)
            {
                if (!CheckIfAnyCheckBoxIsChecked())
                    ((System.Windows.Forms.CheckBox)_currentCell.winControl).Checked = true;
            }
            else if (_currentCell.winControl is System.Windows.Forms.RadioButton && _controls.Length > 2)
                ((System.Windows.Forms.RadioButton)_currentCell.winControl).Checked = true;
    }

    /// <summary>
    /// Selects the clicked cell, then calls the target's action.
    /// </summary>
    public virtual void HandleClick(NSCell cell)
    {
        SetCellValueOnly(cell);
        callTargetAndAction();
    }

    public bool CheckIfAnyCheckBoxIsChecked()
    {
        bool result = false;
        bool current = false;
        int totalCheckedCellsInMatrix = 0;

        for (int row = 0; row <= _controls.GetUpperBound(0); row++)
        {
            for (int col = 0; col <= _controls.GetUpperBound(1); col++)
            {
                current = ((System.Windows.Forms.CheckBox)_controls[row, col].winControl).Checked;
                if (current)
                    totalCheckedCellsInMatrix++;
            }
        }

        if (totalCheckedCellsInMatrix > 0)
            result = true;

        return result;
    }

    /// <summary>
    /// Sets the target of the matrix.
    /// </summary>
    public override void setTarget(NSObject obj)
    {
        base.setTarget(obj);
    }
}
}

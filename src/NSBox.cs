/*
 * Exposes a Windows Forms GroupBox as an NSView, with a title cell that the view-wrapping
 * constructor builds around the group box.
 */
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
	#region CLASS NSBox - Derives from NSView
	//--------------------------------------------------
	// Class NSBox
	//--------------------------------------------------
	public class NSBox : NSView
	{
		protected NSCell _titleCell = null;
		public GroupBox groupBox
		{
			get { return (GroupBox)_winControl; }
		}

        static protected GroupBox CreateGroupBox()
        {
            return new GroupBox();
        }

        /// <summary>
        /// This constructor creates no title cell, so titleCell returns null until setTitleCell is
        /// called.
        /// </summary>
        public NSBox() : base(CreateGroupBox(), null)
        {
        }

		public NSBox(GroupBox groupBox, NSWindow parentWindow)
			:base(groupBox, parentWindow)
		{
			_titleCell = new NSCell(groupBox);
		}

		public void setTitleCell(NSCell cell)
		{
			_titleCell = cell;
		}

		public NSObject titleCell()
		{
			return _titleCell;
		}
	}
	#endregion //CLASS NSBox - Derives from NSView
}

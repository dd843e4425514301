/*
 * A Control standing for a ToolBarButton, so a toolbar button can be wrapped like any other
 * control. Text, ImageIndex, ToolTipText and isPressed (Pushed) read and write the ToolBarButton
 * itself, and setting Enabled sets the ToolBarButton's too. When the ToolBarButton is on a toolbar
 * as it is wrapped, the toolbar's ButtonClick for that button raises toolButtonClick.
 */
using System;
using System.Windows.Forms;

namespace NextStep.Controls
{
	public class MWToolBarButton : Control {
		public delegate void ToolBarButtonClickEventHandler(object sender, EventArgs e);

		public event ToolBarButtonClickEventHandler toolButtonClick;

		public readonly ToolBarButton toolBarButton;

		public MWToolBarButton(ToolBarButton button) {
			toolBarButton = button;
			base.Enabled = button.Enabled;
			if (button.Parent != null)
				button.Parent.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(toolBar_ButtonClick);
		}

		public override string Text {
			get { return toolBarButton.Text; }
			set { toolBarButton.Text = value; }
		}

		public int ImageIndex {
			get { return toolBarButton.ImageIndex; }
			set { toolBarButton.ImageIndex = value; }
		}

		public string ToolTipText {
			get { return toolBarButton.ToolTipText; }
			set { toolBarButton.ToolTipText = value; }
		}

		public bool isPressed {
			get { return toolBarButton.Pushed; }
			set { toolBarButton.Pushed = value; }
		}

		protected override void OnEnabledChanged(EventArgs e) {
			toolBarButton.Enabled = Enabled;
			base.OnEnabledChanged(e);
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
			if (e.Button == toolBarButton && toolButtonClick != null)
				toolButtonClick(this, e);
		}
	}
}

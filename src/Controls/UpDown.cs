/*
 * A pair of stepper arrows, up over down, drawn as scroll buttons. Pressing the mouse on the
 * upper half raises upClick, on the lower half downClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NextStep.Controls
{
	public class UpDown : Control {
		public delegate void UpClickEvent(object sender);
		public delegate void DownClickEvent(object sender);

		public event UpClickEvent upClick;
		public event DownClickEvent downClick;

		/// <summary>
		/// The arrow under a pressed mouse button: 1 up, -1 down, 0 none.
		/// </summary>
		private int _pressed = 0;

		public UpDown() {
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Size = new Size(16, 24);
		}

		private Rectangle upRect {
			get { return new Rectangle(0, 0, Width, Height / 2); }
		}

		private Rectangle downRect {
			get { return new Rectangle(0, Height / 2, Width, Height - Height / 2); }
		}

		protected override void OnPaint(PaintEventArgs e) {
			ControlPaint.DrawScrollButton(e.Graphics, upRect, ScrollButton.Up, _pressed == 1 ? ButtonState.Pushed : ButtonState.Normal);
			ControlPaint.DrawScrollButton(e.Graphics, downRect, ScrollButton.Down, _pressed == -1 ? ButtonState.Pushed : ButtonState.Normal);
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			if (e.Y < Height / 2) {
				_pressed = 1;
				if (upClick != null)
					upClick(this);
			}
			else {
				_pressed = -1;
				if (downClick != null)
					downClick(this);
			}
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			_pressed = 0;
			Invalidate();
		}
	}
}

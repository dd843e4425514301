/*
 * A padlock button: an inner button showing a locked or unlocked padlock. A click on it flips
 * lockStatus, then raises LockButtonClick and the control's own Click; keys pressed on it raise
 * the control's KeyDown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NextStep.Controls
{
	public class LockButton : Control {
		private static readonly Image lockedImage = DrawPadlock(true);
		private static readonly Image unlockedImage = DrawPadlock(false);

		private bool _lockStatus = false;

		public readonly Button innerButton = new Button();

		public event EventHandler LockButtonClick;

		public LockButton() {
			innerButton.Dock = DockStyle.Fill;
			innerButton.Image = lockImage;
			innerButton.Click += new EventHandler(innerButton_Click);
			innerButton.KeyDown += new KeyEventHandler(innerButton_KeyDown);
			Controls.Add(innerButton);
			Size = new Size(24, 24);
		}

		public bool lockStatus {
			get { return _lockStatus; }
			set {
				_lockStatus = value;
				innerButton.Image = lockImage;
			}
		}

		/// <summary>
		/// The padlock for the current lockStatus.
		/// </summary>
		public Image lockImage {
			get { return _lockStatus ? lockedImage : unlockedImage; }
		}

		private void innerButton_Click(object sender, EventArgs e) {
			lockStatus = !lockStatus;
			if (LockButtonClick != null)
				LockButtonClick(this, e);
			OnClick(e);
		}

		private void innerButton_KeyDown(object sender, KeyEventArgs e) {
			OnKeyDown(e);
		}

		/// <summary>
		/// A 16x16 padlock: a body with a keyhole under a shackle, lifted out of the body on the
		/// left when unlocked.
		/// </summary>
		private static Image DrawPadlock(bool locked) {
			Bitmap bitmap = new Bitmap(16, 16);
			int top = locked ? 2 : 0;
			using (Graphics g = Graphics.FromImage(bitmap)) {
				using (Pen shackle = new Pen(Color.DimGray, 2)) {
					g.DrawArc(shackle, 5, top, 6, 6, 180, 180);
					g.DrawLine(shackle, 5, top + 3, 5, locked ? 8 : 4);
					g.DrawLine(shackle, 11, top + 3, 11, 8);
				}
				g.FillRectangle(Brushes.Goldenrod, 2, 8, 12, 7);
				g.DrawRectangle(Pens.SaddleBrown, 2, 8, 11, 6);
				g.FillRectangle(Brushes.Black, 7, 10, 2, 3);
			}
			return bitmap;
		}
	}
}

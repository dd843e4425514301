/*
 * Shows a busy indicator by showing or hiding a PictureBox. startAnimation makes the control
 * visible and stopAnimation hides it; the controller argument is not used.
 */
using System.Windows.Forms;

namespace NextStep
{
    /// <summary>
    ///     <para>Full Bridge Class.</para>
    /// </summary>
    public class NSProgressIndicator : NSView
    {
        public NSProgressIndicator(PictureBox pictureBox, NSWindow parentWindow) : base(pictureBox, parentWindow) { }

        /// <summary>
        /// Creates its own empty PictureBox and passes no parent window.
        /// </summary>
        public NSProgressIndicator() : base(CreatePictureBox(), null) { }

        protected static PictureBox CreatePictureBox()
        {
            return new PictureBox();
        }

        public PictureBox progressIndicator
        {
            // Casts the wrapped control, so the view must have been built around a PictureBox.
            get { return (PictureBox)_winControl; }
        }
        public void startAnimation(NSObject controller)
        {
            progressIndicator.Visible = true;
        }
        public void stopAnimation(NSObject controller)
        {
            progressIndicator.Visible = false;
        }
    }
}

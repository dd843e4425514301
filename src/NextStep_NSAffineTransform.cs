/*
 * Holds a System.Drawing Matrix as an NSAffineTransform. Translations accumulate in the matrix,
 * and concat installs it as the current graphics context's transform. The scaling methods do
 * nothing. NSWindowInfo and DnDState are plain field holders.
 */
using System.Drawing.Drawing2D;

namespace NextStep
{
    public class NSAffineTransform
    {
        private Matrix _matrix = null;

        public NSAffineTransform()
        {
            _matrix = new Matrix();

        }
        public static NSAffineTransform transform()
        {
            return new NSAffineTransform();
        }

        public void translateXBy(float xBy, float yBy)
        {
            // Matrix.Translate prepends by default, so this translation is applied before any
            // operations already in the matrix.
            _matrix.Translate(xBy, yBy);
        }

        public void concat()
        {
            NSGraphicsContext.currentContext().currentWinTransform = _matrix;
        }

        public void scaleXBy(float scaleX, float scaleY)
        {
        }

        public void translateXsBy(float deltaX, float deltaY)
        {
        }


    }

    public class NSWindowInfo
    {
        public NextStep.NSResponder firstResponder;
    }

    public class DnDState
    {
        public bool drop = false;
    }
}

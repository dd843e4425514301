/*
 * An origin and a size. The conversions to and from the System.Drawing rectangles copy the
 * fields as they are; flipping between bottom-left and top-left coordinates is the caller's work
 * (NSGraphicsContext.FlipY_Rect).
 */
using System.Drawing;

namespace NextStep.Definitions
{
    public struct NSRect
    {
        public NSPoint origin;
        public NSSize size;

        public NSRect(float x, float y, float width, float height)
        {
            origin = new NSPoint(x, y);
            size = new NSSize(width, height);
        }
        public NSRect(RectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height) { }

        public RectangleF ConvertNSRectToWinRectF()
        {
            return new RectangleF(origin.x, origin.y, size.width, size.height);
        }

        public static implicit operator RectangleF(NSRect value)
        {
            return value.ConvertNSRectToWinRectF();
        }
        public static implicit operator NSRect(RectangleF value)
        {
            return new NSRect(value);
        }
        public static implicit operator Rectangle(NSRect value)
        {
            return new Rectangle((int)value.origin.x, (int)value.origin.y, (int)value.size.width, (int)value.size.height);
        }
        public static implicit operator NSRect(Rectangle value)
        {
            return new NSRect(value.X, value.Y, value.Width, value.Height);
        }
    }
}

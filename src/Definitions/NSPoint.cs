/*
 * A point in bottom-left coordinates, with public float fields that callers assign one by one.
 */
using System.Drawing;

namespace NextStep.Definitions
{
    public struct NSPoint
    {
        public float x;
        public float y;

        public NSPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Point(NSPoint value)
        {
            return new Point((int)value.x, (int)value.y);
        }
        public static explicit operator NSPoint(Point value)
        {
            return new NSPoint(value.X, value.Y);
        }
    }
}

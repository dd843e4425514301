/*
 * A width and height with public float fields; converts to and from the System.Drawing sizes.
 */
using System.Drawing;

namespace NextStep.Definitions
{
    public struct NSSize
    {
        public float width;
        public float height;

        public NSSize(float width, float height)
        {
            this.width = width;
            this.height = height;
        }
        public NSSize(SizeF size)
        {
            width = size.Width;
            height = size.Height;
        }

        public static implicit operator SizeF(NSSize value)
        {
            return new SizeF(value.width, value.height);
        }
        public static implicit operator NSSize(Size value)
        {
            return new NSSize(value.Width, value.Height);
        }
    }
}

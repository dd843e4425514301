/*
 * Wraps a number of seconds as a double, with implicit conversions to and from double and float so
 * plain numbers can be used wherever an interval is expected.
 */
using System.Windows.Forms;

namespace NextStep
{
    #region /* NSTimeInterval */

    public struct NSTimeInterval
    {
        private double _valueInSeconds;

        public static implicit operator NSTimeInterval(double value)
        {
            return new NSTimeInterval(value);
        }

        public NSTimeInterval(double value)
        {
            _valueInSeconds = value;
        }

        public static implicit operator double(NSTimeInterval value)
        {
            return value.winValue;
        }

        public double winValue
        {
            get {
                return _valueInSeconds;
            }
        }

        public static implicit operator NSTimeInterval(float value)
        {
            // The float is widened to double without loss.
            return new NSTimeInterval(value);
        }

        public NSTimeInterval(float value)
        {
            _valueInSeconds = value;
        }

        public static implicit operator float(NSTimeInterval value)
        {
            // Narrows to float, so precision beyond about seven significant digits is lost.
            return (float)value.winValue;
        }
    }

    #endregion
}

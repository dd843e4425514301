/*
 * Wraps a bool so a truth value can move between bool, int and uint through implicit conversions;
 * a default instance reads as false.
 */
namespace NextStep.Definitions
{
    public struct BOOL
    {
        private bool _value;
        public BOOL(bool value)
        { 
            _value = value;
        }
        public static implicit operator bool(BOOL value)
        {
            return value.winBool;
        }
        public static implicit operator BOOL(bool value)
        {
            return new BOOL(value);
        }
        /// <summary>
        /// Any nonzero value becomes true, so 5 and -1 both map to true.
        /// </summary>
        public static implicit operator BOOL(int value)
        {
            if (value == 0)
                return  new BOOL(false);
            else
                return new BOOL(true);
        }
        /// <summary>
        /// Converts back as exactly 1 or 0, so a BOOL assigned 5 reads back as 1.
        /// </summary>
        public static implicit operator int(BOOL value)
        {
            if (value.winBool == false)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// The uint conversions follow the same rule: zero is false and anything else is true, read
        /// back as 1.
        /// </summary>
        public static implicit operator BOOL(uint value)
        {
            if (value == 0)
                return new BOOL(false);
            else
                return new BOOL(true);
        }
        public static implicit operator uint(BOOL value)
        {
            if (value.winBool == false)
                return 0;
            else
                return 1;
        }

        public bool winBool
        {
            get { return _value; }
        }

    }
}

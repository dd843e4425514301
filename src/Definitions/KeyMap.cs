/*
 * Wraps four ints that can be read by index or used wherever an int[] is expected.
 */
using System.Windows.Forms;

namespace NextStep.Definitions
{
    public class KeyMap
    {
        public int[] keyMap;

        public KeyMap()
        {
            this.keyMap = new int[4];
        }

        public int this[int index]
        {
            get { return this.keyMap[index]; }
            set { this.keyMap[index] = value; }
        }

        /// <summary>
        /// Returns the same array, not a copy, so writes to it change the map; it recreates the
        /// array only if the public field was set to null.
        /// </summary>
        public static implicit operator int[](KeyMap keyMap)
        {
            if (keyMap.keyMap==null ) keyMap.keyMap= new int[4]; return keyMap.keyMap;
        }
    }
}

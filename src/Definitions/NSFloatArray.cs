/*
 * Indexes a float array through a start-index offset, so several lists can share one backing
 * array.
 */
namespace NextStep.Definitions
{
    public class NSFloatArray
    {
        protected float[] _floatData;
        protected int _startIndex;

        public NSFloatArray(int size)
        {
            _floatData = new float[size];
            _startIndex = 0;
        }

        public NSFloatArray(float[] data, int startIndex)
        {
            _floatData = data;
            _startIndex = startIndex;
        }

        /// <summary>
        /// Index i reads element i - startIndex, so an index below the start index gives a negative
        /// position and throws IndexOutOfRangeException.
        /// </summary>
        public float this[int index]
        {
            get { return this._floatData[index - _startIndex]; }
            set { this._floatData[index - _startIndex] = value; }
        }

        /// <summary>
        /// The sub-list shares the backing array and uses startIndex as its own offset, not one
        /// added to this list's offset. GetSubList(2)[5] reads element 3, and writes through the
        /// sub-list change this list too.
        /// </summary>
        public NSFloatArray GetSubList(int startIndex)
        {
            return new NSFloatArray(this._floatData,startIndex);
        }

    }
}

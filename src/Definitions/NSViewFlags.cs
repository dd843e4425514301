/*
 * Pairs a public has_subviews field with a flipped_view property that reads and writes a private
 * field; both default to false.
 */
using System.Windows.Forms;

namespace NextStep.Definitions
{
    public struct NSViewFlags
    {
        private bool m_flipped_view;
        public bool has_subviews;
        public bool flipped_view
        {
            set { m_flipped_view = value; }
            get { return m_flipped_view; }
        }
    }
}

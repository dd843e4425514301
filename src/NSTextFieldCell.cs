/*
 * Holds a cell's background colour and whether to draw it. The setters only store the values and
 * the getters return them, with no drawing here.
 */
using System.Windows.Forms;

namespace NextStep {
	public class NSTextFieldCell : NextStep.NSCell {
		protected bool _drawsBackground;
		protected NSColor _backgroundColour;

        public void setDrawsBackground(bool value)
        {
            _drawsBackground = value;
        }

		public NSTextFieldCell(NSString identifier) : base(identifier) {
		}

		public void setBackgroundColor(NSColor colour) {
			_backgroundColour = colour;
		}

		public bool drawsBackground() {
			return _drawsBackground;
		}

		public NSColor backgroundColor() {
			return _backgroundColour;
		}
	}
}

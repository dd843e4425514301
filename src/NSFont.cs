/*
 * Wraps a System.Drawing font and converts sizes between the caller's point scale and the Windows
 * one with size × 0.75 + 1, which pointSize reverses. Implicit conversions let either type stand
 * in for the other.
 */
namespace NextStep {
	using System;

	using System.Drawing;
	using System.Drawing.Text;

    public class NSFont : NSObject {
		#region Data Members
		private Font _font; 
		#endregion
		#region Static Class Methods
		/// <summary>
		/// One family name is swapped for another before the font is built; the resulting Font
		/// converts implicitly to NSFont.
		/// </summary>
		public static NSFont fontWithName(NSString name, float size) {
            if(name == "Copperplate") name = "Arial";
			return new Font(name, NSFont.windowsFontSizeAdjust(size));
		}
		#endregion
		#region Class Methods
		public NSString fontName() {
            return new NSString(_font.Name);
		}

		/// <summary>
		/// Reverses windowsFontSizeAdjust: a stored size of 10 gives (10 - 1) / 0.75 = 12.
		/// </summary>
		public float pointSize() {
			return (_font.Size - 1) / 0.75f;
		}
		#endregion
        public static NSFont systemFontOfSize(float fontSize) {
            return new NSFont(new Font(FontFamily.GenericSansSerif, windowsFontSizeAdjust(fontSize), GraphicsUnit.Point));
        }

		/// <summary>
		/// Example: 12 becomes 0.75 × 12 + 1 = 10.
		/// </summary>
		public static float windowsFontSizeAdjust(float macFontSizeInPoints) {
			return 0.75f * (macFontSizeInPoints) + 1;
		}

        /// <summary>
        /// Returned as is, without the size adjustment.
        /// </summary>
        public static float smallSystemFontSize() {
            return 7;
        }

        #region Environment
        public Font winFont {
            get { return _font; }
        }

		public NSFont(Font font) {
			_font = font;
		}
		#endregion

        public static NSFont boldSystemFontOfSize(float size) {
            return new NSFont(new Font("Arial", windowsFontSizeAdjust(size), FontStyle.Bold));
        }

		#region Calculation
		public float widthOfString(NSString text) {
            return NSGraphicsContext.currentContext().WidthOfString(_font, (String)text);
		}
		/// <summary>
		/// Measures the height of a sample string with the current graphics context.
		/// </summary>
		public float defaultLineHeightForFont() {
			return NSGraphicsContext.currentContext().HeightOfString(_font, "Test String");
        }

        /// <summary>
        /// Null converts to null in both directions.
        /// </summary>
        public static implicit operator Font(NSFont x)
        {
            if (x != null)
                return x.winFont;
            return null;
        }
        public static implicit operator NSFont(Font x)
        {
            if (x != null)
                return new NSFont(x);
            return null;
        }
        #endregion
    }
}

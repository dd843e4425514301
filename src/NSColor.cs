/*
 * Wraps a System.Drawing.Color and exposes it as Cocoa-style components in the range 0.0 to 1.0.
 * WinColourValue and CocoaColourValue move values between that range and the 0 to 255 byte
 * channels. Hue, saturation and brightness are computed through rgb2hsv and rebuilt through
 * colorWithCalibratedHue_ or hsv2rgb. description serializes a colour as a property list of Hue,
 * Saturation, Brightness and Alpha, which the string constructor and colorFromPasteboard read
 * back. Equality and hashing compare the packed ARGB value.
 */
using System;
using System.Drawing;

namespace NextStep
{
	public class NSColor : NSObject {
		protected System.Drawing.Color _colour;
		public bool _isClearColour;
		
		/// <summary>
		/// Only true is accepted; the colour becomes Color.Transparent and is flagged as clear.
		/// </summary>
		public NSColor(bool isClearColour) {
			if (isClearColour == false)
				throw new Exception("You cannot call this contructor unless it is a 'clear colour'");
			
			this._isClearColour = true;
			this._colour = Color.Transparent;
		}
		
		#region Summary
        ///<summary>Is this the clear (transparent) colour</summary>
#endregion
		public bool isClearColour
		{
			get {return _isClearColour;}
			set {_isClearColour = value;}
		}
		
		#region Summary
        ///<summary>
        /// On the Mac values are between 0.0f and 1.0f, therefore we need to scale them up to 
        /// between 0 and 255 for the Windows Colour System
        ///</summary>
#endregion
		public static int WinColourValue(float cocoaColourValue) {
			// Scales, rounds with Math.Round's default to-even rule, then clamps: 0.5 gives 127.5,
			// rounded to 128; 1.2 gives 306, clamped to 255; -0.1 gives -26, clamped to 0.
			int native = (int) Math.Round(cocoaColourValue * 255);
			if (native < 0) native = 0;
			if (native > 255) native = 255;
			return native;
		}
		
		public void getRed(out float red, out float green, out float blue, out float alpha) {
			red = CocoaColourValue(this._colour.R);
			green = CocoaColourValue(this._colour.G);
			blue = CocoaColourValue(this._colour.B);
			alpha = CocoaColourValue(this._colour.A);
		}
		
		#region Summary
        ///<summary>
        /// Create a NSColor from its serialized description (a property list with
        /// the keys Hue, Saturation, Brightness and Alpha)
        ///</summary>
#endregion
		public NSColor(string serializedDescriptionFormat) {
			// These defaults are used for any key the description lacks: a half hue, full
			// saturation, half brightness and full alpha.
			double hue = 0.5, bri = 0.5, sat = 1.0, alpha = 1.0;
			NSObject val;			
			NSDictionary dict = ((NSString)serializedDescriptionFormat).propertyList();

			// A key's doubleValue replaces the default only when the lookup result converts to
			// true.
			if ((bool)(val = dict.objectForKey(new NSString("Hue")))) {
				hue = (double) val.call(new SEL("doubleValue"));
			}
			if ((bool)(val = dict.objectForKey(new NSString("Saturation")))) {
				sat = (double) val.call(new SEL("doubleValue"));
			}
			if ((bool)(val = dict.objectForKey(new NSString("Brightness")))) {
				bri = (double) val.call(new SEL("doubleValue"));
			}
			if ((bool)(val = dict.objectForKey(new NSString("Alpha")))) {
				alpha = (double) val.call(new SEL("doubleValue"));
			}
			// The returned NSColor turns into a Color through the implicit operator, so only its
			// channels are kept.
			this._colour = (Color) colorWithCalibratedHue_((float)hue, (float)sat, (float)bri, (float) alpha); 
		}
		
		public override NSString description() {
			NSMutableDictionary dict = NSMutableDictionary.dictionary();
			NSColor deviceColour = this;
			
			// colorUsingColorSpaceName returns this same instance, so the components are always
			// read from this colour.
			if (!deviceColour.isKindOfClass(typeof(NSCalibratedRGBColorSpace)))
				deviceColour = deviceColour.colorUsingColorSpaceName(Constants_NS.NSCalibratedRGBColorSpace);
			
			// Each component is written with eight fixed decimals under the key that the string
			// constructor looks up.
			dict.setObject(NSString.stringWithFormat("{0:f8}", deviceColour.hueComponent()), new NSString("Hue"));
			dict.setObject(NSString.stringWithFormat("{0:f8}", deviceColour.saturationComponent()), new NSString("Saturation"));
			dict.setObject(NSString.stringWithFormat("{0:f8}", deviceColour.brightnessComponent()), new NSString("Brightness"));
			dict.setObject(NSString.stringWithFormat("{0:f8}", deviceColour.alphaComponent()), new NSString("Alpha"));
			return dict.description();
		}
		
		public static NSColor colorFromPasteboard(NSPasteboard pboard) {
			NSData colorData = pboard.dataForType(Constants_NS.NSColorPboardType);
			if (colorData == null)
				throw new Exception("A Color does not exist on the pasteboard");
			// Concatenating with an empty string turns a null ToString result into an empty
			// string.
			string colorEncodedAsString = "" + colorData.ToString();
			NSColor colourDescribedByPasteboard;
			
			// Any parse failure is replaced by an exception that quotes the pasteboard text.
			try {
				colourDescribedByPasteboard = new NSColor(colorEncodedAsString);
			} catch (Exception) {
				throw new Exception("The data that is on the clipboard is not a valid Color.  Data:\r\n" + colorEncodedAsString);
			}
			
			return colourDescribedByPasteboard;
		}
		
		
		#region Summary
        ///<summary>
        /// On the Windows System, colour values are between 0 and 255  We must scale it down to 
        /// be between 0.0f and 1.0f for the Mac OS X stuff
        ///</summary>
#endregion
		public static float CocoaColourValue(int winColourValue) {
			// Clamps first, then divides: 51 gives 0.2 and 300 gives 1.0.
			if (winColourValue < 0) winColourValue = 0;
			if (winColourValue > 255) winColourValue = 255;
			return (((float) winColourValue) / 255.0f);
		}
		
		public Color winColour
		{
			get {return _colour;}
			set {_colour = value;}
		}

		public static NSColor colorWithCalibratedRed_green_blue_alpha(float red, float green, float blue, float alpha) {
			// FromArgb takes alpha first, then red, green and blue.
			return new NSColor(Color.FromArgb(
				NSColor.WinColourValue(alpha),
				NSColor.WinColourValue(red),
				NSColor.WinColourValue(green),
				NSColor.WinColourValue(blue)
				));
		}
		
		
		public static NSColor controlColor() 
		{
			return new NSColor(Color.FromKnownColor(KnownColor.Control));
		}
		
		public NSColor colorWithAlphaComponent(float alpha)
		{
			// Keeps this colour's red, green and blue and replaces only the alpha channel.
			return new NSColor(Color.FromArgb(NSColor.WinColourValue(alpha), this));
		}
		
 		/// <summary>
 		/// The flag is static, so it is shared by every colour; it starts as true.
 		/// </summary>
 		public static bool ignoresAlpha() { return _ignoresAlpha; } 
 		public static void setIgnoresAlpha(bool flag) { _ignoresAlpha = flag; } 
 	 
 		public float alphaComponent() { return NSColor.CocoaColourValue(this._colour.A); }
		
		public float redComponent() { return CocoaColourValue(this._colour.R); }
		
		public float blueComponent() { return CocoaColourValue(this._colour.B); }
		
		public float greenComponent() { return CocoaColourValue(this._colour.G); }

		/// <summary>
		/// Each of the three component getters runs the full RGB-to-HSV conversion and keeps one
		/// result. Brightness is the HSV value, the largest channel.
		/// </summary>
		public float hueComponent() { 
			float hue, saturation, brightness;
			GetHLSFromWinColour(_colour, out hue, out saturation, out brightness);
			return hue;
		}
		
		public float saturationComponent() { 
			float hue, saturation, brightness;
			GetHLSFromWinColour(_colour, out hue, out saturation, out brightness);
			return saturation;
		}
		
		public float brightnessComponent() { 
			float hue, saturation, brightness;
			GetHLSFromWinColour(_colour, out hue, out saturation, out brightness);
			return brightness;
		}
		
		public NSColor colorUsingColorSpaceName(NSString colorSpace)
		{
			return colorUsingColorSpaceName(colorSpace, default(NSDictionary));
		}
		
		public NSColor colorUsingColorSpaceName(NSString colorSpace, NSDictionary deviceDescription)
		{
			// Both overloads return this same instance, whatever colour space or device
			// description is asked for.
			return this;
		}

		public static NSColor clearColor() 
		{ 
			return new NSColor(true); 
		} 
	 
		public static NSColor blackColor() 
		{ 
			return new NSColor(Color.Black); 
		} 
	 
		public static NSColor controlDarkShadowColor() 
		{ 
			return new NSColor(SystemColors.ControlDarkDark); 
		} 

		public override int GetHashCode() {
			// Hash and equality both use ToArgb, so a named Color.Red equals a colour built from
			// the channels 255, 0, 0, unlike Color's own equality.
			return this._colour.ToArgb();
		}
		
		public override bool Equals(object obj) {
			if (obj is NSColor) return ((NSColor) obj).winColour.ToArgb() == _colour.ToArgb();
			return false;
		}
		
		public override String ToString() {
			return this._colour.ToString();
		}
		
		public static implicit operator Color(NSColor x) {
			// A null NSColor converts to the default Color value.
			if (x != null) return x.winColour;
			else return new Color();
		}
		
		public static implicit operator NSColor(Color x) {
			return new NSColor(x);
		}
		
		public NSColor(System.Drawing.Color colour) : base() {
			this._colour = colour;
		}
		public static NSColor orangeColor()
		{
			return new NSColor(Color.Orange);
		}
		
		public static NSColor cyanColor()
		{
			return new NSColor(Color.Cyan);
		}
		
		public static NSColor redColor()
		{
			return new NSColor(Color.Red);
		}
		
		public static NSColor purpleColor()
		{
			return new NSColor(Color.Purple);
		}
		
		public static NSColor greenColor()
		{
			// Gives a full green channel; Color.Green would give 128.
			return new NSColor(Color.FromArgb(0,255,0) );
		}
		
		public static NSColor yellowColor()
		{
			return new NSColor(Color.Yellow);
		}
		
		public static NSColor magentaColor()
		{
			return new NSColor(Color.Magenta);
		}
		
		public static NSColor blueColor()
		{
			return new NSColor(Color.Blue);
		}
		
		public static NSColor whiteColor()
		{
			return new NSColor(Color.White);
		}
		
		public static NSColor lightGrayColor()
		{
			return new NSColor(Color.LightGray);
		}
		
		public static NSColor grayColor()
		{
			return new NSColor(Color.Gray);
		}
		
		public static NSColor brownColor()
		{
			return new NSColor(Color.Brown);
		}
		
		public static NSColor knobColor()
		{
			return new NSColor(SystemColors.Control);
		}
		
		/// <summary>
		/// Its setters clamp each component into the range 0 to 1.
		/// </summary>
		class HSL
		{
			double _h, _s, _l;
			
			public HSL()
			{
				_h = _s = _l = 0.0;
			}
			
			public double H
			{
				get { return _h; }
				set { _h = value; _h = _h>1? 1 : _h<0? 0: _h; }
			}
			public double S
			{
				get { return _s; }
				set { _s = value; _s = _s>1? 1 : _s<0? 0: _s; }
			}
			public double L
			{
				get { return _l; }
				set { _l = value; _l = _l>1? 1 : _l<0? 0: _l; }
			}
		}
		
		public static NSColor colorWithDeviceRed(float red, float green, float blue, float alpha)
		{
			return new NSColor(Color.FromArgb(WinColourValue(alpha), WinColourValue(red), WinColourValue(green), WinColourValue(blue)));
		}
		
		public void getHue (ref float hue, ref float saturation, ref float brightness, ref float alpha)
		{
			// All four outputs are overwritten; alpha comes straight from the alpha channel.
			GetHLSFromWinColour(this._colour, out hue, out saturation, out brightness);
			alpha = CocoaColourValue(this._colour.A);
		}
		
		#region Summary
        ///<summary>
        /// Good for two way transformations
        ///</summary>
#endregion
		public static void GetHLSFromWinColour(System.Drawing.Color winColor, out float macH, out float macS, out float macL)
		{
			float hue, saturation, value;
			// macL receives the HSV value, the largest channel, not HSL lightness.
			rgb2hsv(winColor, out hue, out saturation, out value);
			macH = hue;
			macL = value; 
			macS = saturation;
		}
		
		#region Summary
        ///<summary>
        /// Good for two way transformations:  Accepts a cocoa hue, etc, and converts 
        /// it into windows land
        ///</summary>
#endregion
		public static System.Drawing.Color GetWinColourFromHLS(float macH, float macS, float macL)
		{
			// The components pass to hsv2rgb unchanged.
			float winH = macH, winS = macS, winV = macL;
			return hsv2rgb(winH, winS, winV);
		}
		
		public static NSColor colorWithCalibratedRed(float red, float green, float blue, float alpha) 
		{
			return new NSColor(System.Drawing.Color.FromArgb(WinColourValue(alpha), WinColourValue(red), WinColourValue(green), WinColourValue(blue)));
		}
		
		public static NSColor colorWithCalibratedHue_(float hue, float saturation, float brightness, float alpha) 
		{ 
			// Hue, saturation and brightness are clamped to 0 through 1; alpha is clamped later by
			// WinColourValue.
			if(hue < 0.0f) hue = 0.0f;
			else if(hue > 1.0) hue = 1.0f;

			float r, g, b;

			if(saturation < 0.0f) saturation = 0.0f;
			else if(saturation > 1.0) saturation = 1.0f;

			if(brightness < 0.0f) brightness = 0.0f;
			else if(brightness > 1.0) brightness = 1.0f;

			// i is the sixth of the hue circle the hue falls in, and f is the position inside that
			// sixth. t equals v times (1 - s(1 - f)). Hue 1 gives i = 6, which the default branch
			// handles like hue 0.
			int i = (int) (hue*6);	
			double v = brightness;
			double s = saturation;
			double f = hue*6 - i;
			double p = v*(1.0-s);
			double q = v*(1.0-(s*f));
			double t = p-q+v;
			double rb,rg,rr;

			// Example: hue 0.25, saturation 1 and brightness 1 give i = 1, f = 0.5, p = 0 and q =
			// 0.5. That yields red 0.5, green 1 and blue 0, stored as 128, 255, 0.
			switch(i)
			{
				case 1:
					rr = q;
					rg = v;
					rb = p;
					break;
				case 2:
					rr = p;
					rg = v;
					rb = t;
					break;
				case 3:
					rr = p;
					rg = q;
					rb = v;
					break;
				case 4:
					rr = t;
					rg = p;
					rb = v;
					break;
				case 5:
					rr = v;
					rg = p;
					rb = q;
					break;
				default:
					rr = v;
					rg = t;
					rb = p;
					break;
			}
			r = (float) rr;
			g = (float) rg;
			b = (float) rb;
			
			return new NSColor(System.Drawing.Color.FromArgb(WinColourValue(alpha), WinColourValue(r), WinColourValue(g), WinColourValue(b)));
		}
		
		public static NSColor colorWithCalibratedHue(float hue, float saturation, float brightness, float alpha)
		{
			// Only the upper limit is applied here; alpha is later clamped at both ends by
			// WinColourValue.
			if (hue > 1)
				hue = 1;
			if (saturation > 1)
				saturation = 1;
			if (brightness > 1)
				brightness = 1;
			if (alpha > 1)
				alpha = 1;
			
		    // FromArgb(alpha, colour) keeps the red, green and blue built by hsv2rgb and sets the
		    // alpha.
		    return new NSColor(Color.FromArgb(WinColourValue(alpha), NSColor.GetWinColourFromHLS(hue, saturation, brightness)));
		}
		
		public void set()
		{
			// Sets the colour on the current graphics context, which is looked up at call time.
			NSGraphicsContext.currentContext().SetColour(this._colour); 
		}
		#region Summary
        ///<summary>
        /// Converts a Windows colour (0-255) into hue, saturation and value,
        /// each between 0.0f and 1.0f. It is the inverse of hsv2rgb.
        ///</summary>
#endregion
		public static void rgb2hsv(Color winColor, out float H, out float S, out float V) {
			float r,g,b,maxrgb,minrgb,delta,rr,gg,bb;

			r = ((float) winColor.R)/255.0f;
			g = ((float) winColor.G)/255.0f;
			b = ((float) winColor.B)/255.0f;

			// Example: pure green (0, 255, 0) gives max 1, min 0 and delta 1, so V = 1 and S = 1.
			// rr and bb are both 2/3, so H = 1/3 + rr - bb = 1/3.
			minrgb = Math.Min(r,Math.Min(g,b));
			maxrgb = Math.Max(r,Math.Max(g,b));
			delta = maxrgb - minrgb;

			V = maxrgb;
			H = (float) 0;
			
			// A grey has no hue or saturation, so both are set to 0 and the division by a zero
			// delta is skipped.
			if (delta == 0) {
				H = 0;
				S = 0;
			}
			else {
				S = delta/maxrgb;
				rr = (((maxrgb-r)/6.0f + delta/2.0f)/(delta));
				gg = (((maxrgb-g)/6.0f + delta/2.0f)/(delta));
				bb = (((maxrgb-b)/6.0f + delta/2.0f)/(delta));

				if (r == maxrgb) H = bb - gg;
				else if (g == maxrgb) H = (0.333333333f) + rr - bb;
				else if (b == maxrgb) H = (0.666666666f) + gg - rr;
				else System.Console.WriteLine("");
				
				// Wraps the hue back into the range 0 to 1.
				if (H < 0)
					H += 1; 
				if (H > 1)
					H -= 1; 
			}
		}
		
		#region Summary
        ///<summary>
        /// Converts hue, saturation and value (0.0f to 1.0f) into a Windows colour
        ///</summary>
#endregion
		private static Color hsv2rgb(float H, float S, float V) 
		{
			float r,g,b;
			// Zero saturation gives a grey whose three channels equal V times 255.
			if(S == 0) {
				r = V * 255;
				g = V * 255;
				b = V * 255;
			}
			else {
				float p,q,t;
				H *= 6;
				// A hue of exactly 1 becomes 6 after scaling and is folded to 0, so it lands in
				// the first sector.
				if (H == 6)
					H = 0;
				int i = (int) H;

				p = V*(1-S);
				q = V*(1-S*(H-i));
				t = V*(1-S*(1-(H - i)));

				float R, G, B;

				if(i==0){ 
					R = V; 
					G = t; 
					B = p;
				} 
				else if(i==1) {
					R = q;  
					G = V;  
					B = p;
				}
				else if(i==2) {
					R = p;  
					G = V;  
					B = t;
				}
				else if(i==3) {
					R = p;  
					G = q;  
					B = V;
				}
				else if(i==4) {
					R = t; 
					G = p; 
					B = V;
				}
				else              {
					R = V; 
					G = p; 
					B = q;
				}
				
				// Channels are scaled to 255 and later truncated by the int cast, not rounded.
				// Example: H 0.5, S 1 and V 1 give sector 3, p 0 and q 1, so cyan 0, 255, 255.
				r = R * 255;
				g = G * 255;
				b = B * 255;
			}
			try {
				// An out-of-range channel makes FromArgb throw, and the exception goes to the
				// caller.
				return System.Drawing.Color.FromArgb((int) r, (int) g, (int) b);
			} catch (Exception e) {
				throw e;
			}
		}
		
		private static HSL RGB_to_HSL(System.Drawing.Color c)
		{
			HSL hsl = new HSL();
			
			// Color.GetHue returns degrees, so dividing by 360 brings it into 0 to 1;
			// GetBrightness is HSL lightness.
			hsl.H = ((double)c.GetHue()/360.0);				
			hsl.L = ((double)c.GetBrightness());				
			hsl.S = ((double)c.GetSaturation());				
													
			return hsl;
		}
		
		public static bool _ignoresAlpha = true; 
	}
}

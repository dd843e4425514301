/*
 * Checks the colour and font wrappers against the drawing library. A colour built from float
 * components maps to 8-bit channels, reports its RGB and HSB components, and rebuilds itself both
 * from its description string and from a pasteboard holding that string. Fonts report their name
 * and size and measure text through the current graphics context, which must be set before any
 * measuring.
 */
using System.Drawing;
using Xunit;
using NextStep;

namespace NextStep.Tests
{
	public class ColourFontTests
	{
		[Fact]
		public void ColoursGiveTheirComponentsAndReadBackFromTheirDescription()
		{
			NSColor colour = NSColor.colorWithCalibratedRed(0.2f, 0.4f, 0.6f, 0.5f);
			// Each component is multiplied by 255 and rounded: 0.2, 0.4 and 0.6 give 51, 102 and
			// 153, and alpha 0.5 gives 127.5, stored as 128.
			Assert.Equal(Color.FromArgb(128, 51, 102, 153), colour.winColour);
			Assert.Equal(colour, NSColor.colorWithDeviceRed(0.2f, 0.4f, 0.6f, 0.5f));
			Assert.False(colour.isEqual((NSString)"colour"));
			// 0.25 × 255 = 63.75, so the alpha byte becomes 64 while the colour channels stay as
			// they were.
			Assert.Equal(Color.FromArgb(64, 51, 102, 153), colour.colorWithAlphaComponent(0.25f).winColour);
			float red, green, blue, alpha;
			colour.getRed(out red, out green, out blue, out alpha);
			// Alpha reads back as 128/255 rather than 0.5 because it comes from the stored byte;
			// the colour channels map back exactly, since 51/255 is 0.2.
			Assert.Equal(new float[] { 0.2f, 0.4f, 0.6f, 128 / 255f }, new float[] { red, green, blue, alpha });
			Assert.Equal(new float[] { 0.2f, 0.4f, 0.6f, 128 / 255f }, new float[] { colour.redComponent(), colour.greenComponent(), colour.blueComponent(), colour.alphaComponent() });
			// Blue is the largest component at 0.6, the smallest is 0.2 and the spread is 0.4. Hue
			// is therefore (4 + (0.2 − 0.4)/0.4)/6 = 7/12, saturation is 0.4/0.6 = 2/3, and
			// brightness is the largest component, 0.6.
			Assert.Equal(7 / 12f, colour.hueComponent(), 5);
			Assert.Equal(2 / 3f, colour.saturationComponent(), 5);
			Assert.Equal(0.6f, colour.brightnessComponent(), 5);
			Color hue = NSColor.colorWithCalibratedHue(7 / 12f, 2 / 3f, 0.6f, 0.5f).winColour;
			// Converting back from HSB lets rounding land a channel up to one above its RGB value.
			Assert.True(hue.A == 128 && hue.R - 51 <= 1 && hue.G - 102 <= 1 && hue.B - 153 <= 1);
			Assert.Equal(Color.Red, NSColor.redColor().winColour);
			Assert.Equal(1f, NSColor.blueColor().blueComponent());
			Assert.True(NSColor.clearColor().isClearColour);
			Assert.Equal(0f, NSColor.clearColor().alphaComponent());

			// A colour read back from its description is the colour written, alpha included.
			for (int v = 0; v < 256; v += 15)
			{
				// v runs 0, 15, … 255. At v = 45 the colour is alpha 45, red 22, green 210 and
				// blue 315 % 256 = 59, so the channels differ from one another and alpha is
				// exercised from 0 to 255.
				NSColor written = new NSColor(Color.FromArgb(v, v / 2, 255 - v, (v * 7) % 256));
				Assert.Equal(written, new NSColor((string)written.description()));
			}
			Assert.Equal(NSColor.redColor(), new NSColor((string)NSColor.redColor().description()));

			NSPasteboard pasteboard = NSPasteboard.generalPasteboard();
			pasteboard.declareTypes(new NSArray(Constants_NS.NSColorPboardType), null);
			// The pasteboard carries the colour as its description text, which colorFromPasteboard
			// parses back into a colour.
			pasteboard.setData(new NSData((string)colour.description()), Constants_NS.NSColorPboardType);
			Assert.Equal(colour, NSColor.colorFromPasteboard(pasteboard));
		}

		[Fact]
		public void FontsGiveTheirNameSizeAndTextMeasures()
		{
			NSGraphicsContext.setCurrentContext(new NSGraphicsContext()); // measures outside any view
			NSFont font = NSFont.fontWithName("DejaVu Sans", 16);
			NSFont big = NSFont.fontWithName("DejaVu Sans", 32);
			Assert.Equal("DejaVu Sans", (string)font.fontName());
			Assert.Equal(16f, font.pointSize());
			Assert.True(font.widthOfString("Hello") > 20);
			Assert.True(font.widthOfString("Hello Hello") > font.widthOfString("Hello"));
			Assert.True(big.widthOfString("Hello") > font.widthOfString("Hello"));
			Assert.True(big.defaultLineHeightForFont() > font.defaultLineHeightForFont());
			// Two different requested families report the same name, so fontName gives the face
			// actually obtained rather than echoing the request.
			Assert.Equal((string)NSFont.fontWithName("Arial", 12).fontName(), (string)NSFont.fontWithName("Copperplate", 12).fontName());

			NSFont system = NSFont.systemFontOfSize(12);
			Assert.Equal(12f, system.pointSize());
			// The plain system font is not bold, and the bold variant keeps the requested size.
			Assert.False(system.winFont.Bold);
			Assert.True(NSFont.boldSystemFontOfSize(12).winFont.Bold);
			Assert.Equal(12f, NSFont.boldSystemFontOfSize(12).pointSize());
		}
	}
}

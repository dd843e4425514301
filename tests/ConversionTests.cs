using System.Drawing;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class ConversionTests
	{
		[Fact]
		public void StringBecomesEqualNSString()
		{
			NSObject fromString = "key";
			Assert.IsType<NSString>(fromString);
			Assert.True(fromString.isEqualTo(NSObject.ns("key")));
			Assert.Equal(NSObject.ns("key").GetHashCode(), fromString.GetHashCode());
			Assert.Null((NSObject)(string)null);
		}

		[Fact]
		public void NSObjectTestsAsBool()
		{
			NSObject none = null;
			Assert.False(none);
			Assert.True(new NSObject());
		}

		[Fact]
		public void RectangleConversionsKeepFields()
		{
			NSRect rect = new NSRect(1.5f, 2.5f, 30f, 40f);
			RectangleF winRectF = rect;
			Rectangle winRect = rect;
			Assert.Equal(new RectangleF(1.5f, 2.5f, 30f, 40f), winRectF);
			Assert.Equal(new Rectangle(1, 2, 30, 40), winRect);
			NSRect back = new Rectangle(3, 4, 5, 6);
			Assert.Equal(4f, back.origin.y);
			Assert.Equal(6f, back.size.height);
			Assert.Equal(new NSPoint(7, 8), ((PointF)new Point(7, 8)).ConvertWinPointToNSPoint());
			SizeF size = new NSSize(new Size(9, 10));
			Assert.Equal(new SizeF(9, 10), size);
		}
	}
}

/*
 * Checks that scrolling a scroll view's clip view moves the document's control, and that scrolling
 * and changes to the document's frame and bounds each call reflectScrolledClipView on the scroll
 * view, as counted by the subclass.
 */
using System.Drawing;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class ScrollTests
	{
		class CountingScrollView : NSScrollView
		{
			public int reflects;
			public override void reflectScrolledClipView(NSClipView aClipView)
			{
				reflects++;
				base.reflectScrolledClipView(aClipView);
			}
		}

		[Fact]
		public void ClipViewScrollsTheDocumentAndKeepsTheScrollViewInStep()
		{
			NSView root = Views.Root(TestHost.NewWindow());
			CountingScrollView scroll = new CountingScrollView();
			root.addSubview(scroll);
			scroll.setFrame(new NSRect(0, 0, 100, 80));
			NSClipView clip = scroll.contentView();

			NSView doc = new NSView();
			scroll.setDocumentView(doc);
			Assert.Same(clip.winControl, doc.winControl.Parent);
			doc.setFrameSize(new NSSize(300, 200));

			// The baseline is taken here because setting the document view and its size may
			// already have reflected.
			int reflects = scroll.reflects;
			clip.scrollToPoint(new NSPoint(50, 20));
			// The clip is 100 x 80, as documentVisibleRect later shows. The 200-high document's
			// top is -20 + 200 = 180 up from the clip's bottom, which is 80 - 180 = -100 from the
			// clip's top.
			Assert.Equal(new Point(-50, -100), doc.winControl.Location);
			Assert.Equal(reflects + 1, scroll.reflects);
			doc.setFrameOrigin(new NSPoint(0, 0));
			Assert.Equal(new Point(-50, -100), doc.winControl.Location);
			Assert.Equal(reflects + 2, scroll.reflects);
			doc.setBoundsOrigin(new NSPoint(5, 5));
			Assert.Equal(reflects + 3, scroll.reflects);

			clip.setBoundsOrigin(new NSPoint(0, 0));
			doc.setFrameOrigin(new NSPoint(-50, -20));
			// A document origin of (-50, -20) shows the document from (50, 20), across the clip's
			// full 100 x 80.
			Assert.Equal(new NSRect(50, 20, 100, 80), scroll.documentVisibleRect());

			scroll.setDocumentView(null);
			Assert.Equal(0, clip.subviews().count());
		}
	}
}

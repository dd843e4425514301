/*
 * A view that shows its document view through an NSClipView filling its frame. The clip view
 * reports each scroll, document change and resize through reflectScrolledClipView, which
 * redraws the other subviews so they follow the document's position.
 */
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep
{
	public class NSScrollView : NSView
	{
		private NSClipView _contentView;

		public NSScrollView()
		{
			_contentView = new NSClipView(new Panel(), null);
			addSubview(_contentView);
		}

		public NSClipView contentView() { return _contentView; }

		public NSView documentView() { return _contentView.documentView(); }

		public void setDocumentView(NSView aView)
		{
			_contentView.setDocumentView(aView);
		}

		public NSRect documentVisibleRect() { return _contentView.documentVisibleRect(); }

		public override void setFrame(NSRect frameRect)
		{
			base.setFrame(frameRect);
			tile();
		}

		// Lays the clip view over the whole frame.
		public virtual void tile()
		{
			NSRect clipFrame = bounds();
			clipFrame.origin = Constants_NS.NSZeroPoint;
			_contentView.setFrame(clipFrame);
		}

		public virtual void reflectScrolledClipView(NSClipView aClipView)
		{
			if (aClipView != _contentView)
				return;
			foreach (NSView view in _sub_views.winArray)
				if (view != _contentView)
					view.setNeedsDisplay(true);
		}
	}
}

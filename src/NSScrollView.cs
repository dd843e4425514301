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

		// Lays the clip view over the frame, less the ruler views among the subviews: a horizontal
		// ruler takes its thickness at the top, a vertical one at the left.
		public virtual void tile()
		{
			NSRect clipFrame = bounds();
			clipFrame.origin = Constants_NS.NSZeroPoint;
			foreach (NSView view in _sub_views.winArray)
			{
				NSRulerView ruler = view as NSRulerView;
				if (ruler == null)
					continue;
				float thickness = ruler.requiredThickness();
				if (ruler.orientation() == NSRulerOrientation.NSHorizontalRuler)
				{
					clipFrame.size.height -= thickness;
					ruler.setFrame(Methods_NS.NSMakeRect(0, clipFrame.size.height, clipFrame.size.width, thickness));
				}
				else
				{
					ruler.setFrame(Methods_NS.NSMakeRect(0, 0, thickness, clipFrame.size.height));
					clipFrame.origin.x += thickness;
					clipFrame.size.width -= thickness;
				}
			}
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

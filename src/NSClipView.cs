/*
 * Hosts one document view inside a Windows Forms panel and keeps the enclosing scroll view in step
 * with it. setDocumentView swaps views, sizes the new one to the clip area, adopts its background
 * settings and subscribes to its frame and bounds notifications. Each notification, like
 * scrollToPoint, calls reflectScrolledClipView on the superview cast to NSScrollView, so the clip
 * view is expected to sit inside one. documentVisibleRect and documentRect work from the clip
 * frame and the document frame. drawRect clears to the background colour before normal drawing.
 */
using System.Windows.Forms;
using Tao.OpenGl;
using Tao.Platform.Windows;
using System.Drawing;
using NextStep.Definitions;

namespace NextStep
{
	public class NSClipView : NSView
	{
		private NSView _documentView;
		private Panel _panel;
		private NSCursor _documentCursor;

		public override bool AllowsDrop
		{
			// Drop acceptance follows the document view.
			get { return _documentView.AllowsDrop; }
		}

		private System.Drawing.Color _backgroundColour = SystemColors.Control;
		private bool _drawsBackgroundColour = true;

		public NSClipView()
		{ }

		public void setDocumentView(NSView aView)
		{
			// make the document view occupy the entire frame of the clipview
			// The frame is reset before the same-view check, so setting the current view again
			// still resizes it to the clip area.
			if (aView != null)
			{
				aView.setFrameSize(frame().size);
				aView.setFrameOrigin(Constants_NS.NSZeroPoint);
			}

			if (_documentView == aView)
				return;

			NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter();

			if (_documentView != null)
			{
				// Stops observing the old view. A table view also observes the clip view, so that
				// registration is removed too before the view leaves the hierarchy.
				notificationCenter.removeObserver(this, null, _documentView);
				if (_documentView.isKindOfClass(typeof(NSTableView)))
					notificationCenter.removeObserver(_documentView, null, this);

				_documentView.removeFromSuperview();
			}
			_documentView = aView;

			_rFlags.flipped_view = isFlipped();

			if (_documentView != null)
			{
				addSubview(_documentView);

				NSRect newFrame = _documentView.frame();
				// The bounds origin follows the document frame origin, which was just set to zero,
				// so scrolling starts from the origin.
				setBoundsOrigin(newFrame.origin);

				// Adopts the document's background settings when it exposes them, so the clip area
				// matches the view it shows.
				if (aView.respondsToSelector(new SEL("backgroundColor")))
					this.setBackgroundColor((NSColor) aView.call(new SEL("backgroundColor")));

				if (aView.respondsToSelector(new SEL("drawsBackground")))
					this.setDrawsBackground((bool)aView.call(new SEL("drawsBackground")));

				// Notifications are switched on so the observers below fire and the scroll view
				// can resync whenever the document moves or resizes.
				_documentView.setPostsFrameChangedNotifications(true);
				_documentView.setPostsBoundsChangedNotifications(true);

				notificationCenter.addObserver(this,
								new NotificationEvent(this.viewFrameChanged), 
					Constants_NS.NSViewFrameDidChangeNotification, 
					_documentView);
				notificationCenter.addObserver(this,
								new NotificationEvent( this.viewBoundsChanged),
					Constants_NS.NSViewBoundsDidChangeNotification,
					_documentView);
			}

			// Lets the scroll view update its scrollers for the new document. This is skipped
			// while the clip view has no superview.
			if (_super_view != null)
			{
				((NSScrollView)_super_view).reflectScrolledClipView(this);
			}
		}

		public void viewFrameChanged(NSNotification notification)
		{
			((NSScrollView)_super_view).reflectScrolledClipView(this);
		}

		public void viewBoundsChanged(NSNotification notification)
		{
			((NSScrollView)_super_view).reflectScrolledClipView(this);
		}

		public NSClipView(Panel panel, NSWindow parentWindow)
			: base(panel, parentWindow)
		{
			// Starts with an empty panel-backed view as the document, so later calls find a
			// document view.
			NSView view = new NSView(new Panel(), window());

			_panel = panel;
			setDocumentView(view);
			setDrawsBackground(true);
		}

		public virtual NSView documentView()
		{
			return _documentView;
		}

		public virtual NSRect documentVisibleRect()
		{
			// The clip frame at origin zero is intersected with the document frame and then
			// shifted into document coordinates. With a 200 x 100 clip and a 400 x 300 document
			// frame at (-50, 0), the result is (50, 0, 200, 100).
			NSRect nsFrame = frame();
			nsFrame.origin.x = 0f;
			nsFrame.origin.y = 0f;

			NSRect rect = Methods_NS.NSIntersectionRect(nsFrame, _documentView.frame());
			rect.origin.x -= _documentView.frame().origin.x;
			rect.origin.y -= _documentView.frame().origin.y;

			return rect;
		}

		public void scrollToPoint(NSPoint point)
		{
			setBoundsOrigin(point);
			if( _super_view != null )
				((NSScrollView)_super_view).reflectScrolledClipView(this);
		}


		// Give back the bounds of the entire document
		public NSRect documentRect()
		{
			// The origin comes from the clip bounds. Each side is the larger of the clip and
			// document sizes, so a 200-wide document in a 300-wide clip reports 300.
			NSRect docrect = new NSRect();

			docrect.origin.x = this.bounds().origin.x;
			docrect.origin.y = this.bounds().origin.y;

			if (this.frame().size.width > _documentView.frame().size.width)
				docrect.size.width = this.frame().size.width;
			else
				docrect.size.width = _documentView.frame().size.width;

			if (this.frame().size.height > _documentView.frame().size.height)
				docrect.size.height = this.frame().size.height;
			else
				docrect.size.height = _documentView.frame().size.height;

			return docrect;
		}

		public void SetBounds(NSRect rect)
		{
			setBounds(rect);
			// Pushes the new bounds onto the document's Windows control so the native control
			// matches.
			SetSizes();
		}

  		public void SetSizes()
		{
			if (_documentView.winControl != null)
				_documentView.winControl.Bounds = (Rectangle)bounds();
		}
		/* 
		NSObject Override
		*/

		public Panel winControl
		{
			get { return _panel; }
		}

		/* 
		NSCliper Undocumented Methods
		*/

		public void setBackgroundColor(NSColor colour) 
		{
			// Stored as a System.Drawing colour; backgroundColor wraps it in a new NSColor on each
			// call.
			this._backgroundColour = (System.Drawing.Color)colour;
		}

		public NSColor backgroundColor()
		{
			return new NSColor(_backgroundColour);
		}

		public void setDrawsBackground(bool flag) { this._drawsBackgroundColour = flag; }

		public bool drawsBackground() { return _drawsBackgroundColour; }

		public NSCursor documentCursor() 
		{
			return this._documentCursor;
		}

		public void setDocumentCursor(NSCursor cursor)
		{
			this._documentCursor = cursor;
		}

		public override void drawRect(NSRect rect)
		{
			// Clears with the background colour only when drawing it is enabled. The clear runs
			// before the base drawing so content appears above it.
			if (this._drawsBackgroundColour)
				NSGraphicsContext.currentContext().clear(this._backgroundColour);

			base.drawRect (rect);
		}
	}
}

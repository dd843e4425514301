/*
 * Draws a marker image on a ruler view and lets the user drag it to move, add or remove it. The
 * marker's location is in the client view's coordinates. imageRectInRuler converts that location
 * into the ruler and places the image against the ruler's baseline, using imageOrigin as the
 * anchor point inside the image. trackMouse runs its own event loop until the mouse button is
 * released. During the drag it asks the client view, by selector, whether to allow each step and
 * where to place the marker. It saves the window pixels under the image so that each step can
 * restore them before redrawing.
 */
using NextStep.Definitions;

namespace NextStep
{
    public class NSRulerMarker : NSObject
    {
        protected NSRulerView _rulerView;
        protected NSImage _image;
        protected NSObject NSCopying;
        protected NextStep.Definitions.NSPoint _imageOrigin;
        protected float _location;
        protected bool _isMovable;
        protected bool _isRemovable;
        protected bool _isDragging;
        /// <summary>
        /// Raises NSInvalidArgumentException when either the ruler view or the image is null. A new
        /// marker is movable but not removable.
        /// </summary>
        public virtual NSObject initWithRulerView(NSRulerView aRulerView, float location, NSImage anImage, NextStep.Definitions.NSPoint imageOrigin)
        {
            if (aRulerView == null || anImage == null)
            {
                NSException.raise((NSString)"NSInvalidArgumentException", (NSString)"No view or image for ruler marker");
            }
            this.init();
            this._isMovable = true;
            this._isRemovable = false;
            this._location = location;
            this._imageOrigin = imageOrigin;
            this._rulerView = aRulerView;
            this._image = anImage;
            return this;
        }
        public override void dealloc()
        {
        }
        public virtual NSRulerView ruler()
        {
            return this._rulerView;
        }
        public virtual void setImage(NSImage anImage)
        {
            this._image = anImage;
        }
        public virtual NSImage image()
        {
            return this._image;
        }
        public virtual void setImageOrigin(NextStep.Definitions.NSPoint aPoint)
        {
            this._imageOrigin = aPoint;
        }
        public virtual NextStep.Definitions.NSPoint imageOrigin()
        {
            return this._imageOrigin;
        }
        /// <summary>
        /// The location is converted as the point (location, location), so the x result applies to
        /// horizontal rulers and the y result to vertical ones. Example for a horizontal, unflipped
        /// ruler: the location maps to x = 100, imageOrigin is (4, 0), the baseline is 10 and the
        /// image is 8 by 8, giving the rect (96, 10, 8, 8). If the ruler is flipped, y becomes 10 -
        /// (8 - 0) = 2.
        /// </summary>
        public virtual NextStep.Definitions.NSRect imageRectInRuler()
        {
            bool isFlipped = this._rulerView.isFlipped();
            NextStep.Definitions.NSSize size = this._image.size();
            NextStep.Definitions.NSPoint point = this._rulerView.clientView().convertPoint_toView(Methods_NS.NSMakePoint(this._location, this._location), this._rulerView);
            NSRulerOrientation orientation = this._rulerView.orientation();
            if (orientation != NSRulerOrientation.NSHorizontalRuler)
            {
                if (isFlipped)
                {
                    return Methods_NS.NSMakeRect(this._rulerView.baselineLocation() - this._imageOrigin.x, point.y - (size.height - this._imageOrigin.y), size.width, size.height);
                }
                return Methods_NS.NSMakeRect(this._rulerView.baselineLocation() - this._imageOrigin.x, point.y - this._imageOrigin.y, size.width, size.height);
            }
            else
            {
                if (isFlipped)
                {
                    return Methods_NS.NSMakeRect(point.x - this._imageOrigin.x, this._rulerView.baselineLocation() - (size.height - this._imageOrigin.y), size.width, size.height);
                }
                return Methods_NS.NSMakeRect(point.x - this._imageOrigin.x, this._rulerView.baselineLocation() - this._imageOrigin.y, size.width, size.height);
            }
        }
        /// <summary>
        /// For a vertical ruler this is imageOrigin.x. For a horizontal ruler it is the image
        /// height minus imageOrigin.y; for example, 8 - 2 = 6.
        /// </summary>
        public virtual float thicknessRequiredInRuler()
        {
            NextStep.Definitions.NSSize size = this._image.size();
            NSRulerOrientation orientation = this._rulerView.orientation();
            if (orientation != NSRulerOrientation.NSHorizontalRuler)
            {
                return this._imageOrigin.x;
            }
            return size.height - this._imageOrigin.y;
        }
        public virtual void setMovable(bool flag)
        {
            this._isMovable = flag;
        }
        public virtual bool isMovable()
        {
            return this._isMovable;
        }
        public virtual void setRemovable(bool flag)
        {
            this._isRemovable = flag;
        }
        public virtual bool isRemovable()
        {
            return this._isRemovable;
        }
        public virtual void setMarkerLocation(float location)
        {
            this._location = location;
        }
        public virtual float markerLocation()
        {
            return this._location;
        }
        /// <summary>
        /// Draws nothing while trackMouse is dragging the marker, because trackMouse composites the
        /// image itself. The image is composited at the origin of its rect, as the graphics context
        /// draws every view, flipped or not, in bottom-left coordinates. Nothing is drawn when the
        /// marker's rect does not overlap aRect.
        /// </summary>
        public virtual void drawRect(NextStep.Definitions.NSRect aRect)
        {
            if (this._isDragging)
            {
                return;
            }
            NextStep.Definitions.NSPoint origin = this.imageRectInRuler().origin;
            NextStep.Definitions.NSRect intersection = Methods_NS.NSIntersectionRect(aRect, this.imageRectInRuler());
            if (Methods_NS.NSIsEmptyRect(intersection))
            {
                return;
            }
            this._image.compositeToPoint(origin, NextStep.Definitions.NSCompositingOperation.NSCompositeSourceOver);
        }
        /// <summary>
        /// Returns true when the marker was added, removed or moved, and false when it was vetoed,
        /// or was dropped without a change.
        /// </summary>
        public virtual bool trackMouse(NSEvent theEvent, bool adding)
        {
            NSView clientView = this._rulerView.clientView();
            int eventMask = 68;
            bool offMarkersRect = false;
            bool wentOffMarkersRect = false;
            bool allowed = false;
            bool result = false;
            // The client view can veto an add through rulerView:shouldAddMarker:, or a move
            // through rulerView:shouldMoveMarker:. A marker that is neither movable nor removable
            // refuses any drag.
            if (adding)
            {
                if (clientView.respondsToSelector(new SEL("rulerView:shouldAddMarker:")) && !(bool)clientView.call(new SEL("rulerView:shouldAddMarker:"), new object[]
                {
                    this._rulerView,
                    this
                }))
                {
                    return false;
                }
            }
            else
            {
                if (!this._isMovable && !this._isRemovable)
                {
                    return false;
                }
                if (this._isMovable && clientView.respondsToSelector(new SEL("rulerView:shouldMoveMarker:")) && !(bool)clientView.call(new SEL("rulerView:shouldMoveMarker:"), new object[]
                {
                    this._rulerView,
                    this
                }))
                {
                    return false;
                }
            }
            // The flag stops drawRect from painting the marker while this method draws it, and it
            // keeps the loop below running until a mouse-up clears it.
            this._isDragging = true;
            NSCursor.hide();
            this._rulerView.lockFocus();
            NextStep.Definitions.NSRect markersRect = this._rulerView._markersRect();
            bool flipped = this._rulerView.isFlipped();
            NSWindow window = this._rulerView.window();
            NextStep.Definitions.NSPoint mousePoint = theEvent.locationInWindow();
            NextStep.Definitions.NSPoint lastMouseInWindow = mousePoint;
            NextStep.Definitions.NSPoint mouseInRuler = this._rulerView.convertPoint_fromView(mousePoint, null);
            NextStep.Definitions.NSPoint offset;
            // When moving, offset holds the distance between the grab point and the marker along
            // the ruler, so the marker does not jump under the cursor. A flipped vertical ruler
            // negates it. When adding, the offset is zero.
            if (adding)
            {
                offset = Methods_NS.NSMakePoint(0.0, 0.0);
            }
            else
            {
                NextStep.Definitions.NSPoint markerPoint = clientView.convertPoint_toView(Methods_NS.NSMakePoint(this._location, this._location), this._rulerView);
                if (this._rulerView.orientation() != NSRulerOrientation.NSHorizontalRuler)
                {
                    offset = Methods_NS.NSMakePoint(0.0, markerPoint.y - mouseInRuler.y);
                    if (flipped)
                    {
                        offset.y *= -1f;
                    }
                }
                else
                {
                    offset = Methods_NS.NSMakePoint(markerPoint.x - mouseInRuler.x, 0.0);
                }
            }
            NextStep.Definitions.NSRect imageRect = default(NextStep.Definitions.NSRect);
            NextStep.Definitions.NSPoint imagePoint;
            // A new marker is placed with its imageOrigin at the mouse. An existing marker starts
            // at its current rect, and the ruler repaints that area without it.
            if (adding)
            {
                imageRect.size = this._image.size();
                imagePoint.x = mouseInRuler.x - this._imageOrigin.x;
                if (!flipped)
                {
                    imagePoint.y = mouseInRuler.y - this._imageOrigin.y;
                    imageRect.origin = imagePoint;
                }
                else
                {
                    imagePoint.y = mouseInRuler.y + this._imageOrigin.y;
                    imageRect.origin.x = imagePoint.x;
                    imageRect.origin.y = imagePoint.y - imageRect.size.height;
                }
            }
            else
            {
                imageRect = this.imageRectInRuler();
                imagePoint = imageRect.origin;
                this._rulerView.drawRect(imageRect);
            }
            // Saves the window pixels under the image before drawing it, so each drag step can
            // restore them and then draw at the new position.
            window.cacheImageInRect(this._rulerView.convertRect_toView(imageRect, null));
            this._image.compositeToPoint(imageRect.origin, NextStep.Definitions.NSCompositingOperation.NSCompositeSourceOver);
            window.flushWindow();
            while (this._isDragging)
            {
                // Waits for the next event matching the mask in the event-tracking run loop mode,
                // and removes it from the queue.
                NSEvent nextEvent = NSApplication.NSApp.nextEventMatchingMask(eventMask, NSDate.distantFuture(), Constants_NS.NSEventTrackingRunLoopMode, true);
                switch (nextEvent.type())
                {
                    case NSEventType.NSLeftMouseDragged:
                    {
                        mousePoint = window.mouseLocationOutsideOfEventStream();
                        // A drag event at the same window position as the last one is ignored.
                        if (Methods_NS.NSEqualPoints(mousePoint, lastMouseInWindow))
                        {
                            break;
                        }
                        lastMouseInWindow = mousePoint;
                        mousePoint.x += offset.x;
                        mousePoint.y += offset.y;
                        mousePoint = this._rulerView.convertPoint_fromView(mousePoint, null);
                        // offMarkersRect is set while the mouse is off the markers rect: a marker
                        // dragged there is being taken off the ruler, and a new one is not yet on
                        // it.
                        offMarkersRect = !Methods_NS.NSMouseInRect(mousePoint, markersRect, flipped);
                        // The permission is decided once, when the mouse first leaves the markers
                        // rect. Adding is always allowed. An existing marker may be removed only if
                        // it is removable and the client view does not refuse through
                        // rulerView:shouldRemoveMarker:.
                        if (offMarkersRect && !wentOffMarkersRect)
                        {
                            if (adding)
                            {
                                allowed = true;
                            }
                            else
                            {
                                allowed = (this._isRemovable && (!clientView.respondsToSelector(new SEL("rulerView:shouldRemoveMarker:")) || (bool)clientView.call(new SEL("rulerView:shouldRemoveMarker:"), new object[]
                                {
                                    this._rulerView,
                                    this
                                })));
                            }
                            wentOffMarkersRect = true;
                        }
                        // The new location is the mouse position in client view coordinates: x for
                        // a horizontal ruler, y for a vertical one.
                        NextStep.Definitions.NSPoint mouseInClient = clientView.convertPoint_fromView(mousePoint, this._rulerView);
                        float location;
                        if (this._rulerView.orientation() != NSRulerOrientation.NSHorizontalRuler)
                        {
                            location = mouseInClient.y;
                        }
                        else
                        {
                            location = mouseInClient.x;
                        }
                        // The client view may adjust the location, through
                        // rulerView:willAddMarker:atLocation: when adding inside the markers rect,
                        // or through rulerView:willMoveMarker:toLocation: when moving.
                        if (adding && !offMarkersRect)
                        {
                            if (clientView.respondsToSelector(new SEL("rulerView:willAddMarker:atLocation:")))
                            {
                                location = (float)clientView.call(new SEL("rulerView:willAddMarker:atLocation:"), new object[]
                                {
                                    this._rulerView,
                                    this,
                                    location
                                });
                            }
                        }
                        else
                        {
                            if (this._isMovable && (!offMarkersRect || !allowed) && clientView.respondsToSelector(new SEL("rulerView:willMoveMarker:toLocation:")))
                            {
                                location = (float)clientView.call(new SEL("rulerView:willMoveMarker:toLocation:"), new object[]
                                {
                                    this._rulerView,
                                    this,
                                    location
                                });
                            }
                        }
                        this._location = location;
                        imageRect = this.imageRectInRuler();
                        imagePoint = imageRect.origin;
                        // Off the markers rect, when allowed, the image also moves across the
                        // ruler's thickness by the mouse's distance from the baseline.
                        if (offMarkersRect && allowed)
                        {
                            if (this._rulerView.orientation() != NSRulerOrientation.NSHorizontalRuler)
                            {
                                float delta = mousePoint.x - this._rulerView.baselineLocation();
                                imagePoint.x += delta;
                                imageRect.origin.x += delta;
                            }
                            else
                            {
                                float delta = mousePoint.y - this._rulerView.baselineLocation();
                                imagePoint.y += delta;
                                imageRect.origin.y += delta;
                            }
                        }
                        // Restores the old pixels, saves the pixels under the new rect, and draws
                        // the image there.
                        window.restoreCachedImage();
                        window.cacheImageInRect(this._rulerView.convertRect_toView(imageRect, null));
                        this._image.compositeToPoint(imageRect.origin, NextStep.Definitions.NSCompositingOperation.NSCompositeSourceOver);
                        window.flushWindow();
                        break;
                    }
                    case NSEventType.NSLeftMouseUp:
                    {
                        // On release, an added marker is kept only inside the markers rect. An
                        // existing marker is removed when it is off the rect, removable and
                        // allowed. Otherwise a movable marker keeps its new location, and any
                        // other marker is restored to its old place. Each kept change notifies the
                        // client view through the matching did selector.
                        if (adding)
                        {
                            if (!offMarkersRect)
                            {
                                window.discardCachedImage();
                                this._rulerView.addMarker(this);
                                if (clientView.respondsToSelector(new SEL("rulerView:didAddMarker:")))
                                {
                                    clientView.call(new SEL("rulerView:didAddMarker:"), new object[]
                                    {
                                        this._rulerView,
                                        this
                                    });
                                }
                                result = true;
                            }
                            else
                            {
                                window.restoreCachedImage();
                                result = false;
                            }
                        }
                        else
                        {
                            if (offMarkersRect && this._isRemovable && allowed)
                            {
                                window.restoreCachedImage();
                                this._rulerView.removeMarker(this);
                                if (clientView.respondsToSelector(new SEL("rulerView:didRemoveMarker:")))
                                {
                                    clientView.call(new SEL("rulerView:didRemoveMarker:"), new object[]
                                    {
                                        this._rulerView,
                                        this
                                    });
                                }
                                result = true;
                            }
                            else
                            {
                                if (this._isMovable)
                                {
                                    window.discardCachedImage();
                                    if (clientView.respondsToSelector(new SEL("rulerView:didMoveMarker:")))
                                    {
                                        clientView.call(new SEL("rulerView:didMoveMarker:"), new object[]
                                        {
                                            this._rulerView,
                                            this
                                        });
                                    }
                                    result = true;
                                }
                                else
                                {
                                    window.restoreCachedImage();
                                    result = false;
                                }
                            }
                        }
                        // Clearing the flag ends the loop.
                        this._isDragging = false;
                        break;
                    }
                }
            }
            // Undoes the lockFocus and the cursor hide that were done before the loop. The ruler is
            // then redrawn, as what was drawn while it had the focus stays in its back buffer.
            this._rulerView.unlockFocus();
            NSCursor.unhide();
            window.flushWindow();
            this._rulerView.setNeedsDisplay(true);
            return result;
        }
    }
}

/*
 * Wraps a Windows Forms control as a NextStep-style view and keeps the view tree (superview,
 * subviews, window) in step with the control tree. Frames are kept in bottom-left coordinates and
 * turned into top-left control locations. The frame and bounds setters move the control and its
 * children, and frame size changes cascade through resizeWithOldSuperviewSize using each child's
 * autoresizing mask. Drawing goes into a back-buffer bitmap created on first use. Paint events are
 * dispatched toward CallDrawRect, which, like TriggerImmediatePaint, starts a timer; its tick runs
 * CallDrawRect_private, which calls drawRect and then flushes the buffer to the control through
 * the current graphics context.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

using Tao.OpenGl;
using Tao.Platform.Windows;

using NextStep.Definitions;

namespace NextStep
{
    public class NSView : NSResponder
    {
        public delegate void PaintEventHandler(object sender, System.Windows.Forms.PaintEventArgs e);
        public event PaintEventHandler paint;
        /// <summary>
        /// True from the moment the draw timer is started until its tick finishes; while set, a
        /// non-immediate request in StartDrawRectTimer does nothing.
        /// </summary>
        private bool _waitingForDrawRectTimer = false;
        /// <summary>
        /// Set only while HandleResizeEvent runs setFrameSize, so the size that came from the
        /// control is not written back to the control.
        /// </summary>
        private bool _skipSettingControlResize = false;
        private bool _implementsDrawRect = false;
        public bool treatAsOpenGLView = false;
        private Bitmap _backBufferBitmap = null;
        /// <summary>
        /// Graphics drawing into _backBufferBitmap. A null value is the signal for the getters
        /// below to build a new buffer, so it is nulled together with the bitmap on resize.
        /// </summary>
        internal Graphics _backBufferContext = null;
        /// <summary>
        /// Non-null only inside CallDrawRect_private, and then only when a caller passes a
        /// Graphics; while set, it takes priority over _frontContextAlternate for flushing.
        /// </summary>
        private Graphics _frontContextOfPaintEvent = null;
        /// <summary>
        /// Graphics from winControl.CreateGraphics(), used to copy the back buffer to the screen
        /// when no paint-event Graphics is set.
        /// </summary>
        private Graphics _frontContextAlternate = null;
        /// <summary>
        /// Set by lockFocus and cleared by FlushBackbufferToView after a successful copy; while
        /// false, a flush copies nothing.
        /// </summary>
        private bool _requiresFlushToScreen = false;
        
        public NSData dataWithPDFInsideRect(NSRect rect) { return null; }
        /// <summary>
        /// Puts the file name on the drag pasteboard as the filenames type, then runs a copy-only
        /// Windows drag with the same string. DoDragDrop returns only when the drag ends, so the
        /// key-state reset runs after the drop. The result is always true.
        /// </summary>
        public bool dragFile(NSString filename, NSRect rect, bool aFlag, NSEvent event_)
        {
            NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard).declareTypes(new NSArray(Constants_NS.NSFilenamesPboardType), this);
            NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard).setData(new NSData((string)filename), Constants_NS.NSFilenamesPboardType);
            winControl.DoDragDrop((string)filename, DragDropEffects.Copy);
            // The drag loop takes the button's release, so the message filter never sees it.
            NSApplication.NSApp.currentKeyState.leftMouseIsDown = false;

            return true;
        }
        public NSArray subviews() { return _sub_views; }

        public void registerForDraggedTypes(NSArray pboardTypes) { _registeredDragTypes = pboardTypes; }
        public NSArray registeredDraggedTypes() { return _registeredDragTypes; }
        /// <summary>
        /// True when aPoint lies in aRect, as decided by Methods_NS.NSPointInRect.
        /// </summary>
        public bool mouse(NSPoint aPoint, NSRect aRect) { return Methods_NS.NSPointInRect(aPoint, aRect); }

        protected bool _postsFrameChangedNotifications = false;
        protected bool _postsBoundsChangedNotifications = false;
        protected bool _needsDisplay = false;
        protected int _autoresizingMask = 0;
        protected NSArray _registeredDragTypes = null;
        protected NSWindow _parentWindow = null;
        protected NSView _super_view = null;
        protected bool _isInCallDrawRect = false;
        protected NSRect _frame;
        protected NSMutableArray _sub_views = new NSMutableArray();
        private System.Windows.Forms.Timer _drawRectTimer = null;
        private Graphics _graphicsContextForDrawRectTimer = null;
        // bounds^ -> percentage of how much of the _frame is shown. Only changed by setBounds()
        protected NSRect _boundsRatio = Methods_NS.NSMakeRect(0d, 0d, 1d, 1d);

        public NSViewFlags _rFlags;

        /// <summary>
        /// Default view backed by a new Panel. CreatePanel is static because it must run before the
        /// base constructor receives the control.
        /// </summary>
        public NSView() : base(CreatePanel()) { }
        protected static Panel CreatePanel() { return new System.Windows.Forms.Panel(); }

        public NSRect centerScanRect(NSRect aRect) { return aRect; }
        /// <summary>
        /// Walks up the _super_view chain starting with this view itself, so a view counts as a
        /// descendant of itself. A null aView is never matched, because the loop stops as soon as
        /// the chain reaches null, so it returns false.
        /// </summary>
        public bool isDescendantOf(NSView aView)
        {
            bool finishedLooping = false;
            NSView superview = this;
            while (finishedLooping == false)
            {
                if (superview == aView)
                    return true;

                superview = superview._super_view;
                if (superview == null)
                    finishedLooping = true;
            }

            return false;
        }
        /// <summary>
        /// In this class it only recurses into subviews and draws nothing itself. Overrides supply
        /// their own behaviour.
        /// </summary>
        public virtual void displayIfNeeded()
        {
            foreach (NSView view in _sub_views.winArray)
                view.displayIfNeeded();
        }
        public void setPostsFrameChangedNotifications(bool value)
        {
            _postsFrameChangedNotifications = value;
        }
        public void setPostsBoundsChangedNotifications(bool value)
        {
            _postsBoundsChangedNotifications = value;
        }
        
        public Control GetWinControl()
        { return _winControl; }

        //Hook methods
        public virtual void viewWillMoveToWindow(NSWindow window) { }
        public virtual void viewDidMoveToWindow(NSWindow window) { }

        /// <summary>
        /// Acts only when the window really changes. It fires viewWillMoveToWindow before storing
        /// the new window and viewDidMoveToWindow after all subviews have been moved, so the hooks
        /// see the old and new states in that order.
        /// </summary>
        public virtual void _setWindow(NSWindow window) //Hacky, only intended for internal use
        {
            if (window != _parentWindow)
            {
                viewWillMoveToWindow(window);
                _parentWindow = window;
                foreach (NSView view in _sub_views.winArray)
                    view._setWindow(window);
                viewDidMoveToWindow(window);
            }
        }
        /// <summary>
        /// Moves the child into this view's window first, so its hooks fire before it is linked
        /// here. The child's control is added to this control only if the child is not a Form, is
        /// not already contained, and this control is not a TabControl. The child then becomes next
        /// in line after this view in the responder chain.
        /// </summary>
        public virtual void addSubview(NSView childView)
        {
            childView._setWindow(this._parentWindow);
            childView._super_view = this;
            _sub_views.addObject(childView);
            childView.winControl.Visible = true;
            if (!(childView.winControl is Form) && !_winControl.Controls.Contains(childView._winControl))
            {
                if (!(this.winControl is TabControl))
                {
                    _winControl.Controls.Add(childView._winControl);
                    SetChildWinControlProperPosition(childView);
                }
            }
            childView.setNextResponder(this);
        }

        /// <summary>
        /// Both variants behave the same: the superview's removeSubview unlinks this view, and
        /// nothing is marked for redisplay.
        /// </summary>
        public void removeFromSuperview()
        {
            removeFromSuperviewWithoutNeedingDisplay();
        }
        public void removeFromSuperviewWithoutNeedingDisplay()
        {
            if (_super_view != null)
            {
                _super_view.removeSubview(this);
                _super_view = null;
            }
        }
        public void setAutoresizingMask(int mask) { _autoresizingMask = mask; }
        /// <summary>
        /// Reverses addSubview: it hides and detaches the control, then clears the window (firing
        /// the move hooks with null) and the superview link.
        /// </summary>
        public virtual void removeSubview(NSView childView)
        {
            _sub_views.removeObject(childView);
            childView.winControl.Visible = false;
            _winControl.Controls.Remove(childView._winControl);
            childView._setWindow(null);
            childView._super_view = null;
        }
        /// <summary>
        /// Syncs the frame size from the control without writing it back. It then disposes the back
        /// buffer, its Graphics and the alternate front Graphics, so the next access through
        /// winGraphicsContext, winBitmap or frontContext builds them at the new size.
        /// </summary>
        public override void HandleResizeEvent()
        {
            _skipSettingControlResize = true;
            setFrameSize(winControl.Bounds.Size);
            _skipSettingControlResize = false;
            if (_backBufferContext != null)
            {
                _backBufferContext.Dispose();
                _backBufferContext = null;
            }

            if (_frontContextAlternate != null)
            {
                _frontContextAlternate.Dispose();
                _frontContextAlternate = null;
            }
            if (_backBufferBitmap != null)
            {
                _backBufferBitmap.Dispose();
                _backBufferBitmap = null;
            }
        }
        public virtual void resizeSubviewsWithOldSize(NSSize oldBoundsSize)
        {
            foreach (NSView view in _sub_views.winArray)
                view.resizeWithOldSuperviewSize(oldBoundsSize);
        }
        /// <summary>
        /// Splits the superview's size change evenly among the flexible parts named in the mask.
        /// Example: width goes from 100 to 160 with WidthSizable and MinXMargin set, so the divisor
        /// is 2 and the share is 30; the width grows by 30 and x moves by 30. Adding MaxXMargin
        /// makes the divisor 3, so the share is 20 and the unmoved right margin takes the rest. A
        /// mask equal to NSViewNotSizable changes nothing.
        /// </summary>
        public virtual void resizeWithOldSuperviewSize(NSSize oldSize)
        {
            int divisor = 0;
            NSSize superSize;
            NSRect rScanFrame = _frame;
            bool isNewOrigin = false;
            bool isNewSize = false;
            if (_autoresizingMask == Constants_NS.NSViewNotSizable)
                return;

            // The reference size is the superview's frame size, or else the parent control's
            // client size (the tab content rect for a TabControl), or else zero. By the time
            // setFrameSize calls this, the superview's frame already holds its new size.
            superSize = Methods_NS.NSMakeSize(0d, 0d);
            if (_super_view)
                superSize = _super_view.frame().size;
            else if (winControl.Parent != null)
            {
                if (winControl.Parent is TabControl)
                    superSize = NSTabView.GetContectRect((TabControl)winControl.Parent).size;
                else
                    superSize = winControl.Parent.ClientRectangle.Size;
            }

            if ((_autoresizingMask & Constants_NS.NSViewMinXMargin) != 0)
                divisor++;
            if ((_autoresizingMask & Constants_NS.NSViewWidthSizable) != 0)
                divisor++;
            if ((_autoresizingMask & Constants_NS.NSViewMaxXMargin) != 0)
                divisor++;

            if (divisor > 0)
            {
                float toAdjustWidthBy = superSize.width - oldSize.width;
                float autoSize = toAdjustWidthBy / divisor;
                if ((_autoresizingMask & Constants_NS.NSViewWidthSizable) != 0)
                {
                    rScanFrame.size.width += autoSize;
                    isNewSize = true;
                }
                if ((_autoresizingMask & Constants_NS.NSViewMinXMargin) != 0)
                {
                    rScanFrame.origin.x += autoSize;
                    isNewOrigin = true;
                }
            }

            divisor = 0;
            if ((_autoresizingMask & Constants_NS.NSViewHeightSizable) != 0)
                divisor++;
            if ((_autoresizingMask & Constants_NS.NSViewMaxYMargin) != 0)
                divisor++;
            if ((_autoresizingMask & Constants_NS.NSViewMinYMargin) != 0)
                divisor++;

            if (divisor > 0)
            {
                float toAdjustHeightBy = superSize.height - oldSize.height;
                float autoSize = toAdjustHeightBy / divisor;
                if ((_autoresizingMask & Constants_NS.NSViewHeightSizable) != 0)
                {
                    rScanFrame.size.height += autoSize;
                    isNewSize = true;
                }
                // Which vertical margin moves the origin depends on the superview's y direction.
                // In a flipped superview, y grows downward, so MaxYMargin shifts the origin; in
                // normal coordinates, MinYMargin does.
                if ((_autoresizingMask & (Constants_NS.NSViewMaxYMargin | Constants_NS.NSViewMinYMargin)) != 0)
                    if (_super_view && _super_view._rFlags.flipped_view) // Flipped coords
                    {
                        if ((_autoresizingMask & Constants_NS.NSViewMaxYMargin) != 0)
                        {
                            rScanFrame.origin.y += autoSize;
                            isNewOrigin = true;
                        }
                    }
                    else // Normal coords
                        if ((_autoresizingMask & Constants_NS.NSViewMinYMargin) != 0)
                        {
                            rScanFrame.origin.y += autoSize;
                            isNewOrigin = true;
                        }
            }
            // The result goes through setFrame, so this view's own subviews are resized in turn
            // and one frame-changed notification can be posted.
            setFrame(rScanFrame);
        }

        /// <summary>
        /// Sets only the back-link to parentView; the parent's subview list and control children
        /// are left unchanged.
        /// </summary>
        public NSView(Control control, NSWindow parentWindow, NSView parentView) : base(control)
        {
            _parentWindow = parentWindow;
            _super_view = parentView;
            Initialize();
        }
        public NSView(Control control, NSWindow parentWindow)
            : base(control)
        {
            _parentWindow = parentWindow;
            Initialize();
        }
        public NSView(Control control) : this(control, null) { }
        // Takes the frame from the wrapped control, in bottom-left coordinates within its parent.
        protected void Initialize()
        {
            _frame = winControl.Bounds;
            if (winControl.Parent != null)
                _frame = NSGraphicsContext.FlipY_Rect(winControl.Bounds, winControl.Parent.ClientSize);
        }

        // FRAME: This is the frame of the NSView, quite different than it's "bounds"
        public virtual void setFrame(NSRect frameRect)
        {
            // The size is set before the origin because setFrameOrigin reads bounds(), which is
            // derived from the frame size, as the height for its y flip. Both calls suppress their
            // own notification so that at most one is posted here.
            setFrameSize(frameRect.size, false);
            setFrameOrigin(frameRect.origin, false);
            if (_postsFrameChangedNotifications)
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSViewFrameDidChangeNotification, this);
        }
        public void setFrameOrigin(NSPoint point) { setFrameOrigin(point, true); }
        /// <summary>
        /// Stores the origin, then converts it to a control location. The rect is flipped within
        /// the parent's client size (zero if there is no parent), shifted against the superview's
        /// bounds origin (x subtracted, y added because the y axis is flipped), and truncated to
        /// whole pixels.
        /// </summary>
        protected virtual void setFrameOrigin(NSPoint point, bool withNotification)
        {
            _frame.origin = point;
            SizeF parentSize = new SizeF();
            if (winControl.Parent != null)
            {
                parentSize.Width = winControl.Parent.ClientSize.Width;
                parentSize.Height = winControl.Parent.ClientSize.Height;
            }
            RectangleF rectWithUnscaledCoords = new RectangleF();
            rectWithUnscaledCoords.X = point.x;
            rectWithUnscaledCoords.Y = point.y;
            rectWithUnscaledCoords.Height = this.bounds().size.height;
            rectWithUnscaledCoords.Width = this.bounds().size.width;
            rectWithUnscaledCoords = NSGraphicsContext.FlipY_Rect(rectWithUnscaledCoords, parentSize);
            if (_super_view != null)
            {
                rectWithUnscaledCoords.X -= _super_view.bounds().origin.x;
                rectWithUnscaledCoords.Y += _super_view.bounds().origin.y;
            }
            winControl.Location = new Point((int)rectWithUnscaledCoords.X, (int)rectWithUnscaledCoords.Y);
            if (withNotification && _postsFrameChangedNotifications)
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSViewFrameDidChangeNotification, this);
        }
        public virtual void setFrameSize(NSSize frameSize) { setFrameSize(frameSize, true); }
        /// <summary>
        /// Children are repositioned right after the size is stored, because their flipped y
        /// depends on this view's height. Subviews are autoresized with the old size only when any
        /// exist. The new control bounds come from
        /// NSGraphicsContext.Y_ChangeRectSizeAndShiftSoBottomLeftIsStatic applied to the current
        /// control bounds.
        /// </summary>
        private void setFrameSize(NSSize frameSize, bool withNotification)
        {
            NSSize oldSize = frame().size;
            _frame.size = frameSize;
            SetAllChildWinControlsProperPositions();
            NSRect oldRect = winControl.Bounds;
            NSRect newRect = oldRect;
            newRect.size = frameSize;
            NSRect adjustedBounds = NSGraphicsContext.Y_ChangeRectSizeAndShiftSoBottomLeftIsStatic(oldRect, newRect);
            if (_sub_views.count() > 0)
                resizeSubviewsWithOldSize(oldSize);

            if (!_skipSettingControlResize)
                winControl.Bounds = adjustedBounds;
            if (withNotification && _postsFrameChangedNotifications)
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSViewFrameDidChangeNotification, this);
        }
        
        /// <summary>
        /// Reading winGraphicsContext and winBitmap creates the back buffer if it is missing.
        /// Setting requiresFlushToScreen makes the next FlushBackbufferToView copy whatever was
        /// drawn.
        /// </summary>
        public void lockFocus()
        {
            NSGraphicsContext.currentContext().LockFocusOnATemporaryContext(this.winGraphicsContext, this.winBitmap);
            requiresFlushToScreen = true;
        }		
        public void unlockFocus()
        {
            NSGraphicsContext.currentContext().UnlockFocus();
        }
        
        public NSView initWithFrame()
        {
            return initWithFrame(frame());
        }
        /// <summary>
        /// Sets origin and then size, both without notifications.
        /// </summary>
        public virtual NSView initWithFrame(NSRect rect)
        {
            base.init();
            setFrameOrigin(rect.origin, false);
            setFrameSize(rect.size, false);            

            return this;
        }
        public virtual bool isFlipped() { return false; }
        public virtual NSPoint convertPoint_fromView(NSPoint aPoint, NSView aView)
        {
            return convertPoint(aView, aPoint, this);
        }
        public virtual NSSize convertSize_fromView(NSSize aSize, NSView aView) { return aSize; }
        public virtual NSSize convertSize_toView(NSSize aSize, NSView aView) { return aSize; }

        public virtual NSPoint convertPoint_toView(NSPoint aPoint, NSView aView)
        {
            return convertPoint(this, aPoint, aView);
        }

        public void scrollPoint(NSPoint aPoint) { } // Scrolls to make aPoint visible.
        /// <summary>
        /// Returns a rect in this view's own coordinates, cut to the superview's frame on the left
        /// and bottom (negative origin) and on the right and top. Example: x 30 and width 50 in a
        /// superview 60 wide gives 80 &gt; 60, so the width becomes 30. Without a superview, it
        /// returns the frame itself.
        /// </summary>
        public NSRect visibleRect()
        {
            if (_super_view != null)
            {
                NSRect visRect = new NSRect();
                if (frame().origin.x < 0)
                    visRect.origin.x = frame().origin.x * -1;
                if (frame().origin.y < 0)
                    visRect.origin.y = frame().origin.y * -1;

                if (frame().origin.x + frame().size.width > _super_view.frame().size.width)
                    visRect.size.width = _super_view.frame().size.width - frame().origin.x;
                else
                    visRect.size.width = frame().size.width;

                if (frame().origin.y + frame().size.height > _super_view.frame().size.height)
                    visRect.size.height = _super_view.frame().size.height - frame().origin.y;
                else
                    visRect.size.height = frame().size.height;

                return visRect;
            }
            else return frame();
        }

        private Point CalculateControlPositionRelativeToWindow(NSView view)
        {
            Point result = new Point();
            if (view != null && view.winControl != null)
                CalculateControlPositionRelativeToWindow_recursive(ref result, view.winControl);
            return result;
        }
        /// <summary>
        /// Adds up Bounds.X/Y of the control and of each ancestor below the enclosing Form, which
        /// gives the control's offset within the form's client area. Recursion stops at a Form or
        /// at a non-Control parent such as null.
        /// </summary>
        private void CalculateControlPositionRelativeToWindow_recursive(ref Point current, object container)
        {
            if (container is Control && !(container is Form))
            {
                Control control = (Control)container;
                CalculateControlPositionRelativeToWindow_recursive(ref current, control.Parent);
                current.X += control.Bounds.X;
                current.Y += control.Bounds.Y;
            }
        }
        // this scales the view based on the ratio of "bounds" to "frame". Source's origin is unscaled
        public NSRect bounds()
        {
            NSRect returnBounds = new NSRect();
            returnBounds.origin.x = _boundsRatio.origin.x; // this gets updated in setBoundsOrigin(NSPoint)
            returnBounds.origin.y = _boundsRatio.origin.y;
            
            returnBounds.size.width = frame().size.width * _boundsRatio.size.width;
            returnBounds.size.height = frame().size.height * _boundsRatio.size.height;
            return returnBounds;
        }
        /// <summary>
        /// The ratio is the requested size divided by the current frame size, so a frame with zero
        /// width or height gives a non-finite ratio.
        /// </summary>
        public void setBounds(NSRect rect)
        {
            setBoundsOrigin(rect.origin, false);
            _boundsRatio.size.width = rect.size.width / frame().size.width;
            _boundsRatio.size.height = rect.size.height / frame().size.height;
            if (_postsBoundsChangedNotifications)
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSViewBoundsDidChangeNotification, this);
        }
        public void setBoundsOrigin(NSPoint point) { setBoundsOrigin(point, true); }

        /// <summary>
        /// Places the child's control offset by this view's bounds origin. Example: bounds origin x
        /// 30 and child frame x 50 give a control X of 20. The y value is flipped against this
        /// view's frame size.
        /// </summary>
        private void SetChildWinControlProperPosition(NSView child)
        {
            NSPoint location = _boundsRatio.origin;
            child.winControl.Location = new Point((int)(-location.x) + (int)child.frame().origin.x, (int)NSGraphicsContext.FlipY_RectOrigin(-location.y + child.frame().origin.y, child.frame().size.height, frame().size));
        }
        private void SetAllChildWinControlsProperPositions()
        {
            if (_sub_views != null)
            {
                NSEnumerator e = _sub_views.objectEnumerator();
                NSView child;
                while ((child = (NSView)e.nextObject()) != null)
                {
                    SetChildWinControlProperPosition(child);
                }
            }
        }
        public void setBoundsOrigin(NSPoint point, bool withNotification)
        {
            _boundsRatio.origin.x = point.x;
            _boundsRatio.origin.y = point.y;
            SetAllChildWinControlsProperPositions();
            if (withNotification && _postsBoundsChangedNotifications)
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSViewBoundsDidChangeNotification, this);
        }
        public NSRect frame() { return _frame; }
        public NSView superView() { return _super_view; }
        /// <summary>
        /// Searches ancestors only, starting at the superview, and returns null when no
        /// NSScrollView is found.
        /// </summary>
        public NSScrollView enclosingScrollView()
        {
            NSView view = _super_view;
            while (view != null)
            {
                if (view.isKindOfClass(typeof(NSScrollView)))
                    break;
                view = view._super_view;
            }
            return (NSScrollView)view;
        }

        
        /// <summary>
        /// Only makes the control visible; it does not call drawRect.
        /// </summary>
        public void display() { if (winControl != null) winControl.Visible = true; }
        internal void setGraphicsContextFromPaintEvent(Graphics graphics)
        {
            _frontContextOfPaintEvent = graphics;
        }
        /// <summary>
        /// Bounds are read before the disposed check. A disposed control leaves every buffer null,
        /// so the getters that call this return null. Zero dimensions are raised to 1 because
        /// Bitmap needs positive sizes; for example, 0x40 becomes 1x40.
        /// </summary>
        private void GenerateNewGraphicsContext()
        {
            Rectangle bounds = winControl.Bounds;
            if (winControl.IsDisposed)
                return;
            _frontContextAlternate = winControl.CreateGraphics();

            if (bounds.Width == 0)
                bounds.Width = 1;
            if (bounds.Height == 0)
                bounds.Height = 1;
            _backBufferBitmap = new Bitmap(bounds.Width, bounds.Height);
            _backBufferContext = Graphics.FromImage(_backBufferBitmap);
        }
        internal bool requiresFlushToScreen
        {
            get { return _requiresFlushToScreen; }
            set { _requiresFlushToScreen = value; }
        }
        /// <summary>
        /// OpenGL views skip this copy. A GDI+ failure while drawing is written to the console and
        /// still counts as flushed. If no front Graphics or no bitmap exists, the flag stays set
        /// for a later flush.
        /// </summary>
        internal void FlushBackbufferToView() // "private" in that it shouldn't really be called directly; use NSGraphicsContext.flushWindow() instead
        {
            if (this is NSOpenGLView)
                return;

            if (requiresFlushToScreen)
            {
                Graphics graphics = _frontContextOfPaintEvent;
                if (graphics == null)
                    graphics = _frontContextAlternate;

                if (graphics != null && _backBufferBitmap != null)
                {
                    Rectangle rectToDrawBackBufferTo = new Rectangle(0, 0, _backBufferBitmap.Width, _backBufferBitmap.Height);
                    try
                    {
                        graphics.DrawImage(_backBufferBitmap, rectToDrawBackBufferTo, 0, 0, _backBufferBitmap.Width, _backBufferBitmap.Height, GraphicsUnit.Pixel);
                    }
                    catch (ExternalException ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    requiresFlushToScreen = false;
                }
            }
        }

        /// <summary>
        /// Renders the rect through CallDrawRect_private into the back buffer, then scales the
        /// current context's bitmap into the paper area inside the margins. Example: a portrait
        /// page of 850x1100 with margins of 100 gives dest (100, 100, 650, 900). Landscape swaps
        /// the paper's width and height and gives (100, 100, 900, 650). Only one page is ever
        /// reported.
        /// </summary>
        public virtual PrintResults PrintRect(NSRect rect, NSPrintInfo info, System.Drawing.Printing.PrintPageEventArgs e, Graphics g, int currentPrintPageNumber)
        {
            PrintResults results = new PrintResults();
            CallDrawRect_private(null, rect);
            Rectangle dest;
            System.Drawing.Printing.PageSettings sets = info.PageSettings;
            if (sets.Landscape) dest = new Rectangle(sets.Margins.Left, sets.Margins.Bottom, sets.PaperSize.Height - sets.Margins.Bottom - sets.Margins.Top, sets.PaperSize.Width - sets.Margins.Left - sets.Margins.Right);
            else dest = new Rectangle(sets.Margins.Left, sets.Margins.Top, sets.PaperSize.Width - sets.Margins.Left - sets.Margins.Right, sets.PaperSize.Height - sets.Margins.Bottom - sets.Margins.Top);
            g.DrawImage(NSGraphicsContext.currentContext().currentWinBitmap, dest, 0, 0, NSGraphicsContext.currentContext().currentWinBitmap.Width, NSGraphicsContext.currentContext().currentWinBitmap.Height, GraphicsUnit.Pixel);
            // Mono's printer keeps a link to the back buffer it drew, which crashes the program when the
            // buffer is freed before its Graphics (at a collection or exit); a flush cuts the link.
            winGraphicsContext.Flush();
            results.usesOwnbitmap = true;
            results.hasMorePages = false;
            return results;
        }

        /// <summary>
        /// Creates the back buffer on first access. Most drawing code reaches the buffer through
        /// this property.
        /// </summary>
        internal Graphics winGraphicsContext
        {
            get
            {
                if (_backBufferContext == null)
                    GenerateNewGraphicsContext();
                return _backBufferContext;
            }
        }
        //Kind of a hack to prevent NSOpenGLView from generating a ton of System.Drawing.Bitmaps accidentaly in setBounds.
        //NSOpenGLView overrides setBounds and checks against this to make sure it's not just an initial value of null or something.
        internal bool isWinGraphicsContextInitialized
        {
            get { return _backBufferContext != null; }
        }
        /// <summary>
        /// The setter replaces the bitmap and builds a fresh Graphics for it.
        /// </summary>
        internal Bitmap winBitmap
        {
            get
            {
                if (_backBufferContext == null)
                    GenerateNewGraphicsContext();
                return _backBufferBitmap;
            }
            set
            {
                _backBufferBitmap = value;
                _backBufferContext = Graphics.FromImage(_backBufferBitmap);
            }
        }
        // This is dependant upon whether we're in a paint event or not. Needed to handle the fact that .NET prefers us to use theirs.
        internal Graphics frontContext
        {
            get
            {
                if (_backBufferContext == null)
                    GenerateNewGraphicsContext();
                if (_frontContextOfPaintEvent != null)
                    return _frontContextOfPaintEvent;
                return _frontContextAlternate;
            }
        }
        public virtual void drawRect(NSRect rect) { }
        public NSWindow window() { return _parentWindow; }

        public bool needsDisplay() { return _needsDisplay; }
        /// <summary>
        /// True queues the view with the application for redraw; false only clears the flag.
        /// </summary>
        public virtual void setNeedsDisplay(bool flag) 
        {
            _needsDisplay = flag;
            if (flag) NSApplication.NSApp.invalidateView(this);
        }

        /// <summary>
        /// Each assignment of true adds another Paint handler to the control, and assigning false
        /// removes none.
        /// </summary>
        public virtual bool implementsDrawRect { get { return _implementsDrawRect; } set { _implementsDrawRect = value; if(value) winControl.Paint += new System.Windows.Forms.PaintEventHandler(winControl_Paint); } }

        //Coordinate-Space Conversions
        protected NSPoint convertPoint(NSView fromView, NSPoint aPoint, NSView toView)
        {
            Point relativeLocationTo;
            Point relativeLocationFrom;
            System.Drawing.PointF result = new System.Drawing.PointF();
            NSRect windowRect;
            if (toView != null)
                windowRect = toView.winControl.ClientRectangle;
            else
                windowRect = this.window()._window.ClientRectangle;

            NSRect fromRect;
            if (fromView != null)
                fromRect = fromView.winControl.ClientRectangle;
            else
                fromRect = this.window()._window.ClientRectangle;


            relativeLocationTo = CalculateControlPositionRelativeToWindow(toView);
            relativeLocationFrom = CalculateControlPositionRelativeToWindow(fromView);
            result.X = relativeLocationFrom.X - relativeLocationTo.X;
            result.Y = relativeLocationFrom.Y - relativeLocationTo.Y;
            result.X += aPoint.x;
            result.Y += NSGraphicsContext.FlipY(aPoint.y, fromRect.size);
            result.Y = NSGraphicsContext.FlipY(result.Y, windowRect.size);

            return result.ConvertWinPointToNSPoint();
        }
        public override void HandleFocusEnter()
        {
            if(_parentWindow != null)
                _parentWindow.makeFirstResponder(this);
            NSApplication.NSApp.SetCurrentView(this);
        }
        /// <summary>
        /// Only the origin is converted; width and height are copied unchanged.
        /// </summary>
        private NSRect convertRect(NSView fromView, NSRect aRect, NSView toView)
        {
            System.Drawing.RectangleF result = new System.Drawing.RectangleF();
            NSPoint convPoint = new NSPoint(aRect.origin.x, aRect.origin.y);
            convPoint = convertPoint(fromView, convPoint, toView);
            result.X = convPoint.x;
            result.Y = convPoint.y;
            result.Width = aRect.size.width;
            result.Height = aRect.size.height;
            return result.ConvertWinRectToNSRect();
        }

        public NSRect convertRect_fromView(NSRect aRect, NSView aView)
        {
            return convertRect(aView, aRect, this);
        }
        public NSRect convertRect_toView(NSRect aRect, NSView aView)
        {
            return convertRect(this, aRect, aView);
        }

        /// <summary>
        /// The rect is ignored; the whole view is marked for redisplay.
        /// </summary>
        public virtual void setNeedsDisplayInRect(NSRect invalidRect) { setNeedsDisplay(true); }

        /// <summary>
        /// The existing view is removed only if its control is a child of this control, but
        /// withView is added in every case.
        /// </summary>
        public virtual void replaceSubview(NSView existingView, NSView withView)
        {
            if (_winControl.Controls.Contains(existingView.winControl))
                this.removeSubview(existingView);
            addSubview(withView);
        }

        /// <summary>
        /// A request from the view that owns the current graphics context is always treated as
        /// immediate. Immediate requests start the timer at 60 ms, or cut a pending 500 ms wait
        /// down to 60 ms. Deferred requests start a 500 ms timer only when nothing is already
        /// waiting.
        /// </summary>
        private void StartDrawRectTimer(bool blnImmediate)
        {
            if (this == NSGraphicsContext.currentContext().view)
                blnImmediate = true;
            if (this._drawRectTimer == null)
            {
                this._drawRectTimer = new System.Windows.Forms.Timer();
                this._drawRectTimer.Tick += new System.EventHandler(_drawRectTimer_Tick);
            }

            if (blnImmediate == true)
            {
                if (!this._drawRectTimer.Enabled)
                {
                    this._waitingForDrawRectTimer = true;
                    this._drawRectTimer.Interval = 60;
                    this._drawRectTimer.Start();
                }
                else if (this._drawRectTimer.Interval == 500)
                {
                    this._waitingForDrawRectTimer = true;
                    this._drawRectTimer.Stop();
                    this._drawRectTimer.Interval = 60;
                    this._drawRectTimer.Start();
                }
            }
            else
            {
                if (this._waitingForDrawRectTimer == true)
                    return;
                if (!this._drawRectTimer.Enabled)
                {
                    this._waitingForDrawRectTimer = true;
                    this._drawRectTimer.Interval = 500;
                    this._drawRectTimer.Start();
                }
            }
        }
        public void TriggerImmediatePaint() // Force a repaint, even if this view is not the one with focus.
        {
            this._graphicsContextForDrawRectTimer = null;
            StartDrawRectTimer(true);
        }

        /// <summary>
        /// Hands the paint event to the application with the CallDrawRect: selector and the paint
        /// Graphics. isInPaintEvent stays true for the whole dispatch and is cleared on both the
        /// normal path and the exception path.
        /// </summary>
        private void winControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                NSApplication.NSApp.isInPaintEvent = true;
                NSApplication.NSApp.ProcessWindowsEvent(e, this, new SEL("CallDrawRect:"), new object[] { e.Graphics });
            }
            catch (Exception ex)
            {
                NSApplication.NSApp.isInPaintEvent = false;
                throw ex;
            }
            NSApplication.NSApp.isInPaintEvent = false;
        }
        /// <summary>
        /// Reentrant calls return right after making this view the current context, so a draw
        /// cannot nest inside itself. The earlier isInPaintEvent value is restored in finally. The
        /// rect defaults to the control's client rectangle.
        /// </summary>
        public void CallDrawRect_private(Graphics graphics, object optionalNSRect)
        {
            if (this._parentWindow != null && _parentWindow.isWindowClosed)
                return;

            NSGraphicsContext.setCurrentContext(this);
            
            if (_isInCallDrawRect == true) return;
            _isInCallDrawRect = true;

            bool oldPaintingStatus = NSApplication.NSApp.isInPaintEvent;
            NSApplication.NSApp.isInPaintEvent = true;
            try
            {
                NSRect rect = new NSRect(this.winControl.ClientRectangle);
                if(optionalNSRect != null)
                    rect = (NSRect)optionalNSRect;

                this.setGraphicsContextFromPaintEvent(graphics);
                if (this is NSOpenGLView)
                    ((NSOpenGLView)this).openGLContext().makeCurrentContext();
                else if(isWinGraphicsContextInitialized)
                    this.winGraphicsContext.Clear(System.Drawing.Color.Transparent);

                this.drawRect(rect);

                // flushWindow on the current context is how the back buffer reaches the screen;
                // FlushBackbufferToView is not called directly.
                NSGraphicsContext.currentContext().flushWindow();
                if (this is NSOpenGLView)
                    ((NSOpenGLView)this).update();

                this.setGraphicsContextFromPaintEvent(null);

                this.setNeedsDisplay(false);
                NSOpenGLContext.clearCurrentContext();
            }
            finally
            {
                _isInCallDrawRect = false;
                NSApplication.NSApp.isInPaintEvent = oldPaintingStatus;
            }
        }
        /// <summary>
        /// The Graphics argument is not used; the draw is deferred to the timer tick with no paint
        /// Graphics, so the flush uses the control's own CreateGraphics context.
        /// </summary>
        public void CallDrawRect(Graphics graphics) // Don't ever call this.
        {
            this._graphicsContextForDrawRectTimer = null;
            StartDrawRectTimer(false);
        }
        /// <summary>
        /// The timer is stopped only after drawing returns, so if drawRect throws, the timer keeps
        /// ticking. The waiting flag is cleared either way, so new requests are accepted again.
        /// </summary>
        private void _drawRectTimer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                this.CallDrawRect_private(this._graphicsContextForDrawRectTimer, null);
                this._drawRectTimer.Stop();
            }
            finally
            {
                this._waitingForDrawRectTimer = false;
            }
        }
    }
}

/*
 * Wraps a Windows Forms control and turns its input, focus, resize and drag events into
 * Cocoa-style events, each handed to NSApplication.NSApp.ProcessWindowsEvent along with the name
 * of a handler on this object, such as HandleKeyDown::, HandleMouseClick::: or mouseMoved:. Those
 * handlers reach the overridable methods: key events walk the application's current responder
 * chain, and mouse presses dispatch on the button to mouseDown:, rightMouseDown: or
 * otherMouseDown:. The default keyDown and keyUp pass events along the _nextResponder link.
 * Mouse-down keeps a click count that it shares, under a lock, with a pool-thread timer that
 * clears it. Mouse moves update the owning window's mouse location first, and drops are delivered
 * as concludeDragOperation: with a flipped location.
 */
using System; 
using System.Drawing; 
using System.Windows.Forms; 
using NextStep.Definitions; 
using NextStep; 

namespace NextStep
{
    public abstract class NSResponder : NSObject
    {
        protected string _debugName;
        protected NSMenu _menu;
        protected _rFlagsType f;
        protected Control _winControl;
        /// <summary>
        /// One-shot 500 ms timer, replaced on every mouse-down; when it fires,
        /// mouseClickTimerCallback sets _mouseClickCount to 0.
        /// </summary>
        private System.Threading.Timer _mouseClickTimer;
        /// <summary>
        /// Read when building both mouse-down and mouse-up events. If the button is held longer
        /// than 500 ms, the timer has already cleared it, so the mouse-up event carries 0.
        /// </summary>
        protected int _mouseClickCount;
        /// <summary>
        /// Link followed by the default keyDown and keyUp; a null value ends the forwarding.
        /// </summary>
        protected NSResponder _nextResponder;
        protected bool _allowsDrag; 
        protected bool _allowsDrop;
        /// <summary>
        /// Position and button of the previous mouse-down, compared against the next press to
        /// decide whether it continues a multi-click.
        /// </summary>
        private int last_Mouse_X;
        private int last_Mouse_Y;
        private MouseButtons last_Mouse_Button;
        /// <summary>
        /// Checked in HandleKeyDown and HandleKeyUp when the first matching object in the responder
        /// chain is an NSResponder.
        /// </summary>
        protected bool _handlesKeyboardEvents;
        public virtual bool HandlesKeyboardEvents
        {
            get { return _handlesKeyboardEvents; }
            set { _handlesKeyboardEvents = value; }
        }

        public virtual bool AllowsDrop { get { return _allowsDrop; } }
        public virtual bool AllowsDrag { get { return _allowsDrag; } }

        public void setNextResponder(NSResponder nextResponder){ _nextResponder = nextResponder;}
        public NSResponder nextResponder() { return _nextResponder; }

        public Control winControl
        {
            get { return _winControl; }
            // Swapping in a new control subscribes this object to that control's events; the drop
            // flag is not pushed to it here.
            set { _winControl = value; AddEventHandlers();  }
        }
        private void AddEventHandlers()
        {
            if (_winControl == null) return;
            _winControl.Click += new EventHandler(this._winControl_Click);
            _winControl.Disposed += new EventHandler(_winControl_Disposed);
            _winControl.DoubleClick += new EventHandler(this._winControl_DoubleClick);
            _winControl.Enter += new EventHandler(this._winControl_Enter);
            _winControl.GotFocus += new EventHandler(this._winControl_GotFocus);
            _winControl.KeyDown += new KeyEventHandler(this._winControl_KeyDown);
            _winControl.KeyPress += new KeyPressEventHandler(this._winControl_KeyPress);
            _winControl.KeyUp += new KeyEventHandler(this._winControl_KeyUp);
            _winControl.Leave += new EventHandler(this._winControl_Leave);
            _winControl.LostFocus += new EventHandler(this._winControl_LostFocus);
            _winControl.MouseDown += new MouseEventHandler(this._winControl_MouseDown);
            _winControl.MouseEnter += new EventHandler(this._winControl_MouseEnter);
            _winControl.MouseHover += new EventHandler(this._winControl_MouseHover);
            _winControl.MouseLeave += new EventHandler(this._winControl_MouseLeave);
            _winControl.MouseMove += new MouseEventHandler(this._winControl_MouseMove);
            _winControl.MouseUp += new MouseEventHandler(this._winControl_MouseUp);
            _winControl.MouseWheel += new MouseEventHandler(this._winControl_MouseWheel);
            _winControl.Resize += new EventHandler(this._winControl_Resize);
            _winControl.TextChanged += new EventHandler(this._winControl_TextChanged);
            _winControl.DragEnter += new DragEventHandler(_winControl_DragEnter);
            _winControl.DragOver += new DragEventHandler(_winControl_DragOver);
            _winControl.DragDrop += new DragEventHandler(_winControl_DragDrop);
        }
        /// <summary>
        /// Turns drop acceptance on, which also sets the control's AllowDrop. The parameterless
        /// constructor does not do this, so its panel starts with _allowsDrop false.
        /// </summary>
        public NSResponder(Control winControl)
        {
            _winControl = winControl;
            AddEventHandlers();
            SetAllowsDrop(true);
        }
        /// <summary>
        /// Keeps the flag and the control's AllowDrop in step. DragEnter, DragOver and DragDrop
        /// only act when AllowsDrop is true.
        /// </summary>
        public void SetAllowsDrop(bool value)
        {
            _allowsDrop = value;
            if (winControl != null)
                winControl.AllowDrop = value;
        }
        /// <summary>
        /// Only stores the flag, which AllowsDrag returns.
        /// </summary>
        public void SetAllowsDrag(bool value)
        {
            _allowsDrag = value;
        }
        /// <summary>
        /// Gives the responder a fresh Panel, so winControl is never null after construction
        /// through this path.
        /// </summary>
        public NSResponder()
        { 
            _winControl = CreatePanel(); 
            AddEventHandlers(); 
        }
        private static Panel CreatePanel()
        {
            return new Panel();
        }
        public virtual bool acceptsFirstResponder() { return false; }
        public virtual bool becomeFirstResponder() { return false; }
        public virtual bool resignFirstResponder() { return false; }


        public virtual bool performKeyEquivalent(NSEvent theEvent)
        {
            return false;
        }
        public virtual bool tryToPerform(SEL anAction, NSObject anObject) { return false; }
        public virtual bool performMnemonic(NSString aString) { return false; }
        public virtual void interpretKeyEvents(NSArray eventArray) { }
        public virtual void flushBufferedKeyEvents() { }
        public virtual void doCommandBySelector(SEL aSelector) { }
        public virtual void insertText(NSObject aString) { }
        public virtual void flagsChanged(NSEvent theEvent) { }
        public virtual void helpRequested(NSEvent theEvent) { }
        /// <summary>
        /// Default behaviour passes the event up the _nextResponder links until an override handles
        /// it or a link is null.
        /// </summary>
        public virtual void keyDown(NSEvent theEvent) 
        {
            if (_nextResponder != null)
                if (_nextResponder != null)
                    _nextResponder.keyDown(theEvent); 
        }
        public virtual void keyUp(NSEvent theEvent)
        {
            if (_nextResponder != null)
                if (_nextResponder != null)
                    _nextResponder.keyUp(theEvent);
        }
        public virtual void otherMouseDown(NSEvent theEvent) { }
        public virtual void otherMouseDragged(NSEvent theEvent) { }
        public virtual void otherMouseUp(NSEvent theEvent) { }
        public virtual void mouseDown(NSEvent theEvent) { }
        public virtual void mouseDragged(NSEvent theEvent) { }
        public virtual void mouseEntered(NSEvent theEvent) { }
        public virtual void mouseExited(NSEvent theEvent) { }
        public virtual void mouseMoved(NSEvent theEvent) { }
        public virtual void mouseUp(NSEvent theEvent) { }
        public virtual void noResponderFor(SEL eventSelector) { }
        public virtual void rightMouseDown(NSEvent theEvent) { }
        public virtual void rightMouseDragged(NSEvent theEvent) { }
        public virtual void rightMouseUp(NSEvent theEvent) { }
        public virtual void scrollWheel(NSEvent theEvent) { }
        public virtual NSObject validRequestorForSendType(NSString typeSent) { return null; }
        public virtual void encodeWithCoder(NSObject aCoder) { }
        public virtual NSObject initWithCoder(NSObject aDecoder) { return null; }
        public override void dealloc() { }
        public virtual NSMenu menu() { return _menu; }
        public virtual void setMenu(NSMenu aMenu) { _menu = aMenu; }
        public virtual NSObject interfaceStyle() { return null; }
        public virtual void setInterfaceStyle(NSObject aStyle) { }
        public virtual NSUndoManager undoManager() { return null; }
        public virtual bool shouldBeTreatedAsInkEvent(NSEvent theEvent) { return false; }

        #region NSResponder.WinControlEventHandling

        private void _winControl_Click(object sender, EventArgs e)
        {

        }
        private void _winControl_Disposed(object sender, EventArgs e)
        {
        
        }
        /// <summary>
        /// Focusing this control makes this view the application's current view. Objects that are
        /// not NSViews are ignored.
        /// </summary>
        private void _winControl_Enter(object sender, EventArgs e)
        {
            if(this is NSView)
                NSApplication.NSApp.SetCurrentView((NSView)this);

        }
        public virtual void HandleFocusEnter()
        {
        }
        public void HandleFocusLeave()
        {
        }
        private void _winControl_GotFocus(object sender, EventArgs e)
        {
        
        }
        private void _winControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.Enter)
                Console.WriteLine("13");
            NSEvent evt = new NSEvent(NSEventType.NSKeyDown, e, this);
            // The argument array matches HandleKeyDown's parameters, selector first and then the
            // event.
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("HandleKeyDown::"), new object[] { new SEL("keyDown:"), evt });
        }
        /// <summary>
        /// Only the first object in the current responder chain that responds to sel is considered,
        /// and the loop stops there. That object receives sel with the event unless it is an
        /// NSResponder whose HandlesKeyboardEvents is true, in which case nothing is sent.
        /// </summary>
        public void HandleKeyDown(SEL sel, NSEvent evt)
        {
            NSArray array = NSApplication.NSApp.GetCurrentReponderChain();
            foreach (NSObject o in array.winArray)
                if (o.respondsToSelector(sel))
                {
                    if (!(o is NSResponder && ((NSResponder)o).HandlesKeyboardEvents))
                        o.performSelector(sel, evt);
                    break;
                }
        }
        private void _winControl_KeyPress(object sender, KeyPressEventArgs e)
        {
        
        }
        private void _winControl_KeyUp(object sender, KeyEventArgs e)
        {

            NSEvent evt = new NSEvent(NSEventType.NSKeyUp, e, this);
            // Same routing as key-down, with keyUp: as the selector that HandleKeyUp looks for in
            // the chain.
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("HandleKeyUp::"), new object[] { new SEL("keyUp:"), evt });

        }
        /// <summary>
        /// Mirrors HandleKeyDown: the search stops at the first object that responds to sel, and it
        /// is skipped if it is an NSResponder with HandlesKeyboardEvents set.
        /// </summary>
        public void HandleKeyUp(SEL sel, NSEvent evt)
        {
            NSArray array = NSApplication.NSApp.GetCurrentReponderChain();
            foreach (NSObject o in array.winArray)
                if (o.respondsToSelector(sel))
                {
                    if (!(o is NSResponder && ((NSResponder)o).HandlesKeyboardEvents))
                        o.performSelector(sel, evt);
                    break;
                }
        }
        private void _winControl_Leave(object sender, EventArgs e)
        {
            
            // No NSEvent is built for focus loss; only the HandleFocusLeave selector is routed.
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleFocusLeave"), new object[] { });
        }
        private void _winControl_LostFocus(object sender, EventArgs e)
        {
        
        }
        private void _winControl_DoubleClick(object sender, EventArgs e)
        {
        
        }
        protected void _winControl_MouseDown(object sender, MouseEventArgs e)
        {
            // The timer's callback runs on a pool thread: it takes the same lock.
            lock (this)
            {
                // A press continues the click sequence only if it uses the same button and lands
                // strictly within 10 pixels on both axes. Example: a previous press at (100,100)
                // followed by a press at (105,96) increments the count, while a press at (110,100)
                // fails X < 110 and restarts at 1. After the timer has cleared the count to 0, a
                // nearby press increments it to 1.
                if (last_Mouse_Button == e.Button && e.X > last_Mouse_X - 10 && e.X < last_Mouse_X + 10 && e.Y > last_Mouse_Y - 10 && e.Y < last_Mouse_Y + 10)
                    _mouseClickCount++;
                else
                    _mouseClickCount = 1;
                last_Mouse_X = e.X;
                last_Mouse_Y = e.Y;
                last_Mouse_Button = e.Button;
                // The old timer is disposed before a new one starts, so each press restarts the
                // 500 ms window rather than adding another timer.
                if (this._mouseClickTimer != null)
                {
                    _mouseClickTimer.Dispose();
                    _mouseClickTimer = null;
                }
                _mouseClickTimer = new System.Threading.Timer(new System.Threading.TimerCallback(mouseClickTimerCallback), null, 500, System.Threading.Timeout.Infinite);
            }
            // The event type and the selector below are both chosen from the button, with Left,
            // then Right, then any other button, so they always agree.
            NSEvent evt = new NSEvent(e.Button == MouseButtons.Left ? NSEventType.NSLeftMouseDown : e.Button == MouseButtons.Right ? NSEventType.NSRightMouseDown : NSEventType.NSOtherMouseDown, e, this);
            evt.setClickCount(_mouseClickCount);

            string downSelectorText;
            if (e.Button == MouseButtons.Left) 
                downSelectorText = "mouseDown:";
            else if (e.Button == MouseButtons.Right) 
                downSelectorText = "rightMouseDown:"; 
            else   
                downSelectorText = "otherMouseDown:";

            SEL downSelector = new SEL(downSelectorText);
            // The view is made current before routing, so handlers reached through
            // ProcessWindowsEvent see the view that was pressed.
            if (this is NSView)
                NSApplication.NSApp.SetCurrentView((NSView)this);
            // The array order (event, selector, raw args) matches HandleMouseClick's parameters.
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("HandleMouseClick:::"), new object[] { evt, downSelector, e });
        }
        protected virtual void _winControl_MouseClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Invokes the button-specific selector chosen in _winControl_MouseDown (mouseDown:,
        /// rightMouseDown: or otherMouseDown:) on this object with the event.
        /// </summary>
        public virtual void HandleMouseClick(NSEvent evt, SEL subClassMethodToCall, EventArgs e)
        {
            if (evt.clickCount() > 1)
                Console.WriteLine("");
            this.call(subClassMethodToCall, evt);
        }
        private void _winControl_MouseUp(object sender, MouseEventArgs e)
        {
            NSEvent evt = new NSEvent(e.Button == MouseButtons.Left ? NSEventType.NSLeftMouseUp : e.Button == MouseButtons.Right ? NSEventType.NSRightMouseUp : NSEventType.NSOtherMouseUp, e, this);
            evt.setClickCount(_mouseClickCount);
            if (this is NSView)
                NSApplication.NSApp.SetCurrentView((NSView)this);
            // Unlike the other routes, this overload also receives the raw MouseEventArgs; the
            // array order matches HandleMouseUp's parameters.
            NSApplication.NSApp.ProcessWindowsEvent(evt, e, this, new SEL("HandleMouseUp::"), new object[] { e, evt });
        }
        /// <summary>
        /// Dispatches on the button, in the same Left, then Right, then other order used for
        /// mouse-down.
        /// </summary>
        public void HandleMouseUp(MouseEventArgs e, NSEvent evt)
        {
            if (e.Button == MouseButtons.Left) mouseUp(evt);
            else if (e.Button == MouseButtons.Right) rightMouseUp(evt);
            else otherMouseUp(evt);
        }
        /// <summary>
        /// Runs on a thread-pool thread. The null check under the lock skips the reset if a
        /// mouse-down has already replaced the timer.
        /// </summary>
        private void mouseClickTimerCallback(object obj)
        {
            lock (this)
            {
                if (this._mouseClickTimer != null)
                {
                    _mouseClickTimer.Dispose();
                    _mouseClickTimer = null;
                    _mouseClickCount = 0;
                }
            }
        }
        private void _winControl_MouseEnter(object sender, EventArgs e)
        {
            NSEvent evt = new NSEvent(NSEventType.NSMouseEntered, e, this);
            // The selector is the public mouseEntered: itself, so ProcessWindowsEvent is handed
            // the overridable method directly rather than a Handle wrapper.
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("mouseEntered:"), new object[] { evt });

        }
        private void _winControl_MouseHover(object sender, EventArgs e)
        {
        
        }
        private void _winControl_MouseLeave(object sender, EventArgs e)
        {
            NSEvent evt = new NSEvent(NSEventType.NSMouseExited, e, this);
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("mouseExited:"), new object[] { evt });
        }
        private int m_debugCount = 0;
        private void _winControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs before any branch, so the window's mouse location is updated for drags as well
            // as plain moves.
            RecordMousePosition(e);

            // The application's key state decides the kind of move. The left button is checked
            // first, so with both buttons down a left drag is reported.
            if (NSApplication.NSApp.currentKeyState.leftMouseIsDown)
            {
                m_debugCount++;
                NSEvent evt = new NSEvent(NSEventType.NSLeftMouseDragged, e, this);
                NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("mouseDragged:"), new object[] { evt });
            }
            else if (NSApplication.NSApp.currentKeyState.rightMouseIsDown)
            {
                NSEvent evt = new NSEvent(NSEventType.NSRightMouseDragged, e, this);
                NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("rightMouseDragged:"), new object[] { evt });
            }
            else
            {
                m_debugCount++;
                NSEvent evt = new NSEvent(NSEventType.NSMouseMoved, e, this);
                NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("mouseMoved:"), new object[] { evt });
            }
        }
        private void _winControl_MouseWheel(object sender, MouseEventArgs e)
        {
            NSEvent evt = new NSEvent(NSEventType.NSScrollWheel, e, this);
            NSApplication.NSApp.ProcessWindowsEvent(evt, this, new SEL("scrollWheel:"), new object[] { evt });
        }
        public virtual void HandleResizeEvent()
        { 
        }
        private void _winControl_Resize(object sender, EventArgs e)
        {
            // Like focus leave, a resize carries no NSEvent, only the HandleResizeEvent selector.
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleResizeEvent"), new object[] { });
        }
        private void _winControl_TextChanged(object sender, EventArgs e)
        {
        
        }

        #endregion

        /// <summary>
        /// For a view, Y is flipped against the control's client size and the point is passed
        /// through convertPoint_toView with a null target before the window stores it. A view with
        /// no window records nothing. A window stores the raw, unflipped client coordinates.
        /// </summary>
        private void RecordMousePosition(MouseEventArgs e)
        {
            NSWindow w = null;
            if (this is NSView)
            {
                NSView v = (NSView)this;
                w = v.window();
                NSPoint p = new NSPoint(e.X, NSGraphicsContext.FlipY(e.Y, v.winControl.ClientSize));
                NSPoint cp = v.convertPoint_toView(p, null);

                if (w != null)
                    w.SetMouseLocationOutsideOfEventStream(cp);

            }
            else if (this is NSWindow)
            {
                w = (NSWindow)this;
                w.SetMouseLocationOutsideOfEventStream(new NSPoint(e.X, e.Y));
            }
        }
 
        /// <summary>
        /// The Copy effect is offered only when drops are allowed; otherwise the effect is left as
        /// Windows Forms set it, on entry and again on every DragOver.
        /// </summary>
        private void _winControl_DragEnter(object sender, DragEventArgs e)
        {
            if (AllowsDrop)
                e.Effect = DragDropEffects.Copy;
        }

        private void _winControl_DragOver(object sender, DragEventArgs e)
        {
            if (AllowsDrop)
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Adds the Left and Top of this control and of every ancestor, including the outermost
        /// one. Example: a control at (5,10) inside a panel at (20,30) inside a form at (100,200)
        /// yields (125,240).
        /// </summary>
        public Point FindThisControlsWindowCoordinates()
        {
            Control c = winControl.Parent;
            int dx = winControl.Left;
            int dy = winControl.Top;
            for (; c!=null;c=c.Parent)
            {
                dx += c.Left;
                dy += c.Top;
            }
            return new Point(dx,dy);
        }
        private void _winControl_DragDrop(object sender, DragEventArgs e)
        {
            if (AllowsDrop)
            {
                SEL sel = new SEL("concludeDragOperation:");
                if (this is NSView)
                {
                    NSView v = (NSView)this;
                    // The drop point arrives in screen coordinates and is made client-relative
                    // here. It is then flipped against the view's frame size, not the client size
                    // used for mouse moves.
                    Point p = winControl.PointToClient(new Point(e.X, e.Y));
                    NSPoint dst = new NSPoint(p.X, NSGraphicsContext.FlipY(p.Y, v.frame().size));
                    // The view receives the shared drag pasteboard and the flipped location packed
                    // into an NSDraggingInfo.
                    NSPasteboard pasteBoard = NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard);
                    NSDraggingInfo info = new NSDraggingInfo();
                    info._draggingPasteboard = pasteBoard;
                    info._draggingLocation = dst;
                    // The drop flag is set only while concludeDragOperation: runs, so code reached
                    // from that handler can tell a drop is in progress. It is cleared as soon as
                    // the call returns.
                    NSApplication.NSApp.currentDnDState.drop = true;
                    if (this.respondsToSelector(sel))
                        this.performSelector(sel, info);
                    NSApplication.NSApp.currentDnDState.drop=false;
                    // Once the drop is handled, the view that received it becomes the
                    // application's current view.
                    NSApplication.NSApp.currentView=this as NSView;
                }
            }
        }
    }
}

/*
 * Wraps a Windows Forms Form as a NextStep-style window. The form is either built in
 * initWithContentRect as a borderless form holding a Panel content view, or supplied through the
 * INibCodeSheet constructor together with its controller. Both paths register the window with
 * NSApp. Form events lead to public Handle and RaiseNotification methods, some by way of
 * NSApp.ProcessWindowsEvent, and those methods post NSWindow notifications. Frames use a bottom-up
 * y axis that is flipped against the main screen's visible frame before reaching the form's
 * top-down bounds.
 */
namespace NextStep {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DesIntControlLibrary;
	using NextStep.Definitions;

	public partial class NSWindow : NSResponder {
		/// <summary>
		/// Views registered through addSubView. displayIfNeeded walks this list, not the form's
		/// controls.
		/// </summary>
		ArrayList _allSubViewsForThisWindow = new ArrayList();
		public ArrayList _toolbarButtons = new ArrayList();
		/// <summary>
		/// Bookkeeping only; adding a child window sets up no relationship between the forms.
		/// </summary>
		protected NSArray _childWindows = new NSArray();
		/// <summary>
		/// Backing form, read by nearly every member. The parameterless constructor leaves it null
		/// until initWithContentRect runs.
		/// </summary>
		public Form _window;
		private bool _windowIsClosed = false;
		private string _title;
		private string _frameUsingName;
		/// <summary>
		/// Cached visibility, set by show, close and the closing handler, and refreshed from the
		/// form by isVisible().
		/// </summary>
		private bool _isVisible;
		private bool _isOpaque = true;
		private NSWindowController _controller;
		private NSPoint _mouseLocationOutsideOfEventStream;
		private NSView _contentView;
		/// <summary>
		/// Result returned by showDialog: -1000 after closePermanently(true), -1001 after
		/// closePermanently(false), otherwise 0.
		/// </summary>
		public int _displayResult = 0;
		protected bool _isDocumentEdited = false;
		public bool isNibCodeSheetInitialized = false;
		/// <summary>
		/// While true, form resize events post no resize notification.
		/// </summary>
		protected bool _evadeWindowResize = false;
		private NSWindow _parentWindow;
		private NSColor _backColour;
		/// <summary>
		/// When set, the next activation applies the stored location and size once and then clears
		/// this flag.
		/// </summary>
		private bool _needToAutoSetLocation = false;
		private Point _autoLocationSetting;
		private Size _autoSizeSetting;
		private bool _hasWindowEverBeenShown = false;
		/// <summary>
		/// Gates the did-become-main and did-resign-main notifications.
		/// </summary>
		protected bool _canBeMainWindow = false;
		private NSView _currentView;

		public delegate void WindowLoadEventHandler(NSWindow sender);
		public event WindowLoadEventHandler windowLoad;
		public NSView currentView {
			get { return _currentView; }
			set { _currentView = value; }
		}
		public ArrayList toolbarButtons {
			get { return _toolbarButtons; }
		}
		public bool CanBeMainWindow {
			get { return _canBeMainWindow; }
			set { _canBeMainWindow = value; }
		}
		public void setToolbar (NSToolbar toolbar) { }
		public virtual void miniaturize (NSObject sender)
			{ _window.WindowState = FormWindowState.Minimized;}
		public virtual void deminiaturize (NSObject sender)
			{ _window.WindowState = FormWindowState.Normal;}
		/// <summary>
		/// Targets the application's main form when one exists, or its active MDI child if that
		/// form is an MDI container. Only without a main form is this window's own form minimized.
		/// </summary>
		public void performMiniaturize (NSObject sender)
			{Form minForm = winForm; if (NSApplication.NSApp.applicationMainForm != null) minForm = NSApplication.NSApp.applicationMainForm; if (minForm.IsMdiContainer && minForm.ActiveMdiChild != null) minForm = minForm.ActiveMdiChild;minForm.WindowState = FormWindowState.Minimized;}
		public override void HandleFocusEnter () { makeFirstResponder(this); }
		/// <summary>
		/// The responder is stored in NSApp's per-form info only when this form is registered. The
		/// window is made active in either case.
		/// </summary>
		public void makeFirstResponder (NSResponder responder) {
			if (NSApplication.NSApp.GetWindowInfoForWindowsForm(winForm) != null) NSApplication.NSApp.GetWindowInfoForWindowsForm(winForm).firstResponder = responder;
			NSApplication.NSApp.SetActiveWindow(this);
		}
		public NSResponder firstResponder () {
			if (NSApplication.NSApp.GetWindowInfoForWindowsForm(winForm) != null) return NSApplication.NSApp.GetWindowInfoForWindowsForm(winForm).firstResponder; else return null;
		}

		public void disableFlushWindow () { }
		public void enableFlushWindow () { }
		public void setHidesOnDeactivate (bool flag) { }
		public NSArray childWindows () { return _childWindows; }
		public NSToolbar toolbar () { return null; }
		public virtual void setTitle (NSString aString) {
			_title = aString;
			_window.Text = aString;
		}
		public virtual void center () { }
		NSText _sharedFieldEditor;
		/// <summary>
		/// A first responder backed by a TextBox is returned as the field editor, wrapped in a new
		/// NSText if needed. Otherwise a shared editor is created lazily when createFlag is true.
		/// With createFlag false and no editor yet, the result is null.
		/// </summary>
		public NSText fieldEditor (bool createFlag, NSObject anObject) {
			NSText retval = null;
			NSResponder first = firstResponder();
			if (first != null && first.winControl is TextBox) {
				if (first is NSText) retval = (NSText)first;
				else retval = new NSText(first.winControl, this);
			} else {
				if (createFlag) {
					if (_sharedFieldEditor == null) {
						_sharedFieldEditor = new NSText(new TextBox(), this);
					}
				}
				retval = _sharedFieldEditor;
			}
			return retval;
		}
		public virtual void setFrame (NSRect rect, bool displayFlag) {
			// The form needs its top edge, so origin.y plus height is flipped. For example,
			// origin.y 100 and height 300 pass 400 to FlipY.
			setFrameBounds(rect.origin.x, NSGraphicsContext.FlipY(rect.origin.y + rect.size.height, NSScreen.mainScreen().visibleFrame().size), rect.size.width, rect.size.height);
			if (displayFlag) displayIfNeeded();
		}

		/// <summary>
		/// The delegate hears windowDidUpdate: first, then the same notification is posted to the
		/// default center.
		/// </summary>
		public virtual void update () {
			if (_delegate != null) {
				NSNotification _nsNotification = new NSNotification(Constants_NS.NSWindowDidUpdateNotification, this, null);
				SEL sel;
				sel = new SEL("windowDidUpdate:");
				if (_delegate.respondsToSelector(sel)) _delegate.call(sel, _nsNotification);
			};

			NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidUpdateNotification, this);

		}


		/// <summary>
		/// close() only hides the form. The application's main window is sent back but stays shown.
		/// </summary>
		public void orderOut (NSObject sender) {
			winForm.SendToBack();

			// if the window is the NSApplication.NSApp.mainwindow, then don't close it
			if (NSApplication.NSApp.mainWindow.winControl != this.winControl)
				close();
		}
		public void setMovableByWindowBackground (bool flag) { }
		public void displayIfNeeded () {
			foreach (NSView nsv in _allSubViewsForThisWindow)
				nsv.displayIfNeeded();
		}
		/// <summary>
		/// Restores bounds saved by saveFrameUsingName as screen top-left values. A size of 10 or
		/// less on either side is ignored. Any exception, such as a missing key or a non-numeric
		/// value, leaves the window unchanged.
		/// </summary>
		public void setFrameUsingName (NSString name) {
			try {
			NSDictionary _nsDict = (NSDictionary)NSUserDefaults.standardUserDefaults().objectForKey(name);
			if (_nsDict != null) {
				int l = Convert.ToInt32((string)(NSString)_nsDict.objectForKey("left"));
				int t = Convert.ToInt32((string)(NSString)_nsDict.objectForKey("top"));
				int w = Convert.ToInt32((string)(NSString)_nsDict.objectForKey("width"));
				int h = Convert.ToInt32((string)(NSString)_nsDict.objectForKey("height"));
				
				if (w > 10 && h > 10) setFrameBounds(l,t,w,h);
			}
			} catch (Exception) {

			}
		}
		/// <summary>
		/// Chains the view's responder to this window so unhandled events reach it.
		/// </summary>
		public void addSubView (NSView view) {
			_allSubViewsForThisWindow.Add(view);
			view.setNextResponder(this);
		}
		/// <summary>
		/// Detaches the previous view's control and window first. A view backed by a Form is linked
		/// as content but never added to the form's controls.
		/// </summary>
		public void setContentView(NSView view) {
			if (_contentView != null) _window.Controls.Remove(_contentView.winControl);
			if (_contentView) _contentView._setWindow(null);
			_contentView = view;
			view._setWindow(this);
			view.setNextResponder(this);
			if (!(_contentView.winControl is Form)) _window.Controls.Add(_contentView.winControl);
		}
		private void SetFormAsTransparentIfNeeded() {
			if (_backColour.isClearColour && !_isOpaque) {
			}
		}
		/// <summary>
		/// A clear colour leaves the form's BackColor as it was.
		/// </summary>
		public void setBackgroundColor(NSColor color) {
			_backColour = color;
			if (color.isClearColour) SetFormAsTransparentIfNeeded();
			else _window.BackColor = color.winColour;
		}
		public void setOpaque (bool value) {
			_isOpaque = value;
			SetFormAsTransparentIfNeeded();
		}
		public void endEditingFor (NSObject anObject) { }
		public virtual void performClose (NSObject sender) { _window.Close (); }
		/// <summary>
		/// Attempts an autosave whenever the controller has a document. If the controller reports
		/// unsaved changes and the autosave succeeded, a Yes/No/Cancel prompt follows. Yes returns
		/// the result of the save, No clears the change count and closes, and Cancel keeps the
		/// window open. If the autosave failed, the change count is cleared,
		/// CustomNSWindowCloseNoLicenseNotification is posted and the window closes. Requires
		/// _controller.
		/// </summary>
		protected virtual bool windowShouldClose (NSObject sender) {
			bool needToSave = _controller._window_NeedToSave(this);
			bool saveSucceeded = false;
			NSDocument doc = _controller.document();
			if (doc != null) saveSucceeded = doc.writeWithBackupToFile(doc.fileName(), doc.fileType(), NSSaveOperationType.NSAutosaveOperation);
			if (needToSave) {
				if (saveSucceeded) {
					_window.BringToFront();
					if (_window.WindowState == FormWindowState.Minimized) _window.WindowState = FormWindowState.Normal;
					string bodyMessage = "Do you want to save the changes to \"" + _controller._window_DocumentDisplayName(this) + "\" ?";
					DialogResult answer = MessageBox.Show(bodyMessage, _controller._window_DocumentDisplayName(this), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.Yes) {
						bool temp = doc.win_saveDocument(sender);
						return temp;
					} else if (answer == DialogResult.No) {
						doc.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
						return true;
					}
					return false;
				} else {
					doc.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.CustomNSWindowCloseNoLicenseNotification, this);
					return true;
				}

			}
			return true;
		}
		/// <summary>
		/// Reads the form's Opacity, not the value passed to setOpaque.
		/// </summary>
		public virtual bool opaque () {
			if (_window.Opacity == 1.0) return true;
			else return false;
		}
		public virtual NSView contentView () { return _contentView; }
		public virtual ArrayList allSubViews {
			get { return _allSubViewsForThisWindow; }
		}
		/// <summary>
		/// aStyle, bufferingType and flag are not used. Manual start position keeps the placement
		/// from setFrame. The content panel sits at 0,0 with the rect's size and is anchored on all
		/// sides, so it follows later resizes.
		/// </summary>
		public virtual NSWindow initWithContentRect (NSRect contentRect, uint aStyle, NSBackingStoreType bufferingType, bool flag) {
			_window = new BlankForm();
			NSApplication.NSApp.RegisterWindow(this);
			_window.ShowInTaskbar = false;
			_window.FormBorderStyle = FormBorderStyle.None;

			Panel panelContentView = new Panel();
			NSView nsContentView = new NSView(panelContentView, this);
			_window.StartPosition = FormStartPosition.Manual;
			setFrame(contentRect, false);
			NSRect _frameRect = new NSRect(0,0,contentRect.size.width,contentRect.size.height);
			setContentView(nsContentView);
			nsContentView.setFrame(_frameRect);
			nsContentView.winControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			nsContentView.winControl.Visible = true;
			addEventHandlers();
			setContentView(nsContentView);
			return this;
		}

		// The title shows the edited state with a trailing " *".
		public virtual void setDocumentEdited (bool flag) {
			// The trailing " *" is stripped only if the window was already marked edited, so a
			// title that merely ends in " *" keeps it. For example, "Doc *" with flag false
			// becomes "Doc".
			string text = _isDocumentEdited && _window.Text.EndsWith(" *") ? _window.Text.Remove(_window.Text.Length - 2) : _window.Text;
			_isDocumentEdited = flag;
			_window.Text = flag ? text + " *" : text;
		}
		/// <summary>
		/// point.y is the top edge in bottom-up coordinates. The current width and height are kept.
		/// </summary>
		public virtual void setFrameTopLeftPoint (NSPoint point) { setFrameBounds(point.x, NSGraphicsContext.FlipY(point.y, NSScreen.mainScreen().visibleFrame().size), frame().size.width, frame().size.height); }
		// Places the window by its top-left corner in screen coordinates, as the form itself does.
		public virtual void setFrameBounds (float left, float top, float width, float height) {
			_window.SetBounds((int)left, (int)top, (int)width, (int)height);
		}
		public virtual void saveFrameUsingName (NSString autoSaveName) {
			NSDictionary _nsDict = new NSDictionary();
			// Stores the form's unflipped top-left position and size as strings, the form read
			// back by setFrameUsingName.
			_nsDict.initWithObjectsAndKeys((NSString)_window.Top.ToString(), "top", (NSString)_window.Left.ToString(), "left", (NSString)_window.Width.ToString(),"width",(NSString)_window.Height.ToString(),"height");
			NSUserDefaults.standardUserDefaults().setObject(_nsDict, autoSaveName);
		}
		public virtual void setAcceptsMouseMovedEvents (bool flag) { }


		public virtual NSPoint mouseLocationOutsideOfEventStream () { return _mouseLocationOutsideOfEventStream; }
		internal void SetMouseLocationOutsideOfEventStream (NSPoint point) { _mouseLocationOutsideOfEventStream = point; }
		public virtual void cacheImageInRect (NSRect aRect) {
			// Converts the rect from window coordinates into the current graphics context view
			// before caching.
			NSRect rect = NSGraphicsContext.currentContext().view.convertRect_fromView(aRect, null);
			NSGraphicsContext.currentContext().cacheImageInRect(rect);
		}
		public virtual void restoreCachedImage () { NSGraphicsContext.currentContext().restoreCachedImage(); }
		/// <summary>
		/// The ordering mode is not used.
		/// </summary>
		public virtual void addChildWindow (NSWindow window, NSWindowOrderingMode mode) { _childWindows.addObject(window); }
		public virtual void removeChildWindow (NSWindow window) { _childWindows.removeObject(window); }
		public virtual void discardCachedImage () { NSGraphicsContext.currentContext().discardCachedImage(); }
		public virtual void flushWindow () { NSGraphicsContext.currentContext().flushWindow(); }
		/// <summary>
		/// Compares against NSApp's main form, not NSApp's mainWindow.
		/// </summary>
		public virtual bool isMainWindow () {
			if (NSApplication.NSApp.applicationMainForm == _window) return true;
			else return false;
		}
		public virtual void makeMainWindow () {
		}

        public virtual NSWindowController windowController()
        {
            return _controller;
        }

		public virtual NSEvent nextEventMatchingMask (uint mask) { return NSApplication.NSApp.nextEventMatchingMask((int)mask, NSDate.distantFuture(), Constants_NS.NSEventTrackingRunLoopMode, true); }
		public virtual NSEvent nextEventMatchingMask (uint mask, NSDate expiration, NSString mode, bool flag) { return NSApplication.NSApp.nextEventMatchingMask((int)mask, expiration, mode, flag); }


		/// <summary>
		/// y is first flipped within the form's bounds, then the point is mapped to the screen. The
		/// non-client height is subtracted so the result is relative to the client area; a form 500
		/// high with a 470 client area loses 30. Finally y is flipped back against the screen.
		/// </summary>
		public virtual NSPoint convertBaseToScreen (NSPoint point) {
			float flippedY = NSGraphicsContext.FlipY(point.y, _window.Bounds.Size);
			Point pt = new Point((int)point.x, (int)flippedY);
			pt = _window.PointToScreen(pt);
			pt.Y -= _window.Bounds.Height - _window.ClientRectangle.Height;
			pt.Y = (int)NSGraphicsContext.FlipY(pt.Y, NSScreen.mainScreen().visibleFrame().size);
			return (NSPoint)pt;
		}

		/// <summary>
		/// point is the bottom-left corner, so the form's height is needed to find its Top.
		/// </summary>
		public virtual void setFrameOrigin (NSPoint point) {
			_window.Left = (int)point.x;
			_window.Top = (int)NSGraphicsContext.FlipY_RectOrigin(point.y, _window.Height, NSScreen.mainScreen().visibleFrame().size);
		}
		/// <summary>
		/// Only hides the form, so it can be shown again. closePermanently actually closes it.
		/// </summary>
		public virtual void close () {
			_isVisible = false;
			_window.Hide();
		}
		public void closePermanently (bool okPressed) {
			if (okPressed)
				_displayResult = -1000;
			else
				_displayResult = -1001;
			_isVisible = false;
			_window.Close();
		}
		/// <summary>
		/// Returns the form's bounds flipped into bottom-up screen coordinates.
		/// </summary>
		public virtual NSRect frame () {
			NSRect rect = _window.Bounds;
			rect = NSGraphicsContext.FlipY_Rect(rect, NSScreen.mainScreen().visibleFrame().size);
			return rect;
		}
		public NSWindow () { }
		private void addEventHandlers () {
			_window.Activated += new EventHandler(_window_Activated);
			_window.Resize += new EventHandler(_window_Resize);
			_window.Closed += new EventHandler(_window_Closed);
			_window.Deactivate += new EventHandler(_window_Leave);
		}
		/// <summary>
		/// Only windows built here get a Closing handler. The application's main form gets the
		/// terminate handler, which asks the application whether it may quit, and every other form
		/// gets the save-aware closing handler.
		/// </summary>
		public NSWindow (INibCodeSheet window, NSWindowController controller) {
			_controller = controller;
			if (!(window is Form)) throw new Exception("Only System.Windows.forms.Form objects are allowed to implement the INibCode interface");
			_window = (Form)window;
			addEventHandlers();
			if (_window == NSApplication.NSApp.applicationMainForm) _window.Closing += new CancelEventHandler(_window_Terminate);
			else _window.Closing += new CancelEventHandler(_window_Closing);
			NSApplication.NSApp.RegisterWindow(this);
		}
		public override void setDelegate (NSObject anObject) { base.setDelegate(anObject); }
		/// <summary>
		/// Refreshes the cached flag from the form on each call.
		/// </summary>
		public virtual bool isVisible () {
			_isVisible = winForm.Visible;
			return _isVisible;
		}
		public virtual bool isMinimized () { return winForm.WindowState == FormWindowState.Minimized; }
		public virtual bool isMaximized () { return winForm.WindowState == FormWindowState.Maximized;}
		public virtual void Maximize () { winForm.WindowState = FormWindowState.Maximized;}
		public virtual void orderFront (NSObject sender) {
            if (_window != null) _window.BringToFront();
		}
        public virtual void makeKeyAndOrderFront(object someValue)
        {
            _window.Show();
            _window.BringToFront();
        }
		public string winTitle {
			set {
				_title = value;
				setCaption();
			}
		}
		/// <summary>
		/// Builds the caption as the title, then " - " and the frame name when one is set, then "
		/// *" when the document is edited.
		/// </summary>
		private void setCaption() {
			if (_title == null) _title = "";
			if (_frameUsingName == null) _window.Text = _title;
			else _window.Text = _title + " - " + _frameUsingName;
			if (_isDocumentEdited) _window.Text += " *";
		}
		public virtual string frameUsingName {
			set {
				_frameUsingName = value;
				setCaption();
			}
		}
		public virtual void show () {
			_window.Show();
			_isVisible = true;
		}
		/// <summary>
		/// Returns 0 unless closePermanently set a result while the dialog was shown.
		/// </summary>
		public virtual int showDialog () {
			((INibCode)_window).DisplayModal();
			return _displayResult;
		}
		public virtual void display () { show(); }
		/// <summary>
		/// Disposes the form when this wrapper is finalized.
		/// </summary>
		~NSWindow ()
			{ if (_window != null) _window.Dispose(); }
		/// <summary>
		/// A close already cancelled elsewhere is left alone. Otherwise the close is cancelled when
		/// NSApp refuses to terminate.
		/// </summary>
		public void _window_Terminate (object sender, System.ComponentModel.CancelEventArgs e) {
			if (!e.Cancel)
				if (!NSApplication.NSApp.win_terminate(this)) e.Cancel = true;
		}
		/// <summary>
		/// Always-alive forms are hidden instead of closed, and will-close is posted only if they
		/// were visible. For other forms, a delegate that answers windowShouldClose: overrides the
		/// built-in save check. An accepted close posts will-close and clears the undo/redo title.
		/// </summary>
		public void _window_Closing (object sender, System.ComponentModel.CancelEventArgs e) {
			bool shouldClose = true;
			bool shouldCloseSent = false;

			if (((INibCodeSheet)_window).formInfo.IsAlwaysAlive) {
				e.Cancel = true;
				_window.Hide();
				if (_isVisible)
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowWillCloseNotification, this);
				_isVisible = false;
			} else {
				if (_delegate != null && _delegate.respondsToSelector(new SEL("windowShouldClose:"))) {
					shouldCloseSent = true;
					shouldClose = (bool)_delegate.call(new SEL("windowShouldClose:"), this);
				}
				if (!shouldCloseSent) shouldClose = windowShouldClose(this);
				if (shouldClose) {
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowWillCloseNotification, this);
					NSApplication.NSApp.ChangeUndoRedoTitle(null);
				} else e.Cancel = true;
			}
		}
		public void SetWindowIsActive () {
			NSApplication.NSApp.SetActiveWindow(this);
			NSApplication.NSApp.SetCurrentView(currentView);
			// Dispatched by selector name, so RaiseNotificationWindowDidBecomeMain must keep its
			// name.
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("RaiseNotificationWindowDidBecomeMain"));
		}

		/// <summary>
		/// Applies a pending location and size once, before the window is marked active.
		/// </summary>
		private void _window_Activated (object sender, EventArgs e) {
			if (_needToAutoSetLocation) {
				_window.Location = _autoLocationSetting;
				_window.Size = _autoSizeSetting;
				_needToAutoSetLocation = false;
			}
			_hasWindowEverBeenShown = true;
			SetWindowIsActive();
		}

		public void RaiseNotificationWindowDidBecomeMain () {
			if (_canBeMainWindow) NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidBecomeMainNotification, this);
		}

		private void _window_GotFocus (object sender, EventArgs e) {SetWindowIsActive();}

		private void _window_Deactivate (object sender, EventArgs e) {
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("RaiseNotificationWindowDidResignMain"));
		}

		/// <summary>
		/// Hidden windows and windows that cannot be main post nothing.
		/// </summary>
		public void RaiseNotificationWindowDidResignMain () {
			if (_isVisible && _canBeMainWindow)
			    NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidResignMainNotification, this);
		}

		/// <summary>
		/// Attached to the form's Deactivate event and posts directly, without going through
		/// ProcessWindowsEvent.
		/// </summary>
		public void _window_Leave (object sender, EventArgs e) { RaiseNotificationWindowDidResignMain(); }

		private void _window_Resize (object sender, EventArgs e) {
			if (_evadeWindowResize) return;
			// Dispatched by name to HandleWindowResize.
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleWindowResize"));
		}

		public void HandleWindowResize () {NSNotificationCenter.defaultCenter().postNotificationName( Constants_NS.NSWindowDidResizeNotification, this);}
		
		// Events
		public virtual void windowDidLoad () { }
		private void _window_Load (object sender, EventArgs e) {
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleWindowLoad"));
		}
		/// <summary>
		/// Calls the overridable hook, then the windowLoad event, then posts
		/// NSWindowDidEndSheetNotification.
		/// </summary>
		private void HandleWindowLoad () {
			windowDidLoad();
			if (windowLoad != null) windowLoad(this);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidEndSheetNotification, this);
		}
		private void _window_Paint (object sender, PaintEventArgs e) {
		}
		public virtual Form winForm { get {return _window;} }
		/// <summary>
		/// Fixed 100 by 100, whatever the form's own minimum.
		/// </summary>
		public virtual NSSize minSize () { return new NSSize(new SizeF(100,100)); }
		/// <summary>
		/// Tells the controller and removes this window from NSApp's window list, so closed forms
		/// are not left registered.
		/// </summary>
		private void _window_Closed (object sender, EventArgs e) {
			_windowIsClosed = true;
			// Added these to fix a problem whereby the items are still in the aplication windows list
			// even after the form closes.
			if (_controller != null) _controller._window_Closed(this);
			NSApplication.NSApp.windows().winArray.Remove(this);
		}
		public bool isWindowClosed {
			get { return _windowIsClosed; }
		}
		// Actions from zooming window button event
		public virtual IBAction performZoom (NSObject sender) {
			Form zoomForm = winForm;
			if (NSApplication.NSApp.applicationMainForm != null) zoomForm = NSApplication.NSApp.applicationMainForm;
			if (zoomForm.IsMdiContainer && zoomForm.ActiveMdiChild != null) zoomForm = zoomForm.ActiveMdiChild;
			if (zoomForm.WindowState == FormWindowState.Maximized) zoomForm.WindowState = FormWindowState.Normal; else zoomForm.WindowState = FormWindowState.Maximized;
			return null;
		}
	}
}

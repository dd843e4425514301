using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Collections;
using System.Security.Cryptography;
using System.Drawing;


using NextStep.Definitions;


namespace NextStep
{
    /// <summary>
    /// NextStep compatible Application Class.
    /// Divergence from OpenStep: Is not an object. Most Application functionality is
    /// reimplemented in C# conventions.
    /// 
    /// RunLoop of application will use the windows message pump and cycle the stack of
    /// undo groups for each loop iteration.
    /// 
    /// This application handles drag out with a call to nextEventMatchingMask to start
    /// drag. The type of mask used by the drag is in the DnDState object in the NSApplication
    /// class. This is also fed from the window pump in the main run loop.
    /// Use the following to process a new drag. This is from NSCell.  Also requred is to set
    /// the icon image for the event to also be displayed while dragging. 
    /// 
    ///     NSApp.currentDnDState.reset();
    ///     NSApp.currentDnDState.type = DnDState.States.DND_DRAGTYPE_FILE;
    ///     NSApp.currentDnDState.icon = DnDNSImage;
    ///     NSApp.currentDnDState.handler = new NSFileDropped().pasteboard_filedropped_string;
    ///     NSClipBoard.getPasteboardByHandlingDnD((NSString) dndRepresentedObject, view_, cellEvent, 
    ///         NSImage.imageUnfilledFileIcon(), (NSString) dndRepresentedObject, null);
    ///     if (mouseReleased) { return false }
    ///    (loop) NSApp.nextEventMatchingMask(0, new NSDate(), NSEvent.mask_anyEvent(), true);
    /// 
    /// Currently this class is not thread safe.
    /// </summary>
    public class NSApplication : NSResponder
    {

        #region Static Elements

        /// <summary>
        /// Constant for the GetWindow extension of Windows.
        /// </summary>
        public const int GW_HWNDFIRST = 0;

        /// <summary>
        /// Constant for the GetWindow extension of Windows.
        /// </summary>
        public const int GW_HWNDNEXT = 2;


        /// <summary>
        /// Call Win API method for dealing with z-order of windows.  This is the only method needed from this API.
        /// </summary>
        /// <param name="hwnd">Handle of window to compare z-order against.</param>
        /// <param name="wFlag">GW_HWNDNEXT or GW_HWNDFIRST</param>
        /// <returns>Window handle pointer.</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError=true)]
        public static extern IntPtr GetWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.U4)] int wFlag);

        #endregion

        #region Data Members

        private ArrayList _NSWindows = new ArrayList();
        private Hashtable _NSWindowInfoObjects = new Hashtable();
        private ArrayList _undoManagerList = new ArrayList();
        private Stack eventStack = new Stack();
        private ArrayList _windowsNeedingRepaint = new ArrayList();

        private NSMenuItem _menuUndo = null;
        private NSMenuItem _menuRedo = null;

        private DnDState _currentDnDState = null;

        private NextStep.Definitions.INibFactory _factory;
        
        /// <summary>
        /// This is the windows Form object for the applications main form.  This is not an NSObject.
        /// </summary>
        private Form _mainApplicationForm;
        /// <summary>
        /// NSWindow that wraps the applications main form.
        /// </summary>
        private NSWindow _mainApplicationNSWindow;

        private bool _interceptReponderEvents;
        private bool _interceptedResponderEventFound;
        private NSEvent _interceptedResponderEvent;
        private int _interceptResponderEventMask;
        private bool _interceptReponderDequeueEvent;
        private NSWindow _currentWindow;

        private NSEvent _currentEvent;

        private bool _isAltKeyDown;
        private bool _isControlKeyDown;
        private bool _isShiftKeyDown;
        private bool _lastKeyDown;

        private MainMessageFilter _mainMessageFilter;

        private int _lastDialogResult;
        private bool _terminating;

        private NSDocument _currentlyActiveDocument;

        private NSView _currentView;
        private NSView _currentDocumentView = null;
        private bool _triggerViewChangeEvent;

        private Hashtable _runLoopCallbackMethods = new Hashtable();

        private class RunLoopCallbackWrapper
        {
            public RunLoopCallback method;
            public Object contextInfo;
        }

        #endregion

        #region Initialization

        protected NSApplication()
            : base()
        {
            _mainMessageFilter = new MainMessageFilter();
            Application.AddMessageFilter(_mainMessageFilter);
        }

        /// <summary>
        /// Singleton instance of the NSApplication.
        /// </summary>
        public static NSApplication NSApp = new NSApplication();

        #endregion
       
        #region Methods

        /// <summary>
        /// Method that returns the current event.
        /// </summary>
        /// <returns>Current NSEvent.</returns>
        public NSEvent currentEvent()
        {
            return _currentEvent;
        }

        public int runModalForWindow(NSWindow window)
        {
            window .showDialog();
            return _lastDialogResult;
        }


        public delegate void ControlGotFocusEventHandler (NSObject sender);
        private ControlGotFocusEventHandler _controlGotFocus;


        public event ControlGotFocusEventHandler controlGotFocus
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                 _controlGotFocus += value; 
            }
            [MethodImpl(MethodImplOptions.Synchronized)] 
            remove
            { 
                _controlGotFocus -= value;
            }
        }

        public void RegisterMethodForCallbackAfterRunloop(RunLoopCallback method, object contextInfo)
        {
            if (!_runLoopCallbackMethods.Contains(method))
            {
                RunLoopCallbackWrapper wrapper = new RunLoopCallbackWrapper();
                wrapper.method = method;
                wrapper.contextInfo = contextInfo;

                _runLoopCallbackMethods.Add(method, wrapper);
            }
        }

        public DnDState currentDnDState
        {
            get
            {
                if (_currentDnDState == null)
                    _currentDnDState = new DnDState();
                return _currentDnDState;
            }
        }

        public NSWindow mainWindow
        {
            get { return _mainApplicationNSWindow; }
        }

        /// <summary>
        /// Sets the view that currently has focus and flags the toolbar items for validation.
        /// </summary>
        /// <param name="view">View that received focus.</param>
        public void SetCurrentView(NSView view)
        {
            _triggerViewChangeEvent = true;
            if (_currentView == view)
                return;
            _currentView = view;
            if ((bool)view && view.window() != null)
                view.window().currentView = view;
            _needToValidateToolbarItems = true;
        }

        public NSView currentDocumentView
        {
            get { return _currentDocumentView; }
            set
            {
                _currentDocumentView = value;
                if ((bool)_currentDocumentView)
                    Console.WriteLine("doc view: " + _currentDocumentView.GetType().Name.ToString());
            }
        }

        public NSView currentView
        {
            get { return _currentView; }
            set { SetCurrentView(value); }
        }


        public void ProcessWindowsEvent(object callBackObject, SEL callBackMethod, params object[] callBackMethodParams)
        {
            ProcessWindowsEvent(null,null,callBackObject,callBackMethod,callBackMethodParams);
        }


        public void ProcessWindowsEvent(EventArgs e, object callBackObject, SEL callBackMethod, params object[] callBackMethodParams)
        {
            ProcessWindowsEvent(null, e, callBackObject, callBackMethod, callBackMethodParams);
        }


        private void RunLoop(NSEvent nsEvent, EventArgs e, object callBackObject, SEL callBackMethod, params object[] callBackMethodParams)
        {
            try
            {
                eventStack.Push(_currentEvent); // this leaf RunLoop stack
                if (nsEvent == null)
                    nsEvent = new NSEvent(NSEventType.NSMouseExited, e, null);
                
                _currentEvent = nsEvent;

                StartUndoManagerLoop();

                // This is intercepted by "nextEventMatchingMask".
                if (!CheckIfEventIntercepted(nsEvent))
                {
                    if (callBackMethod != null && callBackObject != null)
                        callBackMethod.performSelectorWithParams(callBackObject, callBackMethodParams);
                }

                if (_triggerViewChangeEvent)
                {
                    if (_controlGotFocus != null) _controlGotFocus(_currentView);
                    _triggerViewChangeEvent = false;
                }

                if (eventStack.Count == 1)  // only after loop for all windows
                {
                    foreach (RunLoopCallbackWrapper wrapper in _runLoopCallbackMethods.Values)
                    {
                        wrapper.method(wrapper.contextInfo);
                    }
                    _runLoopCallbackMethods.Clear();
                }



                if (e is PaintEventArgs)
                {
                    if (callBackObject is NSView)
                    {
                        if (!_windowsNeedingRepaint.Contains(callBackObject))
                            _windowsNeedingRepaint.Add(callBackObject);
                    }
                }

          

                if (_windowsNeedingRepaint.Count > 0 && !_mainFormStillLoading)
                {
                    //we want to create a list of views per window
                    ArrayList localWindowRefresh = new ArrayList(_windowsNeedingRepaint);
                    ArrayList windowsToCheckVisibility = new ArrayList();
                    foreach (NSView view in localWindowRefresh)
                    {
                        // default unvisible view to not repaint not test for visibility
                        if (view.winControl.Visible && view.window().isVisible() && 
                            !windowsToCheckVisibility.Contains(view.window()))
                        {
                            windowsToCheckVisibility.Add(view.window());
                        }
                    }
                    // We need to cull windows that are not actually being shown 
                    // in the windows pack. (n.b. all shown windows are on the visible frame!)
                    windowsToCheckVisibility = CalculateWhichWindowsAreVisible(windowsToCheckVisibility);
                    foreach(NSView view in localWindowRefresh)
                    {
                        if (view.winControl.Visible && 
                            windowsToCheckVisibility.Contains(view.window()))
                        {
                            view.TriggerImmediatePaint();    
                        }
                    }
                    
                } //needToDraw


                if (_needToValidateToolbarItems && !_interceptReponderEvents)
                {
                    if (this.currentView != null)
                        this.currentView.HandleFocusEnter();
                    ValidateToolbarItems();
                    _needToValidateToolbarItems = false;
                }


            }
            catch (NSException exc)
            {
                if (Methods_NS.uncaughtExceptionHandler() != null)
                    Methods_NS.TriggerUncaughtExceptionHandler(exc);
                else
                    throw exc;
            }
            finally
            {
                EndUndoManagerLoop();
                
                if (eventStack.Count > 0)
                    _currentEvent = (NSEvent)eventStack.Pop(); // done with this leaf RunLoop
                else
                    _currentEvent = null;
                
                _windowsNeedingRepaint.Clear();
            }
        } //RunLoop
                   

        private bool _needToValidateToolbarItems = false;

        public bool needToValidateToolbarItems
        {
            get { return _needToValidateToolbarItems; }
            set { _needToValidateToolbarItems = value; }
        }
        
        private ArrayList CalculateWhichWindowsAreVisible(ArrayList windows)
        {
            // Quickly resolve app in fullscreen mode but default console launched.
            ArrayList returnList = new ArrayList();
            if (windows.Count == 1 && 
                this.applicationMainForm.Handle == ((NSWindow)windows[0]).winForm.Handle 
                && 
                applicationMainForm.WindowState != FormWindowState.Minimized)
            {
                returnList = windows;
            }else if (windows.Count > 0)
            {
                Form mainForm = null;
                Form activeMDIChild = null;

                if (this.applicationMainForm != null)
                {
                    mainForm = this.applicationMainForm;
                }
                else
                    throw new Exception("No MainForm. NSApplication needs a mainform");

                ArrayList mainWinZ = new ArrayList();
                // build MDIChild front to back z-order list
                
                ArrayList mdiChildZOrder = new ArrayList();
                IntPtr hwnd = IntPtr.Zero;
                if (mainForm.IsMdiContainer && mainForm.ActiveMdiChild != null)
                {
                    activeMDIChild = mainForm.ActiveMdiChild;
                    hwnd = GetWindow(activeMDIChild.Handle, GW_HWNDFIRST);
                    while (hwnd != IntPtr.Zero)
                    {
                        mdiChildZOrder.Add(hwnd);
                        hwnd = GetWindow(hwnd, GW_HWNDNEXT);
                    }
                }
                // build application window z-order.
                hwnd = GetWindow(mainForm.Handle, GW_HWNDFIRST);
                while (hwnd != IntPtr.Zero)
                {
                    mainWinZ.Add(hwnd);
                    hwnd = GetWindow(hwnd, GW_HWNDNEXT);
                }

                // sort windows MDIChildWindows first then Parent Window (z-order)
                ArrayList sortedWindows = new ArrayList();
                ArrayList checkedHandles = new ArrayList();
                // loop MDI child z order list
                foreach(IntPtr handle in mdiChildZOrder)
                {
                    //loop window list find matching item
                    foreach (NSWindow window in windows)
                    {
                        if (handle == window.winForm.Handle)
                        {
                            if (!checkedHandles.Contains(window.winForm.Handle))
                            {
                                sortedWindows.Add(window);
                                checkedHandles.Add(window.winForm.Handle);
                            }
                            windows.Remove(window);
                            break;
                        }
                    }
                }

                foreach (NSWindow window in windows)
                {
                    if (mainWinZ.Contains(window.winForm.Handle) &&
                        !checkedHandles.Contains(window.winForm.Handle))
                    {
                        returnList.Add(window);
                        checkedHandles.Add(window.winForm.Handle);
                    }
                      
                }


                // determine what windows will actually be seen.
                // loop from highest window z-order until all windows are viewed
                // if the cumulative rect/region of the windows if visible after a shape change
                // of the aggregated region. Add to a list. The top window always counts as at least
                // part of the visible region. If the top window is a Maximized window then none of the
                // windows below is visible so don't continue loop if a maximized window is reached.

                Region totalWindowRegion = new Region();
                if (sortedWindows.Count > 0)
                {
                    totalWindowRegion.MakeEmpty();
                    Graphics g = activeMDIChild.CreateGraphics();
                    int counter = 0;
                    foreach (NSWindow window in sortedWindows)
                    {
                        Region previousRegion = totalWindowRegion.Clone();
                        totalWindowRegion.Union(window.winForm.Bounds);
                        if (!totalWindowRegion.Equals(previousRegion, g) || (window.isVisible() && window.isMaximized()))
                        {
                            if (!window.isMinimized())
                                returnList.Add(window);
                        }
                        previousRegion.Dispose();
                        if (window.isMaximized() && counter == 0)
                        {
                            break;
                        }
                        counter++;
                    }
                    g.Dispose();
                }
                totalWindowRegion.Dispose();
            }
            
            // return new filtered list.
            return returnList;
        }


        /// <summary>
        /// This is the main application run loop entry. ProcessWindowsEvent should be used to
        /// manually pass a method to a run loop for operating in the NeXT conventions.
        /// 
        /// The callBackObject and callBackMethod are invoked within the run loop unless the
        /// event is intercepted by nextEventMatchingMask.
        /// </summary>
        /// <param name="nsEvent">NSEvent or null for a default event.</param>
        /// <param name="callBackObject">Calling object.</param>
        /// <param name="callBackMethod">Method to call back when the run loop is processed.</param>
        public void ProcessWindowsEvent(NSEvent nsEvent, EventArgs e, object callBackObject, SEL callBackMethod, params object[] callBackMethodParams)
        {
            RunLoop(nsEvent, e, callBackObject, callBackMethod, callBackMethodParams);
        }

        public void ProcessWindowsEvent(NSEvent nsEvent, object callBackObject, SEL callBackMethod, params object[] callBackMethodParams)
        {
            ProcessWindowsEvent(nsEvent, null, callBackObject, callBackMethod, callBackMethodParams);
        }

        

        private bool _isInPaintEvent;

        public bool isInPaintEvent
        {
            get { return _isInPaintEvent; }
            set { _isInPaintEvent = value; }
        }

        /// <summary>
        /// This method intercepts the view requested for a refresh during the Windows Paint
        /// method.  Instead the view is added to a list to be refreshed when the application
        /// is not in the middle of a Windows Paint event.  Because many graphic functions still
        /// can draw during a Windows Paint event, problems occur.  Because of this object moves on
        /// screen will sometimes not be cleaned up, or left on screen when the view is no longer visible.
        /// 
        /// This is the companion method to NSView::setNeedsDisplay().  When that method is called
        /// the view will be processed properly although the mechanism won't be completely obvious if
        /// overriding the application.
        /// </summary>
        /// <param name="view">View to defer the refreshing for.</param>
        public void invalidateView(NSView view)
        {
            if (view == NSGraphicsContext.currentContext().view && isInPaintEvent)
            {
                return;
            }
            
            if (!_windowsNeedingRepaint.Contains(view))
                _windowsNeedingRepaint.Add(view);
        }


        /// <summary>
        /// Wait for an event.  Block until the condition is true or the expirey date has been reached.
        /// If the condition is true method will return the current event.
        /// 
        /// This is reimplementation.
        /// </summary>
        /// <param name="mask">Mask from NSEvent.NSEventMask - can be and'ed (plus) to be combined.</param>
        /// <param name="expiration">Date to wait until.</param>
        /// <param name="mode">Not Implemented. See Cocoa documentation for implementation.</param>
        /// <param name="flag">DeQueue result.</param>
        /// <returns>Current event or null. If the date expires before the event the method returns null.</returns>
        public virtual NSEvent nextEventMatchingMask (int mask, NSDate expiration, NSString mode, bool flag)
        {
            _interceptedResponderEvent = null;
            _interceptedResponderEventFound = false;
            _interceptResponderEventMask = mask;
            _interceptReponderEvents = true;
            _interceptReponderDequeueEvent = flag;
            bool expired = false;
            while (!_interceptedResponderEventFound && !expired)
            {
                Application.DoEvents();
                if (DateTime.Now >= (DateTime)expiration) expired = true;
            }
            // clean up
            _interceptReponderEvents = false;
            _interceptedResponderEventFound = false;

          
            NSEvent evt = _interceptedResponderEvent;

            _interceptedResponderEvent = null;

            return evt;
        }

        private bool CheckIfEventIntercepted(NSEvent event_)
        {
            if (_interceptReponderEvents)
                if (event_.isAnEventOfType(_interceptResponderEventMask))
                {
                    _interceptedResponderEvent = event_;
                    _interceptedResponderEventFound = true;
                    return _interceptReponderDequeueEvent;
                }
                else { return true; }
            else
                return false;
        }

        public MainMessageFilter currentKeyState
        {
            get { return _mainMessageFilter; }
        }

        internal void ChangeUndoRedoTitle(NSUndoManager anUndoManager)
        {
            if (anUndoManager != null)
            {
                if (_menuUndo != null)
                {
                    if (anUndoManager.canUndo())
                        _menuUndo.setEnabled(true);
                    else
                        _menuUndo.setEnabled(false);
                    _menuUndo.setTitle(anUndoManager.undoMenuItemTitle());
                }
                if (_menuRedo != null)
                {
                    if (anUndoManager.canRedo())
                        _menuRedo.setEnabled(true);
                    else
                        _menuRedo.setEnabled(false);
                    _menuRedo.setTitle(anUndoManager.redoMenuItemTitle());
                }
            }
            else
            {
                if (_menuUndo != null)
                {
                    _menuUndo.setEnabled(false);
                    _menuUndo.setTitle(NSObject.ns("&Undo"));
                }
                if (_menuRedo != null)
                {
                    _menuRedo.setEnabled(false);
                    _menuRedo.setTitle(NSObject.ns("&Redo"));
                }
            }

        }

        public void UpdateUndoRedoTitle(NSUndoManager anUndoManager)
        {
            if (GetDocumentUndoManager() == anUndoManager)
                ChangeUndoRedoTitle(anUndoManager);
        }

        /// <summary>
        /// Method returns the UndoManager for the document that is associated with the 
        /// currentWindow.  If no document or undoManager can be found, null is returned.
        /// </summary>
        /// <returns>UndoManager for document.</returns>
        internal NSUndoManager GetDocumentUndoManager()
        {
            NSWindowController wCtrl = _currentWindow != null ? _currentWindow.windowController() : null;
            if (wCtrl != null)
            {
                NSDocument doc = wCtrl.document();
                if ((bool)doc)
                {
                    if (doc.undoManager() != null)
                        return doc.undoManager();
                }
            }
            return null;
        }

        internal void SetActiveWindow(NSWindow window)
        {
            _currentWindow = window;
            // The Undo and Redo items are the ones of the window in use.
            if (window.menu() != null)
                foreach (NSMenuItem item in window.menu().allMenuItemsFlattened.Values)
                    if (item.action() != null && item.action().methodName == "undo:") _menuUndo = item;
                    else if (item.action() != null && item.action().methodName == "redo:") _menuRedo = item;
            ChangeUndoRedoTitle(GetDocumentUndoManager());
        }

        /// <summary>
        /// Method returns the window that has focus.
        /// </summary>
        /// <returns>The window that is in focus.  May be null</returns>
        public NSWindow keyWindow()
        {
            return _currentWindow;
        }

        /// <summary>
        /// Method returns the NextStep style window that has focus.
        /// </summary>
        /// <returns>The NextStep window that is in focus.  May be null</returns>
        public NSWindow currentWindow
        {
            get { return _currentWindow; }
        }

        /// <summary>
        /// This method informs any registered objects in the NotificationCenter that the application will terminate.
        /// It then quits the application.  This method is used instead of the windows Application.Exit command so that
        /// observers get an opportunity to clean up before leaving.
        /// </summary>
        public void stop()
        {
            _terminating = true;
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSApplicationWillTerminateNotification, this);
            NSUserDefaults.standardUserDefaults().synchronize();
            Application.Exit();
        }

        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="sender"></param>
        public void orderFrontStandardAboutPanel(NSObject sender)
        {
        }
        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="sender"></param>
        public void activateContextHelpMode(NSObject sender)
        {
        }
        #endregion
     

        #region "Manual Methods"

        /// <summary>
        /// This property holds the document currently representing the keyWindow (current window
        /// in focus).
        /// </summary>
        public NSDocument currentlyActiveDocument
        {
            get { return _currentlyActiveDocument; }
            set { _currentlyActiveDocument = value; }
        }

        /// <summary>
        /// This is the windows Form for the applications main form.
        /// </summary>
        public Form applicationMainForm
        {
            get { return _mainApplicationForm; }
        }

        /// <summary>
        /// Closes the applications main form.
        /// </summary>
        public IBAction terminate(NSObject sender)
        {
            applicationMainForm.Close();
            return null;
        }

        /// <summary>
        /// Asks the delegate whether the application should terminate.
        /// </summary>
        /// <returns>False if termination was cancelled.</returns>
        public bool win_terminate(NSObject sender)
        {
            // Application.Exit closes the main form again: the answer is already given.
            if (_terminating) return true;
            NSApplicationTerminateReply reply = NSApplicationTerminateReply.NSTerminateNow;
            if (_delegate != null)
                reply = _delegate.applicationShouldTerminate(this);
            if (reply != NSApplicationTerminateReply.NSTerminateCancel)
                replyToApplicationShouldTerminate(true);
            return !(reply == NSApplicationTerminateReply.NSTerminateCancel);
        }

        public void stopModal(NSWindowController windowsController)
        {
            windowsController.window().closePermanently(true);
            _lastDialogResult = windowsController.window()._displayResult;
        }

        public void abortModal(NSWindowController windowsController)
        {
            windowsController.window().closePermanently(false);
            _lastDialogResult = windowsController.window()._displayResult;
        }

        public virtual void replyToApplicationShouldTerminate(bool shouldTerminate)
        {
            if (shouldTerminate)
                stop();
        }

        
        public void beginSheet (
			NSWindow sheet,
			NSWindow docWindow,
			NSObject modalDelegate,
			SEL didEndSelector,
			object contextInfo
		)
        {
            if (!sheet.isNibCodeSheetInitialized)
            {
                //Add awakeFromNib functionality
                ((INibCodeSheet)sheet._window).initialize(docWindow.windowController());
                sheet.isNibCodeSheetInitialized = true;
            }

                //Load this sheet as a form form
                sheet._window.ShowDialog();
                
                //trigger delegate method for completion (just like WIndows SDK) - mimic of
                if (modalDelegate != null && didEndSelector.respondsToSelector(modalDelegate))
                {
                    modalDelegate.call(didEndSelector, new object[3] { sheet, _lastDialogResult, contextInfo });
                }
        }

        public void endSheet (
            NSWindow sheet
        )
        {
            endSheet(sheet, -1001);
        }
        
		public void endSheet (NSWindow sheet, int returnCode)
        {
            _lastDialogResult = returnCode;
            // Ends the sheet's modal loop as a dialog's own button does; Mono leaves the other
            // windows disabled when a modal form is only hidden.
            sheet._window.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// This was set for use when dealing with the NSMenu object - sets main menu to a form.
        /// </summary>
        public void SetMainFormMenu(NSMenu menu)
        {
        }

        /// <summary>
        /// Required to adjust the undo menu item.
        /// </summary>
        public NSMenuItem menuUndo
        {
            get { return _menuUndo; }
            set { _menuUndo = value; }
        }

        /// <summary>
        /// Required to adjust the redo menu item.
        /// </summary>
        public NSMenuItem menuRedo
        {
            get { return _menuRedo; }
            set { _menuRedo = value; }
        }

        /// <summary>
        /// Method sets the cursor for all windows in the application.
        /// </summary>
        /// <param name="cursor">NSCursor to set to application (windows).</param>
        public void setCurrentCursor(NSCursor cursor)
        {
            foreach (NSWindow win in _NSWindows)
            {
                win._window.Cursor = cursor.winCursor;
            }
        }

        public void addWindowsItem(NSWindow window, NSString title, bool filename)
        {

        }

        bool _mainFormStillLoading;

        /// <summary>
        /// This is to programmatically initialize the application.
        /// Only call this method once per execution.
        /// 
        /// This will notify any objects that the application will and did finish launching.
        /// 
        /// This method will also test for a command line parameter. If a file is passed,
        /// the delegate is asked to open that file; otherwise it is asked to open an untitled file.
        /// </summary>
        public void GO()
        {
            _mainFormStillLoading = true;
            NSEvent fakeEvent = new NSEvent();
            this.ProcessWindowsEvent(fakeEvent, null, this, new SEL("HandleGoMethod"));
            _mainFormStillLoading = false;
        }


        public void HandleGoMethod()
        {
            string[] args = Environment.GetCommandLineArgs();

            NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSApplicationWillFinishLaunchingNotification, this);

            if (args.Length == 1)
            {
                if (_delegate != null)
                {
                    _delegate.applicationOpenUntitledFile(this);
                }
            }
            else
            {
                string filePath = args[1];
                if (System.IO.File.Exists(filePath))
                {
                    if (_delegate != null)
                        _delegate.application_openFile(this, filePath);
                }
                else if (_delegate != null)
                    _delegate.applicationOpenUntitledFile(this);
            }

            NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSApplicationDidFinishLaunchingNotification, this);

            ValidateMenuItems();
        }

        public void ValidateMenuItems()
        {
            NSArray chkChain = NSApp.GetCurrentReponderChain();
            NSMenu currentMenu = null;
            foreach (NSObject resp in chkChain.winArray)
            {
                if (resp is NSResponder)
                {
                    currentMenu = ((NSResponder)resp).menu();
                    if (currentMenu != null)
                    {
                        break;
                    }
                }
            }
            NSApp.SetMainFormMenu(currentMenu);

            if (currentMenu != null)
            {
                foreach (System.Collections.DictionaryEntry entry in currentMenu.allMenuItemsFlattened)
                {
                    NSMenuItem menuItem = (NSMenuItem)entry.Value;
                    bool enabled = false;
                    if (menuItem.itemArray().count() == 0)
                    {
                        if (menuItem.action() != null)
                        {
                            if (menuItem.action().methodName == "undo:" || menuItem.action().methodName == "redo:")
                            {
                                // This should be handled by Undo redo change method.
                                continue;
                            }
                        }
                        foreach (NSObject resp in chkChain.winArray)
                        {
                            if (menuItem.action() != null && resp.respondsToSelector(menuItem.action()))
                            {
                                if (resp.validateMenuItem(menuItem))
                                {
                                    enabled = true;
                                    break;
                                }
                                else
                                    break;
                            }
                            else if (menuItem.action() == null)
                                enabled = true;
                        }
                    }
                    else
                        enabled = true;
                    menuItem.setEnabled(enabled);
                    
                }
            }
        }

        /// <summary>
        /// Method sets the delegate for this method and linked methods (View).
        /// </summary>
        /// <param name="anObject"></param>
        override public void setDelegate(NSObject anObject)
        {
            base.setDelegate(anObject);

            if (anObject != null)
            {
                NSNotificationCenter.defaultCenter().addObserver(anObject,
                    new NotificationEvent(anObject.applicationWillFinishLaunching),
                    Constants_NS.NSApplicationWillFinishLaunchingNotification, null);

                NSNotificationCenter.defaultCenter().addObserver(anObject,
                    new NotificationEvent(anObject.applicationDidFinishLaunching),
                    Constants_NS.NSApplicationDidFinishLaunchingNotification, null);

                NSNotificationCenter.defaultCenter().addObserver(anObject,
                    new NotificationEvent(anObject.applicationWillTerminate),
                    Constants_NS.NSApplicationWillTerminateNotification, null);
            }
        }
        

        public NSObject targetForAction(SEL anAction)
        {
            return targetForAction(anAction, null, null);
        }

        public NSObject targetForAction(SEL anAction, NSObject aTarget, NSObject sender)
        {
            if (anAction == null) return null;
            if (aTarget != null) return aTarget;


            NSArray chkChain = GetCurrentReponderChain();

            foreach (NSObject resp in chkChain.winArray)
            {
                if (resp.respondsToSelector(anAction)) 
                    return resp; 
            }

            return null;
        }

        /// <summary>
        /// This method sets up an ordered list of responders and documents that are
        /// being made part of the responder chain.  It is used to determine which
        /// items respond to an action and whether menu and toolbar items are still valid.
        /// </summary>
        public NSArray GetCurrentReponderChain()
        {
            NSMutableArray cChain = new NSMutableArray();
            if (_currentWindow != null)
            {
                NSResponder firstResp = _currentWindow.firstResponder();
                while (firstResp != null)
                {
                    if (!cChain.containsObject(firstResp))
                        cChain.addObject(firstResp);
                    firstResp = firstResp.nextResponder();
                }

                if(_currentWindow.contentView() != null && !cChain.containsObject(_currentWindow.contentView()))
                    cChain.addObject(_currentWindow.contentView());

                if (!cChain.containsObject(_currentWindow))
                    cChain.addObject(_currentWindow);

                if (_currentWindow.delegate_() != null && !cChain.containsObject(_currentWindow.delegate_()))
                    cChain.addObject(_currentWindow.delegate_());

                NSWindow appWin = _mainApplicationNSWindow;
                if (appWin != null)
                {
                    firstResp = appWin;
                    while (firstResp != null)
                    {
                        if (!cChain.containsObject(firstResp))
                            cChain.addObject(firstResp);
                        firstResp = firstResp.nextResponder();
                    }
                    if (appWin.delegate_() != null && !cChain.containsObject(appWin.delegate_()))
                        cChain.addObject(appWin.delegate_());
                }

                if (currentlyActiveDocument != null)
                    cChain.addObject(currentlyActiveDocument);

                // is in the chain by default
                if (!cChain.containsObject(this))
                    cChain.addObject(this);

                if (this.delegate_() != null && !cChain.containsObject(delegate_()))
                    cChain.addObject(delegate_());

                if (currentDocumentView != null)
                    cChain.addObject(currentDocumentView);
            }
            return cChain;
        }

        /// <summary>
        /// Initializes the application with the nib factory and the main form.
        /// </summary>
        public void initialize(INibFactory factory, Form mainForm)
        {
            _factory = factory;
            _mainApplicationForm = mainForm;
        }

        public INibFactory nibFactory()
        {
            if (_factory == null)
                throw new Exception("The Data Layer library must be initialized before use.  You must call the static Emissary::initialize() method first.");
            return _factory;
        }

 
        /// <summary>
        /// Method obtains a list of windows from the NSApplication object.
        /// Method equivalent to Objective C style application functions. Some
        /// functionality is impossible because of language incompatibilities
        /// between Objective C and C#.
        /// </summary>
        /// <returns>NSArray of NSWindows</returns>
        public NSArray windows()
        {
            return new NSArray(_NSWindows);
        }

        public void arrangeInFront(object obj)
        {
        }

        private void ValidateToolbarItems()
        {
            ArrayList itemsOfWindow = null;
            if (NSApp.currentWindow != null) itemsOfWindow = NSApp.currentWindow.toolbarButtons;
            if (itemsOfWindow == null || itemsOfWindow.Count == 0)
                itemsOfWindow = NSApp.mainWindow.toolbarButtons;

            NSArray chkChain = NSApp.GetCurrentReponderChain();
            if (itemsOfWindow != null)
            {
                foreach (NSToolbarItem item in itemsOfWindow)
                {
                    bool enabled = false;
                    foreach (NSObject resp in chkChain.winArray)
                    {
                        if (resp.validateToolbarItem(item))
                        {
                            enabled = true;
                            break;
                        }
                    }
                    item.setEnabled(enabled);
                }
            }
        }

        internal void StartUndoManagerLoop()
        {
            foreach (NSUndoManager mgr in _undoManagerList)
            {
                mgr.startOfRunLoop();
            }
        }

        internal void EndUndoManagerLoop()
        {
            foreach (NSUndoManager mgr in _undoManagerList)
            {
                mgr.endOfRunLoop();
            }
        }

        public int MainRunLoopEventStackCount()
        {
            return eventStack.Count;
        }

        #endregion

        #region "Undo Groups"
        internal void RegisterWindow(NSWindow window)
        {
            if (!_NSWindows.Contains(window))
                _NSWindows.Add(window);

            if (window.winForm == _mainApplicationForm)
                _mainApplicationNSWindow = window;

            NSWindowInfo wInfo = ((NSWindowInfo)_NSWindowInfoObjects[window.winForm.GetHashCode()]);

            // hashtable duplicate keys are not allowed, don't try it.
            // This will occur though when a window is disposed and the new window is reallocated
            // to the same spot in memory.
            if (wInfo == null)
            {
                wInfo = new NSWindowInfo();
                _NSWindowInfoObjects.Add(window.winForm.GetHashCode(), wInfo);
            }
        }

        public NSWindowInfo GetWindowInfoForWindowsForm(Form form)
        {
            return (NSWindowInfo)_NSWindowInfoObjects[form.GetHashCode()];
        }


        internal void RegisterUndoManager(NSUndoManager undoManager)
        {
            _undoManagerList.Add(undoManager);
        }

        #endregion

    }
}

/*
 * Ties one NSWindow built from a nib form to an optional NSDocument and passes that window's
 * events on to the document. initWithWindowNibName gets form code from the application's nib
 * factory and wraps it in a new NSWindow whose next responder is this controller. It then runs the
 * form's initialize while lazy loading is held off. The first later call to window() runs
 * LoadWindow, which awakes the nib's objects, then the window, then its unawakened subviews and
 * finally the controller, before windowDidLoad. Activating the window marks its document as the
 * application's active one, and close, save and name queries go to the document only when the
 * sender is this controller's window.
 */
namespace NextStep
{
	using System;
	using System.Collections;
	using NextStep.Definitions;

	public class NSWindowController: NextStep.NSResponder
	{
		private NSWindow _window;
		protected INibCode _formCode;
		private bool _blnWindowDidLoadCalled = false;
		private NSDocument _document = null;
		private string _windowNibName;
		private bool _blnWindowIsLoaded = false;
		/// <summary>
		/// True only while the form's initialize runs, so window() calls made from inside it return
		/// the bare window instead of starting LoadWindow early.
		/// </summary>
		private bool _inInitWithNibName = false;

		public NSWindow getWindow()
		{
			return _window;
		}

		/// <summary>
		/// The old window's Activated handler is removed only when a non-null window replaces it;
		/// assigning null leaves that subscription in place.
		/// </summary>
		public void setWindow(NSWindow window)
		{
			//unregister for activated event on the old window that we are about to overwrite before it gets gc'd
			if (_window != null && window != null)
				_window._window.Activated -= new EventHandler(_window_Activated);

			_window = window;

			//register for activated event so we can tell the nsapp which document was last activated
			if (_window != null)
				_window._window.Activated += new EventHandler(_window_Activated);
		}

		public override void setMenu(NSMenu aMenu)
		{
			if (_window != null)
				_window.setMenu(aMenu);
			else
				throw new Exception("You have attempted to set the main menu on a Window Controller that does not yet have a NSWindow.");
		}

		/// <summary>
		/// With a document, the title becomes its displayName passed through
		/// windowTitleForDocumentDisplayName, the hook a subclass overrides to change the text.
		/// </summary>
		public virtual void synchronizeWindowTitleWithDocumentName()
		{
			if (_document == null)
				return;

			_window.winTitle = this.windowTitleForDocumentDisplayName(_document.displayName());
		}

		public virtual NSString windowTitleForDocumentDisplayName(NSString displayName)
		{
			return displayName;
		}

		public virtual NSDocument document()
		{
			return _document;
		}

		public virtual void setDocument(NSDocument document)
		{
			_document = document;
		}

		public void setShouldCascadeWindows(bool flag) { }

		public NSWindowController(): base()
		{

		}

		public virtual void setDocumentEdited(bool flag)
		{
			this._window.setDocumentEdited(flag);
		}

		public virtual void windowDidLoad() { }
		internal void CallWindowDidLoad()
		{
			this.windowDidLoad();
		}

		public void close()
		{
			_window.close();
		}

		public bool isWindowLoaded()
		{
			return (_window != null);
		}

		/// <summary>
		/// Loads lazily: the first call outside initWithWindowNibName triggers the awake sequence,
		/// and later calls just return the window.
		/// </summary>
		public virtual NSWindow window()
		{
			if (!_blnWindowIsLoaded && !_inInitWithNibName)
				LoadWindow();
			return _window;
		}
		void LoadWindow()
		{
			// Set before anything else so that window() calls made from awakeFromNib or
			// windowDidLoad do not start loading a second time.
			_blnWindowIsLoaded = true;

			NSNotificationCenter.defaultCenter().addObserver(this, new NotificationEvent(windowDidResize), Constants_NS.NSWindowDidResizeNotification, _window);

			ArrayList freezeDriedObjects = _formCode.GetAllFreezeDriedObjects();
			if (freezeDriedObjects != null)
			{
				// The controller itself is skipped here because it is awakened last, after the
				// window and its subviews.
				foreach(NSObject ns in freezeDriedObjects)
					if (ns != null && ns != this)
						ns.awakeFromNib();
			}


			//first call awake from nib on the window
			_window.awakeFromNib();
			//now call awake from nib on each subview argegated to the selected view

			foreach(NSView view in _window.allSubViews)
				if (!view.hasAwakeFromNibBeenCalled)
					view.awakeFromNib();
			
			//last, call awake from nib on the controller
			if (!hasAwakeFromNibBeenCalled)
			{
				// Marked before the call so that any check made during awakeFromNib already sees
				// it as done.
				hasAwakeFromNibBeenCalled = true;
				awakeFromNib();
			}
			CallWindowDidLoad();
		}
		public virtual NSWindowController initWithWindowNibName(string windowNibName)
		{
			_windowNibName = windowNibName;
			// The factory receives this controller as parent; the result must also implement
			// INibCodeSheet, as the casts below require.
			_formCode = NSApplication.NSApp.nibFactory().CreateNibFormObject(_windowNibName, this);
			// A window already set through setWindow is kept; only when none exists is one built
			// from the form and hooked to windowWillClose.
			if (_window == null)
			{
				setWindow(new NSWindow((INibCodeSheet)_formCode, this));
				_window.setNextResponder(this);
				NSNotificationCenter.defaultCenter().addObserver(this, new NotificationEvent(windowWillClose), Constants_NS.NSWindowWillCloseNotification, _window);
			}
			_inInitWithNibName = true;
			((INibCodeSheet)_formCode).initialize(this);
			_inInitWithNibName = false;
			return this;
		}
		public virtual void showWindow(NSObject sender)
		{
			window().show();
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidBecomeMainNotification, window());
		}

		private void _window_Activated(object sender, EventArgs e)
		{
			if (_document != null)
				NSApplication.NSApp.currentlyActiveDocument = _document;
		}
		/// <summary>
		/// The document is detached only for this controller's own window and only when the form is
		/// not always-alive. The form info is read before the sender check, so a window must
		/// already be set.
		/// </summary>
		public void _window_Closed(NSWindow sender)
		{
			bool blnIsAlwaysAlive = ((INibCodeSheet)_window._window).formInfo.IsAlwaysAlive;

			if (_window == sender)
				if (!blnIsAlwaysAlive)
				{

					if (_document != null)
					{
						_document._window_Closed(sender);
						_document = null;
					}
		
				}
		}
		//Message forward ocmmands from window to document
		public bool _window_NeedToSave(NSWindow sender)
		{
			// Answers false, meaning nothing to save, when the sender is another window or there
			// is no document.
			if (_window == sender && _document != null)
				return _document._window_NeedToSave(sender);
			else
				return false;

		}
		public string _window_DocumentFilename(NSWindow sender)
		{
			if (_window == sender && _document != null)
				return _document.fileName();
			else
				return "Untitled";
		}

		public string _window_DocumentDisplayName(NSWindow sender)
		{
			if (_window == sender && _document != null)
				return _document.displayName();
			else
				return "Untitled";
		}
	}
}

/*
 * Keeps the list of open documents and a most-recent-first list of opened file paths, and drives
 * both from window-level actions. Opening goes from openDocument or a recent-menu click into
 * _window_openDocument, which asks the overridable openDocumentWithContentsOfFile for a document,
 * registers it and records the path. Each recorded path updates two index-aligned lists, one of
 * paths and one of menu items, then rebuilds the attached recent submenu and writes the paths to
 * user defaults, from which _windows_Load_Recent restores them. sharedDocumentController returns
 * null until setSharedDocumentController installs an instance.
 */
namespace NextStep {
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.IO;
    using NextStep.Definitions;

    public class NSDocumentController : NSObject {
		/// <summary>
		/// Default cap on the recent list; it seeds _maximumRecentDocumentCount, which
		/// noteNewRecentDocumentURL uses to trim the list.
		/// </summary>
		private const int MAX_RECENT_ITEMS = 8;

		#region Static Class Functions
		private static NSDocumentController _sharedDocumentController = null;

		/// <summary>
		/// Nothing here creates an instance, so this returns null until setSharedDocumentController
		/// has stored one.
		/// </summary>
		public static NSDocumentController sharedDocumentController() {
            return _sharedDocumentController;
        }
		#endregion

		/// <summary>
		/// User-defaults key under which _windows_Save_Recent stores, and _windows_Load_Recent
		/// reads, the recent path list.
		/// </summary>
		private static NSString NSRecentItemsKey = new NSString("NSRecentItems");

		/// <summary>
		/// Open documents in the order they were added; addDocument skips duplicates and
		/// _window_Closed removes entries.
		/// </summary>
		private NSMutableArray _documents = new NSMutableArray();

		#region Cocoa Recent Menu
		/// <summary>
		/// Submenu that receives the recent entries; while it is null the recent lists are still
		/// kept and saved, but nothing is shown.
		/// </summary>
		private System.Windows.Forms.MenuItem _recentMenuItem = null;

        public System.Windows.Forms.MenuItem recentMenuItem {
			get { return _recentMenuItem; }
			set { _recentMenuItem = value; }
		}
		#endregion

		#region Cocoa Methods
		#region Basic Menu Foo

		/// <summary>
		/// The save-all action is always reported as available; every other item falls back to the
		/// base validation.
		/// </summary>
		public override bool validateMenuItem(NSMenuItem item) {
			if(item.action() == new SEL("saveAllDocuments:")) return true;

            return base.validateMenuItem(item);
		}

        public NSArray documents() {
			return _documents;
		}

		#endregion

		#region Class Methods

		public static void setSharedDocumentController(NSDocumentController documentController) {
			_sharedDocumentController = documentController;
		}

		#endregion

		#region Document Handling
		/// <summary>
		/// containsObject keeps one entry per document, so adding the same document twice does not
		/// make it saved or prompted twice.
		/// </summary>
		public void addDocument(NSDocument document) {
			if(!_documents.containsObject(document))
				_documents.addObject(document);
		}



		private void OpenCalled(NSDocument doc) {
			doc.makeWindowControllers();
		}
		#endregion


		/// <summary>
		/// Saves each document in list order and passes the sender through; the count is read once
		/// before the loop, and the method always returns null.
		/// </summary>
		public virtual NSObject saveAllDocuments(NSObject sender) {
			int docCount = _documents.count();

			for(int i = 0; i < docCount; i++) {
				NSDocument doc = (NSDocument)_documents.objectAtIndex(i);
				doc.saveDocument(sender);
			}

			return null;
		}

		/// <summary>
		/// Returns false as soon as the user cancels or a Yes-save fails, and the later documents
		/// are not prompted. Example: three documents, the second edited and answered No, the third
		/// edited, answered Yes and saved; the result is true, and the second is marked clean after
		/// the loop.
		/// </summary>
		public virtual bool win_autoSaveAllDocuments(NSObject sender) {
			bool successful = true;
			int docCount = _documents.count();

			if(docCount > 0) {
				NSDocument doc = (NSDocument)_documents.objectAtIndex(0);

				// Try to auto-save first document
				bool saveSuccessful = doc.writeWithBackupToFile(doc.fileName(), doc.fileType(), NSSaveOperationType.NSAutosaveOperation);

				// The prompts run only when the first document's autosave write returns true;
				// otherwise the method returns true without asking.
				if(saveSuccessful) {
					String messageText;
					DialogResult result;
					ArrayList answeredNo = new ArrayList();

					for(int i = 0; i < docCount; i++) {
						doc = (NSDocument)_documents.objectAtIndex(i);
						// Documents without unsaved edits are skipped without a prompt.
						if(!doc.isDocumentEdited()) continue;
                        doc._window_BringToFrontAndMaximize();
						messageText = "Do you want to save the changes to \"" + doc.displayName() + "\" ?";
						result = MessageBox.Show(messageText, "Document Studio", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                        if(result == DialogResult.Yes) {
							successful = doc.win_saveDocument(sender);

							if(!successful) return false;
						}
						else if(result == DialogResult.Cancel) return false;
						else answeredNo.Add(doc);
					}
					// Documents answered No are marked unchanged only after all prompts, so a
					// later Cancel leaves them still marked as edited.
					foreach(NSDocument no in answeredNo) no.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
				}


			}

			return successful;
		}

        #region Document Management

        public virtual NSObject newDocument(NSObject sender) {
            return null;
        }

		/// <summary>
		/// The base version produces no document, so _window_openDocument opens nothing unless a
		/// subclass overrides this.
		/// </summary>
		public virtual NSObject openDocumentWithContentsOfFile(NSString fileName, bool flag) {
            return null;
        }

		/// <summary>
		/// Shows a file dialog limited to one extension and opens the chosen file; always returns
		/// null.
		/// </summary>
		public virtual IBAction openDocument(NSObject sender) {
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "GizmoLabHierarchalObjectFormat (*.hof)|*.hof";

			DialogResult dr = dlg.ShowDialog();

            if(dr == DialogResult.OK)
			{
				// The extension test lowercases the name, so upper-case extensions are accepted
				// too.
				if((dlg.FileName.ToLower().EndsWith(".hof")))
				{
					_window_openDocument(dlg.FileName);
				}
				else
				{
					MessageBox.Show("File format not recognized.", "Cannot Open File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true only when a new document was created and registered; a missing file, a path
		/// that is already open or a null document gives false.
		/// </summary>
		public bool _window_openDocument(string fileToOpen) {
            if(!File.Exists(fileToOpen)) {
				MessageBox.Show(String.Format("Document '{0}' was not found.", fileToOpen), "Open Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			int docCount = _documents.count();

			// When an open document's file name matches, that path moves to the top of the recent
			// list and its window is raised, instead of opening a second copy.
			for(int i = 0; i < docCount; i++) {
				NSDocument document = (NSDocument)_documents.objectAtIndex(i);

				if(document.fileName() == fileToOpen) {
					this.noteNewRecentDocumentURL(fileToOpen);
					document._window_BringToFront();
					return false;
				}
			}

			NSDocument doc = (NSDocument)openDocumentWithContentsOfFile(fileToOpen, true);
            if(doc == null) return false;
			addDocument(doc);

			// After registering, the document is marked as not new, given the path, and its change
			// count is cleared so it starts unedited.
			doc.isNewDocument = false;
			doc.setFileName(fileToOpen);
			this.noteNewRecentDocumentURL(fileToOpen);
			doc.updateChangeCount(NSDocumentChangeType.NSChangeCleared);

			return true;
		}

		/// <summary>
		/// Removes the document from the open list, then clears the application's current view.
		/// </summary>
		public void _window_Closed(NSDocument aDoc) {
			_documents.removeObject(aDoc);

			// The file has been closed, tell the app to remove self from the view.
			NSApplication.NSApp.SetCurrentView(null);
		}
		#endregion


		#endregion

		#region Recent Menu
		/// <summary>
		/// Kept index-aligned with _recentDocumentURLS: entry i of each list describes the same
		/// path, most recent first.
		/// </summary>
		private ArrayList _recentDocumentMenuItems = new ArrayList();
		private ArrayList _recentDocumentURLS = new ArrayList();

		/// <summary>
		/// Readable only through maximumRecentDocumentCount; a subclass that overrides that
		/// property changes where the list is trimmed.
		/// </summary>
		private uint _maximumRecentDocumentCount = MAX_RECENT_ITEMS;
		public virtual uint maximumRecentDocumentCount {
			get { return _maximumRecentDocumentCount; }
		}

        /// <summary>
        /// Empties both lists and the submenu and disables it, then saves the empty list so it
        /// stays cleared on the next load.
        /// </summary>
        public virtual IBAction clearRecentDocuments(NSObject sender) {
			_recentDocumentURLS.Clear();
			_recentDocumentMenuItems.Clear();

            if(recentMenuItem != null)
			{
				recentMenuItem.MenuItems.Clear();
				recentMenuItem.Enabled = false;
			}
			_windows_Save_Recent();

			return null;
		}

		/// <summary>
		/// The clicked item's caption is the full path, and it is passed to _window_openDocument
		/// through the application's event dispatch.
		/// </summary>
		private void onClickRecentDocument(object sender, EventArgs e) {
			MenuItem item = (MenuItem)sender;
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("_window_openDocument:"), new object[]{ item.Text });
		}

		private void onClickClearRecentDocument(object sender, EventArgs e) {
			this.clearRecentDocuments(null);
		}

        /// <summary>
        /// Moves or adds the path to position 0. A path already in the list is first removed from
        /// its old index; otherwise, if the list is full, the last slot is dropped. Example with a
        /// cap of 8 and 8 paths: index 7 is removed and the new path is inserted at 0, keeping 8. A
        /// fresh menu item is built on every call, even for a path already listed.
        /// </summary>
        public virtual void noteNewRecentDocumentURL(NSString newFileUrl) {

			MenuItem item = new MenuItem(newFileUrl, new EventHandler(onClickRecentDocument));
			int index = _recentDocumentURLS.IndexOf(newFileUrl); // Is the item already in there?
			if(index != -1)
			{
				_recentDocumentURLS.RemoveAt(index);
				_recentDocumentMenuItems.RemoveAt(index); 
			}
			else if(_recentDocumentURLS.Count >= maximumRecentDocumentCount)
			{
				index = (int)maximumRecentDocumentCount - 1;
				_recentDocumentURLS.RemoveAt(index);
				_recentDocumentMenuItems.RemoveAt(index);
			}
			_recentDocumentURLS.Insert(0, newFileUrl);
			_recentDocumentMenuItems.Insert(0, item);

			_windows_Populate_OpenRecentMenuItem();
			_windows_Save_Recent();
		}

        /// <summary>
        /// Records the document's current file name as a recent path.
        /// </summary>
        public virtual void noteNewRecentDocument(NSDocument aDocument) {
			noteNewRecentDocumentURL(aDocument.fileName());
		}

		/// <summary>
		/// Rebuilds the submenu from scratch, adding the recent items in order followed by a Clear
		/// All entry, then enables it; with no items or no submenu the menu is left as it was.
		/// </summary>
		private void _windows_Populate_OpenRecentMenuItem() {
			int menuItemCount = _recentDocumentMenuItems.Count;

            if(recentMenuItem != null && menuItemCount > 0)
			{
				MenuItem clearAllItem = new MenuItem("Clear All",new EventHandler(onClickClearRecentDocument));

				recentMenuItem.MenuItems.Clear();
				for(int i = 0; i < menuItemCount; i++) {
					recentMenuItem.MenuItems.Add((MenuItem)_recentDocumentMenuItems[i]);
				}
				recentMenuItem.MenuItems.Add(clearAllItem);

				recentMenuItem.Enabled = true;
			}
		}

		/// <summary>
		/// Restores the path list from user defaults and builds one menu item per path. Items are
		/// appended, so the two lists stay aligned only when the menu item list starts empty; a
		/// missing entry leaves both lists unchanged.
		/// </summary>
		public void _windows_Load_Recent() {
			int count = 0;
			NSUserDefaults dfts = NSUserDefaults.standardUserDefaults();
            if(dfts != null) {
				NSArray array = (NSArray)dfts.objectForKey(NSRecentItemsKey);
				if(array != null) {
					_recentDocumentURLS = array.winArray;
					count = _recentDocumentURLS.Count;
				}

				if(count > 0) {
					for(int i=0;i<count;i++) {
						NSString newFileUrl = (NSString)_recentDocumentURLS[i];
						MenuItem item = new MenuItem(newFileUrl, new EventHandler(onClickRecentDocument));
						_recentDocumentMenuItems.Add(item);
					}

					_windows_Populate_OpenRecentMenuItem();
				}
			}
		}

		/// <summary>
		/// Writes the whole path list on every change; nothing is saved when user defaults are
		/// unavailable.
		/// </summary>
		public void _windows_Save_Recent() {
			NSUserDefaults dfts = NSUserDefaults.standardUserDefaults();
            if(dfts != null) {
				dfts.setObject(new NSArray(_recentDocumentURLS), NSRecentItemsKey);
			}
		}

		#endregion
	}
}

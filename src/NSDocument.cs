/*
 * Holds one document's state: file name and type, print settings, window controllers and an undo
 * manager. It drives opening, saving, reverting, printing and window bookkeeping through Windows
 * Forms dialogs. Loading reads the file as text into an NSData and hands it to
 * loadDataRepresentation, and saving writes the bytes from dataRepresentationOfType, so subclasses
 * supply both conversions. Undo manager notifications and the save paths feed updateChangeCount,
 * whose count decides the edited state pushed to every window controller. The _window_ methods
 * handle closing and raising windows and tell the shared NSDocumentController once no controller
 * remains.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace NextStep
{
    /// <summary>
    /// Summary description for NSDocument.
    /// </summary>
    public class NSDocument : NSObject
    {
        protected NSWindow _window;
        protected NSString _fileName;
        protected NSString _fileType;
        protected NSPrintInfo _printInfo;
        /// <summary>
        /// Net edits since the last save or load: raised by do and redo, lowered by undo, reset to
        /// zero by saves. Any non-zero value, negative ones included, means edited.
        /// </summary>
        protected int _changeCount = 0;
        /// <summary>
        /// Shared by all documents; each untitled document that asks for a display name takes the
        /// next number.
        /// </summary>
        static int displayNameUntitledNumber = 1;
        protected NSView savePanelAccessory;
        protected NSPopUpButton spaButton;
        protected int _documentIndex = 0;
        protected NSMutableArray _windowControllers = new NSMutableArray();
        protected NSUndoManager _undoManager;
        /// <summary>
        /// Holds hasUndoManager, which undoManager() checks before creating a manager lazily.
        /// </summary>
        protected __docFlags _docFlags = new __docFlags();
        protected NSString _displayName;
        /// <summary>
        /// The extension with its dot, taken from the opened file; the save dialog's filter is
        /// built from it.
        /// </summary>
        protected string _fileExtension;
        /// <summary>
        /// Stays true until SaveDocumentToDisk succeeds; while true, saveDocument shows the save
        /// dialog even if a file name is set.
        /// </summary>
        private bool _isNewDocument = true;

        public bool isNewDocument
        {
            get { return _isNewDocument; }
            set { _isNewDocument = value; }
        }

        /// <summary>
        /// Creates a controller only when windowNibName returns a name; the base returns null, so
        /// nothing is created unless a subclass overrides it.
        /// </summary>
        public virtual void makeWindowControllers()
        {
            string nibName;
            nibName = this.windowNibName();
            if (nibName != null)
                this.addWindowController(new NSWindowController().initWithWindowNibName(nibName));
        }

        public NSString fileType()
        {
            return this._fileType;
        }

        public void setFileType(NSString typeName)
        {
            this._fileType = typeName;
        }

        public void runModalSavePanelForSaveOperation(NSSaveOperationType saveOperation, NSObject delegate_, SEL didSaveSelector, object contextInfo)
        {
            win_runModalSavePanelForSaveOperation(saveOperation, delegate_, didSaveSelector, contextInfo);

        }

        /// <summary>
        /// saveOperation is not consulted, so every kind of save uses the same dialog. On OK the
        /// chosen path gets .hof appended unless it already ends in it (notes.txt becomes
        /// notes.txt.hof); window titles are then updated and the data written. If a delegate and
        /// selector are given, the delegate receives the document, the save result and contextInfo.
        /// Cancel returns false and changes nothing.
        /// </summary>
        public bool win_runModalSavePanelForSaveOperation(NSSaveOperationType saveOperation, NSObject delegate_, SEL didSaveSelector, object contextInfo)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            // With type Notes and a document opened from a .hof file, the filter reads Notes
            // (*.hof)|*.hof; with no type, no filter is set.
            if ((_fileType != null) && (_fileType != ""))
                saveFileDialog.Filter = _fileType + " (*" + _fileExtension + ")|*" + _fileExtension;

            // The name gets the library's .hof below, not the extension of the filter.
            saveFileDialog.AddExtension = false;
            saveFileDialog.FileName = this._fileName;
            DialogResult result = saveFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this._fileName = saveFileDialog.FileName;
                if (!this._fileName.pathExtension().isEqualToString("hof"))
                    this._fileName = this._fileName + ".hof";
                this.setFileName(this._fileName);

                bool saved = this.SaveDocumentToDisk(null);

                if ((delegate_ != null) && (didSaveSelector != null))
                    didSaveSelector.performSelectorWithParams(delegate_, this, saved, contextInfo);

                return saved;
            }
            return false;
        }

        // Should be overidden
        public virtual bool loadDataRepresentation(NSData data, NSString type)
        {
            // Reached from initWithContentsOfFile and revertToSavedFromFile; without an override,
            // opening a file throws here.
            throw new System.Exception("NSInternalInconsistencyException");
        }

        /// <summary>
        /// Ignores a controller that is already attached; otherwise adds it and points it back at
        /// this document.
        /// </summary>
        public virtual void addWindowController(NSWindowController controller)
        {
            if (!this._windowControllers.winArray.Contains(controller))
            {
                this._windowControllers.addObject(controller);
                controller.setDocument(this);
            }
        }

        /// <summary>
        /// Clears the controller's document reference only when it was attached here.
        /// </summary>
        public void removeWindowController(NSWindowController oldController)
        {
            if (this._windowControllers.winArray.Contains(oldController))
            {
                this._windowControllers.removeObject(oldController);
                oldController.setDocument(null);
            }
        }

        public virtual NSString windowNibName()
        {
            return null;
        }

        /// <summary>
        /// Each document starts with its own undo manager; setUndoManager subscribes to its
        /// notifications so that undo and redo drive the change count.
        /// </summary>
        public NSDocument()
        {
            this.setHasUndoManager(true);
            this.setUndoManager((NSUndoManager)new NSUndoManager().init());
        }

        public override NSObject init()
        {
            base.init();
            return this;
        }

        /// <summary>
        /// With a file name, the result is recomputed on each call, e.g. C:\docs\report.hof gives
        /// report. Without one, the first call takes the shared counter and caches the result, so
        /// this document keeps Untitled1 while the next untitled document gets Untitled2.
        /// </summary>
        public virtual NSString displayName()
        {
            if (_fileName != null)
                this._displayName = this._fileName.lastPathComponent().stringByDeletingPathExtension();
            else if (this._displayName == null)
            {
                this._displayName = new NSString("Untitled" + NSDocument.displayNameUntitledNumber);
                NSDocument.displayNameUntitledNumber++;
            }
            return this._displayName;
        }

        /// <returns>NSArray of NSWindowControllerObjects</returns>
        public NSArray windowControllers()
        {
            return this._windowControllers;
        }
        /// <summary>
        /// Returns null without loading when the file is missing. Otherwise it reads the whole file
        /// as text into non-binary NSData and passes it to loadDataRepresentation. It then sets the
        /// name and clears undo history, so the load itself cannot be undone.
        /// </summary>
        public NSDocument initWithContentsOfFile(NSString fileName, NSString docType)
        {
            this._fileType = docType;
            init();
            _fileExtension = Path.GetExtension(fileName);
            if (File.Exists(fileName) && ConfirmExtensionForType(_fileExtension, docType))
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    NSData rawFile = new NSData(reader.ReadToEnd());
                    reader.Close();
                    loadDataRepresentation(rawFile, docType);
                }
                setFileName(fileName);
                if (_undoManager != null) _undoManager.removeAllActions();
                // A document already saved (isNewDocument false), as on revert, counts the load as
                // one change; revertToSavedFromFile clears that count right afterwards.
                if (!isNewDocument)
                    updateChangeCount(NSDocumentChangeType.NSChangeDone);
                return this;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Accepts every extension and type.
        /// </summary>
        internal static bool ConfirmExtensionForType(NSString extension, NSString docType)
        {
            return (true);
        }

        public NSString fileName()
        {
            return this._fileName;
        }

        /// <summary>
        /// Each attached controller refreshes its window title from the new name.
        /// </summary>
        public virtual void setFileName(NSString name)
        {
            this._fileName = name;
            foreach (NSWindowController controller in this._windowControllers.winArray)
                controller.synchronizeWindowTitleWithDocumentName();
        }

        /// <summary>
        /// Falls back to the shared print info without storing it, so runPageLayout can work on a
        /// copy before adopting it.
        /// </summary>
        public NSPrintInfo printInfo()
        {
            if (this._printInfo == null)
                return NSPrintInfo.sharedPrintInfo();
            else
                return this._printInfo;
        }

        /// <summary>
        /// Creates a manager lazily, but only while hasUndoManager is set; after
        /// setHasUndoManager(false) this returns null.
        /// </summary>
        public virtual NSUndoManager undoManager()
        {
            if (this._undoManager == null && this.hasUndoManager())
                this.setUndoManager((NSUndoManager)new NSUndoManager().init());
            return this._undoManager;
        }

        /// <summary>
        /// Swaps managers: the three observers on the old one are removed and registered on the new
        /// one. Closing an undo group counts as a change, an undo subtracts one and a redo adds
        /// one. Passing null also clears the hasUndoManager flag.
        /// </summary>
        public virtual void setUndoManager(NSUndoManager undoManager)
        {
            if (undoManager != _undoManager)
            {
                NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter();
                if (this._undoManager)
                {
                    notificationCenter.removeObserver(this, Constants_NS.NSUndoManagerWillCloseUndoGroupNotification, this._undoManager);
                    notificationCenter.removeObserver(this, Constants_NS.NSUndoManagerDidUndoChangeNotification, this._undoManager);
                    notificationCenter.removeObserver(this, Constants_NS.NSUndoManagerDidRedoChangeNotification, this._undoManager);
                }
                // _undoManager is cleared before setHasUndoManager(false) runs, so that call finds
                // no manager and does not call back into this method.
                _undoManager = undoManager;
                if (_undoManager == null)
                    this.setHasUndoManager(false);
                else
                {
                    notificationCenter.addObserver(this, new NotificationEvent(this._changeWasDone), Constants_NS.NSUndoManagerWillCloseUndoGroupNotification, _undoManager);
                    notificationCenter.addObserver(this, new NotificationEvent(this._changeWasUndone), Constants_NS.NSUndoManagerDidUndoChangeNotification, _undoManager);
                    notificationCenter.addObserver(this, new NotificationEvent(this._changeWasRedone), Constants_NS.NSUndoManagerDidRedoChangeNotification, _undoManager);
                }
            }
        }

        public virtual bool hasUndoManager()
        {
            return this._docFlags.hasUndoManager;
        }

        /// <summary>
        /// Turning the flag off drops any current manager through setUndoManager(null).
        /// </summary>
        public virtual void setHasUndoManager(bool flag)
        {
            if (this._undoManager && !flag)
                this.setUndoManager(null);
            this._docFlags.hasUndoManager = flag;
        }

        public virtual void _changeWasDone(NSNotification notification)
        {
            this.updateChangeCount(NSDocumentChangeType.NSChangeDone);
        }

        public virtual void _changeWasUndone(NSNotification notification)
        {
            this.updateChangeCount(NSDocumentChangeType.NSChangeUndone);
        }

        public virtual void _changeWasRedone(NSNotification notification)
        {
            this.updateChangeCount(NSDocumentChangeType.NSChangeDone);
        }

        public virtual bool isDocumentEdited()
        {
            return !(this._changeCount == 0);
        }

        /// <summary>
        /// Also flags the application to revalidate toolbar items. Example: two edits give 2 and an
        /// undo gives 1, still edited; a save clears it to 0; a further undo gives -1, which also
        /// counts as edited. Every attached controller is then told the edited state.
        /// </summary>
        public virtual void updateChangeCount(NSDocumentChangeType change)
        {
            NSApplication.NSApp.needToValidateToolbarItems = true;

            switch (change)
            {
                case NSDocumentChangeType.NSChangeDone:
                    this._changeCount++;
                    break;

                case NSDocumentChangeType.NSChangeUndone:
                    this._changeCount--;
                    break;

                case NSDocumentChangeType.NSChangeCleared:
                    this._changeCount = 0;
                    break;

                default:
                    break;
            }

            bool isEdited = isDocumentEdited();
            int cnt = this._windowControllers.count();
            for (var i = 0; i < cnt; i++)
            {
                NSWindowController windowController = (NSWindowController)this._windowControllers.objectAtIndex(i);
                windowController.setDocumentEdited(isEdited);
            }
        }

        public virtual IBAction saveDocument(NSObject sender)
        {
            this.win_saveDocument(sender);
            return null;
        }
        /// <summary>
        /// A named document that has been saved before is written straight to disk; otherwise its
        /// windows are brought forward and the save dialog runs. Only a successful save records the
        /// path in recent documents and clears the change count.
        /// </summary>
        public virtual bool win_saveDocument(NSObject sender)
        {
            bool returnSuccessfulSave = true;
            if (this._fileName != null && this._fileName != "" && !isNewDocument)
                returnSuccessfulSave = SaveDocumentToDisk(sender);
            else
            {
                this._window_BringToFrontAndMaximize();
                returnSuccessfulSave = this.win_runModalSavePanelForSaveOperation(NSSaveOperationType.NSSaveOperation, null, null, null);
            }

            if (returnSuccessfulSave)
            {
                NSDocumentController.sharedDocumentController().noteNewRecentDocumentURL(this._fileName);
                this.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            }
            return returnSuccessfulSave;
        }

        /// <summary>
        /// Writes the bytes from dataRepresentationOfType, replacing any existing file. Only
        /// UnauthorizedAccessException is caught and shown; other exceptions reach the caller.
        /// Success marks the document as no longer new, so later saves skip the dialog.
        /// </summary>
        private bool SaveDocumentToDisk(NSObject sender)
        {
            try
            {
                NSData data = this.dataRepresentationOfType(this._fileType);
                FileStream fs = new FileStream(_fileName, FileMode.Create);
                byte[] outData = data.bytes();
                fs.Write(outData, 0, outData.Length);
                fs.Close();
                isNewDocument = false;
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("Document could not be saved.", "Save Error", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Subclasses return the bytes to save for the given type; SaveDocumentToDisk writes
        /// whatever this returns.
        /// </summary>
        public virtual NSData dataRepresentationOfType(NSString type)
        {
            return null;
        }

        /// <summary>
        /// Always shows the dialog, even for a saved document; a successful save updates recent
        /// documents and clears the change count.
        /// </summary>
        public virtual IBAction saveDocumentAs(NSObject sender)
        {
            if (this.win_runModalSavePanelForSaveOperation(NSSaveOperationType.NSSaveAsOperation, null, null, null))
            {
                NSDocumentController.sharedDocumentController().noteNewRecentDocumentURL(this._fileName);
                this.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            }
            return null;
        }

        /// <summary>
        /// Handled like Save As: the dialog makes the chosen path the document's file name.
        /// </summary>
        public virtual IBAction saveDocumentTo(NSObject sender)
        {
            if (this.win_runModalSavePanelForSaveOperation(NSSaveOperationType.NSSaveToOperation, null, null, null))
            {
                NSDocumentController.sharedDocumentController().noteNewRecentDocumentURL(this._fileName);
                this.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            }
            return null;
        }

        /// <summary>
        /// Returns true without writing anything; saving in this class goes through
        /// SaveDocumentToDisk.
        /// </summary>
        public virtual bool writeWithBackupToFile(NSString fullDocumentPath, NSString docType, NSSaveOperationType saveOperationType)
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation, naming the file without its folder, then reloads; a false result
        /// shows an error message.
        /// </summary>
        public virtual IBAction revertDocumentToSaved(NSObject sender)
        {
            FileInfo file = new FileInfo(this._fileName);

            string msg = string.Format("Do you want to revert to the most recently\nsaved revision of the document\n\"{0}\"?\n\nYour current changes will be lost.", file.Name);
            DialogResult dlgresult = MessageBox.Show(msg, "Revert to Saved", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dlgresult == DialogResult.OK)
            {
                if (!this.revertToSavedFromFile(this._fileName, this._fileType))
                    MessageBox.Show(string.Format("The document \"{0}\" could not be reverted.", file.Name), "Revert to Saved Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return null;
        }

        /// <summary>
        /// Reloads through initWithContentsOfFile, then empties undo history and clears the change
        /// count. The result reports only whether the file exists.
        /// </summary>
        public virtual bool revertToSavedFromFile(NSString fileName, NSString type)
        {

            FileInfo file = new FileInfo(fileName);
            this.initWithContentsOfFile(fileName, type);
            this.undoManager().removeAllActions();
            this.updateChangeCount(NSDocumentChangeType.NSChangeCleared);

            return (file.Exists);
        }

        public virtual void close()
        {
        }

        /// <summary>
        /// Checks for an installed printer first, then invokes the print-panel selector dynamically
        /// with true.
        /// </summary>
        public virtual IBAction printDocument(NSObject sender)
        {

            var hasPrinters = PrinterSettings.InstalledPrinters.Count > 0;
            if (hasPrinters)
                this.call(new SEL("printShowingPrintPanel:showPanel"), true);
            else
                MessageBox.Show("Please install a printer.", "No Printers Are Installed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return null;
        }


        public virtual IBAction runPageLayout(NSObject sender)
        {
            var hasPrinters = PrinterSettings.InstalledPrinters.Count > 0;
            if (hasPrinters)
            {
                // Works on a copy, so the current or shared print info stays untouched unless
                // PageSetup returns true, which makes the copy this document's own.
                NSPrintInfo pi = (NSPrintInfo)printInfo().copy();
                if (pi.PageSetup(this))
                    setPrintInfo(pi);
            }
            else
                MessageBox.Show("Please install a printer.", "No Printers Are Installed", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            return null;
        }

        public virtual void setPrintInfo(NSPrintInfo printInfo)
        {
            this._printInfo = printInfo;
        }

        /// <summary>
        /// Does nothing without a manager; with one, the undo notification then lowers the change
        /// count.
        /// </summary>
        public virtual IBAction undo(NSObject sender)
        {
            if (this._undoManager)
                this._undoManager.undo();
            return null;
        }

        public virtual IBAction redo(NSObject sender)
        {
            if (this._undoManager)
                this._undoManager.redo();
            return null;
        }

        /// <summary>
        /// Walks backwards so that removing an index does not skip the next controller. Controllers
        /// of the closed window and those without a window are dropped; once none remain, the
        /// shared document controller is told the document closed.
        /// </summary>
        public void _window_Closed(NSWindow sender)
        {
            int i, count = this._windowControllers.count();

            for (i = count - 1; i >= 0; i--)
            {
                NSWindowController windowController = (NSWindowController)this._windowControllers.objectAtIndex(i);
                NSWindow window = windowController.getWindow();

                if (window == sender || window == null)
                    this._windowControllers.removeObjectAtIndex(i);
            }

            // if (doc is closed) remove from NSDocumentControllerfile
            if (this._windowControllers.count() == 0)
                NSDocumentController.sharedDocumentController()._window_Closed(this);
        }

        /// <summary>
        /// Asks to save only when the document is edited and at most one controller refers back to
        /// it. Two controllers both on this document return false, so closing one of two windows
        /// does not prompt.
        /// </summary>
        public bool _window_NeedToSave(NSWindow sender)
        {
            int i, count = this._windowControllers.count();

            if (this.isDocumentEdited())
            {	// OpenStep had: if (docChangeCount && windowCount <= 1) return true;
                // but this didn't work for multiple windows, but maintained the same
                // behavior for all other cases
                if (count <= 1)
                    return true;
                else
                {
                    int windowCount = 0;
                    for (i = count - 1; i >= 0; i--)
                    {
                        NSWindowController windowController = (NSWindowController)this._windowControllers.objectAtIndex(i);
                        if (windowController.document() == this)
                            windowCount++;
                    }
                    if (windowCount <= 1)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Orders each controller's window to the front, skipping controllers that have no window.
        /// </summary>
        public void _window_BringToFront()
        {
            int i, count = this._windowControllers.count();

            for (i = count - 1; i >= 0; i--)
            {
                NSWindowController windowController = (NSWindowController)this._windowControllers.objectAtIndex(i);
                NSWindow window = windowController.getWindow();

                if (window != null)
                    window.orderFront(this);
            }

        }
        /// <summary>
        /// Also maximizes any minimized window; win_saveDocument calls this before showing the save
        /// dialog.
        /// </summary>
        public void _window_BringToFrontAndMaximize()
        {
            int i, count = this._windowControllers.count();

            for (i = count - 1; i >= 0; i--)
            {
                NSWindowController windowController = (NSWindowController)this._windowControllers.objectAtIndex(i);
                NSWindow window = windowController.getWindow();

                if (window != null)
                {
                    window.orderFront(this);
                    if (window.isMinimized())
                        window.Maximize();
                }
            }

        }
    }
}

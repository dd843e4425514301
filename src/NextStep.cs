using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using NextStep.Definitions;

namespace NextStep {
    #region NSMenu
    // a couple of things I don't understand about Mac menus:
    // (1) validate -- what exactly is this for?
    // (2) why is the Window menu's list of open windows automatically updated?

    /// <summary>
    /// A class that attaches onto a Windows Forms Menu object and provides
    /// all the functionality of a Cocoa Menu object.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Forms written for Cocoa follow a very prescriptive method for defining a menu bar
    /// and its contents, and they do it in a completely different way than in Windows.
    /// For example, in Cocoa there is a central NSMenu object and each menu item is an
    /// NSMenuItem. NSMenu is a non-visual class that is basically a list of NSMenuItems.
    /// The menu bar is a "special" NSMenuItem. In Windows, the key NSMenu object is an
    /// extension of Windows System.Windows.Forms.Menu. Each of these is a class that
    /// configures a menu bar item. Within these objects are functions borrowed from the 
    /// Cocoa keysetup, so that they behave exactly as they do under Mac OSX. Each
    /// menu item (again in Cocoa) is an NSMenuItem. The Windows.Forms equivalent is 
    /// System.Windows.Forms.MenuItem.
    /// </para>
    /// <para>
    /// The class provides a constructor that takes a Cocoa NSDictionary object. This is
    /// usually used to provide a "plist". In Cocoa, the form's resource file (or .plist)
    /// is used to configure the menu and connect various actions up to specific menu
    /// items. To facilitate this, each NSMenuItem has a "action" property and an
    /// "ActionNameSignature".
    /// </para>
    /// </remarks>
    public class NSMenu : NSObject {
        //
        // variables
        private Menu			_menu;
        private NSArray			_menuItems;
        // aggregate all MenuItems within this object as NSMenuItems, for fast lookup
        private Hashtable		_allMenuItemsFlattened = new Hashtable();

        /// <summary>
        /// Initializes an instance of the NSMenu object (derived from Windows.Forms.Menu).
        /// </summary>
        /// <param name="menu">The underlying <see cref="System.Windows.Forms.Menu"/> object containing the object hierarchy for the menu.</param>
        public NSMenu(Menu menu) {
            _menu = menu;
        }

        /// <summary>
        /// Returns a Hashtable containing all Menu items within this item.
        /// </summary>
        /// <remarks>
        /// If you lookup a specific menu item via the Hashtable, the item it gives back
        /// is an <see cref="NSMenuItem"/> NOT a <b>Windows.Forms.MenuItem</b>. If you
        /// need to retrieve the Windows.Forms.MenuItem object, you can get the underlying
        /// Windows version of this object directly from the NSMenuItem object.
        /// </remarks>
        /// <example>
        /// This example shows how to lookup a specific NSMenuItem on a window.
        /// <code>
        /// NSMenu fileMenu = (NSMenu)window.menu().itemWithTitle("File");
        /// if (fileMenu != null) {
        /// 	MenuItem openMenuItem = (MenuItem)fileMenu.allMenuItemsFlattened[((MenuItem)findForm.windowsForm.MainMenuStrip.Items["fileToolStripMenuItem"]).DropDownItems["openToolStripMenuItem"]];
        /// 	if (openMenuItem != null) {
        /// 		// the actual Cocoa-ized MenuItem object in Windows:
        /// 		NSMenuItem winNSMenuItem = ((NSMenuItem)openMenuItem.Tag);
        /// 		// the underlying Cocoa MenuItem object is stored as the tag of the
        /// 		// underlying Windows Forms.MenuItem object
        /// 	}
        /// }
        /// </code>
        /// </example>
        public Hashtable allMenuItemsFlattened {
            get { return _allMenuItemsFlattened; }
        }

        /// <summary>
        /// Called as part of loading a menu form an <see cref="NSDictionary"/>, or as part
        /// of the menu initialization process, this function serves to attach Windows
        /// menu items onto Cocoa menu items.
        /// </summary>
        /// <param name="winItem">A <see cref="System.Windows.Forms.MenuItem"/> to register.</param>
        /// <param name="actionSignature">A string representing the selector that should be called if the menu item is clicked.</param>
        /// <returns>
        /// An <see cref="NSMenuItem"/> object that encompasses the information about the action
        /// associated with the item for easy execution later.
        /// </returns>
        public NSMenuItem RegisterWindowsMenuItem(MenuItem winItem, string actionSignature) {
            NSMenuItem item = new NSMenuItem(winItem, new SEL(actionSignature));
            this._allMenuItemsFlattened.Add(winItem.GetHashCode(), item);
            if (actionSignature == "undo:")
                NSApplication.NSApp.menuUndo = item;
            else if (actionSignature == "redo:")
                NSApplication.NSApp.menuRedo = item;
            return item;
        }		

        /// <summary>
        /// Called as part of loading a menu form an <see cref="NSDictionary"/>, or as part
        /// of the menu initialization process, this function serves to attach Windows
        /// menu items onto Cocoa menu items. It sets the destination target to be the
        /// specific object (instead of following the responder chain).
        /// </summary>
        /// <param name="winItem">A <see cref="System.Windows.Forms.MenuItem"/> to register.</param>
        /// <param name="target">An <see cref="NSObject"/> object to call the function <c>actionSignature</c> on.</param>
        /// <param name="actionSignature">A string representing the selector that should be called if the menu item is clicked.</param>
        /// <returns>
        /// An <see cref="NSMenuItem"/> object that encompasses the information about the action
        /// associated with the item for easy execution later.
        /// </returns>
        public NSMenuItem RegisterWindowsMenuItem(MenuItem winItem, NSObject target, string actionSignature) {
            NSMenuItem item = new NSMenuItem(winItem, target, new SEL(actionSignature));
            this._allMenuItemsFlattened.Add(winItem.GetHashCode(), item);
            return item;
        }

        /// <summary>
        /// Called as part of the mechanism for initializing a menu, this method creates a
        /// new <see cref="NSMenuItem"/> around an existing <see cref="System.Windows.Forms.MenuItem"/>.
        /// If the menu is loaded via an action plist, then the more complex and specific
        /// versions of the <see cref="RegisterWindowsMenuItem(MenuItem, string)"/> functions
        /// should be used.
        /// </summary>
        /// <param name="winItem">The <see cref="System.Windows.Forms.MenuItem"/> to wrap around.</param>
        /// <returns>A specific <see cref="NSMenuItem"/> object of the sort desired for submenu items.</returns>
        public NSMenuItem RegisterWindowsMenuItem(MenuItem winItem) {
            NSMenuItem item = new NSMenuItem(winItem);
            this._allMenuItemsFlattened.Add(winItem.GetHashCode(), item);
            return item;
        }

        /// <summary>
        /// Returns the underlying Windows Menu (<see cref="System.Windows.Forms.Menu"/>)
        /// object that stores the Windows menu info in a more usable form for later
        /// retrieval.
        /// </summary>
        /// <remarks>
        /// <i>This really shouldn't normally be necessary; all of the information
        /// from the underlying object is wrapped by the NSMenu object. But, as
        /// usual, it's a lot more fun to have the oppurtunity to get back to the
        /// underlying object.</i>
        /// </remarks>
        public Menu winMenu {
            get { return _menu; }
        }

        /// <summary>
        /// Returns an <see cref="NSArray"/> containing all the top level menu items;
        /// this is of <see cref="NSMenuItem"/> objects (or of objects of classes
        /// inheriting from NSMenuItem).
        /// </summary>
        public NSArray itemArray() {
            if (_menuItems == null) BuildMenuHierarchy();
            return _menuItems;
        }

        private void BuildMenuHierarchy() {
            _menuItems = new NSArray();
            foreach (MenuItem menuItem in this._menu.MenuItems) {
                BuildMenuHierarchy_recursive(menuItem, _menuItems);
            }
        }
        
        private void BuildMenuHierarchy_recursive(MenuItem item, NSArray parentItemList) {
            // while we're at it, if this menu item is in our registered list, link it up
            // into the menu tree
            NSMenuItem mitem = (NSMenuItem)_allMenuItemsFlattened[item.GetHashCode()];
            if (mitem != null) {
                parentItemList.addObject(mitem);
                // now recursive on all submenu items
                foreach (MenuItem subitem in item.MenuItems) {
                    BuildMenuHierarchy_recursive(subitem, mitem.itemArray());
                }
            }
        }

        public static explicit operator NSMenu(Menu aMenu) {
            return (NSMenu)(new NSMenu(aMenu)).init();
        }
    }

    public class NSMenuItem : NSObject {
        // variables
        private MenuItem        _winMenuItem;
        private SEL 		    _action;
        private NSObject        _target;
        private NSArray         _menuItems = new NSArray();
        
        public delegate void MenuItemEnableChangedEvent(object Sender, bool newValue);
        public event MenuItemEnableChangedEvent enableChanged;

        public NSArray itemArray() { return _menuItems; }

        public void setEnabled(bool value) { 
            if (value != _winMenuItem.Enabled && enableChanged != null) enableChanged(this, value);
            _winMenuItem.Enabled = value;
        }

        public bool isEnabled() { return _winMenuItem.Enabled; }

        /// <summary>
        /// Attempts to wrap around the passed in <see cref="System.Windows.Forms.MenuItem"/>
        /// object and associate the action of a Cocoa <see cref="NSMenuItem"/> with the
        /// specified <paramref name="winMenuItem"/> object.
        /// </summary>
        /// <param name="winMenuItem">The MenuItem object being wrapped around.</param>
        /// <param name="methodAction">The menu item (associating a method string with a <see cref="SEL"/> object by newing it).</param>
        public NSMenuItem(MenuItem winMenuItem, SEL methodAction) {
            _winMenuItem = winMenuItem;
            _action = methodAction;
            AddEventHandlers();
        }

        /// <summary>
        /// Attempts to wrap around the passed in <see cref="System.Windows.Forms.MenuItem"/>
        /// object and associate the action of a Cocoa <see cref="NSMenuItem"/> with the
        /// specified <paramref name="winMenuItem"/> object and specified <paramref name="target"/> object.
        /// </summary>
        /// <param name="winMenuItem">The MenuItem object being wrapped around.</param>
        /// <param name="methodAction">The menu item (associating a method string with a <see cref="SEL"/> object by newing it).</param>
        /// <param name="target">The object that the action should be performed on (instead of looking at the responder chain).</param>
        public NSMenuItem(MenuItem winMenuItem, NSObject target, SEL methodAction) {
            _winMenuItem = winMenuItem;
            _action = methodAction;
            _target = target;
            AddEventHandlers();
        }

        /// <summary>
        /// This constructor is used for menu items that function as "popups" and don't
        /// actually run an action themselves. Each time the menu is popped up the class
        /// internally runs the NSApp::validateMenuItems() method.
        /// </summary>
        /// <param name="winMenuItem">The <see cref="System.Windows.Forms.MenuItem"/> that this object wraps around.</param>
        public NSMenuItem(MenuItem winMenuItem) {
            _winMenuItem = winMenuItem;
            _action = null;
            _winMenuItem.Popup += new EventHandler(_winMenuItem_Popup);
        }

        //
        // setup Windows-side menu item
        public void AddEventHandlers() {
            _winMenuItem.Click += new EventHandler(_winMenuItem_Click);
        }

        /// <summary>
        /// Sets the checked state of the menu item (equivalent of <c>state</c>);
        /// this state is equivalent to a checkmark in a checkbox style menu item.
        /// </summary>
        public void setState(int state) {
            if (state == 1) _winMenuItem.Checked = true;
            else _winMenuItem.Checked = false;
        }

        /// <summary>
        /// Retrieves the checked state of the menu item (equivalent of <c>state</c>);
        /// this state is equivalent to a checkmark in a checkbox style menu item.
        /// </summary>
        public int state() {
            if (_winMenuItem.Checked) return 1;
            return 0;
        }

        /// <summary>
        /// Retrieves the title of the menu item. This is returned as an <see cref="NSString"/>
        /// object that can optionally retrieved as a "string" object. Any ampersand in the
        /// title is filtered out.
        /// </summary>
        public NSString title() {
            string str = _winMenuItem.Text;
            int pos = str.IndexOf('&');
            if (pos >= 0) str = str.Remove(pos, 1);
            return new NSString(str);
        }

        /// <summary>
        /// Sets the title of the NSMenuItem (derived from Cocoa).
        /// </summary>
        public void setTitle(NSString aString) {
            _winMenuItem.Text = aString.winString;
        }

        /// <summary>
        /// Retrieves the underlying action object (in <see cref="NextStep.Definitions.SEL"/> form)
        /// associated with this menu item. The SEL object represents the selector to call on any
        /// object in the responder chain. The NSMenuItem overrides this functionality if it was
        /// passed a target <see cref="NSObject"/> during construction. In this latter situation,
        /// the NSMenuItem object sends the selector to the specified target object.
        /// </summary>
        public SEL action() { return _action; }
        /// <summary>
        /// Sets the underlying action object (of type <see cref="NextStep.Definitions.SEL"/>) 
        /// associated with this menu item. The SEL object represents the selector to call on any
        /// object in the responder chain. The NSMenuItem overrides this functionality if it was
        /// passed a target <see cref="NSObject"/> during construction. In this latter situation,
        /// the NSMenuItem object sends the selector to the specified target object.
        /// </summary>
        /// <param name="action"></param>
        public void setAction(SEL action) { _action = action; }

        /// <summary>
        /// This function is called when a Menu Item is clicked upon, and it sends the action
        /// to the target object, or otherwise to the appropriate handling object (in the
        /// responder chain); this call contains a reference to the invoking sender / Menu
        /// Item object, which can be retrieved and used by responders.
        /// </summary>
        public virtual void HandleClick () {
            if (_target != null) {
                _action.performSelectorWithParams (_target, new object [] {this});
            } else {
                // find out which object in the repsonder chain will handle the event
                NSObject responder = NSApplication.NSApp.targetForAction(_action);
                // and execute it
                if (responder != null) _action.performSelectorWithParams (responder, new object[] {this});
            }
        }

        //
        // used to trigger event processing on menu
        public void TriggerClickEvent(EventArgs e) {
            // creates an NSEvent object to parallel the Windows-side event object
            NSEvent nsE = new NSEvent(NSEventType.NSMouseExited, e, null);
            // call the event processing code
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick"), new object[0]);
        }

        //
        // event handler for windows menu item click
        private void _winMenuItem_Click(object sender, EventArgs e) {
            TriggerClickEvent(e);
        }
        // event handler for pop-up menu item (i.e., an item that doesn't actually DO
        // anything, it just shows some submenu items or something).

        //
        // event handler for mouse move
        private void _winControl_Enter(object sender, EventArgs e) {
        }
        //
        // this ensures that menu items that should be deactivated because the current
        // document view doesn't make sense with them (e.g., can't delete when nothing
        // is selected) are appropriately rendered unactivatable.
        public void PopupHandler() {
            // the responder chain in ValidateMenuItems ensures validation code is found
            NSApplication.NSApp.ValidateMenuItems();
        }
        //
        // actual event handling code
        private void _winMenuItem_Popup(object sender, EventArgs e) {
            // creates an NSEvent object to parallel the Windows-side event object
            NSEvent nsE = new NSEvent(NSEventType.NSMouseExited, e, null); // doesn't matter what we pass in, just needs to be a popup type of event
            // call the event processing code
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("PopupHandler"), new object[0]);
        }
    }
    #endregion
    
    #region NSMutableArray
	public class NSMutableArray : NSArray {
		public NSMutableArray(int arrayWithCapacity) : base(arrayWithCapacity) {
		}
		public NSMutableArray(ArrayList list) : base(list) {
		}

        public void exchangeObjectAtIndex(int idx1, int idx2) {
            if (idx1 == idx2) return;
            object value1 = _array[idx1];
            _array[idx1] = _array[idx2];
            _array[idx2] = value1;
        }
		
		public void addObjectsFromArray(NSArray otherArray) {
			for (int i = 0; i < otherArray.count(); i++) {
				_array.Add(otherArray.objectAtIndex (i));
			}
		}

		public static NSMutableArray arrayWithCapacity(int capacity) {
			return new NSMutableArray(capacity);
		}
		
		public NSMutableArray() : base() {}
		public static NSMutableArray array() {
			return new NSMutableArray();
		}

        /// <summary>
        /// Sort an <see cref="NSMutableArray"/> according to certain rules defined inside a function
        /// defined by the user.
        /// </summary>
        /// <param name="comparator">
        /// A function pointer to a function that behaves like the Cocoa sortFunctionEvent. That is, it takes as
        /// two parameters pointers to two items in the array; you then supply the logic that defines the
        /// sort for these two items and then returns
        /// an NSInt32, with value NSOrderedAscending if value1 &lt; value2, NSOrderedDescending if value1 &gt; 
        /// value2, and NSEqual if value1 == value2.
        /// </param>
        /// <param name="context">
        /// A generic pointer to any object that is needed as part of the calculus expression that creates
        /// the sort rule. For example, if you're sorting a Dictionary of words and their definitions, the
        /// context might be the definitions of the words in the Array of the form:
        /// <pre>
        /// NSInt32 sortFunctionPointer(void *firstObj, void *secondObj, void *definitionsDictionary) {
        /// 	if (firstObj = ..) {
        /// 		return NSOrderedAscending;
        /// 	} else if (firstObj = ..) {
        /// 		return NSOrderedDescending;
        /// 	} else {
        /// 		return NSOrderedEqual;
        /// 	}
        /// }
        /// </pre>
        /// </param>
        /// This functions as if <c>[theReceivingArray sortedArrayUsingFunction: comparator context: context]</c>.
        public void sortUsingFunction(SortFunctionEvent comparator, object context) {
            _array = this.sortedArrayUsingFunction(comparator, context).winArray;
        }
        /// <summary>
        /// Sort an <see cref="NSMutableArray"/> using the underlying comparison criteria
        /// found in the specified <paramref name="selector" />.
        /// </summary>
        /// <param name="selector">
        /// An <see cref="NextStep.Definitions.SEL"/> object that represents an underlying
        /// method call (e.g., "myObject.function()") that performs comparison between two
        /// objects in the array being sorted.
        /// </param>
        public void sortUsingSelector(SEL selector) {
            _array = Sort(null, selector, null).winArray;
        }

        public NSMutableArray initWithCapacity(uint numItems) {
            return new NSMutableArray((int)numItems);
        }		
		
		public static NSMutableArray arrayWithArray(NSArray array) {
			NSMutableArray newMut = new NSMutableArray();
			foreach (NSObject o in array) {
				newMut.addObject(o);
			}
			return newMut;
		}

		public void push(NSObject obj) {
			this.addObject(obj);
		}
		
		public NSObject pop() {
			NSObject temp = top();
			this.removeLastObject();
			return temp;
		}
		
		public NSObject top() {
			if (count() > 0) return objectAtIndex(count()-1);
			else return null;
		}
	}
    #endregion

    #region NSMutableCharacterSet
    public class NSMutableCharacterSet : NSCharacterSet {
        public NSMutableCharacterSet(string characters) : base (characters) { }
        public NSMutableCharacterSet() : base () { }

        public void formUnionWithCharacterSet(NSCharacterSet charSet) {
            _string += charSet.winString;
        }

        public void addCharactersInString(NSString chars) {
            _string += (string)chars;
        }
    }
    #endregion

    #region NSMutableData
    public class NSMutableData : NSData {
        //
        // allocate space for this class
        public static NSMutableData dataWithCapacity(long capacity) {
            return new NSMutableData();
        }
        public static NSMutableData dataWithLength(long length) {
            // this method returns an NSMutableData object of a given length,
            // with all bytes zeroed out.
            byte[] array = new byte[length];
            return new NSMutableData(array);
        }

        //
        // access byte array in a writable way
        public virtual byte[] mutableBytes() {
            return bytes();
        }

        //
        // constructor with data prepopulated in it
        public NSMutableData(byte[] data) : base(data) {
        }
        public NSMutableData() : base() {
        }
        public NSMutableData(NSData aData) {	
            _winByteArray = aData.winByteArray; _serializedObject = aData.serializedObject;
        }

        //
        // add bytes to the data stored in this object
        public void appendBytes(byte[] data) {
            if (data != null && data.Length > 0) {
                // create a union of the two arrays
                byte[] newArray = new byte[_winByteArray.Length + data.Length];
                // copy the original data to the new byte array
                _winByteArray.CopyTo (newArray, 0);
                // add the new data to the array after the original data
                data.CopyTo (newArray, _winByteArray.Length);
                // assign our new array to the old array so we clean house for the original
                // data (which was copied into the new array).
                _winByteArray = newArray;
            }
        }

        public void appendBytes(byte[] data, int length) {
            if (length > 0 && data != null && data.Length > 0) {
                // create a union of the two arrays
                byte[] newArray = new byte[_winByteArray.Length + length];
                // copy the original data to the new byte array
                _winByteArray.CopyTo(newArray, 0);
                // add the new data to the array
                Array.Copy(data, 0, newArray, _winByteArray.Length, length);
                // assign our new array to the old array so we clean house for the original
                // data (which was copied into the new array).
                _winByteArray = newArray;
            }
        }
    }
    #endregion

    #region NSMutableDictionary
    public class NSMutableDictionary : NSDictionary {
        public static NSMutableDictionary dictionary() {
            return new NSMutableDictionary();
        }

        /// <summary>
        /// Set an object (e.g., string or number) with the associated
        /// key in the MutableDictionary.
        /// </summary>
        /// <param name="anObject">The object being stored.</param>
        /// <param name="forKey">The key to store it under.</param>
        public void setObject(NSObject anObject, NSObject forKey) {
            // allows for setting nil objects to kill keys
            
            if (forKey is NSString) {
                if (((NSString)forKey).winString == "FixedWidth") Console.WriteLine("");
                if (((NSString)forKey).winString == "FixedWidth") Console.WriteLine("");
            }
            if (_list.Contains(forKey)) _list.Remove(forKey);
            if (anObject != null) _list.Add(forKey, anObject);

            TriggerChangeEvent();
        }

        private class DictionaryComparer : IComparer {
            private SEL _comparerMethod;
            public DictionaryComparer(SEL comparerMethod) {
                _comparerMethod = comparerMethod;
            }
            public int Compare(object x, object y) {
                DictionaryEntry dex = (DictionaryEntry) x;
                DictionaryEntry dey = (DictionaryEntry) y;
                object first = dex.Value;
                object second = dey.Value;
                switch ((NSComparisonResult)((int)_comparerMethod.performSelectorWithParams(first, new object [] {second}))) {
                    case NSComparisonResult.NSOrderedAscending:
                        return -1;
                    case NSComparisonResult.NSOrderedDescending:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        public NSArray keysSortedByValueUsingSelector(SEL comparator) {
            IComparer comparer = new NSMutableDictionary.DictionaryComparer(comparator);
            ArrayList listOfDictionaryThings = new ArrayList();
            foreach (DictionaryEntry o in _list) {
                listOfDictionaryThings.Add(o);
            }
            listOfDictionaryThings.Sort (comparer);
            ArrayList newKeys = new ArrayList ();
            foreach (DictionaryEntry de in listOfDictionaryThings) {
                newKeys.Add((NSString)de.Key.ToString());
            }
            return new NSArray (newKeys);
        }

        public void removeObjectsForKeys (NSArray keyArray) {
            foreach (NSObject o in keyArray) {
                if (this.objectForKey(o) != null) this.removeObjectForKey(o);
            }
            this.TriggerChangeEvent();
        }
    }

    #endregion

    #region NSSet
    public class NSSet : NSObject
    {
        //--------
        // member returns the object in the set that is equal to the given object,
        // or nil if no corresponding object is in the set.
        public NSArray allObjects() { return new NSArray(_list); }

        public virtual NSObject member(NSObject anObject)
        {
            if (_list.Contains(anObject)) return anObject;
            else return null;        
        }

        public bool containsObject(NSObject obj) { return _list.Contains(obj); }

        #region * Protected member variables
        protected ArrayList  _list = new ArrayList();
        #endregion

        // * Constructors
        public static NSSet set() { return new NSSet(); }

        // returns the count of the listing of objects
        public int count() { return _list.Count; }

        //--------
        // NSEnumerator returns the objects of a given enumerator
        public NSEnumerator objectEnumerator()		
		{
            return new NSEnumerator (_list);
		}
    }
    #endregion
    #region NSMutableSet
    public class NSMutableSet : NSSet
    {
        #region * (NSMutableSet) Public methods
        //-------
        public void addObject(NSObject obj)
        {
            if (!_list.Contains(obj)) _list.Add(obj);
        }
        //------

        // **
        public void addObjectsFromArray (NSArray array) 
		{
			foreach (NSObject o in array.winArray)
			{
				this.addObject (o);
			}
		}
		//------

        // **
        //--------
		// removes all objects from a table
        public void removeAllObjects() { _list.Clear(); }

        //--------
        #endregion

        public static NSMutableSet set()
        {
            return new NSMutableSet();
        }
    }
    #endregion

    #region NSString
    public class NSString : NSObject {
        protected string _string;
        private static char[] _whiteSpaceChars = new char[] {'\n', '\r', ' ', '\t'};

        public bool hasWhiteSpaceChars() {
            if (_string.IndexOfAny(_whiteSpaceChars) >= 0) 
                return true;
            return false;
        }

        public NSRange rangeOfCharacterFromSet (NSCharacterSet charSet, int mask)
        {
            return rangeOfCharacterFromSet (charSet, mask, new NSRange(0, _string.Length));
        }

        public static NSString stringWithCharacters (char[] chars, uint length)
        {
            int realLength = (int)length;
            if (realLength > chars.Length) 
				realLength = chars.Length;
            string returnString = "";
            for (int i = 0; i < realLength; i++) 
				returnString += chars[i].ToString ();
            return (NSString)returnString;
        }
        public NSString stringByStandardizingPath ()
        {
            string path = stringByExpandingTildeInPath ().winString;
            return new NSString (System.IO.Path.IsPathRooted (path) ? System.IO.Path.GetFullPath (path) : path);
        }

        public NSString stringByExpandingTildeInPath ()
        {
            if (_string.StartsWith ("~"))
                return new NSString (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile) + _string.Substring (1));
            return new NSString (_string);
        }

		public NSRange rangeOfCharacterFromSet(NSCharacterSet charSet, int mask, NSRange range) {
			bool caseInsensitive = !((mask & (int)NSStringSearchOptions.NSCaseInsensitiveSearch) == 0);
			bool byteSearch = !((mask & (int)NSStringSearchOptions.NSLiteralSearch) == 0);
			bool backwards = !((mask & (int)NSStringSearchOptions.NSBackwardsSearch) == 0);
			if (_string.Length <= 0) {
				return new NSRange(int.MaxValue, 0); // "NotFound" = *
			} else {
				if (byteSearch) throw new Exception("Byte search not implemented yet");
				if (range.location + range.length > _string.Length) throw new Exception("rangeOfCharacterFromSet length out of range");
				int newFirst = -1, newLast = -1;
				// iterate over characters in the range specified
				int j = range.location;
				if (backwards) j = range.location + range.length - 1;
				string charSetStr = charSet.winString.ToLower();
				bool finished = false;
				while (!finished) {
					string str = _string.Substring(j, 1);
					bool contain;
					if (caseInsensitive) contain = charSetStr.IndexOf(str.ToLower()) > -1;
					else contain = charSet.winString.IndexOf(str) > -1;
					if (contain) {
						if (newFirst == -1) newFirst = j;
						newLast = j;
						finished = true;
					}
					if (backwards) { 
						j--;
						if (j < range.location) finished = true;
					} else {
						j++;
						if (j >= range.location + range.length) finished = true;
					}
				}
				if (newFirst != -1) { // -1 == "NotFound"
					// return values
					if (backwards) return new NSRange(newLast, newFirst - newLast + 1);
					else return new NSRange(newFirst, newLast - newFirst + 1);
				} else return new NSRange(int.MaxValue, 0); // * "NotFound"
			}
		}

        public bool hasPrefix(NSString aString) {
            if (aString == null) return false;
            if ((string)aString == "") return false;
            if (aString.length() > this._string.Length) return false;
            if (_string.Substring(0, aString.length()).ToLower() == aString.winString.ToLower()) 
                return true;
            return false;
        }

        public NSString() : base() {}

        public NSString stringByDeletingPathExtension ()
        {
            return new NSString (System.IO.Path.ChangeExtension (_string, null));
        }
        
        public NSString stringByDeletingLastPathComponent ()
        {
            return new NSString (System.IO.Path.GetDirectoryName (_string) ?? _string);
        }

        public NSData dataUsingEncoding(NSStringEncoding encoding) {
            return new NSData((string)this);
        }

        #region propertyList parsing methods
        // the propertyList method is implemented by parsing the string and turning
        // it into NSMutableDictionary/NSMutableArray/NSData containers. See the
        // Apple "Property Lists" documentation for what exactly is parsed. Setup
        // for this code is VERY STRING based.
        public NSMutableDictionary propertyList() {
            try {
                int currentPos = 0;
                string dummy;
                // this first method call always gets back the first enclosing brace (i.e.,
                // the first {...} pair, even if the string is superbracketed by quote marks)
                string content = GetNextValue(ref currentPos, this._string, out dummy);
                return NSString.convertStringToDictionary(content);
            }
            catch (Exception) {
                NSException.raise("Bad Property List",
                    "The NSString::propertyList() method was called for a string that is not in an appropriate format");
                return null;
            }
        }

        public static NSMutableDictionary convertStringToDictionary (string str) {
            NSMutableDictionary returnDictionary = new NSMutableDictionary();
            string leftSide, rightSide, rightSideType;
            bool finished = false;
            int currentPos = 0;
            if (str == null) return returnDictionary;
            // trim off the braces at front and end
            string temp = str.Trim();
            if (!(temp.StartsWith("{") && temp.EndsWith("}"))) return returnDictionary; // wrong format of text
            str = temp.Substring(1, temp.Length-2);
            // process the adjusted the string; continue calling it until return -1
            while (!finished) {
                // get the current string down to just left and right sides (nuke whitespace)
                currentPos = NSString.GetNextKeyValuePair(currentPos, str, out leftSide, out rightSide, out rightSideType);
                if (currentPos >= 0) {
                    // since we found a key-value pair, we need to do something with it. We
                    // check to see what type of internal object it is (Dictionary with {..},
                    // Array with (..), or String literal) and call corresponding methods
                    // (hasn't come up yet) or just convert it to the object stored (if it's
                    // a leaf node in the tree).
                    switch (rightSideType) {
                        case "literal":
                        case "string":
                            returnDictionary.setObject((NSString)rightSide, (NSString)leftSide);
                            break;
                        case "bracket":
                            returnDictionary.setObject(NSString.convertStringToArray(rightSide), (NSString)leftSide);
                            break;
                        case "brace":
                            returnDictionary.setObject(NSString.convertStringToDictionary(rightSide), (NSString)leftSide);
                            break;
							
						case "square":
							//make acopy without the []'s
							rightSide = rightSide.Substring(1, rightSide.Length-2);
							NSData data = new NSData(rightSide, true);
							data.dataIsBinaryData = true;
							returnDictionary.setObject(data, (NSString)leftSide);
							break;
						default:
                            break;
                    };
                } else finished = true;
            }
            return returnDictionary;
        }

        // The method for "getting" the next key-value pairing is a little somewhat complex:
        // it makes use of the GetPositionOfNextToken and GetNextValue methods which track
        // down the pair and process it. It returns the position after the next key-value
        // pair which is to be added to the Dictionary, or -1 on error (no more pairs).
        // everything has whitespace trimmed off it about to be returned
        private static int GetNextKeyValuePair (int startPos, string str, out string leftSide, out string rightSide, out string rightSideType) {
            try {
                string temp;
                // forget about the return value for the key (aka leftSide, since it's just a literal)
                leftSide = GetNextValue (ref startPos, str, out temp);
                // The object after the key should always be a '=' (in DTG format files), so ignore it
                string equalsSign = GetNextValue (ref startPos, str, out temp);
                // process the rightside
                rightSide = GetNextValue (ref startPos, str, out temp);
                rightSideType = temp;
                if (leftSide == null || rightSide == null) return -1; // invalid result
                return startPos;
            }
            catch (Exception ex) {
                // if we went off the edge of the string, pass the error on to the caller
                throw ex;
            }
        }

        public static NSMutableArray convertStringToArray (string str) {
            string content;
            bool finished = false;
			int currentPos = 0;
			string tokenType;
            NSMutableArray arrayToRet = new NSMutableArray();
			// trim off the brackets
            str = str.Trim();
            str = str.Substring(1, str.Length-2);
			// iterate over each value in the array
			while (!finished) {
				// each value can be a narray or dictionary, too; need to call resursively on
				// thoose methods
				content = GetNextValue (ref currentPos, str, out tokenType);
				if (content == null) finished = true;
				else {
					switch (tokenType) {
						case "comma":
							// do nothing; formatting character
							break;
						case "literal":
						case "string":
							arrayToRet.addObject((NSString)content);
							break;
						case "bracket":
                            arrayToRet.addObject(NSString.convertStringToArray(content));
							break;
						case "brace":
                            arrayToRet.addObject(NSString.convertStringToDictionary(content));
							break;						
						case "square":
							NSData data = new NSData(content.Substring(1, content.Length-2), true);
							data.dataIsBinaryData = true;
							arrayToRet.addObject(data);
							break;
						default:
							break;
					}
                }
			}
            return arrayToRet;
        }
				
		// Tokenizes a string: Each token is separated by an unescaped invisible (e.g.,
		// \t, \r, \n, ;) or visible specific character. Nested tokens are respected;
		// within a nested token, other separation characters are allowed. Surrounding
		// nested tokens are to be considered part of the token. The routine returns
		// the next token encountered, starting at the currentPos'th character of the
		// string, and sets currentPos to the next token after the one returned.
		private static string GetNextValue (ref int currentPos, string str, out string tokenType) {
			int startPos = 0, stopPos = 0;
			startPos = GetPositionOfNextToken(currentPos, str);
			// quit when necessary
			if (startPos == -1) { 
				tokenType = null;
				return null;
			} else {
				// if we encounter a special token type, we process it here
				switch (str.Substring(startPos, 1)) {
					case "\"":
						// picks up things from one quote to the next 
						stopPos = GetPositionOfClosingChar(startPos, str, "\"", "\"");
						tokenType = "string";
						break;
					case "(":
						// picks up things inside arrays
						stopPos = GetPositionOfClosingChar(startPos, str, "(", ")");
						tokenType = "bracket";
						break;
					case "{":
						// picks up things inside containers w/ labels
						stopPos = GetPositionOfClosingChar(startPos, str, "{", "}");
						tokenType = "brace";
						break;
					case "[":
						// picks up things inside binary data
						stopPos = GetPositionOfClosingChar(startPos, str, "[", "]");
						tokenType = "square";
						break;
					case ",":
						// picks up the separator between values
						stopPos = startPos;
						tokenType = "comma";
						break;
					default:
						// picks up simple tokens -- key-value pairs and the equals sign
						stopPos = GetPositionOfEndOfLiteral(startPos, str);
						tokenType = "literal";
						break;
				}
					
				string returnStr = str.Substring(startPos, stopPos-startPos+1);
				// handle quote removal inside a quote (otherwise processing infinite loops)
				if (returnStr.StartsWith("\"") && returnStr.EndsWith("\"")) 
					returnStr = returnStr.Substring(1, returnStr.Length-2);
				// the writer escapes quotes inside strings
				if (tokenType == "string" || tokenType == "literal")
					returnStr = returnStr.Replace("\\\"", "\"");
				currentPos = stopPos + 1;
				return returnStr;
			}
		}

		// returns the next token starting after startPos, skipping whitespace
		private static int GetPositionOfNextToken (int startPos, string str) {
			for (int i = startPos; i < str.Length; i++) {
				string temp = str.Substring(i,1);
				if (temp == " " || temp == "\t" || temp == "\r" || temp == "\n" || temp == ";") {
					continue;
				} else {
					return i;
				}
			}
			return -1;
		}

		// returns to the first non-blank character starting from the first opening character
		// and accounting for nested pairs of opening and closing characters
		private static int GetPositionOfClosingChar (int startPos, string str, string openingChar, string closingChar) {
			int nested = 0;
			bool foundOpening = false;
			bool inAQuote = false;
			// kill \" strings
			str = str.Replace("\\\"", "\\@");
			for (int i = startPos; i < str.Length; i++) {
				string temp = str.Substring(i,1);
				// allow for nesting only when not in the middle of a string
                if (!inAQuote) {
				    if (temp == closingChar && foundOpening != false) nested--;
				    else if (temp == openingChar) {nested++; foundOpening = true;}
                }
                // if we encounter a quote, we need to stop counting the openings and closings
				// switch the flag back and forth to track whether we entered a quote or left it
                if (openingChar != "\"" && temp == "\"") inAQuote = !inAQuote;
                // if we found a closing match, we're in business
				if (foundOpening && nested == 0) return i;
			}
			return -1; // no closing character found
		}

		// returns the end of a literal (i.e., a non-nested variable) starting at the beginning
		// and iterating to the last non-space character
		private static int GetPositionOfEndOfLiteral (int startPos, string str) {
			for (int i = startPos; i < str.Length; i++) {
				string temp = str.Substring(i,1);
				// the comma test handles weird cases; e.g., Identifier = 2, where it does an
				// erroneous thing and includes the comma with the literal "2"
				if (temp == " " || temp == "\t" || temp == "\r" || temp == "\n" || 
					temp == ";" || (temp == "," && i > startPos)) return i-1;
			}
            return str.Length - 1; // the literal runs to the end of the string
        }
        #endregion

        public NSString initWithData(NSData data, NSStringEncoding encoding) {  
            _string = data.ToString();  
            return this;
        }

        // This is sufficient because the assignation operator doesn't copy;
        // it the format that C# expects for a copy constructor.
        public NSString initWithString(NSString aString) {
            _string = aString._string;
            return this;
        }

        public NSString pathExtension () {
            // basically, we want a path extension to be a string with the period stripped off

            // first check if it has a period, otherwise it's ""
            string returnValue = System.IO.Path.GetExtension(_string);
            returnValue = returnValue.Replace(".", "");
            return (NSString)returnValue;
        }

        // matches Win32 paths as well
        public NSArray componentsSeparatedByString(NSString separator) {
            string[] split = this._string.Split(new string[] {separator}, StringSplitOptions.None);
            return new NSArray(split);
        }

        // behavior is actually the reverse of what it would be in Mac OSX;
        // reason is that the view is inverted in Windows OSes
        public void drawAtPoint(NSPoint aPoint, NSDictionary withAttributes) {
            NSGraphicsContext.currentContext().drawTextAtPoint((string) this, aPoint, withAttributes);
        }

        public NSSize sizeWithAttributes(NSDictionary attr) {
            return NSGraphicsContext.currentContext().SizeOfStringWithAttributes(this, attr);
        }
        #region Comparison operators
        /// <summary>
        /// Returns <c>true</c> if all letters in the string are identical;
        /// does not ignore case sensitivity.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj != null) return _string == obj.ToString();
            else return false;
        }
        public override bool isEqual(NSObject str) {
            return Equals(str);
        }
        public override bool isEqualTo(NSObject obj) { 
            return base.isEqualTo(obj); 
        }
        public bool isEqualToString(NSObject obj) {
            if (obj == null) return false;
            return obj.Equals(this);
        }
        #endregion
        public int length() {
            return this.winString.Length;
        }
        public char characterAtIndex(uint index) {
            if ((long)index < length()) return _string[(int)index];
            return '\0';
        }
        /// <summary>Returns a copy, copy constructor.</summary>
        public override NSObject copy() {	
            return new NSString(_string); 
        }
        public NSMutableString mutableCopy() {
            return new NSMutableString(_string);
        }
        public override string ToString() { return _string.ToString(); }

        public NSString (string str) { _string = str; }

        public string winString { 
            get { return _string; }
            set { _string = value; }
        }

        public static NSString stringWithFormat (string format, params object[] values) {
            return (NSString)String.Format (format, values);
        }

        public NSObject initWithFormat (string format, params object[] values) {
            _string = String.Format (format, values);
            return this;
        }
		
		public NSString stringByAppendingString (string stringToAppend) {
			return (NSString)winString.Insert (winString.Length, stringToAppend);
		}

        public NSString stringByAppendingFormat (string stringFormat, params object[] values) {
            return (NSString)winString.Insert (winString.Length, String.Format (stringFormat, values));
        }

        // method for string concatenation of file paths. Note: If you want to append
        // more than one file path, call this method sequentially.
        public NSString stringByAppendingPathComponent(NSString file) {
            string str1 = this._string.Trim();
            string str2 = file.winString.Trim();
            if (!str1.EndsWith("\\")) str1 += "\\";
            if (str2.StartsWith("\\")) str2 = str2.Substring(1);
            return (NSString)(str1+str2);
        }

        public NSString substringToIndex (int nIndex) { 
            return (NSString)winString.Substring(0, nIndex);
        }

        public NSString substringFromIndex (int nIndex) { 
            return (NSString)winString.Substring (nIndex);
        }

        public NSRange rangeOfString (string subString) {
            int firstPos = winString.IndexOf (subString, 0);
            // according to Apple docs, for a range of length = 0, should be set to NSNotFound,
            // which in their implementation should be a constant value ~ 2*10^9.

            if (firstPos != -1) return new NSRange (firstPos, subString.Length);
            return new NSRange(int.MaxValue, 0);
        }

        public NSRange rangeOfString (string subString, int options) {
            bool backwards = (options & (int)NSStringSearchOptions.NSBackwardsSearch) != 0;
            int firstPos = -1;
            if ((options & (int)NSStringSearchOptions.NSCaseInsensitiveSearch) != 0) 
                firstPos = backwards ? winString.ToLower().LastIndexOf (subString.ToLower()) : winString.ToLower().IndexOf (subString.ToLower(), 0);
            else firstPos = backwards ? winString.LastIndexOf (subString) : winString.IndexOf (subString, 0);

            if (firstPos != -1) return new NSRange (firstPos, subString.Length);
            return new NSRange(int.MaxValue, 0);
        }

        public bool hasSuffix(NSString aString) {
            if (aString == null) return false;
            if ((string)aString == "") return false;
            return _string.EndsWith((string)aString);
        }

        public double doubleValue () {
            // strip out trailing F or D characters from numbers
            double returnValue = 0.0;
            try {
                string returnStr = winString.Replace("f", "");
                returnStr = returnStr.Replace("F", "");
                returnStr = returnStr.Replace("d", "");
                returnStr = returnStr.Replace("D", "");
                returnStr = returnStr.Replace("\"", "");	// remove quotes
                if (Information.IsNumeric(returnStr)) returnValue = Double.Parse(returnStr);
            } catch (Exception) {}
            return returnValue;
        }
                
        public float floatValue () {
            try {
                return (float)Double.Parse(winString.Replace("\"", ""));
            } catch (Exception) {return 0.0f;}
        }
                
        public int intValue () {
            if (winString == "YES") return 1;
            if (winString == "NO") return 0;
            try {
                return (int)Double.Parse(winString.Replace("\"", ""));
            } catch (Exception) {return 0;}
        }

        public static implicit operator string (NSString x) {
            if (x != null) return x.winString;
            return null;
        }
        public static implicit operator NSString (string x) {
            if (x != null) return ns(x);
            return null;
        }

        public override int GetHashCode () {
            return _string.GetHashCode ();
        }

        // alloc init string with string
        public static NSString stringWithString (NSString str) {
            return new NSString (str.winString);
        }

        public int hash () { 
            return _string.GetHashCode (); 
        }

        // returns NSOrderedAscending if self < str, NSOrderedDescending if self > str, NSOrderedSame otherwise
        public NSComparisonResult caseInsensitiveCompare(NSString str) { 
            return (NSComparisonResult)String.Compare(_string, str._string, true); 
        }

        public NSString lowercaseString () {
            return new NSString (_string.ToLower());
        }

        // implements the same funcionality as Mac OSX NSString, except that the underlying
        // string type is pretty different. In the first step we're just converting it to
        // a .NET IRange as is done in the Mac OSX code.
        public NSString substringWithRange(NSRange aRange) {
            int idx1 = aRange.location;
            int size1 = aRange.length;
            if (idx1 != int.MaxValue && size1 <= _string.Length-idx1) { // operation defined
                return (NSString)_string.Substring(idx1, size1);
            } else return ns("");
        }

        public NSString lastPathComponent() {
            string retVal = System.IO.Path.GetFileName(_string);
            if (retVal == string.Empty) retVal = System.IO.Path.GetDirectoryName(_string);
            return (NSString)retVal;
        }

        // doesn't know how to interpret ".." direct followed by the slash
        public NSArray pathComponents() {
            // First step is to remove trailing and leading whitespace
            string newString = _string.Trim();
            // Second step is to modify paths with a mixture of forward and backslashes
            // to use all backslashes
            newString = newString.Replace("/", "\\");
            // Third step is to break the string into a list of strings delimited by the
            // backslash character.
            NSArray returnedArray = ((NSString)newString).componentsSeparatedByString((NSString)"\\");
            // Fourth and fifth steps: add backslashes at the beginning and/or end of the
            // string if the name of the file name starts and/or ends with a backslash.
            if (newString.Substring(0,1) == "\\") ((NSString)returnedArray.objectAtIndex(0)).winString = "\\";
            if (newString.Substring(newString.Length-1,1) == "\\") ((NSString)returnedArray.objectAtIndex(returnedArray.count()-1)).winString = "\\";
            return returnedArray;
        }

        // method definition is correct in OS 10
        public static NSString pathWithComponents(NSArray components) {
            string outputString = "";
            bool addSlashAtBeginning = false, addSlashAtEnd = false;
            // Step 1 add all strings together, separated by backslashes; if an arg is
            // "\\" then set the appropriate variable to record it at the end.
            int i = 0;
            foreach (NSString str in components.winArray) {
                string temp = ((string)str).Replace("/", "\\");	// convert to the windows path separator
                if (temp != "\\") outputString += temp + "\\";
                else if (i == 0) addSlashAtBeginning = true;    
                else if (i == components.count()-1) addSlashAtEnd = true;
                i++;
            }
            // Step 2 remove backslash from the end
            if (outputString.Length > 0) outputString = outputString.Substring(0, outputString.Length-1);
            // Step 3 and 4 add a slash if necessary to the beginning and end
            if (addSlashAtBeginning) outputString = "\\" + outputString;
            if (addSlashAtEnd) outputString = outputString + "\\";
            return (NSString)outputString;
        }

        public NSString copyWithZone (NSZone zone) {
            return new NSString (_string);
        }

        // NSOrderedAscending if self < aString, 
        // NSOrderedDescending if self > aString,
        // NSOrderedSame if they are equal.
        public NSComparisonResult compare (NSString ns) {
            switch (_string.CompareTo (ns.winString)) {
                case -1:
                    return NSComparisonResult.NSOrderedAscending;
                case 1:
                    return NSComparisonResult.NSOrderedDescending;
                default:
                    return NSComparisonResult.NSOrderedSame;
            }
        }
    }
    #endregion

    #region NSMutableString
    //-----
    // This class implements a Mutable String
    public class NSMutableString : NSString {
        public NSMutableString() : base () {}
        public NSMutableString(string str) { _string = str; }

        public void setString(NSString myString) {
            if (myString.winString == "FixedHeight") Console.WriteLine();
            winString = myString;
        }

        public static NSMutableString stringWithCapacity(uint capacity) {
            return new NSMutableString();
        }

        public void appendString(string aString) {
            if (aString == "FixedHeight") Console.WriteLine();
            _string += aString;
        }

        #region * Conversion operators
        public static implicit operator string (NSMutableString x) {
            if (x != null) return x.winString;
            return null;
        }
        public static implicit operator NSMutableString (string x) {
            if (x != null) return new NSMutableString(x);
            return null;
        }
        #endregion
        #region unknown
        public static NSMutableString stringWithFormat (string format, params object[] values) {
            return (NSMutableString)String.Format (format, values);
        }
        #endregion
    }
    #endregion

    #region NSNotification
    //-------
    // The notification class encompasses NSNotification information and provides access
    // to information posted when a message or notification is sent from one object to
    // another.
    public class NSNotification : NSObject
    {
        #region Member variables
        private string          _name;
        private NSDictionary    _userInfo;
        private NSObject        _object;
        #endregion

        //--------
        // allocate a new inotification class
        public NSNotification(string name, NSObject obj, NSDictionary userInfo) {
            _name = name;
            _userInfo = userInfo;
            _object = obj;
        }
        public NSNotification(string name, NSObject obj) : this(name, obj, null) {}

        
        // obtaining a notificationObject
        public NSObject object_() { return _object; }

        public NSString name () { return new NSString (_name); }

        public NSDictionary userInfo() { return _userInfo; }
    }
    #endregion
}

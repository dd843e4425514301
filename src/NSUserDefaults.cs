/*
 * Keeps user preferences in a dictionary. The shared instance loads it from a per-user ini file
 * when it is created, and synchronize and the finalizer write it back as the dictionary's
 * description text. Values are stored as strings, so the typed getters parse them and fall back to
 * zero or false. _NSPointerValue wraps any object with identity equality.
 */
using System;
using System.Data.OleDb;

using System.IO;


namespace NextStep
{
    #region /* <NSUserDefaults> */

    public class NSUserDefaults : NSObject
    {
        #region /* Initializers */

        /// <summary>
        /// Created lazily by standardUserDefaults and shared for the process; the first call reads
        /// the file.
        /// </summary>
        static NSUserDefaults _sharedDefaults = null;
        /// <summary>
        /// Static, so turning it off in removePersistentDomainForName stops saving from synchronize
        /// and from every instance's finalizer for the rest of the process.
        /// </summary>
        static bool AutoSaveDefaults = true;

        public NSUserDefaults()
        {
            Load();
        }

        #endregion

        //NS
        public static NSUserDefaults standardUserDefaults()
        {
            if (_sharedDefaults == null)
                _sharedDefaults = new NSUserDefaults();
            return _sharedDefaults;
        }

        //NS
        public bool synchronize()
        {
            if (AutoSaveDefaults)
                Save();

            return true;
        }

        NSMutableDictionary _data = new NSMutableDictionary();
        int _saveCallErrorCount = 0; // after 5 errors, we'll throw an exception!

        string GetFilePath()
        {
            // Builds the path from the app folder and the Windows user name followed by
            // _preferences.ini, so each account has its own file.
            return NextStep.Definitions.ExtraMethods.GetAppFolder() + "\\" + Environment.UserName + "_preferences.ini";
        }

        void Load()
        {
            string filePath = GetFilePath();
            StreamReader sr = null;
            try
            {
                // A missing file leaves _data as the empty dictionary it started with.
                if (File.Exists(filePath))
                {
                    sr = new StreamReader(filePath);
                    string readStr = sr.ReadToEnd();

                    _data = ((NSString)readStr).propertyList();
                    sr.Close();
                }
            }
            catch (Exception err)
            {
                // Load errors are shown to the user and the dictionary held before is kept, so the
                // program continues with it.
                System.Windows.Forms.MessageBox.Show("Error loading preferences ini file:  " + err.Message);
                if (err is NSException)
                    System.Windows.Forms.MessageBox.Show(err.ToString());

                try
                {
                    sr.Close();
                }
                catch (Exception)
                {
                    ;
                }
            }
        }

        void Save()
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(GetFilePath(), false)) // Create for writing
                    sw.Write( (String) _data.description());
            }
            catch (Exception err)
            {
                // Failures are counted across calls and never reset, so the sixth failed save
                // throws, wrapping the last error.
                _saveCallErrorCount++;
                if (_saveCallErrorCount > 5)
                    throw new Exception("Attempt to Save NSUserDefaults has failed more than 5 times.", err);
            }
        }

        public void removePersistentDomainForName(NSString domainName) {
            string filePath = GetFilePath();
            // Saving is turned off before the delete, so the in-memory values are not written back
            // even if the delete fails.
            AutoSaveDefaults = false;
            try
            {
                File.Delete (filePath);
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show("Error deleting preferences ini file:  " + err.Message);
                if (err is NSException)
                    System.Windows.Forms.MessageBox.Show(err.ToString());
            }
        }

        public void removeObjectForKey(NSString defaultName) {
            _data.removeObjectForKey(defaultName);
        }

        public void setInteger(int value, NSString defaultName)
        {
            _data.setObject(value.ToString(), defaultName);
        }

        public void setFloat(float value, NSString defaultName)
        {
            _data.setObject(value.ToString(), defaultName);
        }

        public void setBool(bool value, NSString defaultName)
        {
            // Stored as "1" or "0" because boolForKey treats only "1" as true.
            if (value)
                setObject("1", defaultName);
            else
                setObject("0", defaultName);
        }

        public NSData dataForKey(NSString defaultName)
        {
            NSObject obj = objectForKey(defaultName);
            NSData retData = null;

            if (obj is NSData)
                retData = (NSData)obj;
            else
                retData = new NSData((NSString)obj);

            // Every value returned here is flagged as binary data, including one built from a
            // stored string.
            retData.dataIsBinaryData = true;
            return retData;
        }

        public int integerForKey(NSString defaultName)
        {
            try
            {
                // A missing key and text that is not an integer both land in the catch and give 0.
                return Convert.ToInt32(this.objectForKey(defaultName)._stringValue);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public NSString stringForKey(NSString defaultName)
        {
            NSObject obj = objectForKey(defaultName);
            // Numbers come back as their description text; anything else is cast to NSString.
            return (obj is NSNumber) ? obj.description() : (NSString)obj;
        }

        public bool boolForKey(NSString defaultName)
        {
            NSObject val = objectForKey(defaultName);
            // Missing keys and any stored text other than "1" read as false.
            if (val == null)
                return false;
            else if (val._stringValue == "1")
                return true;

            return false;

        }

        /// <summary>
        /// Returns the Float value associated with the specified key in the user's preferences.
        /// </summary>
        /// <param name="defaultName"></param>
        /// <returns></returns>
        public float floatForKey(NSString defaultName)
        {
            try
            {
                NSObject obj = objectForKey(defaultName);
                if (obj != null)
                    return (float)Convert.ToDouble(obj._stringValue);

                return 0.0f;
            }
            catch (Exception)
            {
                return 0.0f;
            }
        }

        public NSObject objectForKey(NSString defaultName)
        {
            return _data.objectForKey(defaultName);
        }

        public void setObject(NSObject value, NSString defaultName)
        {
            _data.setObject(value, defaultName);
        }

        /// <summary>
        /// Fills only absent keys, so values already loaded from the file win over the registered
        /// defaults.
        /// </summary>
        public void registerDefaults(NSDictionary aDictionary)
        {
            NSArray keys = aDictionary.allKeys();
            NSArray existingKeys = this._data.allKeys();

            int keyCount = keys.count();

            for (int i = 0; i < keyCount; i++)
            {
                NSString key = (NSString)keys.objectAtIndex(i);

                if (!existingKeys.containsObject(key))
                    setObject(aDictionary.objectForKey(key), key);
            }   
        }

        /// <summary>
        /// Saves when the object is collected, unless saving has been turned off.
        /// </summary>
        ~NSUserDefaults()
        {
            if (AutoSaveDefaults)
                Save();
        }
    }

    #endregion

    public class _NSPointerValue : NSValue {
        public _NSPointerValue(object value) {
            _wrappedObject = value;
        }

        public override bool isEqual(NSObject other) {
            // Compares by identity of the wrapped object, unwrapping the other side if it is also
            // an _NSPointerValue. So two wrappers of one object are equal, and so is a wrapper
            // compared with that object itself.
            return object.ReferenceEquals(other is _NSPointerValue ? ((_NSPointerValue)other)._wrappedObject : other, _wrappedObject);
        }
    }
}

/*
 * Wraps a Hashtable of NSObject keys to NSObject values and adds factory and init methods that
 * fill it or copy it. Lookups and removals use the table's hash lookup first and then fall back to
 * a linear scan with Equals, so keys that compare equal but hash differently are still found.
 * GetDescriptionRecursive, together with FormatStringForOutput and NSArray's matching method,
 * renders the tree as brace-delimited text with sorted keys. Removing a key raises listChanged for
 * any subscriber.
 */
using System;
using System.Collections;
using System.Text;
using NextStep.Definitions;

namespace NextStep
{
    /// <summary>
    /// Summary description for NSDictionary.
    /// </summary>
    public class NSDictionary : NSObject
    {
        public delegate void ListChangeEventHandler(NSDictionary sender);
        /// <summary>
        /// In this class only removeObjectForKey raises it, after its removal step.
        /// </summary>
        public event ListChangeEventHandler listChanged;

        protected Hashtable _list;

        public static NSDictionary dictionaryWithObject(NSObject anObject, NSString forKey)
        {
            // The trailing null fills out the object/key array; initWithObjectsAndKeys skips a
            // pair whose object is null, so index 3 is never read.
            return new NSDictionary().initWithObjectsAndKeys(new NSObject[3] { anObject, forKey, null });
        }

        /// <summary>
        /// Takes alternating object, key entries and replaces any existing contents. A pair with a
        /// null object is skipped. A non-null object in the last slot of an odd-length array has no
        /// key and throws IndexOutOfRangeException, and Hashtable.Add throws on a duplicate or null
        /// key.
        /// </summary>
        public NSDictionary initWithObjectsAndKeys(params NSObject[] array)
        {
            _list = new Hashtable();
            for (int i = 0; i < array.Length; i += 2)
            {
                NSObject objToAdd = array[i];
                if (objToAdd != null)
                    this._list.Add(array[i + 1], objToAdd);
            }
            return this;
        }


        public static NSDictionary dictionaryWithObjectsAndKeys(params NSObject[] array)
        {
            return new NSDictionary().initWithObjectsAndKeys(array);
        }

        /// <summary>
        /// This method takes the keys and objects from the otherDictionary and loads them into the instance.
        /// </summary>
        /// <param name="otherDictionary">The dictionary to be copied.</param>
        public object initWithDictionary_(NSDictionary otherDictionary)
        {
            // Hashtable's copy constructor copies the entries only, so both dictionaries share the
            // same key and value objects.
            _list = new Hashtable(otherDictionary._list);
            return this;
        }


        public static NSDictionary dictionaryWithDictionary_(NSDictionary original)
        {
            return (NSDictionary)new NSDictionary().initWithDictionary_(original);
        }

        /// <summary>
        /// zone is not used; the copy shares its entries with this dictionary.
        /// </summary>
        public virtual object copyWithZone(NSZone zone)
        {
            return new NSDictionary().initWithDictionary_(this);
        }

        public override NSString description()
        {
            return (NSString)this.GetDescriptionRecursive("");
        }

        /// <summary>
        /// Orders keys by their description text; if either key is null the pair counts as equal.
        /// </summary>
        int CompareKeys(NSObject obj1, NSObject obj2, object context)
        {
            if ((obj1 != null) && (obj2 != null))
                return obj1.description().ToString().CompareTo(obj2.description().ToString());
            return 0;
        }

        /// <summary>
        /// Returns a text string that represents the hierarchy in the dictionary in EOF format.
        /// Note that the array handles embedded dictionaries and the GetDescriptionRecursive in NSArray
        /// is called here.
        /// </summary>
        /// <param name="indent">A string of blank space to indent any level.</param>
        /// <returns>NSDictionary in text format</returns>
        internal string GetDescriptionRecursive(string indent)
        {
            // Keys are sorted because Hashtable order is unspecified, which keeps the output
            // stable. For example, key k with a value that describes as x,y at indent "" gives {,
            // then a line of four spaces and k = "x,y";, then }.
            StringBuilder desc = new StringBuilder("");
            desc.Append("{\r\n");
            // Nested collections receive the deeper indent, so their own closing brace lines up
            // with the key that holds them.
            string newIndent = indent + "    ";
            NSArray subList = this.allKeys();

            foreach (NSObject key in subList.sortedArrayUsingFunction(new SortFunctionEvent(CompareKeys), null))
            {
                NSObject value = this.objectForKey(key);
                NSString st = key.description();

                desc.Append(newIndent);
                desc.Append(FormatStringForOutput(st));

                desc.Append(" = ");

                if (value is NSDictionary)
                    desc.Append(((NSDictionary)value).GetDescriptionRecursive(newIndent));
                else
                    if (value is NSArray)
                    desc.Append(((NSArray)value).GetDescriptionRecursive(newIndent));
                else
                    if ((value is NSData) && (((NSData)value).dataIsBinaryData))
                {
                    // Binary NSData is written as its Base64 text inside square brackets; text
                    // NSData falls through to its description.
                    desc.Append("[" + ((NSData)value).FormatForSerialization() + "]");
                }
                else
                {
                    desc.Append(FormatStringForOutput(value.description()));
                }
                desc.Append(";\r\n");
            }

            desc.Append(indent);
            desc.Append("}\r\n");

            return desc.ToString();
        }

        /// <summary>
        /// Null or empty gives two quote marks. Otherwise embedded quotes are backslash-escaped,
        /// and the text is quoted when it has whitespace or any of , ; ( { [ ) } ]; so a;b becomes
        /// "a;b". The escaped text is written back into value.winString, changing the NSString
        /// passed in.
        /// </summary>
        public static string FormatStringForOutput(NSString value)
        {
            if ((value == null) || (value.length() == 0)) value = "\"\"";
            else
            {
                value.winString = value.winString.Replace("\"", "\\\"");
                if (value.hasWhiteSpaceChars() || value.winString.IndexOfAny(new char[] { ',', ';', '(', '{', '[', ')', '}', ']' }) >= 0)
                    value.winString = "\"" + value.winString + "\"";
            }
            return value.winString;
        }

        public NSDictionary()
        {
            this._list = new Hashtable();
        }

        /// <summary>
        /// Tries the hash lookup first, then scans every entry with key.Equals; returns null when
        /// nothing matches.
        /// </summary>
        public NSObject objectForKey(NSObject key)
        {
            NSObject retVal = (NSObject)_list[key];
            if (retVal == null)
            {
                //Searches through all the hashtable for the matching
                //nsobject.
                foreach (DictionaryEntry de in winHashtable)
                {
                    if (key.Equals(de.Key))
                        return (NSObject)de.Value;
                }
            }
            return retVal;
        }

        protected void TriggerChangeEvent()
        {
            // If something is listening for an event from this dictionary, then trigger it now.
            if (this.listChanged != null)
                this.listChanged(this);
        }

        /// <summary>
        /// Removes by hash first. If that finds nothing, it scans for a key that Equals the given
        /// one and rebuilds the table without every entry holding that same value object, so keys a
        /// and b both mapped to X are both dropped. listChanged fires in every case, even when
        /// nothing was removed.
        /// </summary>
        public void removeObjectForKey(NSObject key)
        {
            NSObject retVal = (NSObject)_list[key];
            this._list.Remove(key);

            //Did object not contain it?
            if (retVal == null)
            {
                // loop through hash, with reference equals.  then remove
                object objectToRemove = null;

                foreach (DictionaryEntry de in winHashtable)
                {
                    if (key.Equals(de.Key))
                    {
                        objectToRemove = de.Value;
                        break;
                    }
                }

                if (objectToRemove != null)
                {
                    // A new table is built instead of removing entries during the foreach, which a
                    // Hashtable enumerator does not allow.
                    Hashtable newHash = new Hashtable();

                    foreach (DictionaryEntry de in winHashtable)
                    {
                        if (!Object.ReferenceEquals(de.Value, objectToRemove))
                            newHash.Add(de.Key, de.Value);
                    }

                    this._list = newHash;
                }


            }
            TriggerChangeEvent();
        }


        /// <summary>
        /// Unlike removeObjectForKey, this raises no listChanged.
        /// </summary>
        public void removeAllObjects()
        {
            this._list.Clear();
        }

        /// <summary>
        /// Enumerates DictionaryEntry items of the live table, in Hashtable order.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        public virtual NSEnumerator keyEnumerator()
        {
            return new NSEnumerator(this, true);
        }

        public virtual NSEnumerator objectEnumerator()
        {
            return new NSEnumerator(this, false);
        }

        /// <summary>
        /// The order of the result follows Hashtable enumeration, which is unspecified.
        /// </summary>
        public NSArray allValues()
        {
            ArrayList objects = new ArrayList();
            foreach (DictionaryEntry entry in this._list)
                objects.Add(entry.Value);
            return new NSArray(objects);
        }

        public NSArray allKeys()
        {
            ArrayList keys = new ArrayList();
            foreach (DictionaryEntry entry in this._list)
                keys.Add(entry.Key);
            return new NSArray(keys);
        }

        /// <summary>
        /// Compares with anObject.isEqual, so anObject must not be null; returns an empty array
        /// when no value matches.
        /// </summary>
        public NSArray allKeysForObject(NSObject anObject)
        {
            ArrayList keys = new ArrayList();
            foreach (DictionaryEntry entry in this._list)
                if (anObject.isEqual((NSObject)entry.Value)) keys.Add(entry.Key);
            return new NSArray(keys);
        }

        public int count()
        {
            return this._list.Count;
        }

        /// <summary>
        /// Exposes the live table; assigning replaces the whole contents without raising
        /// listChanged.
        /// </summary>
        public Hashtable winHashtable
        {
            get { return this._list; }
            set { this._list = value; }
        }
    }
}

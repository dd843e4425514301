/*
 * Wraps a non-generic ArrayList of NSObject items behind Foundation-style array methods. Factory
 * and init methods fill the list, query methods read it by index or equality, and the sort and
 * reverse-enumeration methods work on copies. Every member uses the single _array field, which
 * winArray and the ArrayList constructor can replace with a caller's list, so both sides then see
 * the same contents. Sorting goes through the nested ArrayComparer, which turns a delegate or
 * selector result into IComparer's -1/0/1. GetDescriptionRecursive builds the nested, indented
 * text that description returns.
 */
using System;
using System.Collections;
using NextStep.Definitions;
using System.Text;

namespace NextStep
{
	//--------------------------------------------------
	// Class NSArray
	//--------------------------------------------------

	public class NSArray : NSObject, IEnumerable
	{
		/// <summary>
		/// Backing list; the ArrayList and Hashtable constructors and the winArray setter replace
		/// it.
		/// </summary>
		protected ArrayList _array = new ArrayList();

		public static NSArray array()
		{
			return new NSArray();
		}

        /// <summary>
        /// Appends non-null arguments in order after any items already present; nulls are skipped,
        /// not stored.
        /// </summary>
        public virtual NSArray initWithObjects(params NSObject[] array)
        {
            foreach (NSObject s in array)
                if (s != null) addObject(s);
            return this;
        }

        /// <summary>
        /// Reads only the first count entries and skips nulls among them; a count above the array
        /// length throws IndexOutOfRangeException.
        /// </summary>
        public NSArray initWithObjects_count(NSObject[] array, int count)
        {
            for (int i = 0; i < count; i++)
            {
                NSObject s = array[i];
                if (s != null) addObject(s);
            }
            return this;
        }

        /// <summary>
        /// Checks this array's items in order and compares each with the other array's items in
        /// order, so the result is the earliest item here that isEqual to anything there; null when
        /// nothing matches or either array is empty.
        /// </summary>
        public NSObject firstObjectCommonWithArray(NSArray otherArray)
        {
            foreach (NSObject s in _array)
            {
                foreach (NSObject obj in otherArray.winArray)
                    if (s.isEqual(obj))
                        return s;
            }
            return null;
        }
        
        public NSArray(string[] list)
        {
            foreach (string s in list)
            {
                addObject(ns(s));
            }
        }


        public NSArray subarrayWithRange(NSRange range)
        {
            // Only the end is checked: location 2 and length 3 on a four-item array give 5 > 4 and
            // throw.
            if (range.location + range.length > count())
                throw new System.Exception("NSRAngeException.  The range falls outside the bounds of the list");
            ArrayList a = new ArrayList();
            for (int i = range.location; i < range.location + range.length; i++)
                a.Add(winArray[i]);
            // The new array gets a fresh list, but its items are the same references as here.
            return new NSArray(a);
        }

        public NSString componentsJoinedByString(NSString separator)
        {
            string s = "";
            // Appends each item except the last, followed by the separator, then the last item
            // alone: a, b, c with ", " give "a, b, c"; an empty array gives an empty string.
            for (int i = 0; i < count() - 1; i++)
                s = s + winArray[i].ToString() + separator;
            if (count() > 0)
                s += winArray[count() - 1].ToString();
            return s;
        }

        public NSObject lastObject()
        {
            int index = _array.Count - 1;
            // Returns null on an empty array instead of throwing.
            if (index < 0) return null;
            return (NSObject)_array[index];
        }

        public void removeLastObject()
        {
            int index = _array.Count - 1;
            // Requires at least one item; on an empty list the index is -1 and RemoveAt throws.
            _array.RemoveAt(index);
        }

        public static NSArray arrayWithObject(NSObject anObject)
        {
            return new NSArray(anObject);
        }
        
        public int count()
        {
            return _array.Count;
        }
        
        public ArrayList winArray
        {
            get { return _array; }
            set { _array = value; }
        }
        
        public int indexOfObject(NSObject obj)
        {
            int i = 0;
            foreach (NSObject o in _array)
            {
                if (o.isEqualTo(obj)) return i;
                i++;
            }
            // Matches with isEqualTo in list order and returns the first hit; Int32.MaxValue, not
            // -1, means not found.
            return Int32.MaxValue;
        }
        
        public NSEnumerator objectEnumerator()
        {
            return new NSEnumerator(_array);
        }
        
        public NSObject objectAtIndex(int index)
        {
            return (NSObject)_array[index];
        }
        
        public NSArray()
        {
            _array = new ArrayList();
        }
        
        public void makeObjectsPerformSelector(SEL aSelector)
        {
            // Sends the selector to every item in list order.
            foreach (NSObject o in _array)
                o.performSelector(aSelector);
        }
        
        public void makeObjectsPerformSelector(SEL aSelector, NSObject withObject)
        {
            foreach (NSObject o in _array)
                o.performSelector(aSelector, withObject);
        }
   
        public NSArray(NSObject withObject)
        {
            addObject(withObject);
        }
        
        public void replaceObjectAtIndex(int index, NSObject obj)
        {
            // Replacement is a remove followed by an insert at the same index. When the removed
            // item was the last one, index now equals Count and the new item is appended: [a, b,
            // c] with index 2 becomes [a, b] and then [a, b, x].
            _array.RemoveAt(index);
            if (_array.Count == 0) 
                _array.Add(obj);
            else
                if (index >= _array.Count) 
                    _array.Add(obj);
                else
                    _array.Insert(index, obj);
        }

        public NSEnumerator reverseObjectEnumerator()
        {
            // Builds a reversed copy, so later changes to this array do not reach the enumerator's
            // list.
            ArrayList a = new ArrayList(_array.Count);
            for (int i = _array.Count - 1; i >= 0; i-- )
                a.Add(_array[i]);
            return new NSEnumerator(a);
        }

        internal string GetDescriptionRecursive(string indent)
        {
            // Produces the indent, "(", one line per item, and a closing ")" at the same indent;
            // nested dictionaries and arrays recurse with four more spaces of indent.
            StringBuilder result = new StringBuilder(indent);
            result.Append("(\r\n");
            String newIndent = indent + "    ";
            foreach (NSObject obj in _array)
            {
                // Each item line starts with the indent plus four spaces and ends with ",\r\n"; a
                // null item leaves only that prefix and the comma.
                result.Append(newIndent);
                if (obj is NSDictionary)
                    result.Append(((NSDictionary)obj).GetDescriptionRecursive(newIndent));
                else if (obj is NSArray)
                    result.Append(((NSArray)obj).GetDescriptionRecursive(newIndent));
                else if (obj is NSData && ((NSData)obj).dataIsBinaryData)
                {
                    // Binary NSData is written in square brackets using its serialization format
                    // instead of its description.
                    result.Append("[" + ((NSData)obj).FormatForSerialization() + "]");
                }
                else if (obj != null)
                {
                    result.Append(NextStep.NSDictionary.FormatStringForOutput(obj.description()));
                }
                result.Append(",\r\n");
            }
            // Strips the last item's trailing ",\r\n", which is three characters; an empty array
            // skips this and yields "(\r\n\r\n)\r\n" after the indent.
            if (_array.Count > 0) result.Remove(result.Length - 3, 3);
            result.Append("\r\n");
            result.Append(indent);
            result.Append(")\r\n");
            return result.ToString();
        }

        #region Overriden from NSObject

        public override NSString description()
        {
            return GetDescriptionRecursive("");
        }
        #endregion //Overriden from NSObject

        public bool containsObject(NSObject obj)
        {
            // Uses ArrayList.Contains, so equality here is Object.Equals, not isEqualTo.
            return _array.Contains(obj);
        }
        
        public int indexOfObjectIdenticalTo(NSObject obj)
        {
            int i = 0;
			// NSString targets are compared with Equals; every other target must be the very same
			// reference.
			bool isAString = obj is NSString;

            foreach (NSObject o in _array)
            {
				if (!isAString)
				{
					if (object.ReferenceEquals(obj, o)) return i;
				}
				else
				{
					if (obj.Equals(o)) return i;
				}
                i++;
            }
            return Int32.MaxValue;
        }
        
        public void removeObjectAtIndex(int index)
        {
            _array.RemoveAt(index);
        }
        
        public void insertObject(NSObject obj, int index)
        {
            // An index at or past the end appends instead of throwing: inserting at 7 into three
            // items makes the new item the fourth.
            if (_array.Count == 0) _array.Add(obj);
            else
                if (index >= _array.Count) _array.Add(obj);
                else _array.Insert(index, obj);
        }

        public void removeObject(NSObject obj)
        {
            // Removes only the first item that Equals obj; when nothing matches, the list is left
            // unchanged.
            _array.Remove(obj);
        }
        
        public void removeAllObjects()
        {
            _array.Clear();
        }

        public NSArray(int arrayWithCapacity)
        {

        }
        
        public NSArray(ArrayList array)
        {
            // Shares the caller's list instead of copying it.
            _array = array;
        }

        public NSArray(Hashtable list)
        {
            _array = new ArrayList();
            // Adds only the table's values; Hashtable enumeration order is unspecified, so the
            // item order is too.
            foreach (DictionaryEntry de in list)
            {
                object o = de.Value;
                _array.Add(o);
            }
        }

        public static NSArray arrayWithObjects(params NSObject[] array)
        {
            NSArray p = new NSArray();
            foreach (NSObject s in array)
            {
                // Null arguments are skipped.
                if (s != null) p.addObject(s);
            }
            return p;
        }
        
        public static NSArray arrayWithObjects(NSObject[] objects, uint count)
        {
            NSArray array = new NSArray();
            // Unlike the params overload, this one stores nulls among the first count entries.
            for (uint i = 0; i < count; i++) array.addObject(objects[i]);
            return array;
        }

        public static NSArray arrayWithArray(NSArray array)
        {
            NSArray n = new NSArray();
            
            // Copies item references into a new list, so later adds or removals on either array do
            // not affect the other.
            foreach (NSObject obj in array)
                n.addObject(obj);
            
            return n;
        }
        
        public void addObject(NSObject obj)
        {
            _array.Add(obj);
        }

		public NSArray sortedArrayUsingFunction(SortFunctionEvent comparator, object context)
		{
			return Sort(comparator, null, context);
		}

		/// <summary>
		/// Sorts a shallow copy and returns it in a new array, leaving this one unchanged; a
		/// non-null comparator takes precedence over the selector. ArrayList.Sort is not stable, so
		/// items that compare equal may change their relative order.
		/// </summary>
		protected NSArray Sort(SortFunctionEvent comparator, SEL selector, object context)
		{
			try
			{
				ArrayComparer arrayComparer;
				if (comparator != null)
					arrayComparer = new ArrayComparer(comparator, context);
				else
					arrayComparer = new ArrayComparer(selector, context);

				ArrayList a = new ArrayList();
				foreach (object obj in _array)
				{
					if (obj == null) Console.WriteLine("");
					a.Add(obj);
				}
				a.Sort(arrayComparer);
				return new NSArray(a);
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

		public NSArray sortedArrayUsingSelector(SEL selector)
		{
			return Sort(null, selector, null);
		}

		/// <summary>
		/// Builds a separate list that holds the same item references for the mutable array.
		/// </summary>
		public NSMutableArray mutableCopy()
		{
			ArrayList a = new ArrayList();
			foreach (object obj in winArray)
			{
				a.Add(obj);
			}
			return new NSMutableArray(a);
		}

		#region class ArrayComparer

		/// <summary>
		/// Adapts either a SortFunctionEvent delegate or a selector to IComparer; each constructor
		/// sets only one of the two.
		/// </summary>
		private class ArrayComparer : IComparer
		{
			private SortFunctionEvent _comparerMethod;
			private SEL _comparerMethodAsASel;
			private object _context;
			/// <summary>
			/// Counts the comparisons that produced a result.
			/// </summary>
			public int m_count = 0;

			public ArrayComparer(SortFunctionEvent comparerMethod, object context)
			{
				_comparerMethod = comparerMethod;
				_context = context;
			}

			public ArrayComparer(SEL comparerMethod, object context)
			{
				_comparerMethodAsASel = comparerMethod;
				_context = context;
			}

			public int Compare(Object x, Object y)
			{
				try
				{
					if (x==null) Console.WriteLine("null object in sort");
					NSObject a = (NSObject)x;
					NSObject b = (NSObject)y;
					NSComparisonResult result;
					// The delegate path passes the stored context through; the selector path calls
					// performSelector on the left item with the right item as the argument and
					// reads the returned object as an int.
					if (_comparerMethod != null)
						result = (NSComparisonResult)_comparerMethod(a, b, _context);
					else
						result = (NSComparisonResult)(int)a.performSelector(_comparerMethodAsASel, b);
					m_count++;

					// Any value other than ascending or descending is treated as equal.
					switch (result)
					{
						case NSComparisonResult.NSOrderedAscending:
							return -1;
						case NSComparisonResult.NSOrderedDescending:
							return 1;
						case NSComparisonResult.NSOrderedSame:
						default:
							return 0;
					}
				}
				catch (System.Exception ex)
				{
					throw ex;
				}
			}
		}
		#endregion	//class ArrayComparer
		#region IEnumerable Members
		/// <summary>
		/// Enumerates the live list; adding or removing items during a foreach makes ArrayList's
		/// enumerator throw InvalidOperationException.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _array.GetEnumerator();
		}

		#endregion
	}
}

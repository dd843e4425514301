/*
 * Walks a list one element per call and returns null once past the end. For a dictionary it copies
 * the keys or the values into its own list, and rebuilds that list whenever the dictionary raises
 * listChanged.
 */
namespace NextStep {
	using System;
	using System.Collections;

    public class NSEnumerator
    {
		private int _index;
		private ArrayList _array;
		private bool _isKeyEnumerator;

		public NSEnumerator(NSDictionary dict, bool isKeyEnumerator) {
			_isKeyEnumerator = isKeyEnumerator;
			dict.listChanged += new NSDictionary.ListChangeEventHandler(dict_listChanged);
			CreateDictionaryArray(dict);
		}

		private void CreateDictionaryArray(NSDictionary dict) {
			_array = new ArrayList();

			if(_isKeyEnumerator) {
				foreach(object key in dict.winHashtable.Keys) {
					_array.Add(key);
				}
			} else {
				foreach(object value in dict.winHashtable.Values) {
					_array.Add(value);
				}

			}
		}

		/// <summary>
		/// Keeps a reference to the given list itself, so later changes to it show up during
		/// enumeration.
		/// </summary>
		public NSEnumerator(ArrayList array) {
			_array = array;
		}

		public NSObject nextObject() {

			NSObject returnObj = null;

			if(_index < _array.Count) {
				returnObj = (NSObject)_array[_index];
			}

			_index++;

			return returnObj;
		}

		/// <summary>
		/// Rebuilding keeps _index, so enumeration continues at the same position in the new list.
		/// </summary>
		private void dict_listChanged(NSDictionary sender) {
			this.CreateDictionaryArray(sender);
		}
    }
}

/*
 * Exercises the Foundation collection and value classes: arrays, dictionaries, sets, data, numbers
 * and values. Item is a plain object that counts the messages sent to it by selector and orders
 * itself by name. Names drains an enumerator into one string, relying on nextObject returning null
 * once the enumerator is exhausted. The checks cover equality by value for strings, numbers and
 * values, identity for plain objects, and the edge results for missing entries, empty collections
 * and out-of-range ranges.
 */
using System;
using System.IO;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class FoundationCollectionTests
	{
		class Item : NSObject
		{
			public string name;
			public int pokes;
			public Item(string aName) { name = aName; }
			public void poke() { pokes++; }
			public void pokeBy(NSNumber amount) { pokes += amount.intValue(); }
			/// <summary>
			/// Math.Sign collapses the ordinal difference to −1, 0 or 1 before the cast.
			/// </summary>
			public NSComparisonResult compareName(Item other) { return (NSComparisonResult)Math.Sign(string.CompareOrdinal(name, other.name)); }
			public override string ToString() { return name; }
		}

		/// <summary>
		/// Passing the arguments in reverse order gives descending order.
		/// </summary>
		static int Backwards(NSObject a, NSObject b, object context) { return string.CompareOrdinal(b.ToString(), a.ToString()); }

		static string Names(NSEnumerator e)
		{
			string s = "";
			for (NSObject o = e.nextObject(); o != null; o = e.nextObject()) s += o;
			return s;
		}

		[Fact]
		public void ArraysBuildEditSortAndEnumerate()
		{
			Item b = new Item("b"), a = new Item("a"), c = new Item("c");
			NSMutableArray array = new NSMutableArray();
			array.initWithObjects(b, a, c);
			Assert.Same(a, array.objectAtIndex(1));
			Assert.Equal(2, array.indexOfObject(c));
			// A newly made "y" string is found, so string lookup works by value.
			Assert.Equal(1, NSArray.arrayWithObjects((NSString)"x", (NSString)"y").indexOfObject((NSString)"y"));
			Assert.True(array.containsObject(a));
			Assert.Equal("bac", (string)array.componentsJoinedByString(""));
			Assert.Equal("abc", (string)array.sortedArrayUsingSelector(new SEL("compareName:")).componentsJoinedByString(""));
			Assert.Equal("cba", (string)array.sortedArrayUsingFunction(new SortFunctionEvent(Backwards), null).componentsJoinedByString(""));
			Assert.Equal("a, c", (string)array.subarrayWithRange(new NSRange(1, 2)).componentsJoinedByString(", "));
			// Scanning follows the receiver's order b, a, c: b is absent from the other array and
			// a is present, so a wins even though c comes first in the other array. The new
			// Item("a") is a different object and does not count as a match.
			Assert.Same(a, array.firstObjectCommonWithArray(NSArray.arrayWithObjects(new Item("a"), c, a)));
			array.makeObjectsPerformSelector(new SEL("poke"));
			array.makeObjectsPerformSelector(new SEL("pokeBy:"), NSNumber.numberWithInt(10));
			// poke adds 1 and pokeBy: adds 10, and each is sent once to every element.
			Assert.Equal(11, b.pokes);
			Assert.Equal("bac", Names(array.objectEnumerator()));
			Assert.Equal("cab", Names(array.reverseObjectEnumerator()));

			// The edits below go b a c → b a c d → z b a c d → z r a c d → z r c d → z r d → r z
			// d.
			array.addObject(new Item("d"));
			array.insertObject(new Item("z"), 0);
			array.replaceObjectAtIndex(1, new Item("r"));
			array.removeObjectAtIndex(2);
			array.removeObject(c);
			array.exchangeObjectAtIndex(0, 1);
			Assert.Equal("rzd", (string)array.componentsJoinedByString(""));
		}

		[Fact]
		public void ArrayRules()
		{
			NSString x = "x", y = "y";
			NSMutableArray same = new NSMutableArray();
			same.initWithObjects(x, y, x);
			// Swapping the entries at 0 and 1 of x y x yields y x x.
			same.exchangeObjectAtIndex(0, 1);
			Assert.Equal("yxx", (string)same.componentsJoinedByString(""));
			// A missing object gives int.MaxValue rather than −1.
			Assert.Equal(int.MaxValue, same.indexOfObject((NSString)"w"));
			Assert.Null(same.firstObjectCommonWithArray(NSArray.arrayWithObjects((NSString)"w")));
			// The range covers indices 2–3, which runs past the last index 2 of three items, so
			// the call throws.
			Assert.ThrowsAny<Exception>(() => same.subarrayWithRange(new NSRange(2, 2)));
			Assert.Equal("", (string)new NSArray().componentsJoinedByString(","));
			Assert.Null(new NSArray().lastObject());
			NSEnumerator e = new NSArray().objectEnumerator();
			// An exhausted enumerator keeps returning null.
			Assert.Null(e.nextObject());
			Assert.Null(e.nextObject());
		}

		[Fact]
		public void DictionariesAndSetsFindTheirEntries()
		{
			// Arguments alternate value then key and end at null; v1 is stored under both k1 and
			// k3.
			NSDictionary dict = new NSDictionary().initWithObjectsAndKeys((NSString)"v1", (NSString)"k1", (NSString)"v2", (NSString)"k2", (NSString)"v1", (NSString)"k3", null);
			Assert.Equal(3, dict.count());
			Assert.Equal("v2", dict.objectForKey((NSString)"k2").ToString());
			Assert.Null(dict.objectForKey((NSString)"k9"));
			Assert.Equal(3, dict.allKeys().count());
			Assert.True(dict.allValues().containsObject((NSString)"v2"));
			NSArray keysOfV1 = dict.allKeysForObject((NSString)"v1");
			Assert.Equal(2, keysOfV1.count());
			Assert.True(keysOfV1.containsObject((NSString)"k1") && keysOfV1.containsObject((NSString)"k3"));

			NSMutableDictionary mutable = NSMutableDictionary.dictionary();
			mutable.setObject((NSString)"x", (NSString)"a");
			mutable.setObject((NSString)"y", (NSString)"b");
			// Setting key b a second time replaces y with z, leaving two entries.
			mutable.setObject((NSString)"z", (NSString)"b");
			NSEnumerator keys = mutable.keyEnumerator();
			string keyNames = Names(keys);
			// Key order is not fixed, so either order is accepted.
			Assert.True(keyNames == "ab" || keyNames == "ba");
			string values = Names(mutable.objectEnumerator());
			Assert.True(values == "xz" || values == "zx");
			mutable.removeObjectForKey((NSString)"a");
			Assert.Equal(1, mutable.count());
			Assert.Null(mutable.objectForKey((NSString)"a"));
			// Setting null removes the entry instead of storing null.
			mutable.setObject(null, (NSString)"b");
			Assert.Equal(0, mutable.count());

			NSMutableSet set = NSMutableSet.set();
			set.addObject((NSString)"a");
			set.addObject((NSString)"a");
			set.addObjectsFromArray(NSArray.arrayWithObjects((NSString)"b", NSNumber.numberWithInt(1)));
			// The duplicate "a" is kept once, so adding "b" and the number brings the count to 3.
			Assert.Equal(3, set.count());
			Assert.True(set.containsObject((NSString)"b") && set.containsObject(NSNumber.numberWithInt(1)));
			Assert.Equal("a", set.member((NSString)"a").ToString());
			Assert.Null(set.member((NSString)"c"));
			set.removeAllObjects();
			Assert.Equal(0, set.allObjects().count());
		}

		[Fact]
		public void DataComparesAndRoundTripsThroughAFile()
		{
			NSMutableData data = new NSMutableData(new byte[] { 1, 2 });
			// Only the first 2 bytes are appended, so 9 is dropped.
			data.appendBytes(new byte[] { 3, 250, 9 }, 2);
			Assert.Equal(new byte[] { 1, 2, 3, 250 }, data.bytes());
			Assert.Equal(4, data.length());
			Assert.True(data.isEqualToData(new NSData(new byte[] { 1, 2, 3, 250 })));
			Assert.False(data.isEqualToData(new NSData(new byte[] { 1, 2, 3, 251 })));
			// Equality requires the same length as well as the same bytes.
			Assert.False(data.isEqualToData(new NSData(new byte[] { 1, 2, 3 })));
			string file = Path.GetTempFileName();
			try
			{
				// The temp file is deleted in finally even if a check fails.
				data.SaveToBinaryFile(file);
				NSData loaded = new NSData();
				loaded.LoadFromBinaryFile(file);
				Assert.True(loaded.isEqualToData(data));
				// Data loaded from a file is marked as binary.
				Assert.True(loaded.dataIsBinaryData);
			}
			finally { File.Delete(file); }
			// data made from base64 text is written as base64 again
			NSMutableDictionary dict = new NSMutableDictionary();
			dict.setObject(new NSData("AAn/", true), (NSString)"blob");
			// The description is parsed back into a dictionary whose "blob" entry must hold the
			// same bytes.
			Assert.Equal(new byte[] { 0, 9, 255 }, ((NSData)dict.description().propertyList().objectForKey((NSString)"blob")).bytes());
		}

		[Fact]
		public void NumbersAndValuesCompareByValue()
		{
			Assert.True(NSNumber.numberWithInt(5).isEqual(NSNumber.numberWithInt(5)));
			Assert.False(NSNumber.numberWithInt(5).isEqual(NSNumber.numberWithInt(6)));
			Assert.True(NSArray.arrayWithObjects(NSNumber.numberWithInt(4), NSNumber.numberWithInt(5)).containsObject(NSNumber.numberWithInt(5)));
			NSMutableDictionary byNumber = new NSMutableDictionary();
			// A number used as a key is found again through a new, equal number.
			byNumber.setObject((NSString)"five", NSNumber.numberWithInt(5));
			Assert.Equal("five", byNumber.objectForKey(NSNumber.numberWithInt(5)).ToString());

			NSValue size = NSValue.valueWithSize(new NSSize(3, 4));
			Assert.True(size.isEqual(NSValue.valueWithSize(new NSSize(3, 4))));
			NSObject pointee = new NSObject();
			// Pointer values are equal only when they wrap the same object.
			Assert.True(NSValue.valueWithPointer(pointee).isEqual(NSValue.valueWithPointer(pointee)));
			Assert.False(NSValue.valueWithPointer(pointee).isEqual(NSValue.valueWithPointer(new NSObject())));
		}

		[Fact]
		public void NumberGettersConvertFromOtherTypes()
		{
			Assert.True(NSNumber.numberWithInt(5).boolValue());
			Assert.False(NSNumber.numberWithInt(0).boolValue());
			// 0.5 is nonzero and therefore true; it is not truncated to 0 before the test.
			Assert.True(NSNumber.numberWithFloat(0.5f).boolValue());
			Assert.Equal(5u, NSNumber.numberWithInt(5).unsignedIntValue());
			// true converts to 1.
			Assert.Equal(1u, NSNumber.numberWithBool(true).unsignedIntValue());
			Assert.Equal(3, NSNumber.numberWithFloat(3f).intValue());
			Assert.Equal(7f, NSNumber.numberWithUnsignedInt(7).floatValue());
			// The explicit cast yields the same float as floatValue.
			Assert.Equal(7f, (float)NSNumber.numberWithUnsignedInt(7));
		}
	}
}

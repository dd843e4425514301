/*
 * Checks how NSString searches, compares, splits, converts and handles paths, along with character
 * sets and the text form of property lists. A search that finds nothing returns location
 * int.MaxValue with length 0, which several checks rely on. Plain C# strings convert to NSString,
 * so literals are passed straight in. The property-list tests write dictionaries and arrays to
 * text with description and read them back with propertyList or the two converter methods.
 */
using System;
using Xunit;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Tests
{
	public class FoundationStringTests
	{
		/// <summary>
		/// Checks both fields of a range against the expected location and length.
		/// </summary>
		static void Range(int location, int length, NSRange r)
		{
			Assert.Equal(location, r.location);
			Assert.Equal(length, r.length);
		}

		[Fact]
		public void StringsSearchCompareSplitAndConvert()
		{
			NSString s = "Hello World";
			Assert.Equal(11, s.length());
			Assert.Equal('W', s.characterAtIndex(6));
			Assert.Equal("Hello", (string)s.substringToIndex(5));
			Assert.Equal("World", (string)s.substringFromIndex(6));
			Assert.Equal("llo", (string)s.substringWithRange(new NSRange(2, 3)));
			Range(6, 5, s.rangeOfString("WORLD", (int)NSStringSearchOptions.NSCaseInsensitiveSearch));
			// A backwards search finds the last "o" at 7, while a forward search finds the first
			// at 4.
			Range(7, 1, s.rangeOfString("o", (int)NSStringSearchOptions.NSBackwardsSearch));
			Range(4, 1, s.rangeOfString("o", 0));
			Range(5, 1, s.rangeOfCharacterFromSet(NSCharacterSet.whitespaceCharacterSet(), 0));
			Assert.True(s.hasPrefix("Hell") && s.hasSuffix("World") && !s.hasSuffix("world"));
			Assert.Equal(NSComparisonResult.NSOrderedAscending, ((NSString)"abc").compare("abd"));
			Assert.Equal(NSComparisonResult.NSOrderedSame, ((NSString)"ABC").caseInsensitiveCompare("abc"));
			Assert.True(s.isEqualToString((NSString)"Hello World"));
			// Only ", " splits the string, so "b,c" stays one part because its comma has no space
			// after it.
			NSArray parts = ((NSString)"a, b,c, d").componentsSeparatedByString(", ");
			Assert.Equal(new object[] { "a", "b,c", "d" }, Array.ConvertAll(parts.winArray.ToArray(), o => (object)o.ToString()));
			// The format uses .NET-style placeholders such as {0}.
			Assert.Equal("x-3", (string)NSString.stringWithFormat("{0}-{1}", "x", 3));
			Assert.Equal("Hello World!", (string)s.stringByAppendingString("!"));
			Assert.Equal(-42, ((NSString)"-42").intValue());
			Assert.Equal(3.5f, ((NSString)"3.5").floatValue());
			Assert.Equal(2.25, ((NSString)"2.25").doubleValue());
			Assert.Equal("hello world", (string)s.lowercaseString());
			// "grüße" has five characters, and ü and ß each take two bytes in UTF-8, giving 7
			// bytes.
			NSData data = ((NSString)"grüße").dataUsingEncoding(NSStringEncoding.NSUTF8StringEncoding);
			Assert.Equal(7, data.length());
			Assert.Equal("grüße", (string)new NSString().initWithData(data, NSStringEncoding.NSUTF8StringEncoding));

			NSCharacterSet letters = NSCharacterSet.letterCharacterSet();
			Assert.True(letters.characterIsMember('q') && letters.characterIsMember('Q'));
			// These characters sit between 'Z' and 'a' in ASCII, so a letter set built as a single
			// range from 'A' to 'z' would include them. The digit and the space are checked as
			// well.
			foreach (char c in "[\\]^_`1 ")
				Assert.False(letters.characterIsMember(c), "letter set holds " + c);
			Assert.True(NSCharacterSet.decimalDigitCharacterSet().characterIsMember('7'));
			Assert.True(NSCharacterSet.alphanumericCharacterSet().characterIsMember('7'));
			Assert.True(NSCharacterSet.alphanumericCharacterSet().characterIsMember('z'));
			Assert.True(NSCharacterSet.whitespaceCharacterSet().characterIsMember('\t'));
			Assert.True(NSCharacterSet.characterSetWithCharactersInString("xyz").characterIsMember('y'));
		}

		[Fact]
		public void StringRangesAtTheEdges()
		{
			NSString s = "ab12cd3";
			NSCharacterSet digits = NSCharacterSet.decimalDigitCharacterSet();
			// the first character found, from either end, and only inside the range given
			Range(2, 1, s.rangeOfCharacterFromSet(digits, 0));
			Range(6, 1, s.rangeOfCharacterFromSet(digits, (int)NSStringSearchOptions.NSBackwardsSearch));
			// Within the range (0, 5), which covers "ab12c", the last digit is at 3. The '3' at 6
			// lies outside the range.
			Range(3, 1, s.rangeOfCharacterFromSet(digits, (int)NSStringSearchOptions.NSBackwardsSearch, new NSRange(0, 5)));
			Range(int.MaxValue, 0, ((NSString)"abc").rangeOfCharacterFromSet(digits, 0));
			// A case-insensitive search lets the set holding "b" match the 'B'.
			Range(1, 1, ((NSString)"aBc").rangeOfCharacterFromSet(NSCharacterSet.characterSetWithCharactersInString("b"), (int)NSStringSearchOptions.NSCaseInsensitiveSearch));
			Range(int.MaxValue, 0, s.rangeOfString("zz", (int)NSStringSearchOptions.NSBackwardsSearch));
			// Without options the search is case-sensitive, so "B" is not found.
			Range(int.MaxValue, 0, s.rangeOfString("B", 0));
			// a range running past the end gives an empty string
			Assert.Equal("", (string)s.substringWithRange(new NSRange(5, 5)));
			// The range (5, 2) ends exactly at the end of the string, so it is returned in full.
			Assert.Equal("d3", (string)s.substringWithRange(new NSRange(5, 2)));
			// An index one past the end gives '\0' instead of throwing.
			Assert.Equal('\0', s.characterAtIndex(7));
			Assert.Equal(0, ((NSString)"none").intValue());
			// Text that is not a number gives 0, but "YES" gives 1.
			Assert.Equal(1, ((NSString)"YES").intValue());
		}

		[Fact]
		public void PathsSplitJoinAndTrim()
		{
			NSString p = "/usr/local/lib/file.tar.gz";
			Assert.Equal("file.tar.gz", (string)p.lastPathComponent());
			Assert.Equal("gz", (string)p.pathExtension());
			Assert.Equal("", (string)((NSString)"/usr/README").pathExtension());
			// The leading "/" counts as a component, so there are five and "local" sits at index
			// 2.
			NSArray components = p.pathComponents();
			Assert.Equal(5, components.count());
			Assert.Equal("local", components.objectAtIndex(2).ToString());
			NSString joined = NSString.pathWithComponents(components);
			// Joining uses backslashes, the Windows separator.
			Assert.Equal("\\usr\\local\\lib\\file.tar.gz", (string)joined);
			// The leading backslash of the added part is not doubled, and the slashes already in
			// the string are kept.
			Assert.Equal("/usr/local\\bin", (string)((NSString)"/usr/local").stringByAppendingPathComponent("\\bin"));
			// An absolute result may come back with backslashes, so it is normalized to slashes
			// before comparing.
			Assert.Equal("/usr/local/lib", (string)p.stringByDeletingLastPathComponent().winString.Replace('\\', '/'));
			Assert.Equal("lib", (string)((NSString)"lib/file.txt").stringByDeletingLastPathComponent());
			// The root has no parent, so "/" is returned unchanged.
			Assert.Equal("/", (string)((NSString)"/").stringByDeletingLastPathComponent());
			Assert.Equal("/usr/local/lib/file.tar", (string)p.stringByDeletingPathExtension().winString.Replace('\\', '/'));
			Assert.Equal("lib/file", (string)((NSString)"lib/file.txt").stringByDeletingPathExtension());
			// "." is dropped and ".." removes "local", leaving /usr/bin.
			Assert.Equal("/usr/bin", ((NSString)"/usr/./local/../bin").stringByStandardizingPath().winString.Replace('\\', '/'));
			Assert.Equal("lib/x", (string)((NSString)"lib/x").stringByStandardizingPath());
			string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			Assert.Equal(home + "/docs", ((NSString)"~/docs").stringByExpandingTildeInPath().winString);
			Assert.Equal(home, ((NSString)"~").stringByStandardizingPath().winString);
			// A tilde only expands at the start of the path.
			Assert.Equal("/a~b", (string)((NSString)"/a~b").stringByExpandingTildeInPath());
		}

		[Fact]
		public void PropertyListTextComesBackEqual()
		{
			NSMutableDictionary inner = new NSMutableDictionary();
			inner.setObject((NSString)"v w", (NSString)"inner key");
			NSMutableArray nested = new NSMutableArray();
			nested.addObject((NSString)"p)");
			nested.addObject((NSString)"q r");
			nested.addObject((NSString)"s}]");
			NSMutableArray list = new NSMutableArray();
			// These items test the writer's quoting, covering spaces, commas, semicolons,
			// parentheses, quotes and an empty string.
			foreach (string item in new string[] { "a", "b c", "x,y", "semi;colon", "(paren)", "say \"hi\"", "" })
				list.addObject((NSString)item);
			list.addObject(inner);
			list.addObject(new NSData(new byte[] { 1, 2, 3, 250 }));
			list.addObject(nested);
			NSMutableDictionary plist = new NSMutableDictionary();
			plist.setObject((NSString)"hello world", (NSString)"greeting");
			plist.setObject((NSString)"say \"hi\", then; go", (NSString)"quote \"key\"");
			plist.setObject((NSString)"plain", (NSString)"k");
			plist.setObject(list, (NSString)"list");
			plist.setObject(inner, (NSString)"sub");
			plist.setObject(new NSData(new byte[] { 0, 9, 255 }), (NSString)"blob");

			// The dictionary is written as text and parsed back. Its six keys include one
			// containing quotes, a nested dictionary, an array and two data values.
			NSString text = plist.description();
			NSDictionary back = text.propertyList();
			Assert.Equal(6, back.count());
			Assert.Equal("hello world", back.objectForKey((NSString)"greeting").ToString());
			Assert.Equal("say \"hi\", then; go", back.objectForKey((NSString)"quote \"key\"").ToString());
			Assert.Equal("plain", back.objectForKey((NSString)"k").ToString());
			Assert.Equal("v w", ((NSDictionary)back.objectForKey((NSString)"sub")).objectForKey((NSString)"inner key").ToString());
			Assert.True(((NSData)back.objectForKey((NSString)"blob")).isEqualToData(new NSData(new byte[] { 0, 9, 255 })));
			NSArray listBack = (NSArray)back.objectForKey((NSString)"list");
			Assert.Equal(list.count(), listBack.count());
			// The first seven list items are strings and are compared by their text.
			for (int i = 0; i < 7; i++)
				Assert.Equal(list.objectAtIndex(i).ToString(), listBack.objectAtIndex(i).ToString());
			Assert.Equal("v w", ((NSDictionary)listBack.objectAtIndex(7)).objectForKey((NSString)"inner key").ToString());
			Assert.True(((NSData)listBack.objectAtIndex(8)).isEqualToData(new NSData(new byte[] { 1, 2, 3, 250 })));
			// Brackets and parentheses inside quoted strings must not close the nested array
			// early.
			Assert.Equal("p)|q r|s}]", (string)((NSArray)listBack.objectAtIndex(9)).componentsJoinedByString("|"));

			// the same text read by the converters, untrimmed as the writers leave it
			Assert.Equal(6, NSString.convertStringToDictionary(text).count());
			// The list holds seven strings, a dictionary, a data value and an array, which makes
			// 10 entries.
			Assert.Equal(10, NSString.convertStringToArray(list.description()).count());
		}

		[Fact]
		public void PropertyListReaderRules()
		{
			// A comma may be followed by spaces, and unquoted items are read as bare words.
			NSArray abc = NSString.convertStringToArray("(a,b, c)");
			Assert.Equal("a|b|c", (string)abc.componentsJoinedByString("|"));
			Assert.Equal(0, NSString.convertStringToArray("()").count());
			// Whitespace outside the braces is skipped. Square brackets hold Base64 data, and a
			// quoted value may contain a semicolon.
			NSDictionary dict = NSString.convertStringToDictionary("  { a = 1; b = (x,[AQI=]); c = { d = \"e;f\"; }; }  ");
			Assert.Equal("1", dict.objectForKey((NSString)"a").ToString());
			NSArray b = (NSArray)dict.objectForKey((NSString)"b");
			Assert.Equal(new byte[] { 1, 2 }, ((NSData)b.objectAtIndex(1)).bytes());
			// Data read from brackets is marked as binary.
			Assert.True(((NSData)b.objectAtIndex(1)).dataIsBinaryData);
			Assert.Equal("e;f", ((NSDictionary)dict.objectForKey((NSString)"c")).objectForKey((NSString)"d").ToString());
			// Text that does not start with a brace gives an empty dictionary rather than
			// throwing.
			Assert.Equal(0, NSString.convertStringToDictionary("a = b;").count());
			// Brackets that do not hold valid Base64 raise an NSException.
			Assert.Throws<NSException>(() => ((NSString)"{ a = [not base64]; }").propertyList());
		}
	}
}

/*
 * Checks the pasteboard wrapper against the system clipboard. The first test declares one type,
 * writes data, and reads it back through the general pasteboard found by name, checking the change
 * count, type matching and the property-list form of a filename. The second test shows that
 * content put on the clipboard by other code replaces the pasteboard's own data. A file drop is
 * still read as filenames, while plain text leaves no types at all.
 */
using System;
using System.Windows.Forms;
using Xunit;
using NextStep;

namespace NextStep.Tests
{
	public class PasteboardTests
	{
		[Fact]
		public void WhatOnePartPutsOnThePasteboardAnotherReadsBackByType()
		{
			TestHost.mainForm.Show();
			NSPasteboard general = NSPasteboard.generalPasteboard();
			int count = general.changeCount();
			// declareTypes returns the new change count, one past the count read before it.
			Assert.Equal(count + 1, general.declareTypes(new NSArray((NSObject)Constants_NS.NSFilenamesPboardType), null));
			Assert.True(general.setData(new NSData("/tmp/report.txt"), Constants_NS.NSFilenamesPboardType));

			NSPasteboard read = NSPasteboard.pasteboardWithName(Constants_NS.NSGeneralPboard);
			Assert.Same(general, read);
			Assert.NotSame(general, NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard));
			Assert.Equal(count + 1, read.changeCount());
			Assert.Equal("NSFilenamesPboardType", (string)(NSString)read.types().objectAtIndex(0));
			// Gives the first listed type that the pasteboard holds, as the same constant
			// instance, and null when none of them match.
			Assert.Same(Constants_NS.NSFilenamesPboardType, read.availableTypeFromArray(new NSArray(new string[] { "NSStringPboardType", "NSFilenamesPboardType" })));
			Assert.Null(read.availableTypeFromArray(new NSArray(new string[] { "NSStringPboardType" })));
			Assert.Equal("/tmp/report.txt", read.dataForType(Constants_NS.NSFilenamesPboardType).ToString());
			NSArray files = (NSArray)read.propertyListForType(Constants_NS.NSFilenamesPboardType);
			Assert.Equal(1, files.count());
			Assert.Equal("/tmp/report.txt", (string)(NSString)files.objectAtIndex(0));
			// A type that was never declared reads as an empty array, not as null.
			Assert.Equal(0, ((NSArray)read.propertyListForType((NSString)"NSStringPboardType")).count());
		}

		[Fact]
		public void ClipboardContentFromElsewhereIsReadAsFilesOrRefused()
		{
			TestHost.mainForm.Show();
			NSPasteboard general = NSPasteboard.generalPasteboard();
			general.declareTypes(new NSArray((NSObject)Constants_NS.NSFilenamesPboardType), null);
			general.setData(new NSData("/tmp/old.txt"), Constants_NS.NSFilenamesPboardType);

			// Another program copies two files: the pasteboard's own data is gone.
			DataObject files = new DataObject();
			files.SetData(DataFormats.FileDrop, new string[] { "/tmp/a.txt", "/tmp/b.txt" });
			Clipboard.SetDataObject(files);
			Assert.Equal("NSFilenamesPboardType", (string)(NSString)general.types().objectAtIndex(0));
			// The raw data is gone, but the property list still rebuilds the two file names from
			// the clipboard's drop list.
			Assert.Null(general.dataForType(Constants_NS.NSFilenamesPboardType));
			NSArray names = (NSArray)general.propertyListForType(Constants_NS.NSFilenamesPboardType);
			Assert.Equal(2, names.count());
			Assert.Equal("/tmp/b.txt", (string)(NSString)names.objectAtIndex(1));
			Assert.Equal("The item on the clipboard is not a bitmap", Assert.Throws<Exception>(() => general.GetImage()).Message);

			// Plain text maps to no pasteboard type, so the type list is empty and the image read
			// fails with a different message.
			Clipboard.SetDataObject("plain text");
			Assert.Equal(0, general.types().count());
			Assert.Equal("Nothing exists on the clipboard", Assert.Throws<Exception>(() => general.GetImage()).Message);
		}
	}
}

namespace NextStep {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;
	using NextStep.Definitions;
	
	public class NSPasteboard : NSObject {
		private static Hashtable _pasteBoards = new Hashtable();
		protected int _changeCount = 0;
		protected NSArray _currentTypes = new NSArray();
		protected NSData _data = null;
		protected NSObject _owner = null;

		public NSString availableTypeFromArray (NSArray types) { return (NSString)this.types().firstObjectCommonWithArray(types); }
		
		
		/**
		 * Returns the types of the data currently on the clipboard.
		 *
		 * When the clipboard content was not placed there by an NSPasteboard, file drops and bitmaps
		 * are recognised.
		 */
		public NSArray types () {
			if (!isLastCopyFromNSPasteboard())
			{
				IDataObject iData = Clipboard.GetDataObject();
				//FileDrop is what we need though...
				string[] dataTypes = iData.GetFormats();

				_currentTypes = NSArray.array();
				foreach (string dataType in dataTypes)
				{
					if (dataType == DataFormats.FileDrop)
					{
						_currentTypes = new NSArray(Constants_NS.NSFilenamesPboardType);
						break;
					}
					else if (dataType == DataFormats.Bitmap || dataType == "DeviceIndependentBitmap")
					{
						_currentTypes = new NSArray((NSString)"Bitmap");
						break;
					}
				}
				return _currentTypes;
			}
			return _currentTypes;
		}

		private bool isLastCopyFromNSPasteboard()
		{
			IDataObject iData = null;
			
			//attempt at least 5 times to get the data, it can be locked due to another clip thread running,
			//or for whatever reason.
			//however if it fails exit with a return of false.
			for (int attempts=0;attempts<5;attempts++)
			{
				try
				{
					iData = Clipboard.GetDataObject();
				}
				catch (Exception)
				{
					continue;
				}
				break;
			}
			if (iData == null) return false;

			string[] dataTypes = iData.GetFormats();

			foreach (string dataType in dataTypes)
			{
				if (dataType.IndexOf("NSPasteboardIdentifier",0) > -1) return true;
			}
			return false;
		}
		public static NSPasteboard pasteboardWithName (NSString name) {
			NSPasteboard pasteboard = (NSPasteboard)_pasteBoards[(string)name];
			if (pasteboard == null) {
				pasteboard = (NSPasteboard)new NSPasteboard().init();
				_pasteBoards.Add((string)name, pasteboard);
			}
			return pasteboard;
		}
		public static NSPasteboard generalPasteboard () { return NSPasteboard.pasteboardWithName(Constants_NS.NSGeneralPboard); }
		public int changeCount () { return _changeCount; }

		public NSData dataForType (NSString type) {
			if (isLastCopyFromNSPasteboard()) return _data;
			else return null;
		}

		public System.Drawing.Bitmap GetImage()
		{
			NSArray types = this.types();

			if (types.count() == 0)
			{
				throw new Exception("Nothing exists on the clipboard");
			}
			else if ((string)(NSString)types.objectAtIndex(0) != "Bitmap")
			{
				throw new Exception("The item on the clipboard is not a bitmap");
			}

			IDataObject iData = Clipboard.GetDataObject();
			return (System.Drawing.Bitmap)iData.GetData(DataFormats.Bitmap);
		}


		public bool setData (NSData data, NSString dataType) {
			_data = data;
			return true;
		}


		/**
		 * Identifies current types from an array and increments the number of times the clipboard has been changed.
		 *
		 * Precondition:
		 *		None.
		 *
		 * Params:
		 *		None.
		 *
		 * Returns:
		 *		int	The number of times the clipboard has been changed.
		 *
		 * Throws:
		 *		None.
		 */

		public int declareTypes (NSArray newTypes, NSObject owner) {
			_data = null;
			_changeCount += 1;
			_currentTypes = newTypes;
			_owner = owner;
			Clipboard.SetDataObject(new DataObject(typeof(NSPasteboardIdentifier).FullName, ""));

			return _changeCount;
		}


		/**
		 * Returns a list object containing the objects in the property list stored by the receiver or array of the specified type.
		 *
		 * Precondition:
		 *		None.
		 *
		 * Params:
		 *		dataType	The datatype expected.
		 *
		 * Returns:
		 *		NSObject	An NSArray of the filenames if dataType is NSFilenamesPboardType.
		 *
		 * Throws:
		 *		None.
		 */

		//NSFilenamesPasteboardType (NSApplication, NSImage, NSPasteboard) - An NSArray of NSString objects
		public NSObject propertyListForType (NSString dataType) {
			if (dataType == Constants_NS.NSFilenamesPboardType)
			{
				if (isLastCopyFromNSPasteboard())
				{
					NSData nsData = this.dataForType(dataType);
					NSArray retVal = new NSArray();
					retVal.addObject((NSString)nsData.ToString());
					return retVal;

				}
				else
				{
					NSArray retVal = new NSArray();
					IDataObject iData = Clipboard.GetDataObject();
					if (iData != null)
					{
						string[] fileArray = (string[])iData.GetData(DataFormats.FileDrop);
						if (fileArray != null)
						{
							foreach (string file in fileArray)
							{
								retVal.addObject((NSString)file);
							}
						}

					}
					return retVal;
				}

			}
			return new NSArray();
		}

		class NSPasteboardIdentifier
		{
			public override string ToString() { return "";}
		}
	}
}

/*
 * Holds a byte buffer marked either as text or as binary, built from a string, a byte array,
 * Base64 text or a file. The dataIsBinaryData flag chosen at construction decides how
 * FormatForSerialization renders the buffer: Base64 for binary, decoded text otherwise.
 * NSDictionary uses that rendering when it writes NSData values. A non-array object passed to
 * dataWithBytes is kept unconverted in serializedObject rather than turned into bytes. length,
 * bytes and isEqualToData all work on the same buffer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NextStep
{
	/// <summary>
	/// Summary description for NSData.
	/// </summary>
	public class NSData : NSObject
	{
		/// <summary>
		/// In this class only dataWithBytes sets this, and only for input that is not a byte array;
		/// such instances keep an empty byte buffer.
		/// </summary>
		protected object _serializedObject;
		/// <summary>
		/// Starts empty, so length(), bytes() and ToString also work on an instance made by the
		/// parameterless constructor.
		/// </summary>
		protected byte[] _winByteArray = new byte[0];
		/// <summary>
		/// True when the buffer came from bytes, Base64 or a binary file; FormatForSerialization
		/// then emits Base64 instead of decoded text.
		/// </summary>
		private bool _dataIsBinaryData = false;
		private bool _failedToLoad = false;

		#region *** Windows Adds
		public bool dataIsBinaryData
		{
			get{ return _dataIsBinaryData; }
			set{_dataIsBinaryData = value; }
		}
		public bool FailedToLoad
		{
			get{ return _failedToLoad; }
			set{_failedToLoad = value; }
		}

		public static NSData data()
		{
			return new NSData();
		}
		public object serializedObject
		{
			get{ return _serializedObject; }
		}

		/// <summary>
		/// Encodes the string with StreamWriter's default UTF-8 without a byte order mark and keeps
		/// it as text data; a write failure sets FailedToLoad instead of throwing.
		/// </summary>
		public NSData(string data)
		{
			MemoryStream ms = new MemoryStream();
		    try
		    {
		        StreamWriter tw = new StreamWriter(ms);
		        tw.Write(data);
		        tw.Flush();
		        // ToArray is taken after Flush, since the writer buffers characters until flushed
		        // and the stream would otherwise be short.
		        this._winByteArray = ms.ToArray();
		        tw.Close();
		    }
		    catch (Exception)
		    {
		        this.FailedToLoad = true;
		    }
		    
			ms.Close();

			this._dataIsBinaryData = false;
		}
		/// <summary>
		/// Reads the whole file into the buffer and marks it binary; FileMode.Open throws if the
		/// file does not exist.
		/// </summary>
		public void LoadFromBinaryFile(string fileName)
		{
			FileStream fs = new FileStream(fileName, FileMode.Open);
			this._winByteArray = new byte[fs.Length];
			fs.Read(this._winByteArray, 0, (int) fs.Length);
			fs.Close();
			this._dataIsBinaryData = true;
		}
		public void SaveToBinaryFile(string fileName)
		{
			// FileMode.Create replaces any existing file with exactly the current buffer.
			FileStream fs = new FileStream(fileName, FileMode.Create);
			byte[] data = this.bytes();
			fs.Write(data, 0, data.Length);
			fs.Close();
		}
		/// <summary>
		/// Keeps the caller's array itself, so later changes to that array show through this
		/// instance.
		/// </summary>
		public NSData (byte[] data)
		{
			this._winByteArray = data;
			this._dataIsBinaryData = true;
		}

		/// <summary>
		/// Throws when isBase64 is false; malformed Base64 is rethrown as a general Exception
		/// without the original one.
		/// </summary>
		public NSData (string binaryDataAsBase64, bool isBase64)
		{
			if (!isBase64) throw new Exception("data MUST be in base 64 format");
			try
			{
				this._winByteArray = Convert.FromBase64String(binaryDataAsBase64);
			}
			catch (Exception)
			{
				throw new Exception("Error in NSData trying to convert base64 text into binary format.");
			}
			this._dataIsBinaryData = true;
		}

		public byte[] winByteArray
		{
			get{ return _winByteArray; }
		}

		#endregion

		public NSData ()
		{
			// This empty NSData constructor is used by the copy() inherited from NSObject
		}

		/// <summary>
		/// Some data is Binary and can't (or shouldn't) be read in
		/// in text format.  
		/// </summary>
		public string FormatForSerialization()
		{
			// Binary data becomes a Base64 string; text data is decoded with StreamReader, which
			// honours a byte order mark and otherwise reads UTF-8.
			if (_dataIsBinaryData)
			{
				return System.Convert.ToBase64String(this._winByteArray);
			}
			else
			{
				MemoryStream ms = new MemoryStream(_winByteArray);
				StreamReader sr = new StreamReader(ms);
				ms.Position = 0;
				string returnString = sr.ReadToEnd();
				sr.Close();
				ms.Close();
				return returnString;
			}
		}

		/// <summary>
		/// Always decodes the buffer as text, even for binary data, unlike FormatForSerialization.
		/// </summary>
		public override string ToString()
		{
			MemoryStream ms = new MemoryStream(_winByteArray);
			StreamReader sr = new StreamReader(ms);
			ms.Position = 0;
			string data = sr.ReadToEnd();
			sr.Close();
			ms.Close();
			return data;
		}

		/// <summary>
		/// Copies a marshalable structure into a new array sized by Marshal.SizeOf, going through
		/// unmanaged memory that is freed before returning.
		/// </summary>
		private static byte [] RawSerialize(object anything)
		{
			int rawsize = Marshal.SizeOf(anything);
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.StructureToPtr(anything, buffer, false);
			byte [] rawdatas = new byte[rawsize];
			Marshal.Copy(buffer, rawdatas, 0, rawsize);
			Marshal.FreeHGlobal(buffer);
			return rawdatas;
		} //end rawserialize method

		/// <summary>
		/// Returns null when the array is shorter than the type's marshaled size; otherwise
		/// rebuilds the structure from its first rawsize bytes.
		/// </summary>
		private static object RawDeserialize(byte [] rawdatas, Type anytype)
		{
			int rawsize = Marshal.SizeOf(anytype);
			if(rawsize > rawdatas.Length)
				return null;
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.Copy(rawdatas, 0, buffer, rawsize);
			object retobj = Marshal.PtrToStructure(buffer, anytype);
			Marshal.FreeHGlobal(buffer);
			return retobj;
		} //end rawdeserialize method


		/// <summary>
		/// Like the one-argument overload but keeps only the first length bytes; length must not
		/// exceed the marshaled size.
		/// </summary>
		private static byte [] RawSerialize(object anything, int length)
		{
			int rawsize = Marshal.SizeOf(anything);
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.StructureToPtr(anything, buffer, false);
			byte [] rawdatas = new byte[length];
			Marshal.Copy(buffer, rawdatas, 0, length);
			Marshal.FreeHGlobal(buffer);
			return rawdatas;
		} //end rawserialize method

		/// <summary>
		/// Both overloads return the same result as dataWithBytes; freeWhenDone is not consulted.
		/// </summary>
		public static NSData dataWithBytesNoCopy(object bytes, int length)
		{	return dataWithBytes(bytes, length);	}

		/// <param name="bytes">Should be a byte array except for conversion and serialization purposes</param>
		/// <param name="length">The length</param>
		public static NSData dataWithBytesNoCopy(object bytes, int length, bool freeWhenDone)
		{	return dataWithBytes(bytes, length);	}

		#region *** Windows Adds
		/// <summary>
		/// For a byte array, copies its first length bytes, e.g. length 4 of a 10-byte array gives
		/// a 4-byte binary NSData; Array.Copy throws if length exceeds the source. Any other object
		/// is stored unconverted in serializedObject with an empty buffer.
		/// </summary>
		public static NSData dataWithBytes(object dataToTurnIntoBytes, int length)
		{
			if (dataToTurnIntoBytes is byte[])
			{
				byte[] byteArray = new byte[length];
				byte[] data = (byte[])dataToTurnIntoBytes;
				Array.Copy(data, 0, byteArray, 0, length);
				return new NSData(byteArray);
			}
			else
			{
				NSData returnData = new NSData();
				returnData._serializedObject = dataToTurnIntoBytes;
				return returnData;
			}
		}


		/// <summary>
		/// Returns the object stored by dataWithBytes, or null; typeToReturn is not used.
		/// </summary>
		public object bytes_returnedAsDeserializedObject(Type typeToReturn)
		{
			return this._serializedObject;
		}

		public byte[] bytes()
		{
			return _winByteArray;
		}

		public long length()
		{	
			return _winByteArray.Length;
		}

		/// <summary>
		/// The same array reference is equal at once; otherwise arrays of equal length are compared
		/// byte by byte. otherData must not be null.
		/// </summary>
		public virtual bool isEqualToData(NSData otherData)
		{
			if (otherData.winByteArray == this._winByteArray)	return true;
			if (otherData.length() == this._winByteArray.Length)
			{
				int length = this._winByteArray.Length;
				for (int i = 0; i < length; i++)	if (this._winByteArray[i] != otherData.winByteArray[i]) return false;
				return true;
			}
			return false;
		}
		#endregion

	}
}

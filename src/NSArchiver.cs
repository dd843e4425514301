using System;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using NextStep.Definitions;


namespace NextStep
{
    /// <summary>
    /// NSArchiver is for archiving an NSObject to a data object. 
    /// The desired object to achive is passed in via the archivedDataWithRootObject
    /// method call, which stores the description of the object.
    /// </summary>
    public class NSArchiver : NSObject
    {
        public NSArchiver()
        {
        }

        /// <summary>
        /// Archive object with root object of supported archiving requirement.
        /// </summary>
        /// <param name="rootObject"></param>
        /// <returns></returns>
        public static NSData archivedDataWithRootObject(NSObject rootObject)
        {

            return new NSData( (string)rootObject.description() );
        }

        /// <summary>
        /// http://support.microsoft.com/kb/315739/en-us - Convert Base64 string to object
        /// http://support.microsoft.com/kb/315683/ - Conver object to Base64 string
        /// 
        ///  Use this method for conversion of binary to Base64.  (Tempory measure)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncodeToString(byte[] data)
        {

            // Get an instance of the Base64 transformer.
            ToBase64Transform myTransform = new ToBase64Transform();
            // Set up a destination.
            // Feed data into the transformer a block at a time.
            byte[] outputBytes = new byte[myTransform.OutputBlockSize];
            MemoryStream ms = new MemoryStream();
            byte[] inputBytes = data;
            int i = 0;
            while (inputBytes.Length - i > myTransform.InputBlockSize)
            {
                myTransform.TransformBlock(inputBytes, i, myTransform.InputBlockSize, outputBytes, 0);
                i += myTransform.InputBlockSize;
                ms.Write(outputBytes, 0, myTransform.OutputBlockSize);
            }
            // Mark the end of our data for the last block.
            outputBytes = myTransform.TransformFinalBlock(inputBytes, i, inputBytes.Length - (i));
            ms.Write(outputBytes, 0, outputBytes.Length);

            myTransform.Clear();
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            StreamReader sr = new StreamReader(ms);
            string serialized = sr.ReadToEnd();
            ms.Close();

            return serialized;
        }

    }
}

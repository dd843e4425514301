using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;

namespace NextStep
{
    public class NSUnarchiver : NSObject
    {
        /// <summary>
        /// Only works with a NSString object right now!
        /// </summary>
        public static NSString unarchiveObjectWithData(NSData data)
        {

            return (NSString)data.ToString();
        }

        /// <summary>
        /// Decipher method takes a Base64 encoded serialization and decodes it to a
        /// raw set of bytes. This method is meant to be backwords compatible with the
        /// OpenStep method call. It is a little inefficient right now with all the
        /// stream allocations/deallocations.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] DecodeFromString(string data)
        {
            // Get an instance of the transform.
            FromBase64Transform myTransform = new FromBase64Transform(FromBase64TransformMode.IgnoreWhiteSpaces);

            // Set up a destination.
            byte[] outputBytes = new byte[myTransform.OutputBlockSize];
            MemoryStream ms = new MemoryStream();
            MemoryStream ms2 = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms2);
            sw.Write(data);
            sw.Flush();
            byte[] inputBytes = ms2.ToArray();

            // Feed data into the transformer a block at a time.
            int i = 0;
            while (inputBytes.Length - (i) > 4)
            {
                int written = myTransform.TransformBlock(inputBytes, i, 4, outputBytes, 0);
                i += 4;
                ms.Write(outputBytes, 0, written);
            }
            // Mark the end of our data for the last block.
            outputBytes = myTransform.TransformFinalBlock(inputBytes, i, inputBytes.Length - (i));
            ms.Write(outputBytes, 0, outputBytes.Length);
            myTransform.Clear();
            outputBytes = ms.ToArray();
            ms2.Close();
            ms.Close();

            return outputBytes;
        }
    }
}

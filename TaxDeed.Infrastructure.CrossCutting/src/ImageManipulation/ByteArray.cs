/*
 * Static helpers that convert between strings, byte arrays, streams and files, using ASCII for
 * text. Each method wraps any failure in a plain Exception that names the method and keeps the
 * original as the inner exception, so callers only ever see that one exception type. The stream
 * readers rewind to the start before reading and close the stream afterwards, so a stream passed
 * in cannot be used again by the caller.
 */
using System;


using System.Text;
using System.IO;
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>
    /// Changes a byte array to a memory stream and vice veresa.
    /// </summary>
    public sealed class ByteArray
    {
        //*************
        // Constructor
        //*************
        private ByteArray()
        {
        }

        public static byte[] AsByteArray(string text)
        {
            byte[] bytes = null;
            try
            {
                // ASCII encoding turns any character outside 0 to 127 into '?', so AsString cannot
                // restore non-ASCII text.
                bytes = Encoding.ASCII.GetBytes(text);
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArray.AsByteArray(string) failed.", ex);
            }
            return bytes;
        }
        /// <summary>
        /// The compiler picks this overload over the Stream one when the argument's static type is
        /// MemoryStream; both read the same way.
        /// </summary>
        public static byte[] AsByteArray(MemoryStream stream)
        {
            byte[] bytes = null;
            try
            {
                bytes = new byte[stream.Length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(bytes, 0, Convert.ToInt32(stream.Length));
                stream.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArray.AsByteArray(MemoryStream) failed.", ex);
            }
            return bytes;
        }
        /// <summary>
        /// Decodes with the same ASCII encoding as AsByteArray(string), so the two round-trip only
        /// for ASCII text.
        /// </summary>
        public static string AsString(byte[] bytes)
        {
            string text = string.Empty;
            try
            {
                text = Encoding.ASCII.GetString(bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArray.AsString() failed.", ex);
            }
            return text;
        }
        public static MemoryStream AsMemoryStream(byte[] bytes)
        {
            MemoryStream memStream = null;
            // Creat a mem stream
            try
            {
                memStream = new MemoryStream();
                memStream.Write(bytes, 0, bytes.Length);
                // Rewound to position 0 so the caller can read the bytes straight away without
                // seeking.
                memStream.Seek(0, System.IO.SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ByteArray.AsMemoryStream() failed.{0}", ex.Message), ex);
            }
            return memStream;
        }


        public static byte[] ReadFile(string fileName)
        {
            byte[] buffer = null;
            try
            {

                buffer = File.ReadAllBytes(fileName);

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ByteArray.ReadFile() failed.{0}", ex.Message), ex);
            }
            return buffer;
        }

        public static bool WriteFile(string fileName, byte[] bytes)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the write replaces it rather than
                // appending. The method returns true or throws; it never returns false.
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArray.WriteFile() failed: [" + fileName + "]", ex);
            }
            return true;
        }

        public static byte[] AsByteArray(Stream stream)
        {
            byte[] bytes = null;
            try
            {
                bytes = new byte[stream.Length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(bytes, 0, Convert.ToInt32(stream.Length));
                stream.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("ByteArray.AsByteArray(Stream) failed.", ex);
            }
            return bytes;
        }
    }
}

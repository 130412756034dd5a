using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
	/// <summary>
	/// Applies or removes a text or picture overlay on a document image through Annotation.
	/// </summary>
	public class AnnotateStamp : IStampText
    {
		#region Methods

		public byte[] Stamp(byte[] image, SortedList<String,String> settings)
		{
			byte[] stamped = null;
			using(Annotation annotate = new Annotation(image, settings))
			{
				stamped = annotate.ApplyAnnotation(1);
			}
			return stamped;
		}

        public byte[] RemoveStamp(byte[] image, SortedList<string, string> settings)
        {
            byte[] unstamped = null;
            using (Annotation annotate = new Annotation(image, settings))
            {
                unstamped = annotate.RemoveAnnotation();
            }
            return unstamped;
        }

		#endregion


		#region Supporting methods for overlay stamps

		public static bool IsBase64(String base64String)
		{
			// Rejects empty text, lengths not a multiple of 4, and any whitespace before trying to
			// decode; plain stamp text rarely passes all of these.
			if (base64String == null || base64String.Length == 0 || base64String.Length % 4 != 0 || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String.Contains("\n"))
				return false;
			try
			{
				Convert.FromBase64String(base64String);
                return true;
			}
			catch
			{
			}
			return false;
		}


		private static bool IsPicture(String base64String)
		{
			try
			{
				using (var ms = new MemoryStream(Convert.FromBase64String(base64String)))
				using (var bitmap = new Bitmap(ms))
				{
					// Reading the format proves the bytes were really decoded as a picture.
					return bitmap.RawFormat != null;
				}
			}
			catch
			{
				return false;
			}
		}

		public static byte[] ConvertBitMapToByteArray(Bitmap bitmap)
		{
			byte[] ByteArrayFromMemoryStream = null;
			if (bitmap != null)
			{
				MemoryStream msfromstreamclass = new MemoryStream();
				// Saves in the bitmap's own source format, so the bytes keep the format of the
				// decoded picture.
				bitmap.Save(msfromstreamclass, bitmap.RawFormat);
				ByteArrayFromMemoryStream = msfromstreamclass.ToArray();
			}

			return ByteArrayFromMemoryStream;
		}

		/// <summary>
		/// Text that decodes as a base64 picture is treated as a picture to stamp; anything else is rendered
		/// as text.
		/// </summary>
		public static StampImage GetStampImage(byte[] image, SortedList<string, string> settings)
		{
			StampImage stampImage =null;
			// Throws if settings has no "Text" key.
			String Text = settings["Text"];

			// Checks to see if what is in the annotation text is a base64 string
			// in other words, if someone wants to stamp the image, the base64 
			// string will have to be in annotatestring

			if (!IsBase64(Text) || !IsPicture(Text))
			{
				stampImage = GetStampImageFromSimpleText(image, settings);
			}
			else
			{
				// the image is in the Stampimage class that has a width, height, and the image as a array of bytes

				// Return the image, so that it can be superimposed over the tiff image as an overlay
			   stampImage = GetStampImageFromBase64String(image, settings);
			}


			return stampImage;

		}

		public static StampImage GetStampImageFromSimpleText(byte[] image, SortedList<string,string> settings )
		{
            using (Annotation annotation = new Annotation(image,settings))
            {
                Image BitMapImage;

                BitMapImage = annotation.GetStampImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    // Rendered text stamps are always returned as PNG, with the rendered size.
                    BitMapImage.Save(ms, ImageFormat.Png);
                    return new StampImage { Image = ms.ToArray(), Width = BitMapImage.Width, Height = BitMapImage.Height };

                    }
                }
			}

		public static StampImage GetStampImageFromBase64String(byte[] image, SortedList<string,string> settings)
		{
            string Text = settings["Text"];
			byte[] pictureBytes = null;
			Bitmap BitMapImage = null;

			using (var ms = new MemoryStream(Convert.FromBase64String(Text)))
			{
				BitMapImage = new Bitmap(ms);
				pictureBytes = ConvertBitMapToByteArray(BitMapImage);
			}
            // Width and Height are read after the stream is closed; only these properties are used
            // from the bitmap.
            return new StampImage { Image = pictureBytes, Width = BitMapImage.Width, Height = BitMapImage.Height };
		}








		#endregion


		#region IStampText Members

		/// <summary>
		/// Returns the image unchanged; the tags are not applied here.
		/// </summary>
		public byte[] ModifyTags(byte[] image, SortedList<string, string> settings, GeorgiaTiffTags tags)
		{
			return image;
		}

		#endregion

	 


	}

}

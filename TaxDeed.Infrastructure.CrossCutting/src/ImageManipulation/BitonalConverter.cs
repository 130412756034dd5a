using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
	/// <summary>
	/// Converts an image first to a 32-bit version then to bitonal
	/// </summary>
	public static class BitonalConverter
	{
        /// <summary>
        /// Converts a bitonal image to 32bpp color version.
        /// </summary>
        /// <param name="original"></param>
        public static Bitmap ConvertToRGB(Bitmap original)
        {
            //Convert bitonal into a 32 image
            Bitmap converted32 = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
            // Copying the resolution keeps the physical size the same, so later page-size maths
            // gives the same inches.
            converted32.SetResolution(original.HorizontalResolution, original.VerticalResolution);

            using (Graphics g = Graphics.FromImage(converted32))
            {
                // DrawImageUnscaled still goes by DPI, which is why the resolution is copied
                // first.
                g.DrawImageUnscaled(original, 0, 0);
            }

            return converted32;
        }
        /// <summary>
        /// Call to convert one bitmap to a bitonal image
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        public static Bitmap ConvertToBitonal(Bitmap original)
		{
            // When the input is already 32bpp ARGB it is read in place and not copied, and only a
            // copy made here is disposed at the end.
            Bitmap to32Bit = null;

            //Convert image to 32 bit depth, if needed
            if (original.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // Make a 32 bit copy of the image
                to32Bit = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
                // The resolution is copied so that the unscaled draw maps pixels 1:1.
                to32Bit.SetResolution(original.HorizontalResolution, original.VerticalResolution);

                using (Graphics g = Graphics.FromImage(to32Bit))
                {
                    g.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
            {
                to32Bit = original;
            }

			// Copy to byte array from the 32 bit image
			BitmapData bmpData1 = to32Bit.LockBits(new Rectangle(0, 0, to32Bit.Width, to32Bit.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Stride can include row padding, so rows are stepped by stride and not by width times
			// 4.
			int imageSize1 = bmpData1.Stride * bmpData1.Height;
			byte[] byteData1 = new byte[imageSize1];
			Marshal.Copy(bmpData1.Scan0, byteData1, 0, imageSize1);
			// The bits are unlocked right after copying so that later reads of the bitmap are not
			// blocked.
			to32Bit.UnlockBits(bmpData1);

            /////////////////////////////////

			// Create the destination bitonal bitmap
			Bitmap bitonalBitmap = new Bitmap(to32Bit.Width, to32Bit.Height, PixelFormat.Format1bppIndexed);
			// The bitonal result keeps the physical size of the original.
			bitonalBitmap.SetResolution(original.HorizontalResolution, original.VerticalResolution);
			// The default 1bpp palette has index 0 black and index 1 white, so a set bit gives a
			// white pixel.
			BitmapData bmpData2 = bitonalBitmap.LockBits(new Rectangle(0, 0, bitonalBitmap.Width, bitonalBitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
			// Each 1bpp row packs 8 pixels per byte, padded to the stride.
			int imageSize2 = bmpData2.Stride * bmpData2.Height;
			byte[] byteData2 = new byte[imageSize2];

            /////////////////////////////////

			// the index of the first byte pertaining to a horizontal line of byteData1
			int lineStart1 = 0;
			// the index of the first byte pertaining to a horizontal line of byteData2
			int lineStart2 = 0;
			// the value for sum of all three basic colors of the current pixel
			int totalValue = 0;
			// the bit-weighted sum of eight pixels
			byte sum = 0;
			// the individual pixels occur at powers of two positions within a byte
			int bitValue = 128;
			// the height of the image in pixels
			int height = to32Bit.Height;
			// the width of the image in pixels
			int width = to32Bit.Width;
			// hard coded white tolerance value for "extremely bright" condition
			int whiteTolerance = 500;

            /////////////////////////////////

			// each pass through this loop handles one horizontal line of the image
			for (int lineCounter = 0; lineCounter < height; lineCounter++)
			{
				// advance the starting index by the height calculated above
				lineStart1 = (lineCounter * bmpData1.Stride);
				// Each row starts fresh at the most significant bit, so pixels never carry over
				// across rows.
				lineStart2 = (lineCounter * bmpData2.Stride);
				sum = 0;
				bitValue = 128;

				// each pass through this loop handles one pixel
				for (int pixelCounter = 0; pixelCounter < width; pixelCounter++)
				{
					// calculate a value intended to gauge the brightness/darkness of the pixel
					totalValue = byteData1[lineStart1] + byteData1[lineStart1 + 1] + byteData1[lineStart1 + 2];
					// The three channel bytes sum to at most 765, and a pixel is white only above
					// 500. Example: 170+170+170 = 510 is white, while 166+166+166 = 498 is black.
					// Alpha is ignored.
					if (totalValue > whiteTolerance)
						sum = (byte)(sum + bitValue);

					// have all pixels been accounted for?
					if (bitValue == 1)
					{
						// the combined value of the eight pixels consitutes one destination color byte
						byteData2[lineStart2] = sum;
						// A full byte of 8 pixels is written and the output moves to the next
						// byte.
						lineStart2++;
						sum = 0;
						bitValue = 128;
					}
					// not time for next color byte yet
					else
					{
						// advance to the next pixel's value
						bitValue = bitValue >> 1;
					}
					// advance to the next pixel
					lineStart1 = lineStart1 + 4;
				}

				// take care of final conversion for this line if the number of bits left were less than a full byte
				if (bitValue != 128)
					byteData2[lineStart2] = sum;
            }

            /////////////////////////////////

			Marshal.Copy(byteData2, 0, bmpData2.Scan0, imageSize2);

			// The byte buffer holds the whole image, so it must be copied back before unlocking or
			// the bitmap stays blank.
			bitonalBitmap.UnlockBits(bmpData2);

			//Dispose of the 32 bit image if pixel formats were different
			if (to32Bit != original)
				to32Bit.Dispose();

			return bitonalBitmap;
		}
	}
}

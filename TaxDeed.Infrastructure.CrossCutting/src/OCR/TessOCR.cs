/*
 * Extracts English text from image bytes by running Tesseract on a temporary copy of them. The
 * language data comes from a tessdata folder beside the executing assembly's code base. A new
 * engine is created for each call, and the temporary file is deleted in a finally block.
 */
using System;
using Tesseract;
using System.IO;
using System.Reflection;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.OCR
{
    public class TessOCR
    {
        public static string GetOCRText(byte[] image)
		{
            string ocrText = "";

            string path = System.Uri.UnescapeDataString(System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).AbsolutePath), "tessdata"));

            if (string.IsNullOrEmpty(path))
                throw new ApplicationException("Could not build tessdata path");

            using (var engine = new TesseractEngine( path, "eng", EngineMode.Default))
            {
                string filePath = Path.GetTempFileName();
                try
                {

                // GetTempFileName has already created an empty file, so that file is removed
                // before the image bytes are written and renamed with a .tif suffix.
                File.Delete(filePath);
                File.WriteAllBytes(filePath, image);
                File.Move(filePath, filePath + ".tif");
                filePath = filePath + ".tif";
                using (var pix = Pix.LoadFromFile(filePath))
                using (var page = engine.Process(pix))
                {
                    ocrText = page.GetText();
                }
                }
                finally
                {
                    File.Delete(filePath);
                }
            }

            return ocrText;
		}
	}
}

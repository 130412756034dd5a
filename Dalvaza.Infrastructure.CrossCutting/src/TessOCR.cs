/*
 * Runs Tesseract OCR on image bytes: it finds a tessdata folder beside the running assembly,
 * starts an English engine limited to printable ASCII, writes the bytes to a temporary .tif file
 * for Pix to load, and returns the recognized text.
 */
namespace Dalvaza.Infrastructure.CrossCutting.Utility.OCR
{
    using System;
    using System.IO;
    using System.Reflection;
    using Tesseract;


    public class TessOCR
    {
        public static string GetOCRText(byte[] image)
        {
            string res = "";

            // CodeBase is a URI, so it is parsed and its path taken; escapes such as %20 are
            // undone on the next line.
            string assemblyFolder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath);
            string tessenDataFolder = Uri.UnescapeDataString(Path.Combine(assemblyFolder, "tessdata"));
            
            if (string.IsNullOrEmpty(tessenDataFolder))
            {
                throw new ApplicationException("Could not build tessdata path");
            }

            using (var engine = new TesseractEngine(tessenDataFolder, "eng", EngineMode.Default))
            {
                engine.SetVariable("tessedit_char_whitelist", " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~");
                string fileName = Path.GetTempFileName();
                try
                {
                // GetTempFileName creates an empty file; it is removed, rewritten with the image
                // and renamed with a .tif suffix, deleting any leftover .tif first so Move does
                // not fail.
                File.Delete(fileName);
                File.WriteAllBytes(fileName, image);
                if (File.Exists(fileName + ".tif"))
                    File.Delete(fileName + ".tif");
                File.Move(fileName, fileName + ".tif");
                fileName += ".tif";
                using (var img = Pix.LoadFromFile(fileName))
                {
                    
                    using (var page = engine.Process(img))
                    {
                        res = page.GetText();
                    }
                }
                }
                finally
                {
                    // Deletes the .tif after success, or the unrenamed temp file if a step before
                    // the rename threw.
                    File.Delete(fileName);
                }
            }
            return res;
        }
    }
}

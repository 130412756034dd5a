// Stands in for the Tesseract OCR wrapper: hands the image on to Debian's `tesseract` program (tesseract-ocr).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tesseract
{
    public enum EngineMode { Default }

    public class TesseractEngine : IDisposable
    {
        private readonly string _dataPath;
        private readonly string _language;
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();

        public TesseractEngine(string datapath, string language, EngineMode engineMode)
        {
            _dataPath = datapath;
            _language = language;
        }

        public bool SetVariable(string name, string value)
        {
            _variables[name] = value;
            return true;
        }

        public Page Process(Pix image)
        {
            // A tessdata folder beside the program is used when it holds the language; otherwise the system's.
            var args = "\"" + image.FilePath + "\" stdout -l " + _language;
            if (File.Exists(Path.Combine(_dataPath ?? "", _language + ".traineddata")))
                args += " --tessdata-dir \"" + _dataPath + "\"";
            args += string.Concat(_variables.Select(v => " -c " + v.Key + "=\"" + v.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
            var psi = new ProcessStartInfo("tesseract", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("tesseract failed with exit code " + p.ExitCode);
                return new Page(text);
            }
        }

        public void Dispose() { }
    }

    public class Pix : IDisposable
    {
        public string FilePath { get; private set; }

        public static Pix LoadFromFile(string filename)
        {
            if (!File.Exists(filename))
                throw new IOException("Failed to load image: " + filename);
            return new Pix { FilePath = filename };
        }

        public void Dispose() { }
    }

    public class Page : IDisposable
    {
        private readonly string _text;

        internal Page(string text) { _text = text; }

        public string GetText() { return _text; }

        public void Dispose() { }
    }
}

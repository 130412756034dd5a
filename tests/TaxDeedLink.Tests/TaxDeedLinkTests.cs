using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using Xunit;

public class TaxDeedLinkTests
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    // Starts TaxDeedLink.exe as the client does, with one "<file>#<lookup>" argument, and returns <file>.
    static string Run(string lookup)
    {
        // A fresh Guid name keeps runs from reading each other's output; the test never creates
        // this file itself.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
        // On Mono the executable cannot be started directly, so mono becomes the program and the
        // quoted exe path goes in front of the argument.
        bool mono = Type.GetType("Mono.Runtime") != null;
        string exe = Path.Combine(Bin, "TaxDeedLink.exe"), arg = "\"" + file + "#" + lookup + "\"";
        using (Process p = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arg : arg) { UseShellExecute = false }))
            Assert.True(p.WaitForExit(60000), "TaxDeedLink.exe did not end within a minute");
        return file;
    }

    // Writes the pages under Records/<folder>; the build ships no Records folder, so the test removes it whole.
    static string Record(string folder, int pages)
    {
        string dir = Path.Combine(Bin, "Records", folder);
        Directory.CreateDirectory(dir);
        for (int i = 0; i < pages; i++)
            using (Bitmap b = new Bitmap(20 + i, 20)) b.Save(Path.Combine(dir, "page" + i + ".tif"), ImageFormat.Tiff);
        // Returns the Records root, not the page folder, so the caller's cleanup also removes
        // nested folders such as OR/12/34.
        return Path.Combine(Bin, "Records");
    }

    /// <summary>
    /// Each case pairs a folder with the lookup expected to find it: folder OR/12/34 is found by
    /// "12/34", folder DR/5/6 by "DR 5/6".
    /// </summary>
    [Theory]
    [InlineData("2019 123", "2019 123")]
    [InlineData("OR/12/34", "12/34")]
    [InlineData("DR/5/6", "DR 5/6")]
    public void ExportsTheRecordedPagesAsOneTiff(string folder, string lookup)
    {
        string records = Record(folder, 2);
        string file = Run(lookup);
        try
        {
            Assert.Equal(2, Tiff.ToSinglePages(File.ReadAllBytes(file)).Count);
            Assert.False(File.Exists(file + ".txt"));
        }
        finally
        {
            Directory.Delete(records, true);
            File.Delete(file);
        }
    }

    [Fact]
    public void LookupFindingNothingWritesTheMessageAndNoTiff()
    {
        string file = Run("1999 404");
        Assert.False(File.Exists(file));
        Assert.Equal("Document Image for InstrumentNumber: 1999 404 Not Found", File.ReadAllText(file + ".txt"));
        File.Delete(file + ".txt");
    }
}

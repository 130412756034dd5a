using System.Drawing;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Properties
{
    /// <summary>The blank pages (white letter pages at 200 dpi) that stand for a document with no image.</summary>
    internal static class Resources
    {
        internal static Bitmap blankpageforclient { get { return BlankLetterPage(); } }

        internal static Bitmap blankpageforweb { get { return BlankLetterPage(); } }

        private static Bitmap BlankLetterPage()
        {
            var page = new Bitmap(1700, 2200);
            page.SetResolution(200, 200);
            using (var g = Graphics.FromImage(page)) g.Clear(Color.White);
            return page;
        }
    }
}

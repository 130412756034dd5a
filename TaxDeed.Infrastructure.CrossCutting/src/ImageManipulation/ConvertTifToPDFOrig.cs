namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>The document's pages as one PDF, one page each, through ConvertTifToPDF.</summary>
    public static class ConvertTifToPDFOrig
    {
        public static byte[] Convert(byte[][] pages)
        {
            return ConvertTifToPDF.ConvertUsingABCPDF(pages);
        }
    }
}

/*
 * Two public static string fields hold licence key values; they are not readonly, so any code can
 * reassign them.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Content
{
    public static class ApplicationConstants
    {
        //dev license 9 x 4
        public static string abcLicense9 = "ABCPDF9_LICENSE_KEY_PLACEHOLDER";

        //dev license 11 x 4
        public static string abcLicense11 = "ABCPDF11_LICENSE_KEY_PLACEHOLDER";
    }
}

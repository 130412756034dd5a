/*
 * Enums for annotation placement and request origin; PageSide values are explicit, with NONE as 4,
 * so stored numbers map by value, not by order.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    public enum PageSide { LEFT = 0, TOP = 1, RIGHT = 2, BOTTOM = 3, TOPCENTER = 5, FLOATING = 6, NONE = 4 };
    public enum ImageLocation { BEFORETEXT, AFTERTEXT };
    public enum TextDirection { LEFT_TO_RIGHT, TOP_TO_BOTTOM, BOTTOM_TO_TOP, RIGHT_TO_LEFT };

    public enum annoImageRequestLocation { ExternalWeb, WindowsClient, InternalWeb };
}

/*
 * Holds a stamp picture's encoded bytes together with its pixel width and height.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    public class StampImage
    {
        public byte[] Image
        {
            set;
            get;
        }
        public int Width
        { set;
        get;
        }
        public int Height
        { set;
        get;
        }

    }
}

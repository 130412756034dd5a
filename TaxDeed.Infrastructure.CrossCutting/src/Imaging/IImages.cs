/*
 * Contract for an ordered, sequence-numbered set of images that keeps original copies beside
 * working ones. Implementations insert, remove and move images up or down, record and restore
 * originals by sequence number one at a time or all together, filter by ImageType, pair an image
 * with its opposite type, track redaction state and renumber sequences.
 */
using System.Collections.Generic;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging
{
    public interface IImages
    {
        IEnumerable<IImage> Images { get; }

        IEnumerable<IImage> NormalImages { get; }
        IEnumerable<IImage> OriginalImages { get; }
        IEnumerable<IImage> OriginalImageSet { get; }

        IEnumerable<IImage> GetImageSet(ImageType imgtype);

        IImage CreateNewImage();

        IImage InsertNewImage(IImage image, IImage imageToInsert = null, IImage oppositeImgType = null, bool behind = false);

        void RemoveImage(IImage image);
        void RemoveAllImages();

        void RemoveOriginalImage(IImage image);

        void MoveUp(IImage image);
        void MoveDown(IImage image);

        bool HasOriginalImage(int imageSequence);
        void AddOriginalImageIfNecassry(byte[] original, byte[] newbytes, int imageSequence, object props);
        void RestoreOriginalImage(int imageSequence, object props);
        void RestoreAllOriginalImages(object props);

        int? RedactStatus { get; set; }
        bool RequiresRedaction { get; set; }

        void CheckandFixSequenceNumbers();

        IImage GetOppositeImage(IImage img);

    }
}

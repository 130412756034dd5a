/*
 * Contract for one stored image: share, path and extension, sequence, raw and temporary bytes,
 * annotations, web visibility, and a thumbnail that loads separately and is tracked by loading and
 * loaded flags.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging
{
    public interface IImage
    {
        string ImageType { get; set; }
        int? ImageSequence { get; set; }
        string ImageShare { get; set; }
        string ImagePath { get; set; }
        string ImageExtension { get; set; }
        byte[] ImageBytes { get; set; }
        byte[] TempImageBytes { get; set; }
        bool? HideFromWeb { get; set; }

        void SetImageBytes(byte[] bytes, object props);

        string Annotations { get; set; }

        bool ThumbnailLoaded { get; set; }
        bool ThumbnailLoading { get; set; }
        byte[] Thumbnail { get; set; }
        void StartLoadingThumbnail();
        void SetThumbnail(byte[] ba);
    }
}

namespace TaxDeed.WPF.ImageViewer
{
    /// <summary>
    /// Payload of the ImageAction event: what the image view is to do, and for which view model.
    /// </summary>
    public class ImageViewAction
    {
        public ImageViewActionEnum Action { get; private set; }

        public ImageViewModel ViewModel { get; private set; }

        public static ImageViewAction CreateAction(ImageViewActionEnum action, ImageViewModel viewModel)
        {
            return new ImageViewAction { Action = action, ViewModel = viewModel };
        }
    }
}

/*
 * Shows a document's pages and carries out the actions that the event aggregator's ImageAction
 * event delivers for the view model bound as DataContext. Loaded subscribes and Unloaded
 * unsubscribes, so a view that is not in the visual tree ignores actions. Left drags on the page
 * either pan the scroller or draw a selection rectangle on the marks canvas. Zoom-to-rectangle,
 * OCR and the annotation marks all read that rectangle. Page edits such as a saved rotation or
 * burnt-in marks go through EditPage. EditPage rebuilds the page's bytes as a TIFF and hands them
 * back to the view model.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Practices.Prism.Events;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OCR;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Printing;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.InputBox;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ImageViewer
{
    /// <summary>
    /// Shows the pages of an ImageViewModel and carries out the view actions that its view model
    /// publishes for it: zoom, fit, rotate and save the rotation, print, OCR of the selected area
    /// (or the whole page), scanning through Windows Image Acquisition, and annotation marks
    /// (black-out, white-out, text, signature) drawn over a dragged selection and burnt into the page.
    /// </summary>
    public partial class ImageView : UserControl
    {
        /// <summary>WIA's format id for TIFF.</summary>
        private const string WiaFormatTiff = "{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}";

        /// <summary>
        /// Token of the ImageAction subscription. It is null while the view is unloaded, which lets
        /// Loaded tell whether it has already subscribed.
        /// </summary>
        private SubscriptionToken _token;
        /// <summary>What a left drag does: Select (a selection rectangle), Hand (pans) or ZoomRect.</summary>
        private string _mode = "Select";
        /// <summary>
        /// Where the current drag began, in marks-canvas coordinates.
        /// </summary>
        private Point _start;
        /// <summary>
        /// True only while a drag holds the mouse capture. It is cleared on mouse up.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Font for new text marks and for drawing text marks onto the page. ChangeTextFont
        /// replaces it.
        /// </summary>
        private System.Drawing.Font _textFont = new System.Drawing.Font("Arial", 12);
        /// <summary>
        /// The text mark that EditAnnotationText changes. It is the latest one added and is reset
        /// whenever the marks are cleared.
        /// </summary>
        private TextBlock _lastText;

        public ImageView()
        {
            InitializeComponent();
        }

        /// <summary>The view model shown, read by the split and join window.</summary>
        public ImageViewModel VM { get { return DataContext as ImageViewModel; } }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for the same control, so the null test keeps it from
            // subscribing twice. The filter passes only actions addressed to this view's
            // DataContext. Handlers run on the UI thread, and false asks Prism to hold the handler
            // by weak reference.
            if (_token == null)
                _token = ServiceContainer.Instance.GetService<IEventAggregator>().GetEvent<ImageAction>()
                    .Subscribe(DoAction, ThreadOption.UIThread, false, a => a.ViewModel == DataContext);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // After unsubscribing, the token is nulled so that a later Loaded subscribes again.
            if (_token != null)
                ServiceContainer.Instance.GetService<IEventAggregator>().GetEvent<ImageAction>().Unsubscribe(_token);
            _token = null;
        }

        private void DoAction(ImageViewAction action)
        {
            // The page as currently shown. The fit cases measure it.
            var source = image.Source;
            var vm = action.ViewModel;
            // A failing action shows its message in a box titled with the action's name. The view
            // itself keeps running.
            try
            {
                switch (action.Action)
                {
                    case ImageViewActionEnum.FitWidth:
                        // At 90 or 270 degrees the page lies on its side, so its height spans the
                        // viewport's width. For example, an 800-unit viewport over a 1600-wide
                        // upright page gives a zoom of 0.5.
                        if (source != null && source.Width > 0)
                            SetZoom(scroller.ViewportWidth / (rotation.Angle % 180 == 0 ? source.Width : source.Height));
                        break;
                    case ImageViewActionEnum.FitHeight:
                        if (source != null && source.Height > 0)
                            SetZoom(scroller.ViewportHeight / (rotation.Angle % 180 == 0 ? source.Height : source.Width));
                        break;
                    // ZoomIn and ZoomOut scale by 1.25 from the current ScaleX. Two steps in from
                    // 1 give 1.25 and then 1.5625.
                    case ImageViewActionEnum.ZoomIn: SetZoom(zoom.ScaleX * 1.25); break;
                    case ImageViewActionEnum.ZoomOut: SetZoom(zoom.ScaleX / 1.25); break;
                    case ImageViewActionEnum.Zoom25: SetZoom(0.25); break;
                    case ImageViewActionEnum.Zoom50: SetZoom(0.5); break;
                    case ImageViewActionEnum.Zoom100: SetZoom(1); break;
                    case ImageViewActionEnum.Zoom200: SetZoom(2); break;
                    case ImageViewActionEnum.Zoom300: SetZoom(3); break;
                    case ImageViewActionEnum.Zoom400: SetZoom(4); break;
                    case ImageViewActionEnum.Zoom500: SetZoom(5); break;
                    // Magnify toggles between 2x and 1x. Any zoom other than exactly 2 goes to 2.
                    case ImageViewActionEnum.Magnify: SetZoom(zoom.ScaleX == 2 ? 1 : 2); break;
                    case ImageViewActionEnum.ZoomRectangle: _mode = "ZoomRect"; break;
                    case ImageViewActionEnum.HandMode: _mode = "Hand"; break;
                    case ImageViewActionEnum.ArrowMode:
                    case ImageViewActionEnum.SelectMark: _mode = "Select"; break;
                    // Adding 270 degrees is a quarter turn the other way. Rotate keeps the angle
                    // within 0 to 359.
                    case ImageViewActionEnum.RotateLeft: Rotate(vm, 270); break;
                    case ImageViewActionEnum.RotateRight: Rotate(vm, 90); break;
                    case ImageViewActionEnum.UpdateImage:
                        // A new page starts upright and without the previous page's marks.
                        rotation.Angle = 0;
                        ClearMarks();
                        break;
                    case ImageViewActionEnum.UpdateSourceImageFromControl:
                        // Only a turned page needs saving. The view's angle picks the matching
                        // GDI+ turn, and any angle other than 90 or 180 is taken as 270.
                        if (vm.ImageSource != null && rotation.Angle != 0)
                        {
                            var flip = rotation.Angle == 90 ? System.Drawing.RotateFlipType.Rotate90FlipNone
                                : rotation.Angle == 180 ? System.Drawing.RotateFlipType.Rotate180FlipNone : System.Drawing.RotateFlipType.Rotate270FlipNone;
                            vm.UpdateImage(EditPage(vm.ImageSource, (bmp, g) => bmp.RotateFlip(flip)));
                            // The new bytes go to the view model first. The parameterless call
                            // then comes after them.
                            vm.UpdateImage();
                        }
                        break;
                    case ImageViewActionEnum.ScrollUp: scroller.ScrollToTop(); break;
                    case ImageViewActionEnum.PrintView:
                        var dialog = new PrintDialog();
                        if (dialog.ShowDialog() == true)
                            dialog.PrintVisual(page, "Document");
                        break;
                    case ImageViewActionEnum.PrintDocument:
                        var printDialog = new PrintDialog();
                        if (printDialog.ShowDialog() == true)
                            using (var item = new PrintItem(vm.GetDocumentPages(), printDialog.PrintQueue.FullName))
                                item.PrintToPrinter();
                        break;
                    case ImageViewActionEnum.OCRLegal: vm.CompleteOCRLegal(Ocr(vm), vm); break;
                    // The parcel id is trimmed of the surrounding whitespace that OCR leaves.
                    case ImageViewActionEnum.OCRParcelID: vm.CompleteOCRParcelID(Ocr(vm).Trim(), vm); break;
                    case ImageViewActionEnum.OCRClipboard: Clipboard.SetText(Ocr(vm)); break;
                    case ImageViewActionEnum.Scan:
                    case ImageViewActionEnum.ScanDuplex:
                    case ImageViewActionEnum.ScanUI:
                        // Scan and ScanDuplex take the same path without the scanner's dialog.
                        // Only ScanUI shows it. A null result, such as from a cancel, leaves the
                        // view model alone.
                        var scanned = Scan(action.Action == ImageViewActionEnum.ScanUI);
                        if (scanned != null)
                            vm.CompleteScan(scanned, vm);
                        break;
                    case ImageViewActionEnum.SelectScanSource:
                        Wia("ShowSelectDevice", 1, true, false);
                        break;
                    case ImageViewActionEnum.Despeckle:
                    case ImageViewActionEnum.Deskew:
                    case ImageViewActionEnum.ChangeBrightness:
                        MessageBox.Show(action.Action + " needs the imaging engine, which is not installed.", "Imaging");
                        break;
                    case ImageViewActionEnum.LoadAnnotations:
                        // When the view model switches to the original page, the binding target is
                        // refreshed so that the Image re-reads its source.
                        if (vm.LoadOrigImageForAnnotations())
                            BindingOperations.GetBindingExpression(image, Image.SourceProperty)?.UpdateTarget();
                        break;
                    case ImageViewActionEnum.BlackOut: AddBox(Brushes.Black); break;
                    case ImageViewActionEnum.WhiteOut: AddBox(Brushes.White); break;
                    case ImageViewActionEnum.TextAnnotation:
                        var text = Ask("Text", "");
                        if (!string.IsNullOrEmpty(text))
                            _lastText = (TextBlock)AddMark(new TextBlock { Text = text, FontFamily = new FontFamily(_textFont.Name), FontSize = _textFont.SizeInPoints * 96 / 72 });
                        break;
                    case ImageViewActionEnum.EditAnnotationText:
                        if (_lastText != null)
                            _lastText.Text = Ask("Text", _lastText.Text) ?? _lastText.Text;
                        break;
                    case ImageViewActionEnum.ChangeTextFont:
                        using (var fontDialog = new System.Windows.Forms.FontDialog { Font = _textFont })
                            if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                _textFont = fontDialog.Font;
                        break;
                    case ImageViewActionEnum.SignaturePad:
                        var signature = new SignatureWindow("Signature");
                        signature.ShowDialog();
                        if (signature.DialogResult == true && signature.Signature != null)
                            AddMark(new Image { Source = (ImageSource)new Converters.ByteArrayToImageSourceConverter().Convert(signature.Signature, null, null, null), Stretch = Stretch.Fill });
                        break;
                    case ImageViewActionEnum.ClearAnnotations:
                        ClearMarks();
                        // Refreshing the binding makes the Image show the view model's current
                        // source again.
                        BindingOperations.GetBindingExpression(image, Image.SourceProperty)?.UpdateTarget();
                        break;
                    case ImageViewActionEnum.BurnIn:
                        if (vm.ImageSource != null && marks.Children.Count > 0)
                        {
                            // The scale is page pixels per view unit. For example, a
                            // 2550-pixel-wide page shown 850 units wide gives 3, so a mark at 100
                            // units is drawn at pixel 300.
                            var burnt = EditPage(vm.ImageSource, (bmp, g) => DrawMarks(g, bmp.Width / image.ActualWidth));
                            vm.AddOriginalImageIfNecassry(vm.ImageSource, burnt);
                            vm.UpdateImage();
                        }
                        // The marks are cleared even when nothing was burnt in.
                        ClearMarks();
                        break;
                    case ImageViewActionEnum.ScrollThumbnailIntoView:
                        if (thumbnails.SelectedItem != null)
                            thumbnails.ScrollIntoView(thumbnails.SelectedItem);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, action.Action.ToString());
            }
        }

        /// <summary>
        /// The thumbnails list shows while the view model's ThumbnailsVisible is set; a page it shows that is not
        /// fetched yet shows the loading picture until its bytes arrive.
        /// </summary>
        private void Thumbnail_Loaded(object sender, RoutedEventArgs e)
        {
            // Each shown thumbnail asks for its page once. Pages that are loaded, or still
            // loading, are skipped.
            var item = ((FrameworkElement)sender).DataContext as Infrastructure.CrossCutting.Utilities.Imaging.IImage;
            if (item == null || item.ThumbnailLoaded || item.ThumbnailLoading)
                return;
            // The page is marked as loading before the fetch is queued, so further Loaded events
            // for it return early.
            item.StartLoadingThumbnail();
            // The fetch is queued at Background priority, so it waits until the list has drawn. It
            // still runs on the UI thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => item.SetThumbnail(ServiceAgent.ServiceLocator.ImageManagementService.GetImage(item))));
        }

        /// <summary>Keeps the view model's SelectedThumbnails (the pages split and join move) as the list's selection.</summary>
        private void Thumbnails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a view model or its list there is nothing to keep in step.
            if (VM?.SelectedThumbnails == null)
                return;
            // Only the change is applied, which is the items removed and added. This keeps
            // SelectedThumbnails in the same order the user picked them.
            foreach (Infrastructure.CrossCutting.Utilities.Imaging.IImage removed in e.RemovedItems)
                VM.SelectedThumbnails.Remove(removed);
            foreach (Infrastructure.CrossCutting.Utilities.Imaging.IImage added in e.AddedItems)
                VM.SelectedThumbnails.Add(added);
        }

        /// <summary>
        /// The scale is always uniform. The other actions treat ScaleX as the current zoom.
        /// </summary>
        private void SetZoom(double scale)
        {
            zoom.ScaleX = scale;
            zoom.ScaleY = scale;
        }

        /// <summary>Turns the shown page; Rotated above zero shows the view model's save button.</summary>
        private void Rotate(ImageViewModel vm, double degrees)
        {
            // The modulo keeps the angle in 0 to 359. For example, 270 plus 90 gives 0, and 180
            // plus 270 gives 90.
            rotation.Angle = (rotation.Angle + degrees) % 360;
            vm.Rotated = (int)rotation.Angle;
        }

        #region Selection and marks

        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are taken on the marks canvas, so the selection and the marks share one
            // coordinate space.
            _start = e.GetPosition(marks);
            // Capturing the mouse keeps move and up events coming when the pointer leaves the
            // page. Dragging only starts if the capture succeeds.
            _dragging = page.CaptureMouse();
            if (_mode != "Hand")
                SetSelection(new Rect(_start, _start));
        }

        private void Page_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragging)
                return;
            var p = e.GetPosition(marks);
            if (_mode == "Hand")
            {
                // The pointer's travel in page units, times the zoom, gives the scroller offset.
                // Dragging right therefore scrolls left.
                scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset - (p.X - _start.X) * zoom.ScaleX);
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - (p.Y - _start.Y) * zoom.ScaleY);
            }
            else
                SetSelection(new Rect(_start, p));
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _dragging = false;
            page.ReleaseMouseCapture();
            // Drags of 4 units or less on either side are ignored, and the mode stays ZoomRect.
            if (_mode == "ZoomRect" && selection.Width > 4 && selection.Height > 4)
            {
                // The smaller of the two ratios makes the whole rectangle fit. For example, a
                // 200x100 selection in an 800x600 viewport gives min(4, 6) = 4.
                SetZoom(Math.Min(scroller.ViewportWidth / selection.Width, scroller.ViewportHeight / selection.Height));
                scroller.ScrollToHorizontalOffset(Canvas.GetLeft(selection) * zoom.ScaleX);
                scroller.ScrollToVerticalOffset(Canvas.GetTop(selection) * zoom.ScaleY);
                selection.Visibility = Visibility.Collapsed;
                // Zooming to a rectangle is a one-off, after which the mode goes back to Select.
                _mode = "Select";
            }
        }

        private void SetSelection(Rect r)
        {
            Canvas.SetLeft(selection, r.X);
            Canvas.SetTop(selection, r.Y);
            selection.Width = r.Width;
            selection.Height = r.Height;
            selection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The 2-unit minimum means a plain click, which leaves a zero-size rectangle, is not a
        /// selection.
        /// </summary>
        private bool HasSelection { get { return selection.Visibility == Visibility.Visible && selection.Width > 2 && selection.Height > 2; } }

        private void AddBox(Brush fill)
        {
            // Black-out and white-out need a dragged selection. Without one they do nothing.
            if (HasSelection)
                AddMark(new Rectangle { Fill = fill });
        }

        /// <summary>Puts a mark over the selection (or the page's top left corner when none is dragged).</summary>
        private FrameworkElement AddMark(FrameworkElement mark)
        {
            // A selection must be tested before it is collapsed below. Each new mark therefore
            // needs a fresh drag.
            Canvas.SetLeft(mark, HasSelection ? Canvas.GetLeft(selection) : 0);
            Canvas.SetTop(mark, HasSelection ? Canvas.GetTop(selection) : 0);
            // A text mark keeps its own size. Rectangles and images stretch to fill the selection.
            if (HasSelection && !(mark is TextBlock))
            {
                mark.Width = selection.Width;
                mark.Height = selection.Height;
            }
            marks.Children.Add(mark);
            selection.Visibility = Visibility.Collapsed;
            return mark;
        }

        private void ClearMarks()
        {
            marks.Children.Clear();
            selection.Visibility = Visibility.Collapsed;
            // The last text mark is forgotten, so EditAnnotationText cannot change a block that is
            // no longer shown.
            _lastText = null;
        }

        /// <summary>Draws the marks onto the page; scale turns view units into page pixels.</summary>
        private void DrawMarks(System.Drawing.Graphics g, double scale)
        {
            foreach (FrameworkElement mark in marks.Children)
            {
                // Each mark's position and rendered size are multiplied into page pixels.
                var r = new System.Drawing.RectangleF((float)(Canvas.GetLeft(mark) * scale), (float)(Canvas.GetTop(mark) * scale), (float)(mark.ActualWidth * scale), (float)(mark.ActualHeight * scale));
                var box = mark as Rectangle;
                var text = mark as TextBlock;
                var picture = mark as Image;
                // A box is drawn black only for the exact black brush. Every other box is drawn
                // white.
                if (box != null)
                    g.FillRectangle(box.Fill == Brushes.Black ? System.Drawing.Brushes.Black : System.Drawing.Brushes.White, r);
                else if (text != null)
                    using (var font = new System.Drawing.Font(_textFont.FontFamily, (float)(text.FontSize * scale), _textFont.Style, System.Drawing.GraphicsUnit.Pixel))
                        g.DrawString(text.Text, font, System.Drawing.Brushes.Black, r.Location);
                else if (picture != null && picture.Source is BitmapSource)
                {
                    // The WPF bitmap is encoded to PNG in memory so that GDI+ can load it and draw
                    // it over the page.
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)picture.Source));
                    using (var ms = new MemoryStream())
                    {
                        encoder.Save(ms);
                        ms.Position = 0;
                        using (var signature = System.Drawing.Image.FromStream(ms))
                            g.DrawImage(signature, r);
                    }
                }
            }
        }

        #endregion

        #region Page bytes

        /// <summary>
        /// Opens the page, lets edit change it (through the bitmap or a graphics over it), and saves
        /// it again as a TIFF: CCITT4 when the page was black and white, LZW otherwise.
        /// </summary>
        private static byte[] EditPage(byte[] pageBytes, Action<System.Drawing.Bitmap, System.Drawing.Graphics> edit)
        {
            // The page is copied into a new bitmap of the default pixel format, because GDI+
            // cannot create a Graphics over an indexed image such as a 1-bit page.
            using (var original = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(new MemoryStream(pageBytes)))
            using (var bmp = new System.Drawing.Bitmap(original.Width, original.Height))
            {
                bool bitonal = original.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
                // The copy keeps the page's DPI, so the saved TIFF keeps its print size.
                bmp.SetResolution(original.HorizontalResolution, original.VerticalResolution);
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.DrawImage(original, 0, 0, original.Width, original.Height);
                    edit(bmp, g);
                }
                // A bitonal page is converted back to 1 bit, which lets it use CCITT4 compression.
                var result = bitonal ? BitonalConverter.ConvertToBitonal(bmp) : bmp;
                // If no TIFF encoder is installed, First throws. DoAction then reports the error.
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Tiff.Guid);
                var parms = new EncoderParameters(1);
                parms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)(bitonal ? EncoderValue.CompressionCCITT4 : EncoderValue.CompressionLZW));
                using (var ms = new MemoryStream())
                {
                    result.Save(ms, codec, parms);
                    // The converted bitmap is a separate object, so it is disposed here. The copy
                    // itself is disposed by its using block.
                    if (result != bmp)
                        result.Dispose();
                    return ms.ToArray();
                }
            }
        }

        /// <summary>The recognized text of the selected area, or of the whole page when nothing is selected.</summary>
        private string Ocr(ImageViewModel vm)
        {
            // With no page, OCR returns an empty string.
            var bytes = vm.ImageSource;
            if (bytes == null)
                return "";
            if (HasSelection)
            {
                // This is the ratio of the shown bitmap's pixels to view units. It turns the
                // selection into a pixel rectangle.
                double scale = ((BitmapSource)image.Source).PixelWidth / image.ActualWidth;
                var area = new System.Drawing.Rectangle((int)(Canvas.GetLeft(selection) * scale), (int)(Canvas.GetTop(selection) * scale), (int)(selection.Width * scale), (int)(selection.Height * scale));
                using (var whole = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(new MemoryStream(bytes)))
                using (var part = whole.Clone(System.Drawing.Rectangle.Intersect(area, new System.Drawing.Rectangle(0, 0, whole.Width, whole.Height)), whole.PixelFormat))
                using (var ms = new MemoryStream())
                {
                    part.Save(ms, ImageFormat.Tiff);
                    bytes = ms.ToArray();
                }
                // The selection is used up by the OCR, just as it is by a mark.
                selection.Visibility = Visibility.Collapsed;
            }
            // A null result from the OCR engine becomes an empty string.
            return new TessAdaptorOCR().GetOCRText(bytes) ?? "";
        }

        #endregion

        #region Scanning (Windows Image Acquisition)

        /// <summary>Scans one page as TIFF through the scanner's own dialog; null when cancelled.</summary>
        private static byte[] Scan(bool showUI)
        {
            // Arguments are passed by position through late binding, since WIA is reached by
            // ProgID rather than through a typed reference.
            var file = Wia("ShowAcquireImage", 1, 4, 65536, WiaFormatTiff, false, showUI, false);
            if (file == null)
                return null;
            // The result's FileData.BinaryData properties are read by reflection to get the TIFF
            // bytes.
            var data = file.GetType().InvokeMember("FileData", BindingFlags.GetProperty, null, file, null);
            return (byte[])data.GetType().InvokeMember("BinaryData", BindingFlags.GetProperty, null, data, null);
        }

        private static object Wia(string method, params object[] args)
        {
            // This returns null when WIA is not registered on the machine. The exception that
            // follows is shown by DoAction.
            var type = Type.GetTypeFromProgID("WIA.CommonDialog");
            if (type == null)
                throw new InvalidOperationException("No scanner service (Windows Image Acquisition) is available on this machine.");
            // A new WIA dialog object is created on every call.
            var dialog = Activator.CreateInstance(type);
            return type.InvokeMember(method, BindingFlags.InvokeMethod, null, dialog, args);
        }

        #endregion

        /// <summary>
        /// Returns the typed answer, or null when the box is cancelled. Callers treat null as "no
        /// change".
        /// </summary>
        private static string Ask(string prompt, string value)
        {
            var box = new InputBoxWindow("Annotation", prompt, value);
            return box.ShowDialog() == true ? ((ViewModelInputBox)box.DataContext).Answer : null;
        }
    }
}

/*
 * Captures a handwritten signature, either from a Topaz pad when one is connected or by mouse
 * drawing on a canvas. In pad mode, a 75 ms timer started on load keeps copying the pad's image
 * into a preview. In mouse mode, each move with the left button held adds a line segment to the
 * canvas. Accept renders whichever source is active, turns it grey, crops it to the inked area and
 * stores the PNG bytes in Signature. It then closes with DialogResult true. Clear wipes the pad
 * and its preview, or removes the canvas lines.
 */
using System;
using Telerik.Windows.Controls.GridView;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using System.Drawing;
using System.IO;
using Topaz;
using System.Windows.Threading;
using Telerik.Windows.Documents.Spreadsheet.Utilities;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SignatureWindow.xaml
    /// </summary>
    public partial class SignatureWindow : RadWindow
    {
        /// <summary>
        /// PNG bytes of the trimmed grayscale signature, set only when Accept runs; stays null if
        /// the pad holds no points or the canvas holds no ink.
        /// </summary>
        public byte[] Signature { get; set; }


        /// <summary>
        /// Start of the next line segment. Mouse down sets it, and each drawing move advances it to
        /// the current position so the segments join into one stroke.
        /// </summary>
        System.Windows.Point currentPoint = new System.Windows.Point();

        public SignatureWindow(string prompt)
        {
            // Owned by whatever MainWindow.GetInstance returns at construction.
            this.Owner = MainWindow.GetInstance();
            InitializeComponent();
            this.Header = prompt;

            // With a pad present, the mouse drawing grid is hidden and only pad input is used.
            if (sigPlusNET1.TabletConnectQuery())
            {
                paintSurfaceGrid.Visibility = System.Windows.Visibility.Collapsed;
                signatureText.Text = "Sign using your signature pad";
            }

            StartSign();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set to true even when SaveSignature left Signature null. Callers
            // must check the property.
            SaveSignature(true);
            DialogResult = true;
            Close();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (sigPlusNET1.TabletConnectQuery())
            {
                // After clearing the pad, the preview is blanked and StartSign runs again so the
                // pad gets state 1 as it did at startup.
                sigPlusNET1.ClearTablet();
                image1.Source = null;
                StartSign();
            }
            else
            {
                // The drawing exists only as Line children, so removing them erases it.
                paintSurface.Children.Clear();
            }
        }

        private void StartSign()
        {
            if (sigPlusNET1.TabletConnectQuery())
            {
                // Runs at construction and after each pad clear. Without a pad it does nothing.
                sigPlusNET1.SetTabletState(1);
            }
        }

        private void SaveSignature(bool saveToProperty = false)
        {
            if (sigPlusNET1.TabletConnectQuery())
            {
                // With no points on the pad, nothing changes, and Signature keeps whatever value
                // it already had.
                if (sigPlusNET1.NumberOfTabletPoints() > 0)
                {

                    // Each call asks for a 500 by 100 image, replacing the size Window_Loaded took
                    // from image1.
                    sigPlusNET1.SetImageXSize(500);
                    sigPlusNET1.SetImageYSize(100);

                    var imgSign = sigPlusNET1.GetSigImage();
                    if (saveToProperty)
                    {
                        // GrayScale edits the bitmap in place and returns it, so grayImage is the
                        // same object as imgSign.
                        var grayImage = GrayScale((Bitmap)imgSign);
                        var trimmedImage = ImageTrim(grayImage);

                        MemoryStream ms = new MemoryStream();
                        trimmedImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        Signature = ms.ToArray();
                        ms.Dispose();
                        imgSign.Dispose();
                        grayImage.Dispose();
                        trimmedImage.Dispose();
                    }
                    else
                    {
                        // Preview path run by the timer. The pad image is re-encoded as BMP and
                        // shown in image1, replaced on every tick.
                        MemoryStream ms = new MemoryStream();
                        imgSign.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        BitmapImage bmImage = new BitmapImage();
                        bmImage.BeginInit();
                        bmImage.StreamSource = ms;
                        bmImage.EndInit();

                        image1.Source = bmImage;
                    }
                }
            }
            else
            {
                // In mouse mode the canvas itself shows the strokes, so work is done only on
                // Accept.
                if(saveToProperty)
                {
                    var writeableSignature = SaveAsWriteableBitmap();
                    var bitmap = BitmapFromWriteableBitmap(writeableSignature);
                    var grayImage = GrayScale(bitmap);
                    var trimmedImage = ImageTrim(grayImage);
                    // Null means ImageTrim found no pixel other than pure white, and Signature is
                    // left unset.
                    if (trimmedImage == null)
                        return;

                    MemoryStream ms = new MemoryStream();
                    trimmedImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    Signature = ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Replaces each pixel by the integer average of its channels with full opacity. For
        /// example, (255, 0, 0) becomes (85, 85, 85). It works pixel by pixel and changes the
        /// passed bitmap.
        /// </summary>
        private Bitmap GrayScale(Bitmap bmp)
        {
            int rgb;
            System.Drawing.Color c;

            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    c = bmp.GetPixel(x, y);
                    rgb = (c.R + c.G + c.B) / 3;
                    bmp.SetPixel(x, y, System.Drawing.Color.FromArgb(rgb, rgb, rgb));
                }
            return bmp;
        }

        private static Bitmap ImageTrim(Bitmap img)
        {
            // Pixels are read as 32-bit ARGB into one int per pixel, row after row. Pixel (x, y)
            // is at index y times width plus x.
            var imgBmp = img.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, img.Size), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var pixel = new int[img.Height * img.Width];
            System.Runtime.InteropServices.Marshal.Copy(imgBmp.Scan0, pixel, 0, pixel.Length);
            img.UnlockBits(imgBmp);

            // Starts with an inverted box so that any hit shrinks it. If nothing is found, x2 < x1
            // and y2 < y1, and null is returned.
            int x1 = imgBmp.Width;
            int x2 = 0;
            int y1 = imgBmp.Height;
            int y2 = 0;

            for (var i = 0; i < pixel.Length; i++)
            {
                // The mask drops alpha, so only pure white counts as background. Any other colour
                // counts as ink whatever its transparency.
                var color = pixel[i] & 0xFFFFFF;
                if (color != 0xFFFFFF)
                {
                    // For example, in a 4-pixel-wide image, index 5 is row 1, column 1. The first
                    // ink pixel found going forward fixes the top row y1.
                    var row = i / imgBmp.Width;
                    var col = i % imgBmp.Width;

                    if (x1 > col) x1 = col;
                    if (x2 < col) x2 = col;
                    y1 = row;
                    y2 = row;
                    break;
                }
            }

            // Scanning backward, the last ink pixel fixes the bottom row y2 and can widen the
            // column range.
            for (var i = pixel.Length - 1; i >= 0; i--)
            {
                var color = pixel[i] & 0xFFFFFF;
                if (color != 0xFFFFFF)
                {
                    var row = i / imgBmp.Width;
                    var col = i % imgBmp.Width;

                    if (x1 > col) x1 = col;
                    if (x2 < col) x2 = col;
                    y2 = row;
                    break;
                }
            }

            // Rows strictly between top and bottom are searched only outside the current column
            // range. From the left it looks up to x1, and from the right down to x2, stopping at
            // the first ink in each direction.
            if (y2 > y1)
            {
                for (var i = y1 + 1; i < y2; i++)
                {
                    for (var x = 0; x < x1; x++)
                    {
                        var color = pixel[i * imgBmp.Width + x] & 0xFFFFFF;
                        if (color != 0xFFFFFF)
                        {
                            if (x1 > x) x1 = x;
                            break;
                        }
                    }

                    for (var x = imgBmp.Width - 1; x > x2; x--)
                    {
                        var color = pixel[i * imgBmp.Width + x] & 0xFFFFFF;
                        if (color != 0xFFFFFF)
                        {
                            if (x2 < x) x2 = x;
                            break;
                        }
                    }
                }
            }

            if (x2 < x1 || y2 < y1)
                return null;

            // Bounds are inclusive. Columns 3 through 7 give a width of 5.
            var w = x2 - x1 + 1;
            var h = y2 - y1 + 1;
            var part = new int[w * h];

            for (var y = y1; y <= y2; y++)
            {
                // Copies the inked span of one source row into the matching row of the crop.
                Array.Copy(pixel, y * imgBmp.Width + x1, part, (y - y1) * w, w);
            }

            // The crop keeps the ARGB values read above, including their alpha.
            var bmpOut = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var bmd = bmpOut.LockBits(new System.Drawing.Rectangle(0, 0, w, h),
                                      System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                      System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            System.Runtime.InteropServices.Marshal.Copy(part, 0, bmd.Scan0, part.Length);
            bmpOut.UnlockBits(bmd);

            return bmpOut;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Timer tick. Refreshes the pad preview, and does nothing without a pad.
            SaveSignature(false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is held only by this closure and the dispatcher. Stopping it on Closed
            // ends the ticks, which would otherwise keep calling SaveSignature after the window is
            // gone.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // 75 milliseconds between preview refreshes.
            dispatcherTimer.Interval = new TimeSpan(TimeSpan.TicksPerMillisecond * 75);
            dispatcherTimer.Start();
            this.Closed += (s, a) => dispatcherTimer.Stop();

            //set image size
            sigPlusNET1.SetImageXSize((int)image1.Width);
            sigPlusNET1.SetImageYSize((int)image1.Height);
        }

        private void Canvas_MouseDown_1(object sender, MouseButtonEventArgs e)
        {

            // Any pressed button sets the start point, but only a held left button draws in the
            // move handler.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                currentPoint = e.GetPosition(paintSurface);
            }
        }

        private void Canvas_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // One segment per mouse move, from the previous point to the current one.
                Line line = new Line();
                line.Stroke = (SolidColorBrush)new BrushConverter().ConvertFromString("Black");
                line.X1 = currentPoint.X;
                line.Y1 = currentPoint.Y;
                line.X2 = e.GetPosition(paintSurface).X;
                line.Y2 = e.GetPosition(paintSurface).Y;
                currentPoint = e.GetPosition(paintSurface);

                paintSurface.Children.Add(line);
            }
        }

        /// <summary>
        /// Converts a WPF bitmap to a GDI+ Bitmap by encoding it as BMP into memory and decoding it
        /// again.
        /// </summary>
        private Bitmap BitmapFromWriteableBitmap(WriteableBitmap writeBmp)
        {
            Bitmap bmp;
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(writeBmp));
                enc.Save(outStream);
                // A copy of the Bitmap is taken while the stream is open, because GDI+ reads from it lazily.
                outStream.Position = 0;
                using (var streamBitmap = new Bitmap(outStream))
                {
                    bmp = new Bitmap(streamBitmap);
                }

            }
            return bmp;
        }

        public WriteableBitmap SaveAsWriteableBitmap()
        {
            if (paintSurface == null)
                return null;

            // The layout transform is removed while rendering so the bitmap matches the canvas's
            // untransformed size. It is restored afterwards.
            var transform = paintSurface.LayoutTransform;
            paintSurface.LayoutTransform = null;

            var size = new System.Windows.Size(paintSurface.ActualWidth, paintSurface.ActualHeight);
            // Measure and Arrange at the actual size make sure the canvas is laid out before
            // Render draws it.
            paintSurface.Measure(size);
            paintSurface.Arrange(new Rect(size));

            // Create a render bitmap and push the surface to it
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
              (int)size.Width,
              (int)size.Height,
              96d,
              96d,
              PixelFormats.Pbgra32);

            renderBitmap.Render(paintSurface);

            paintSurface.LayoutTransform = transform;

            // Rendered at 96 DPI in premultiplied BGRA. The writable copy is what
            // BitmapFromWriteableBitmap expects.
            return new WriteableBitmap(renderBitmap);
        }
    }
}

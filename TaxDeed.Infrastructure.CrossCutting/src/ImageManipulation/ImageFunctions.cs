using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;


namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>
    /// Static helpers that build new GDI+ bitmaps from scanned images. AddWhiteSpace returns a new
    /// bitmap that the caller must dispose, and the DrawAndQuarterImage overloads draw into a
    /// bitmap the caller passes in.
    /// </summary>
    public class ImageFunctions
    {

        /// <summary>
        /// Used for Bitonal Scan Panels.  Add white pixels to any side of an image and returns a rectangle object of the area that is white
        /// </summary>
        /// <param name="imgToReturnInImageWithWhiteSpaceAdded">Image to add space to</param>
        /// <param name="WhiteSpaceToAddInDPI">Amount of white space added in DPI.  For instance 6 inches = 1800</param>
        /// <param name="side">Which side to add the white space</param>
        /// <param name="PreserveOriginalImageDimensions">The orginal image will be reduced so that the new white space doesn't change the dimensions at all.  This will preserve the dimensions of the TIFF image within work papers for instance.  This will only work for 150DPI images</param>
        /// <param name="ImageRectangle">Returns the rectangle for the image.  If new space is added to the left side of the image, the rectangle should indicate the orginal image starts 600px to the right</param>
        /// <param name="haserrors">Returns the error message if the image could not be created</param>
        /// <returns></returns>
        public static System.Drawing.Image AddWhiteSpace(System.Drawing.Image imgToReturnInImageWithWhiteSpaceAdded, int WhiteSpaceToAddInDPI, PageSide side, bool PreserveOriginalImageDimensions, out Rectangle ImageRectangle, out string haserrors)
        {

            //Bitmap is Needed since White Space can be added individually to sides of the image
            Bitmap MyBitmap = null;

            // The out values are set before any work so that a null image still returns an empty
            // error string and a zero rectangle.
            haserrors = string.Empty;

            // Stays zero-sized when the input image is null or when the bitmap could not be
            // created.
            ImageRectangle = new Rectangle(0, 0, 0, 0);

            // On null input no bitmap is created and the method returns null with no error
            // message.
            if (imgToReturnInImageWithWhiteSpaceAdded != null)
            {

                //Orginal Image Dimensions
                int NewImageWidth = imgToReturnInImageWithWhiteSpaceAdded.Width;
                // These start as the source size and only grow when the original dimensions are
                // not preserved.
                int NewImageHeight = imgToReturnInImageWithWhiteSpaceAdded.Height;

                //Change the dimensions to create a new bitmap with enough space for white space
                //If PreserveOriginalImageDimensions is true, then we don't add to the dimensions
                if (!PreserveOriginalImageDimensions)
                {
                    // TOP and BOTTOM add rows. LEFT, RIGHT and any other value add columns, so a
                    // side outside the four named ones still widens the canvas.
                    if (side == PageSide.TOP || side == PageSide.BOTTOM)
                    {
                        // Example: a 1275x1650 image with 300 added at the bottom gives a
                        // 1275x1950 canvas.
                        NewImageHeight = NewImageHeight + WhiteSpaceToAddInDPI;
                    }
                    else
                    {
                        // Example: a 1275x1650 image with 300 added at the left gives a 1575x1650
                        // canvas.
                        NewImageWidth = NewImageWidth + WhiteSpaceToAddInDPI;
                    }
                }

                // Any GDI+ failure ends up in haserrors. If it happens after the bitmap exists, a
                // partly drawn bitmap is still returned.
                try
                {
                    //************************
                    // Setup the New For Image
                    //************************
                    MyBitmap = new Bitmap(NewImageWidth, NewImageHeight);
                    // This sets the 300 DPI tag no matter what resolution the source image has.
                    MyBitmap.SetResolution(300, 300);
                    // The canvas is filled white first so that every pixel the image does not
                    // cover reads as white space.
                    using (Graphics g = Graphics.FromImage(MyBitmap))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                        //Fill The Image With White
                        g.FillRectangle(Brushes.White, 0, 0, MyBitmap.Width, MyBitmap.Height);
                    }

                    //************************
                    // Arguments For Resize and Placement
                    //There can be the occasion where we aren't changing the orginal image dimensions
                    //All Constants begin with CON
                    //************************
                    double conOrginalWidth = (double)imgToReturnInImageWithWhiteSpaceAdded.Width;
                    // These are kept as the source size so placement can refer to it after Width
                    // and Height are reduced.
                    double conOrginalHeight = (double)imgToReturnInImageWithWhiteSpaceAdded.Height;

                    //************************
                    // Values to Change on Resize
                    //************************
                    int Width = (int)conOrginalWidth;
                    // When dimensions are preserved, these are reduced by the white space so image
                    // plus margin fit the unchanged canvas.
                    int Height = (int)conOrginalHeight;

                    //************************
                    // Values for Orginal Image
                    //************************
                    int ImageWidth = Width;
                    // The image is drawn at this size, which squeezes it along one axis when
                    // dimensions are preserved.
                    int ImageHeight = Height;

                    //************************
                    // Values for WhiteSpace
                    //************************
                    int WhiteSpaceWidth = 0;
                    // With the canvas already white, this rectangle only repaints the margin white
                    // once more after the image is drawn.
                    int WhiteSpaceHeight = 0;

                    //The preserve argument can be true if Width Height is not changed
                    //The preserver only works correctly with 150DPI TIFF Images Only!!!

                    if (PreserveOriginalImageDimensions)
                    {
                        // Height shrinks by the margin. Example: 1650 tall with 300 added gives a
                        // 1350-tall image over a 300-tall strip.
                        if (side == PageSide.BOTTOM || side == PageSide.TOP)
                        {
                            //Reduce Height
                            Height = Height - WhiteSpaceToAddInDPI;
                            // ImageHeight is set from the reduced Height, so the rectangle
                            // returned to the caller reflects the squeezed size.
                            ImageHeight = Height;

                            WhiteSpaceWidth = ImageWidth;
                            WhiteSpaceHeight = WhiteSpaceToAddInDPI;
                        }
                        else
                        {
                            // Width shrinks by the margin. If the margin is not smaller than the
                            // image width, the width becomes zero or negative and drawing fails
                            // into haserrors.
                            Width = Width - WhiteSpaceToAddInDPI;
                            ImageWidth = Width;
                            WhiteSpaceWidth = WhiteSpaceToAddInDPI;
                            WhiteSpaceHeight = ImageHeight;
                        }
                    }
                    else
                    {
                        if (side == PageSide.BOTTOM || side == PageSide.TOP)
                        {
                            // The margin strip spans the full image width and is as tall as the
                            // added space.
                            WhiteSpaceWidth = ImageWidth;
                            WhiteSpaceHeight = WhiteSpaceToAddInDPI;
                        }
                        else
                        {
                            // The margin strip spans the full image height and is as wide as the
                            // added space.
                            WhiteSpaceWidth = WhiteSpaceToAddInDPI;
                            WhiteSpaceHeight = ImageHeight;
                        }
                    }

                    //************************
                    // Orginal Image Placement Location
                    //************************

                    int DevRecLocX = 0;
                    int DevRecLocY = 0;

                    int WhSpRecLocX = 0;
                    int WhSpRecLocY = 0;

                    // In preserve mode the canvas equals the source size, so NewImage minus Image
                    // is exactly the margin along the reduced axis and zero along the other.
                    if (PreserveOriginalImageDimensions)
                    {
                        switch (side)
                        {
                            case PageSide.BOTTOM:
                                // The width was not reduced for BOTTOM, so this centring offset
                                // comes out as zero.
                                DevRecLocX = Convert.ToInt32((NewImageWidth - ImageWidth) / 2);
                                DevRecLocY = 0;

                                //White Space Only
                                WhSpRecLocX = 0;
                                // The margin starts right below the squeezed image.
                                WhSpRecLocY = ImageHeight;
                                break;
                            case PageSide.LEFT:
                                // The image sits after the margin on the left. Example: canvas
                                // 1275, image 975, so it is drawn at x 300.
                                DevRecLocX = NewImageWidth - ImageWidth;
                                // The height is unchanged for LEFT, so this offset comes out as
                                // zero.
                                DevRecLocY = (NewImageHeight - ImageHeight) / 2;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                            case PageSide.RIGHT:
                                DevRecLocX = 0;
                                DevRecLocY = (NewImageHeight - ImageHeight) / 2;

                                //White Space Only
                                WhSpRecLocX = ImageWidth;
                                WhSpRecLocY = 0;
                                break;
                            case PageSide.TOP:
                                DevRecLocX = (NewImageWidth - ImageWidth) / 2;
                                // The image sits below the top margin, offset by the margin
                                // height.
                                DevRecLocY = NewImageHeight - ImageHeight;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                            default:
                                // Any other side is placed the same way as TOP, but the sizes
                                // above were reduced along the width, so the margin strip is a
                                // left strip.
                                DevRecLocX = (NewImageWidth - ImageWidth) / 2;
                                DevRecLocY = NewImageHeight - ImageHeight;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                        }
                    }
                    else
                    {
                        switch (side)
                        {
                            case PageSide.BOTTOM:
                                DevRecLocX = 0;
                                DevRecLocY = 0;

                                //White Space Only
                                WhSpRecLocX = 0;
                                // The strip starts at the original bottom edge, which is where the
                                // canvas grew.
                                WhSpRecLocY = (int)conOrginalHeight;
                                break;
                            case PageSide.LEFT:
                                // The image shifts right by the added width, and the strip stays
                                // at the origin.
                                DevRecLocX = WhiteSpaceToAddInDPI;
                                DevRecLocY = 0;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                            case PageSide.RIGHT:
                                DevRecLocX = 0;
                                DevRecLocY = 0;

                                //White Space Only
                                WhSpRecLocX = (int)conOrginalWidth;
                                WhSpRecLocY = 0;
                                break;
                            case PageSide.TOP:
                                DevRecLocX = 0;
                                // The image shifts down by the added height, and the strip stays
                                // at the origin.
                                DevRecLocY = WhiteSpaceToAddInDPI;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                            default:
                                // With no reduction, both offsets are zero and the image sits at
                                // the origin.
                                DevRecLocX = ((int)conOrginalWidth - ImageWidth) / 2;
                                DevRecLocY = (int)conOrginalHeight - ImageHeight;

                                //White Space Only
                                WhSpRecLocX = 0;
                                WhSpRecLocY = 0;
                                break;
                        }
                    }

                    //***************
                    // Rectangle for New Image Space
                    //**************
                    ImageRectangle.X = DevRecLocX;
                    ImageRectangle.Y = DevRecLocY;
                    ImageRectangle.Width = ImageWidth;
                    ImageRectangle.Height = ImageHeight;

                    //**********************
                    //White Space Rectangle
                    //**********************
                    Rectangle WhiteSpaceRect = new Rectangle(WhSpRecLocX, WhSpRecLocY, WhiteSpaceWidth, WhiteSpaceHeight);

                    using (Graphics g = Graphics.FromImage(MyBitmap))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // Drawing into a rectangle scales the source to fit it, which is how the
                        // preserve mode squeezes the image.
                        g.DrawImage(imgToReturnInImageWithWhiteSpaceAdded, ImageRectangle);
                        // Painting the strip after the image keeps the margin white even if
                        // scaling bleeds into its edge.
                        g.FillRectangle(Brushes.White, WhiteSpaceRect);
                    }

                }
                catch (Exception ex)
                {
                    haserrors = ex.Message;
                }
            }

            return MyBitmap;
        }
        ////*****************************************
        ////
        //// DrawAndQuarterImage
        ////
        ////*****************************************
        /// 
        /// <summary>
        ///  Call this function to take an image and draw it across for images in each of four quarters representing a 22x34 drawing 
        ///  sheet for a 200DPI TIFF.  For better tiling support after clipping, create another overload method that takes a start point
        /// </summary>
        /// 
        /// <param name="Source">The source image.</param>
        /// <param name="Dest">The destination image.</param>
        /// <param name="WhiteSpaceRectangle">White Space Rectangle</param>
        public static void DrawAndQuarterImage(Image Source, Bitmap Dest, Rectangle WhiteSpaceRectangle)
        {
            // Integer halves drop an odd last row or column of the source.
            int SourceHalfWidth = Source.Width / 2;
            int SourceHalfHeight = Source.Height / 2;

            // Integer halves can leave a one-pixel strip at the right or bottom of the destination
            // undrawn.
            int DestHalfWidth = Dest.Width / 2;
            int DestHalfHeight = Dest.Height / 2;

            int DestinationX = 0;
            int DestinationY = 0;
            int SourcePointX = 0;
            int SourcePointY = 0;

            Rectangle BackGround = new Rectangle(new Point(0, 0), new Size(Dest.Width, Dest.Height));

            // Each pass copies one source quarter into the matching destination quarter. Unlike
            // the other overload, the background is not cleared first.
            for (int i = 1; i <= 4; i++)
            {
                //Write to four corners
                switch (i)
                {
                    //Top Left
                    case 1:
                        DestinationX = 0;
                        DestinationY = 0;

                        SourcePointX = 0;
                        SourcePointY = 0;
                        break;
                    case 2:
                        DestinationX = 0;
                        DestinationY = DestHalfHeight;

                        SourcePointX = 0;
                        SourcePointY = SourceHalfHeight;
                        break;
                    case 3:
                        DestinationX = DestHalfWidth;
                        DestinationY = 0;

                        SourcePointX = SourceHalfWidth;
                        SourcePointY = 0;
                        break;
                    case 4:
                        DestinationX = DestHalfWidth;
                        DestinationY = DestHalfHeight;

                        SourcePointX = SourceHalfWidth;
                        SourcePointY = SourceHalfHeight;
                        break;
                }

                //Destination Rectangle
                Rectangle DestinationRect = new Rectangle(new Point(DestinationX, DestinationY), new Size(DestHalfWidth, DestHalfHeight));

                //Source Rectangle
                Rectangle SourceRect = new Rectangle(new Point(SourcePointX, SourcePointY), new Size(SourceHalfWidth, SourceHalfHeight));

                // WhiteSpaceRectangle is in destination pixels and is repainted after every
                // quarter, so it stays white over whatever the quarters drew.
                using (Graphics g = Graphics.FromImage(Dest))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(Source, DestinationRect, SourceRect, GraphicsUnit.Pixel);
                    g.FillRectangle(Brushes.White, WhiteSpaceRectangle);
                }

            }
        }

        ////*****************************************
        ////
        //// DrawAndQuarterImage
        ////
        ////*****************************************
        /// 
        /// <summary>
        ///  Call this function to take an image and draw it across in quarter sizes.
        /// </summary>
        /// 
        /// <param name="Source">The source image.</param>
        /// <param name="Dest">The destination image.</param>
        public static void DrawAndQuarterImage(Bitmap Source, Bitmap Dest)
        {
            // Integer halves drop an odd last row or column of the source.
            int SourceHalfWidth = Source.Width / 2;
            int SourceHalfHeight = Source.Height / 2;

            // Integer halves can leave a one-pixel strip at the right or bottom of the destination
            // undrawn.
            int DestHalfWidth = Dest.Width / 2;
            int DestHalfHeight = Dest.Height / 2;

            int DestinationX = 0;
            int DestinationY = 0;
            int SourcePointX = 0;
            int SourcePointY = 0;

            Rectangle BackGround = new Rectangle(new Point(0, 0), new Size(Dest.Width, Dest.Height));

            for (int i = 1; i <= 4; i++)
            {
                //Write to four corners
                switch (i)
                {
                    //Top Left
                    case 1:
                        DestinationX = 0;
                        DestinationY = 0;

                        SourcePointX = 0;
                        SourcePointY = 0;
                        break;
                    case 2:
                        DestinationX = 0;
                        DestinationY = DestHalfHeight;

                        SourcePointX = 0;
                        SourcePointY = SourceHalfHeight;
                        break;
                    case 3:
                        DestinationX = DestHalfWidth;
                        DestinationY = 0;

                        SourcePointX = SourceHalfWidth;
                        SourcePointY = 0;
                        break;
                    case 4:
                        DestinationX = DestHalfWidth;
                        DestinationY = DestHalfHeight;

                        SourcePointX = SourceHalfWidth;
                        SourcePointY = SourceHalfHeight;
                        break;
                }

                //Destination Rectangle
                Rectangle DestinationRect = new Rectangle(new Point(DestinationX, DestinationY), new Size(DestHalfWidth, DestHalfHeight));

                //Source Rectangle
                Rectangle SourceRect = new Rectangle(new Point(SourcePointX, SourcePointY), new Size(SourceHalfWidth, SourceHalfHeight));

                // A new Graphics is opened for each quarter. Drawing into Dest throws if Dest is
                // an indexed pixel format.
                using (Graphics g = Graphics.FromImage(Dest))
                {
                    if (i == 1)
                    {
                        // The whole destination is cleared to white only once, on the first pass,
                        // so earlier contents do not show through.
                        g.FillRectangle(Brushes.White, BackGround);
                    }
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(Source, DestinationRect, SourceRect, GraphicsUnit.Pixel);
                }

            }

        }
    }
}

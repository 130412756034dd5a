/*
 * Holds one scanned document page: its persisted metadata fields, the stored image bytes
 * (ImageBytes), and a separate working copy (TempImageBytes) from which a fixed 1200x1600 PNG
 * preview is built on demand and cached until the working bytes change. Image data comes in
 * through the SetImageBytes and LoadImage overloads and goes out as a stream, a System.Drawing
 * image or XML. SetImageBytes with save props recomputes the MD5 Hash from the working copy, so
 * that IsImageValidAgainstHash can check it later. Every persisted property setter marks Dirty and
 * raises PropertyChanged, while UI state such as Selected and the thumbnail flags raises events
 * without marking Dirty. Copy round-trips through DocumentImageDTO and feeds both CopyWithoutIDs
 * and the DBSynch snapshot, and reflection helpers read and write properties by name, swallowing
 * every failure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class DocumentImage : IImage, INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Within this class only SetImageBytes(bytes, props) sets this flag; unlike Dirty,
        /// ordinary property changes leave it untouched.
        /// </summary>
        private bool _isImageDirty;
        private bool _selected;
        public bool ReStampImage;

        public bool IsImageDirty
        {
            get => _isImageDirty;
            set => _isImageDirty = value;
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // Raises the event without touching Dirty, so selecting an image never counts as
                // an unsaved change.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
            }
        }

        public bool AllowAddStamp { get; set; }

        public override string ToString()
        {
            // ImageShare and ImagePath are joined with nothing between them, so the text reads as
            // a path only when the share value ends in a separator.
            return "Document Image: Id=" + Id + " Sequence= " + ImageSequence + " ImagePath=" + ImageShare +
                   ImagePath;
        }

        #region Convert to Thumbnail and return

        /// <summary>
        /// Working copy of the image, separate from ImageBytes; it is the source for both Thumbnail
        /// and GetMD5Hash.
        /// </summary>
        private byte[] _tempImageBytes;

        public byte[] TempImageBytes
        {
            get => _tempImageBytes;
            set
            {
                _tempImageBytes = value;
                // Clearing the flag makes the next Thumbnail read rebuild the preview from these
                // bytes; the Thumbnail notification below prompts bound views to make that read.
                _generatedThumbNail = false;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TempImageBytes"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
                }
            }
        }

        /// <summary>
        /// Hashes the working copy, not ImageBytes. BitConverter.ToString renders the 16-byte
        /// digest as uppercase hex pairs joined by hyphens, 47 characters in all, so a stored Hash
        /// only compares equal if it uses that same format.
        /// </summary>
        public string GetMD5Hash()
        {
            if (_tempImageBytes == null)
            {
                // With no working bytes there is nothing to hash, so an empty string is returned
                // instead.
                return "";
            }

            var myMD5 = MD5.Create();
            var hash = myMD5.ComputeHash(_tempImageBytes);

            return BitConverter.ToString(hash);
        }

        public bool IsImageValidAgainstHash()
        {
            // An image with no recorded hash is accepted as valid.
            if (Hash.IsEmpty())
            {
                return true;
            }

            // String equality here is ordinal, so a hash stored in lowercase or without hyphens
            // fails even when the bytes match.
            return Hash == GetMD5Hash();
        }

        public void SetImageBytes(byte[] bytes, object props)
        {
            // The cast throws InvalidCastException for any other type; a null props reaches the
            // typed overload and fails there when StoreDocumentImagesInBlob is read.
            SetImageBytes(bytes, (DocumentImageSaveProps) props);
        }

        public void SetImageBytes(byte[] bytes, DocumentImageSaveProps props)
        {
            // With blob storage the bytes are kept on the entity for persistence; otherwise
            // ImageBytes keeps its old value and only the working copy changes.
            if (props.StoreDocumentImagesInBlob)
            {
                ImageBytes = bytes;
            }

            // Setting TempImageBytes already resets the cached thumbnail and raises Thumbnail
            // whenever there is a listener.
            TempImageBytes = bytes;
            IsImageDirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
            }

            // This must stay after the TempImageBytes assignment, because GetMD5Hash reads the
            // working copy; if it ran earlier it would hash the previous image.
            Hash = GetMD5Hash();
        }

        /// <summary>
        /// Replaces only the stored bytes and extension; TempImageBytes, Hash and IsImageDirty are
        /// left as they were, so the thumbnail keeps showing the old working copy.
        /// </summary>
        public void SetImageBytes(byte[] pic, string Ext)
        {
            ImageBytes = pic;
            ImageExtension = Ext;
        }

        public MemoryStream GetImageBytesStream()
        {
            // Missing and empty bytes are treated alike: callers get null, never an empty stream.
            if (ImageBytes == null || ImageBytes.Length == 0)
            {
                return null;
            }

            return new MemoryStream(ImageBytes);
        }

        public void SetImageBytesStream(MemoryStream value, string Ext)
        {
            // A null stream clears ImageBytes but keeps the current ImageExtension.
            if (value == null)
            {
                ImageBytes = null;
                return;
            }

            ImageBytes = value.ToArray();
            ImageExtension = Ext;
        }

        public System.Drawing.Image GetImageBytesImage()
        {
            if (ImageBytes == null || ImageBytes.Length == 0)
            {
                return null;
            }

            // GetImageBytesStream cannot return null here, because the same emptiness check has
            // just passed.
            return System.Drawing.Image.FromStream(GetImageBytesStream());
        }

        public void SetImageBytesImage(System.Drawing.Image value, string Ext)
        {
            if (value == null)
            {
                ImageBytes = null;
                return;
            }

            var ret = new byte[0];

            using (var memstream = new MemoryStream())
            {
                // The image is always encoded as PNG, whatever Ext says; Ext is only recorded
                // alongside it.
                value.Save(memstream, ImageFormat.Png);
                // MemoryStream.ToArray still works after Close, so closing first loses nothing.
                memstream.Close();
                ret = memstream.ToArray();
            }

            ImageBytes = ret;
            ImageExtension = Ext;
        }

        public void LoadImage(FileStream fs, string Ext)
        {
            // The buffer is sized from Length up front, and reading starts from the beginning of
            // the file whatever the stream's current position.
            var bytes = new byte[(int) fs.Length];

            int numBytesToRead = (int) fs.Length;
            int numBytesRead = 0;
            fs.Seek(0, SeekOrigin.Begin);
            // Loops until the full length has arrived; if the stream ends early, the unread tail
            // of the buffer stays zero-filled and is still stored.
            while (numBytesToRead > 0)
            {
                // Read may return anything from 0 to numBytesToRead.
                int n = fs.Read(bytes, numBytesRead, numBytesToRead);
                // Break when the end of the file is reached.
                if (n == 0)
                    break;
                numBytesRead += n;
                numBytesToRead -= n;
            }

            numBytesToRead = bytes.Length;
            ImageBytes = bytes;
            ImageExtension = Ext;
        }

        public void LoadImage(string file)
        {
            // Stores the extension trimmed and without its dot, e.g. "scan.TIF" gives "TIF", and a
            // name with no extension gives an empty string.
            var Ext = (Path.GetExtension(file) ?? "").Trim().TrimStart('.');
            ImageExtension = Ext;
            ImageBytes = File.ReadAllBytes(file);
        }

        public void SetImageBytesByBase64String(string data, string ext)
        {
            // Malformed Base64 throws FormatException before either property is assigned, so the
            // entity is left unchanged.
            ImageBytes = Convert.FromBase64String(data);
            ImageExtension = ext;
        }

        public DocumentImage CopyWithoutIDs()
        {
            // Only Id is reset; DocumentId and every other field keep whatever Copy carried over,
            // so the copy still refers to the same parent document.
            var copyDocumentImage = Copy();
            copyDocumentImage.Id = 0;
            return copyDocumentImage;
        }

        #endregion

        #region Image Thumbnail Creation and System.Drawing libraries

        /// <summary>
        /// _thumbnailLoaded marks a thumbnail delivered through SetThumbnail; _generatedThumbNail
        /// marks that _thumbnail was built from the current TempImageBytes.
        /// </summary>
        private bool _thumbnailLoaded;
        private bool _thumbnailLoading;
        private bool _generatedThumbNail;
        private byte[] _thumbnail;

        public bool ThumbnailLoaded
        {
            get => _thumbnailLoaded;
            set
            {
                _thumbnailLoaded = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ThumbnailLoading"));
                }
            }
        }

        public bool ThumbnailLoading
        {
            get => _thumbnailLoading;
            set
            {
                _thumbnailLoading = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ThumbnailLoading"));
                }

                // The placeholder is shown only while nothing better exists: no thumbnail has been
                // delivered and none has been generated from working bytes.
                if (value && ThumbnailLoaded == false && !_generatedThumbNail)
                {
                    Thumbnail = TaxDeed.Domain.Properties.Resources.loading;
                }
            }
        }

        public byte[] Thumbnail
        {
            get
            {
                // The preview is generated on the first read after the working bytes change and
                // served from _thumbnail after that. Without working bytes, whatever was last
                // assigned (for example the loading placeholder) is returned.
                if (TempImageBytes != null && !_generatedThumbNail)
                {
                    _generatedThumbNail = true;
                    try
                    {
                        // Fits the image onto a white 1200x1600 PNG; see FixedSize for the layout
                        // arithmetic.
                        _thumbnail = FixedSizeb(TempImageBytes, 1200, 1600);
                    }
                    catch
                    {
                        // Clearing the flag lets the next read try again instead of returning a
                        // stale preview; the exception still reaches the caller.
                        _generatedThumbNail = false;
                        throw;
                    }
                }

                return _thumbnail;
            }
            set
            {
                // Assigning directly leaves _generatedThumbNail alone, so if working bytes exist
                // and no preview has been built yet, the next read replaces this value.
                _thumbnail = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
                }
            }
        }

        public void StartLoadingThumbnail()
        {
            // Pairs with SetThumbnail: the placeholder stays up until SetThumbnail marks the
            // thumbnail as loaded.
            ThumbnailLoading = true;
        }

        public void SetThumbnail(byte[] ba)
        {
            ThumbnailLoaded = true;
            ThumbnailLoading = false;

            // Delivered bytes are adopted only when there is no working copy yet, and they then
            // become the source the Thumbnail getter scales; if working bytes already exist, ba is
            // not used.
            if (TempImageBytes == null)
            {
                TempImageBytes = ba;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
            }
        }

        /// <summary>
        /// GetThumbnailImage produces exactly the requested size, so the aspect ratio is not
        /// preserved; no abort callback is passed, and the result is PNG-encoded.
        /// </summary>
        public static byte[] MakeThumbnail(byte[] myImage, int thumbWidth, int thumbHeight)
        {
            using (var stream = new MemoryStream())
            {
                using (var ImageFin = System.Drawing.Image.FromStream(new MemoryStream(myImage))
                    .GetThumbnailImage(thumbWidth, thumbHeight, null, new IntPtr()))
                {
                    ImageFin.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }


        public byte[] ConvertTiffToPNG(byte[] page)
        {
            // A null page is returned as is instead of throwing.
            if (page == null)
                return page;

            using (var _ms = new MemoryStream())
            {
                // Image data is not validated on load and embedded colour management is ignored.
                // PNG holds a single frame, so a multi-page TIFF yields only its active page.
                using (var Image = System.Drawing.Image.FromStream(new MemoryStream(page), false, false))
                {
                    Image.Save(_ms, ImageFormat.Png);
                    return _ms.ToArray();
                }
            }
        }


        /// <summary>
        /// Decodes the bytes, scales them with ScaleByPercent and returns the result as PNG bytes.
        /// </summary>
        private static byte[] ScaleByPercentb(byte[] imgPhoto, int percent)
        {
            using (var outms = new MemoryStream())
            {
                using (var imgIn = System.Drawing.Image.FromStream(new MemoryStream(imgPhoto), false, false))
                {
                    using (var outmsSc = new MemoryStream())
                    {
                        using (var imgScaled = ScaleByPercent(imgIn, percent))
                        {
                            imgScaled.Save(outmsSc, ImageFormat.Png);
                            return outmsSc.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales Photo By Percent
        /// </summary>
        /// <param name="imgPhoto">Image object to be Scaled</param>
        /// <param name="Percent">Percent as a Whole Number</param>
        /// <returns></returns>
        private static System.Drawing.Image ScaleByPercent(System.Drawing.Image imgPhoto, int Percent)
        {
            // A whole-number percent becomes a factor: 50 gives 0.5, so a 2000x1000 image comes
            // out 1000x500, with fractional pixels truncated by the int casts.
            var nPercent = Percent/100f;

            var sourceWidth = imgPhoto.Width;
            var sourceHeight = imgPhoto.Height;
            const int sourceX = 0;
            const int sourceY = 0;
            const int destX = 0;
            const int destY = 0;

            var destWidth = (int) (sourceWidth*nPercent);
            var destHeight = (int) (sourceHeight*nPercent);

            var bmPhoto = new Bitmap(destWidth, destHeight,
                PixelFormat.Format24bppRgb);
            // Copies the source DPI, so the scaled bitmap keeps the same resolution metadata.
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution,
                imgPhoto.VerticalResolution);

            var grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.InterpolationMode =
                System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(destX, destY, destWidth, destHeight),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            // The caller owns the returned bitmap and must dispose of it; ScaleByPercentb does
            // this with a using block.
            return bmPhoto;
        }


        /// <summary>
        /// Decodes the bytes, fits them into Width x Height with FixedSize and returns PNG bytes;
        /// the Thumbnail getter calls it with 1200x1600.
        /// </summary>
        private static byte[] FixedSizeb(byte[] imgPhoto, int Width, int Height)
        {
            using (var outms = new MemoryStream())
            {
                using (var imgIn = System.Drawing.Image.FromStream(new MemoryStream(imgPhoto), false, false))
                {
                    using (var outmsSc = new MemoryStream())
                    {
                        using (var imgScaled = FixedSize(imgIn, Width, Height))
                        {
                            imgScaled.Save(outmsSc, ImageFormat.Png);
                                return outmsSc.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fixed Size Photo
        /// </summary>
        /// <param name="imgPhoto">Image object to be Resized</param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <returns></returns>
        private static System.Drawing.Image FixedSize(System.Drawing.Image imgPhoto, int Width, int Height)
        {
            var sourceWidth = imgPhoto.Width;
            var sourceHeight = imgPhoto.Height;
            const int sourceX = 0;
            const int sourceY = 0;
            var destX = 0;
            var destY = 0;
            float nPercent;
            float nPercentW;
            float nPercentH;

            // Takes the smaller of the two scale factors so the whole image fits, then centres it
            // along the other axis. For a 1200x1600 box, a 2400x1600 source gives W 0.5 and H 1.0,
            // so 0.5 applies and it is drawn 1200x800 at destY (1600-800)/2 = 400. A 1000x2000
            // source gives 0.8 and is drawn 800x1600 at destX 200. Small sources are enlarged too:
            // 600x800 fills the box at factor 2.
            nPercentW = (Width/(float) sourceWidth);
            nPercentH = (Height/(float) sourceHeight);

            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
                destX = (int) ((Width - (sourceWidth*nPercent))/2);
            }
            else
            {
                nPercent = nPercentW;
                destY = (int) ((Height - (sourceHeight*nPercent))/2);
            }

            var destWidth = (int) (sourceWidth*nPercent);
            var destHeight = (int) (sourceHeight*nPercent);

            // The canvas always has the full requested size; any area the image does not cover
            // keeps the white fill.
            var bmPhoto = new Bitmap(Width, Height,
                PixelFormat.Format24bppRgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution,
                imgPhoto.VerticalResolution);

            var grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.Clear(Color.White);
            grPhoto.InterpolationMode =
                System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(destX, destY, destWidth, destHeight),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            return bmPhoto;
        }

        /// <summary>
        /// This method lets you convert to a jpg file from your original
        /// image.  You can also specify the quality of the final jpeg file.
        /// 
        /// NOTE:  The Quality value is any number between 0 and 100 with 
        ///        100 equaling the highest quality.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="quality">The quality.</param>
        /// <returns>System.Byte[][].</returns>
        public static byte[] SaveJpeg(byte[] page, int quality)
        {
            // The quality range is checked before any decoding.
            if ((quality < 0) || (quality > 100))
            {
                throw new ArgumentOutOfRangeException("quality must be between 0 and 100.");
            }

            using (var _ms = new MemoryStream())
            {
                using (var Image = System.Drawing.Image.FromStream(new MemoryStream(page), false, false))
                {
                    var qualityParam = new EncoderParameter(Encoder.Quality, quality);
                    // The encoder is looked up by MIME type on each call; GetEncoderInfo returns
                    // null when no installed encoder matches.
                    var jpegCodec = GetEncoderInfo("image/jpeg");

                    var encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = qualityParam;
                    // Quality is the only encoder parameter passed, and the output is JPEG
                    // whatever format the input bytes had.
                    Image.Save(_ms, jpegCodec, encoderParams);

                    return _ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the image codec with the given mime type 
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // The MIME type must match exactly, case included, and the first matching encoder
            // wins.
            var encoders = ImageCodecInfo.GetImageEncoders();

            for (var i = 0; i < encoders.Length; ++i)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }

            return null;
        }

        #endregion

        #region Supporting the dbSynch Interface

        public event PropertyChangedEventHandler PropertyChanged;

        #region dbSynch Modal Implementation

        /// <summary>
        /// The constructor sets this to a fresh GUID for each new object, which tells in-memory
        /// instances apart independently of the database Id.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot taken by UpdateDBCopy through Copy.
        /// </summary>
        public DocumentImage DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Looks up a public property by its exact, case-sensitive name. A missing name, an
        /// indexer, a null value and any exception all give an empty string, so callers cannot tell
        /// these cases apart; otherwise the value's ToString is returned, e.g. ImageSequence 3
        /// gives "3".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }

                var idxParms = prop.GetIndexParameters();
                if (idxParms != null && idxParms.Count() > 0)
                {
                    return string.Empty;
                }

                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }

                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }

                var idxParms = prop.GetIndexParameters();
                if (idxParms != null && idxParms.Count() > 0)
                {
                    return string.Empty;
                }

                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }

                // Unboxing throws for any non-DateTime property, and the catch turns that into an
                // empty string; a DateTime? that holds a value unboxes fine, so ModifyDate works.
                var dt = (DateTime) val;
                // In this custom format, '/' and ':' are replaced by the current culture's date
                // and time separators, so the text can differ between machines.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The value is passed to SetValue unconverted, so it must already fit the property's type;
        /// mismatches, read-only properties, unknown names and indexers are all silently ignored. A
        /// successful set goes through the property's setter, so OnPropertyChanged marks Dirty.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }

                var idxParms = prop.GetIndexParameters();
                if (idxParms != null && idxParms.Count() > 0)
                {
                    return;
                }

                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Round-trips through DocumentImageDTO, so the copy carries only the fields the DTO maps.
        /// </summary>
        public DocumentImage Copy()
        {
            var dto = DocumentImageDTO.GetDTOFromDomainEntity(this);
            return DocumentImageDTO.GetDomainEntityFromDTO(dto);
        }

        public DocumentImage()
        {
            InstanceID = System.Guid.NewGuid();
        }

        #endregion

        /// <summary>
        /// Each persisted property below follows one pattern: store the field, then call
        /// OnPropertyChanged, which marks Dirty even when the new value equals the old one.
        /// </summary>
        [DataMember]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [DataMember]
        public long DocumentId
        {
            get => _documentId;
            set
            {
                _documentId = value;
                OnPropertyChanged("DocumentId");
            }
        }

        [DataMember]
        public string ImageType
        {
            get => _imageType;
            set
            {
                _imageType = value;
                OnPropertyChanged("ImageType");
            }
        }

        [DataMember]
        public int? ImageSequence
        {
            get => _imageSequence;
            set
            {
                _imageSequence = value;
                OnPropertyChanged("ImageSequence");
            }
        }

        [DataMember]
        public string ImageShare
        {
            get => _imageShare;
            set
            {
                _imageShare = value;
                OnPropertyChanged("ImageShare");
            }
        }

        [DataMember]
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }

        [DataMember]
        public string ImageExtension
        {
            get => _imageExtension;
            set
            {
                _imageExtension = value;
                OnPropertyChanged("ImageExtension");
            }
        }

        [DataMember]
        public byte[] ImageBytes
        {
            get => _imageBytes;
            set
            {
                _imageBytes = value;
                OnPropertyChanged("ImageBytes");
            }
        }

        [DataMember]
        public int? Security
        {
            get => _security;
            set
            {
                _security = value;
                OnPropertyChanged("Security");
            }
        }

        [DataMember]
        public bool? Redacted
        {
            get => _redacted;
            set
            {
                _redacted = value;
                OnPropertyChanged("Redacted");
            }
        }

        [DataMember]
        public bool? Endorsed
        {
            get => _endorsed;
            set
            {
                _endorsed = value;
                OnPropertyChanged("Endorsed");
            }
        }

        [DataMember]
        public string BookType
        {
            get => _bookType;
            set
            {
                _bookType = value;
                OnPropertyChanged("BookType");
            }
        }

        [DataMember]
        public string BookNumber
        {
            get => _bookNumber;
            set
            {
                _bookNumber = value;
                OnPropertyChanged("BookNumber");
            }
        }

        [DataMember]
        public string PageNumber
        {
            get => _pageNumber;
            set
            {
                _pageNumber = value;
                OnPropertyChanged("PageNumber");
            }
        }

        [DataMember]
        public string ClerkFileNumber
        {
            get => _clerkFileNumber;
            set
            {
                _clerkFileNumber = value;
                OnPropertyChanged("ClerkFileNumber");
            }
        }

        [DataMember]
        public bool? HasSignature
        {
            get => _hasSignature;
            set
            {
                _hasSignature = value;
                OnPropertyChanged("HasSignature");
            }
        }

        [DataMember]
        public bool? BadImageQuality
        {
            get => _badImageQuality;
            set
            {
                _badImageQuality = value;
                OnPropertyChanged("BadImageQuality");
            }
        }

        [DataMember]
        public bool? RescanImage
        {
            get => _rescanImage;
            set
            {
                _rescanImage = value;
                OnPropertyChanged("RescanImage");
            }
        }

        [DataMember]
        public bool? HideFromWeb
        {
            get => _hideFromWeb;
            set
            {
                _hideFromWeb = value;
                OnPropertyChanged("HideFromWeb");
            }
        }

        [DataMember]
        public string ImageSequenceDisplay
        {
            get => _imageSequenceDisplay;
            set
            {
                _imageSequenceDisplay = value;
                OnPropertyChanged("ImageSequenceDisplay");
            }
        }

        [DataMember]
        public bool? Deleted
        {
            get => _deleted;
            set
            {
                _deleted = value;
                OnPropertyChanged("Deleted");
            }
        }

        [DataMember]
        public int? RedactStatus
        {
            get => _redactStatus;
            set
            {
                _redactStatus = value;
                OnPropertyChanged("RedactStatus");
            }
        }

        [DataMember]
        public long CreateByUserId
        {
            get => _createByUserId;
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }

        [DataMember]
        public DateTime CreateDate
        {
            get => _createDate;
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [DataMember]
        public long? ModifyByUserId
        {
            get => _modifyByUserId;
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }

        [DataMember]
        public DateTime? ModifyDate
        {
            get => _modifyDate;
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        [DataMember]
        public string Annotations
        {
            get => _annotations;
            set
            {
                _annotations = value;
                OnPropertyChanged("Annotations");
            }
        }

        [DataMember]
        public string Hash
        {
            get => _hash;
            set
            {
                _hash = value;
                OnPropertyChanged("Hash");
            }
        }

        public virtual Document Document { get; set; }

        #endregion

        private long _id;
        private long _documentId;
        private string _imageType;
        private int? _imageSequence;
        private string _imageShare;
        private string _imagePath;
        private string _imageExtension;
        private byte[] _imageBytes;
        private int? _security;
        private bool? _redacted;
        private bool? _endorsed;
        private string _bookType;
        private string _bookNumber;
        private string _pageNumber;
        private string _clerkFileNumber;
        private bool? _hasSignature;
        private bool? _badImageQuality;
        private bool? _rescanImage;
        private bool? _hideFromWeb;
        private string _imageSequenceDisplay;
        private bool? _deleted;
        private int? _redactStatus;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _annotations;
        private string _hash;

        /// <summary>
        /// Every OnPropertyChanged call sets this, and nothing in this class clears it; resetting
        /// it is up to callers.
        /// </summary>
        private bool _dirty;

        public bool Dirty
        {
            get => _dirty;
            set => _dirty = value;
        }

        //**************************************************
        // fire off the property change events if they are enabled
        //**************************************************
        private void OnPropertyChanged(string propertyName)
        {
            // Dirty is set before the event is raised, whether or not anyone has subscribed.
            Dirty = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //**************************************************
        //Following Methods support the xml serialization to a file or memory or to a stream and vice versa
        //**************************************************
        public string ToXML()
        {
            // Passes the runtime type, so a derived instance is serialized with its own members.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file first, then moves it into place, so the target never holds partial
        /// XML. Replaces the target if it already exists. The delete after the move finds no file
        /// and does nothing.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();
            var tmpname = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpname, xml);
            // File.Delete does nothing when the target does not exist, so the first save to a new
            // path also works.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmpname, file);
            System.IO.File.Delete(tmpname);
        }

        public static DocumentImage LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<DocumentImage>(xml);
        }

        /// <summary>
        /// Reads the whole file into memory, then parses it exactly as LoadXML does.
        /// </summary>
        public static DocumentImage LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);

            return Serializer.DeserializeResponse<DocumentImage>(xml);
        }
    }
}

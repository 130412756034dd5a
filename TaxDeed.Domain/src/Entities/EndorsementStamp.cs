/*
 * Turns a stored Endorsement into a fully populated stamp by replacing missing values with
 * defaults, then flattens the stamp into a sorted, string-keyed settings list for the conversion
 * step. Nulls and empty strings are resolved in GetStamp, so the fields CreateStampSettings writes
 * are all filled. The exceptions are AnnotationText and ImageFile, which pass through as given and
 * may be null.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// The item passed into the document conversion process when
    /// the conversion process should add a stamp to the image.
    /// All Annotation Locations are relative to top left corner
    /// of image.
    /// </summary>
    public class EndorsementStamp
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int XLoc { get; set; }
        public int YLoc { get; set; }
        public string AnnotationText { get; set; }
        public int FontSize { get; set; }
        public string FontName { get; set; }
        public string TextColor { get; set; }
        public string AnnotationTextDirection { get; set; }
        public bool AddWhiteSpace { get; set; }
		public bool PreserveOriginalImageDimensions { get; set; }
        public string PageSideToApplyAnnotation { get; set; }
        public decimal AnnotationImageHeight { get; set; }
        public string AnnotationImagePosition { get; set; }
        public string ImageFile { get; set; }
        public int HorzTextOffset { get; set; }
        public bool IsHtml { get; set; }
        public bool IsBarcode { get; set; }

        /// <summary>
        /// The end argument must not be null. Each nullable setting falls back on its own: an
        /// endorsement with FontSize null, FontName empty and XLoc 25 gives a stamp of size 10 in
        /// Times New Roman at X 25. AnnotationText comes from the text argument, not from
        /// EndorsementText.
        /// </summary>
        public static EndorsementStamp GetStamp(Endorsement end, string text)
        {
            var ret = new EndorsementStamp();
            ret.AnnotationText = text;
            ret.XLoc = end.XLoc ?? 0;
            ret.YLoc = end.YLoc ?? 0;
            ret.FontSize = end.FontSize ?? 10;
            ret.ImageFile = end.ImageFile;
            ret.HorzTextOffset = end.HorzTextOffset.GetValueOrDefault();

            if (end.FontName != null && end.FontName.Length > 0) ret.FontName = end.FontName;
            else ret.FontName = "Times New Roman";

            if (end.TextColor != null && end.TextColor.Length > 0) ret.TextColor = end.TextColor;
            else ret.TextColor = "Black";

            if (end.AnnotationTextDirection != null && end.AnnotationTextDirection.Length > 0) ret.AnnotationTextDirection = end.AnnotationTextDirection;
            else ret.AnnotationTextDirection = "LEFT_TO_RIGHT";

            if (end.TextColor != null && end.TextColor.Length > 0) ret.TextColor = end.TextColor;
            else ret.TextColor = "Black";

            // Both options default to true when unset, matching Endorsement.CreateNew.
            ret.AddWhiteSpace = end.AddWhiteSpace ?? true;
            ret.IsHtml = end.IsHtml.GetValueOrDefault();
            ret.IsBarcode = end.IsBarcode.GetValueOrDefault();
            ret.PreserveOriginalImageDimensions = end.PreserveOriginalImageDimensions ?? true;
            if (end.PageSideToApplyAnnotation != null && end.PageSideToApplyAnnotation.Length > 0) ret.PageSideToApplyAnnotation = end.PageSideToApplyAnnotation;
            else ret.PageSideToApplyAnnotation = "TOP";

            return ret;
        }

        /// <summary>
        /// Every key is distinct, so no Add call can throw for a duplicate, and the SortedList
        /// orders entries by key rather than by the order they were added. Booleans are written as
        /// True or False and the save format as its numeric enum value. The retriever must not be
        /// null, since its CutoffImageThreshold is read on every call.
        /// </summary>
        public SortedList<string, string> CreateStampSettings(SaveFormat saveFormat, Setting.Retriever retriever)
        {
            SortedList<string, string> ret = new SortedList<string, string>();

            ret.Add("Text", AnnotationText);
            ret.Add("XLoc", XLoc.ToString());
            ret.Add("YLoc", YLoc.ToString());
            ret.Add("FontSize", FontSize.ToString());
            ret.Add("FontName", FontName);
            ret.Add("TextColor", TextColor);
            ret.Add("AddWhiteSpace", AddWhiteSpace.ToString());
			ret.Add("PreserveOriginalImageDimensions", PreserveOriginalImageDimensions.ToString());
            ret.Add("PageSideToApplyAnnotation", PageSideToApplyAnnotation);
            ret.Add("AnnotationTextDirection", AnnotationTextDirection);
            ret.Add("SaveFormat", ((int)saveFormat).ToString());
            ret.Add("IsHtml", IsHtml.ToString());
            ret.Add("IsBarcode", IsBarcode.ToString());
            ret.Add("CutoffImageThreshold", retriever.CutoffImageThreshold.ToString());
            ret.Add("ImageFile", ImageFile);
            // The offset is stored under HOROFF rather than its property name, so code reading
            // this list must use that key.
            ret.Add("HOROFF", HorzTextOffset.ToString());

            return ret;
        }
    }
}

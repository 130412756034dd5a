namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>One TIFF tag: its number, value and field type.</summary>
    public class CustomTiffTag
    {
        public int TagID { get; set; }
        public object Data { get; set; }
        public CustomTiffTagDataType DataType { get; set; }
    }

    /// <summary>The tags written into a recorded page (ModifyTags).</summary>
    public class GeorgiaTiffTags
    {
        public CustomTiffTag DocumentName { get; set; }
        public CustomTiffTag Artist { get; set; }
        public CustomTiffTag PreviousPage { get; set; }
        public CustomTiffTag NextPage { get; set; }
    }
}

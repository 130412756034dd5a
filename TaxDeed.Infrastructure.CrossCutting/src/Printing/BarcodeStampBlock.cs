/*
 * Describes one text or barcode block of a stamp, read from a JSON array by PrintItem; FontStyle
 * is given by name, and the margins and LineHeight steer the vertical layout.
 */
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Printing
{
    class BarcodeStampBlock
    {
        public bool Barcode { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public FontStyle FontStyle { get; set; }
        public int MarginTop { get; set; }
        public int MarginLeft { get; set; }
        public string Text { get; set; }
        public int LineHeight { get; set; }
    }
}

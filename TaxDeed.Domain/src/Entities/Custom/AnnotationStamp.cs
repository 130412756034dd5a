/*
 * Stores sets of positioned annotation stamps (box, text, font, orientation, image) and moves them
 * to and from XML. AnnotationStamps is the unit that gets serialized, and each of its Items is one
 * stamp. ToXML and the two load methods go through the shared Serializer, and SaveToXML writes the
 * ToXML output to disk.
 */
using System;
using System.Collections.Generic;
using Serializer = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities.Custom
{
    public class AnnotationStamps
    {
        /// <summary>
        /// Items starts as an empty list, so a new set can be added to without a null check.
        /// </summary>
        public AnnotationStamps()
        {
            this.Items = new List<AnnotationStamp>();
        }
        public List<AnnotationStamp> Items { get; set; }

        #region Serialize 
        public string ToXML()
        {
            return Serializer.Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The temp file is moved onto the target. An existing file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            // The XML is written to a temp file first, and only then does it replace the target.
            var xml = this.ToXML();
            var tfile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tfile, xml);
            // File.Delete does not throw when the target is absent, so the first save to a new
            // path works.
            System.IO.File.Delete(file);
            System.IO.File.Move(tfile, file);
            System.IO.File.Delete(tfile);
        }

        public static AnnotationStamps LoadXML(string xml)
        {
            return Serializer.Serializer.DeserializeResponse<AnnotationStamps>(xml);

        }

        public static AnnotationStamps LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return Serializer.Serializer.DeserializeResponse<AnnotationStamps>(xml);

        }
        #endregion
    }

    public class AnnotationStamp
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public string Type { get; set; }
        public string Text { get; set; }

        public string FontName { get; set; }
        public int FontStyle { get; set; }
        public float FontSize { get; set; }

        public int Orientation { get; set; }

        public string Image { get; set; }
        public string ImageFile { get; set; } 

    }
}

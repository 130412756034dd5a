// The PRIA 2.4.2 response elements that StandardERecord reads (the xsd classes beside this file
// hold only the enumerations and RESPONSE_DATA). Names starting with "_" are attributes.
using System.Xml.Serialization;

namespace FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD
{
    /// <summary>
    /// Deserialize requires this root name with no namespace; any other root throws.
    /// </summary>
    [XmlRoot("PRIA_RESPONSE_GROUP", Namespace = "", IsNullable = false)]
    public class PRIA_RESPONSE_GROUP_Type
    {
        /// <summary>
        /// XmlSerializer skips elements that no property maps, so only the elements declared here
        /// are read.
        /// </summary>
        public RESPONSE_Type RESPONSE { get; set; }
    }

    public class RESPONSE_Type
    {
        [XmlElement("KEY")] public PRIA_KEY_Type[] KEY { get; set; }
        public RESPONSE_DATA RESPONSE_DATA { get; set; }
    }

    public class PRIA_KEY_Type
    {
        [XmlAttribute] public string _Name { get; set; }
        [XmlAttribute] public string _Value { get; set; }
    }

    /// <summary>
    /// Unlike on the request side, PACKAGE here is a single element, not an array.
    /// </summary>
    public class PRIA_RESPONSE_Type
    {
        public PRIA_PACKAGE_Type PACKAGE { get; set; }
    }

    public class PRIA_PACKAGE_Type
    {
        [XmlElement("PRIA_DOCUMENT")] public PRIA_DOCUMENT_Type[] PRIA_DOCUMENT { get; set; }
    }

    /// <summary>
    /// RECORDING_ENDORSEMENT is a single element, while EMBEDDED_FILE may repeat.
    /// </summary>
    public class PRIA_DOCUMENT_Type
    {
        public PRIA_RECORDING_ENDORSEMENT_Type RECORDING_ENDORSEMENT { get; set; }
        [XmlElement("EMBEDDED_FILE")] public PRIA_EMBEDDED_FILE_Type[] EMBEDDED_FILE { get; set; }
    }

    public class PRIA_RECORDING_ENDORSEMENT_Type
    {
        /// <summary>
        /// Here the underscore belongs to an element name, not an attribute.
        /// </summary>
        [XmlElement("_VOLUME_PAGE")] public PRIA_VOLUME_PAGE_Type[] _VOLUME_PAGE { get; set; }
        [XmlAttribute] public string _InstrumentNumberIdentifier { get; set; }
        [XmlAttribute] public string _Volume { get; set; }
        [XmlAttribute] public string _VolumeTypeOtherDescription { get; set; }
        /// <summary>
        /// Kept as text, so no date parsing happens while deserializing.
        /// </summary>
        [XmlAttribute] public string _RecordedDateTime { get; set; }
    }

    public class PRIA_VOLUME_PAGE_Type
    {
        [XmlAttribute] public string _NumberIdentifier { get; set; }
    }

    public class PRIA_EMBEDDED_FILE_Type
    {
        /// <summary>
        /// Read as the element's text content.
        /// </summary>
        public string DOCUMENT { get; set; }
    }
}

// The PRIA 2.4.2 request package that StandardERecord fills and serializes (the xsd classes
// are not in the tree): the elements and attributes it sets. Names starting with "_" are
// attributes in the PRIA schema.
using System.Xml;
using System.Xml.Serialization;

namespace TaxDeed.Infrastructure.Repositories.ERecording.PriaClasses
{
    /// <summary>
    /// Only a container: serialization starts at the nested PRIA_REQUEST_GROUP_Type.
    /// </summary>
    public class PriaRequestv242
    {
        /// <summary>
        /// The request root is written with no XML namespace.
        /// </summary>
        [XmlRoot("PRIA_REQUEST_GROUP", Namespace = "", IsNullable = false)]
        public class PRIA_REQUEST_GROUP_Type
        {
            /// <summary>
            /// XmlElement on an array writes one sibling element per item with no wrapper element;
            /// a null array writes nothing.
            /// </summary>
            [XmlElement("SUBMITTING_PARTY")] public PRIA_SUBMITTING_PARTY_Type[] SUBMITTING_PARTY { get; set; }
            [XmlElement("REQUEST")] public REQUEST_Type[] REQUEST { get; set; }
            /// <summary>
            /// A null string attribute is left out of the XML rather than written empty.
            /// </summary>
            [XmlAttribute] public string PRIAVersionIdentifier { get; set; }
        }

        public class PRIA_SUBMITTING_PARTY_Type
        {
            [XmlAttribute] public string LoginAccountIdentifier { get; set; }
        }

        public class REQUEST_Type
        {
            [XmlElement("KEY")] public PRIA_KEY_Type[] KEY { get; set; }
            [XmlElement("PRIA_REQUEST")] public PRIA_REQUEST_Type[] PRIA_REQUEST { get; set; }
            /// <summary>
            /// Held as a string, so the caller decides the date-time text format.
            /// </summary>
            [XmlAttribute] public string RequestDateTime { get; set; }
        }

        public class PRIA_KEY_Type
        {
            /// <summary>
            /// The leading underscore is part of the attribute name as written.
            /// </summary>
            [XmlAttribute] public string _Name { get; set; }
            [XmlAttribute] public string _Value { get; set; }
        }

        public class PRIA_REQUEST_Type
        {
            [XmlElement("PACKAGE")] public PRIA_PACKAGE_Type[] PACKAGE { get; set; }
        }

        public class PRIA_PACKAGE_Type
        {
            [XmlElement("PRIA_DOCUMENT")] public PRIA_DOCUMENT_Type[] PRIA_DOCUMENT { get; set; }
            [XmlAttribute] public string _Identifier { get; set; }
        }

        /// <summary>
        /// Its only member, Other, is written as the text "Other".
        /// </summary>
        public enum PRIA_RecordableDocumentTypeEnumerated
        {
            Other,
        }

        public class PRIA_DOCUMENT_Type
        {
            [XmlElement("GRANTOR")] public PRIA_GRANTOR_Type[] GRANTOR { get; set; }
            [XmlElement("GRANTEE")] public PRIA_GRANTEE_Type[] GRANTEE { get; set; }
            [XmlElement("CONSIDERATION")] public PRIA_CONSIDERATION_Type[] CONSIDERATION { get; set; }
            [XmlElement("EMBEDDED_FILE")] public PRIA_EMBEDDED_FILE_Type[] EMBEDDED_FILE { get; set; }
            [XmlAttribute] public string PRIAVersionIdentifier { get; set; }
            [XmlAttribute] public string RecordableDocumentSequenceIdentifier { get; set; }
            /// <summary>
            /// A non-nullable enum attribute is always written, so every PRIA_DOCUMENT carries
            /// RecordableDocumentType="Other".
            /// </summary>
            [XmlAttribute] public PRIA_RecordableDocumentTypeEnumerated RecordableDocumentType { get; set; }
            [XmlAttribute] public string RecordableDocumentTypeOtherDescription { get; set; }
            /// <summary>
            /// Held as a string, so the exact indicator text is the caller's choice.
            /// </summary>
            [XmlAttribute] public string DocumentNonRecordableIndicator { get; set; }
            [XmlAttribute] public string _Code { get; set; }
        }

        public class PRIA_CONSIDERATION_Type
        {
            /// <summary>
            /// The amount is text: its number format is left to the caller.
            /// </summary>
            [XmlAttribute] public string _Amount { get; set; }
        }

        public class PRIA_GRANTOR_Type
        {
            [XmlAttribute] public string _UnparsedName { get; set; }
            [XmlAttribute] public string NonPersonEntityIndicator { get; set; }
        }

        public class PRIA_GRANTEE_Type
        {
            [XmlAttribute] public string _UnparsedName { get; set; }
            [XmlAttribute] public string NonPersonEntityIndicator { get; set; }
        }

        public class PRIA_EMBEDDED_FILE_Type
        {
            /// <summary>
            /// It has no attribute, so it is written as a DOCUMENT child element.
            /// </summary>
            public pria24.DOCUMENT_Type DOCUMENT { get; set; }
            [XmlAttribute] public string EmbeddedFileName { get; set; }
            [XmlAttribute] public string EmbeddedFileType { get; set; }
            [XmlAttribute] public string FileDescription { get; set; }
            [XmlAttribute] public string FileEncodingType { get; set; }
            [XmlAttribute] public string MIMEType { get; set; }
        }
    }

    /// <summary>
    /// Holds the embedded DOCUMENT type apart from PriaRequestv242.
    /// </summary>
    public class pria24
    {
        public class DOCUMENT_Type
        {
            /// <summary>
            /// XmlText together with XmlAnyElement writes each text node as DOCUMENT's text and
            /// each element node as a child element as it stands. On read, any content lands here.
            /// </summary>
            [XmlText] [XmlAnyElement] public XmlNode[] Any { get; set; }
        }
    }
}

// Data contract of the document types that the eRecording service's GetDocumentTypes returns (the
// generated proxy names it but does not hold it).
namespace Dalvaza.Domain.MainModule.Entities
{
    [System.Runtime.Serialization.DataContractAttribute(Name = "DocumentType", Namespace = "http://schemas.datacontract.org/2004/07/Dalvaza.Domain.MainModule.Entities")]
    public partial class DocumentType { }
}

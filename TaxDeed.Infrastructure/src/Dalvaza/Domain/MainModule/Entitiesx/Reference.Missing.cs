// Data contracts of the eRecord service that the generated proxy names but does not hold.
namespace Dalvaza.Domain.MainModule.Entitiesx
{
    [System.Runtime.Serialization.DataContractAttribute(Name = "SubmitPackageResponse", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class SubmitPackageResponse
    {
        /// <summary>
        /// AcclaimERecord takes a null or empty value as success and copies it unchanged into the
        /// result's Errors. With no Order set, DataContractSerializer expects it ahead of
        /// TransactionId, because members go alphabetically.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string ErrorMessage { get; set; }
        /// <summary>
        /// Copied to ERecordSubmitReturn.TransactionID after a submit, and stays 0 if the reply
        /// omits it. ReceiveDocument later asks for a package by an id of this kind.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public int TransactionId { get; set; }
    }
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetPackageResponse", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetPackageResponse
    {
        /// <summary>
        /// ReceiveDocument checks this before PriaPackage, so any non-empty text makes the fetch a
        /// failure even when a package came back too.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string ErrorMessage { get; set; }
        /// <summary>
        /// Raw PRIA response XML. When it is empty and there is no error, the document is not
        /// ready. Otherwise it is kept as PackageReceivedXML and deserialized for the endorsement.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string PriaPackage { get; set; }
    }
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetDocTypesRequest", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetDocTypesRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetQueueCodesRequest", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetQueueCodesRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "eRecordIndexField", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class eRecordIndexField { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "eRecordQueueFilterCode", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class eRecordQueueFilterCode { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "SubmitCertificateRequest", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class SubmitCertificateRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "SubmitCertificateResponse", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class SubmitCertificateResponse { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetValidatorCertificateRequest", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetValidatorCertificateRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetValidatorCertificateResponse", Namespace = "http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetValidatorCertificateResponse { }
}

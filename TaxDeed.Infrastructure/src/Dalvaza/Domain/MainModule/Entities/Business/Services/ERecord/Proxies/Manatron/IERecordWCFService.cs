using FENRIZA.DistributedServices.Core.ErrorHandlers;

namespace Dalvaza.Domain.MainModule.Entities.Business.Services.ERecord.Proxies.Manatron {
    using Dalvaza.Domain.MainModule.Entities;
    using Dalvaza.Domain.MainModule.Entities.Message;
    using FENRIZA.DistributedServices.Core.ErrorHandlers;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Web.Services;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetListCompletedEventHandler(object sender, GetListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetMachineNameCompletedEventHandler(object sender, GetMachineNameCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetReturnFileCompletedEventHandler(object sender, GetReturnFileCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetStatusCompletedEventHandler(object sender, GetStatusCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Pria2GetReturnFileCompletedEventHandler(object sender, Pria2GetReturnFileCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Pria2GetStatusCompletedEventHandler(object sender, Pria2GetStatusCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Pria2SubmitFileCompletedEventHandler(object sender, Pria2SubmitFileCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void SubmitFileCompletedEventHandler(object sender, SubmitFileCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void VersionCompletedEventHandler(object sender, VersionCompletedEventArgs e);
}

namespace Dalvaza.Domain.MainModule.Entities.Business.Services.ERecord.Proxies.NewVision.Response {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void erecord_responseCompletedEventHandler(object sender, erecord_responseCompletedEventArgs e);
}

namespace Dalvaza.Domain.MainModule.Entities.Business.Services.ERecord.Proxies.NewVision.Request {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void erecord_requestCompletedEventHandler(object sender, erecord_requestCompletedEventArgs e);
}

namespace Dalvaza.Domain.MainModule.Entities.Business.Services.ERecord.Proxies.OnCore {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void VersionCompletedEventHandler(object sender, VersionCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_Transaction_FeesCompletedEventHandler(object sender, Get_Transaction_FeesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_Deed_And_Mortgage_Doc_TypesCompletedEventHandler(object sender, Get_Deed_And_Mortgage_Doc_TypesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_PRIA_PackageCompletedEventHandler(object sender, Get_PRIA_PackageCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_DoctypesCompletedEventHandler(object sender, Get_DoctypesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_RecordableFieldsCompletedEventHandler(object sender, Get_RecordableFieldsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_Sent_PRIA_PackageCompletedEventHandler(object sender, Get_Sent_PRIA_PackageCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Verify_TransactionCompletedEventHandler(object sender, Verify_TransactionCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Agent_Document_RequestCompletedEventHandler(object sender, Agent_Document_RequestCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Return_PRIA_PackageCompletedEventHandler(object sender, Return_PRIA_PackageCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Update_WSErecordCompletedEventHandler(object sender, Update_WSErecordCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_County_CertificateCompletedEventHandler(object sender, Get_County_CertificateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_RequiredRecordableFieldsCompletedEventHandler(object sender, Get_RequiredRecordableFieldsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_Transaction_StatusCompletedEventHandler(object sender, Get_Transaction_StatusCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Update_Agent_CertificateCompletedEventHandler(object sender, Update_Agent_CertificateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_PRIA_Package_No_ImagesCompletedEventHandler(object sender, Get_PRIA_Package_No_ImagesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_Other_Required_Documents_For_Doc_TypesCompletedEventHandler(object sender, Get_Other_Required_Documents_For_Doc_TypesCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Send_PRIA_Package_Via_EMailCompletedEventHandler(object sender, Send_PRIA_Package_Via_EMailCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Get_PRIA_BlobCompletedEventHandler(object sender, Get_PRIA_BlobCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void Submit_PRIA_PackageCompletedEventHandler(object sender, Submit_PRIA_PackageCompletedEventArgs e);

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://aptitudesolutions.com")]
    public enum enTransactionStatus {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        NotFound,
        
        /// <remarks/>
        Unrecordable,
        
        /// <remarks/>
        AwaitingValidation,
        
        /// <remarks/>
        ValidatedPendingRecording,
        
        /// <remarks/>
        Recorded,
        
        /// <remarks/>
        Suspended,
        
        /// <remarks/>
        Voided,
        
        /// <remarks/>
        NotAnErecording,
        
        /// <remarks/>
        BelongsToAnotherAgent,
        
        /// <remarks/>
        NotRecorded,
    }

}

namespace Dalvaza.Domain.MainModule.Entities.Message {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BusinessExceptionEnum", Namespace="http://schemas.datacontract.org/2004/07/Dalvaza.Domain.MainModule.Entities.Message")]
    public enum BusinessExceptionEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Validation = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Operational = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BusinessWarningEnum", Namespace="http://schemas.datacontract.org/2004/07/Dalvaza.Domain.MainModule.Entities.Message")]
    public enum BusinessWarningEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Validation = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Operational = 2,
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="Dalvaza.DistributedServices.ERecord", ConfigurationName="IERecordWCFService")]
public interface IERecordWCFService
{
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Heartbeat", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/HeartbeatResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/HeartbeatServiceErrorFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    bool Heartbeat();
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Heartbeat", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/HeartbeatResponse")]
    System.Threading.Tasks.Task<bool> HeartbeatAsync();
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/TestService", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/TestServiceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/TestServiceServiceErrorFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string TestService();
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/TestService", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/TestServiceResponse")]
    System.Threading.Tasks.Task<string> TestServiceAsync();
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Submit_PRIA_Package", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Submit_PRIA_PackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Submit_PRIA_PackageServiceErrorFault" +
        "", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    bool Submit_PRIA_Package(string priaPackage, string agentKey, string agentPasword, bool doNotWait, int clerkTransactionNumber, bool digitalSigned, int transactionStatus, string errors);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Submit_PRIA_Package", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Submit_PRIA_PackageResponse")]
    System.Threading.Tasks.Task<bool> Submit_PRIA_PackageAsync(string priaPackage, string agentKey, string agentPasword, bool doNotWait, int clerkTransactionNumber, bool digitalSigned, int transactionStatus, string errors);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Retrieve_PRIA_Package", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Retrieve_PRIA_PackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Retrieve_PRIA_PackageServiceE" +
        "rrorFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string Retrieve_PRIA_Package(int recordingId);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Retrieve_PRIA_Package", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/Retrieve_PRIA_PackageResponse")]
    System.Threading.Tasks.Task<string> Retrieve_PRIA_PackageAsync(int recordingId);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetRecordingStatus", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetRecordingStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetRecordingStatusServiceEr" +
        "rorFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string GetRecordingStatus(int recordingId);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetRecordingStatus", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetRecordingStatusResponse")]
    System.Threading.Tasks.Task<string> GetRecordingStatusAsync(int recordingId);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/RetrievePackage", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/RetrievePackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/RetrievePackageServiceErro" +
        "rFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string RetrievePackage(string crossref);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/RetrievePackage", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/RetrievePackageResponse")]
    System.Threading.Tasks.Task<string> RetrievePackageAsync(string crossref);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetPackageStatus", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetPackageStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetPackageStatusServiceEr" +
        "rorFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string GetPackageStatus(string crossref);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetPackageStatus", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetPackageStatusResponse")]
    System.Threading.Tasks.Task<string> GetPackageStatusAsync(string crossref);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/SubmitPackage", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/SubmitPackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/SubmitPackageServiceError" +
        "Fault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    string SubmitPackage(string agentKey, string agentPassword, string priaPackage);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/SubmitPackage", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/SubmitPackageResponse")]
    System.Threading.Tasks.Task<string> SubmitPackageAsync(string agentKey, string agentPassword, string priaPackage);
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetDocumentTypes", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetDocumentTypesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(ServiceError), Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetDocumentTypesServiceErr" +
        "orFault", Name="ServiceError", Namespace="FENRIZA.DistributedServices.Core.ErrorHandlers")]
    System.Collections.Generic.List<Dalvaza.Domain.MainModule.Entities.DocumentType> GetDocumentTypes();
    
    [System.ServiceModel.OperationContractAttribute(Action="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetDocumentTypes", ReplyAction="Dalvaza.DistributedServices.ERecord/IERecordWCFService/GetDocumentTypesResponse")]
    System.Threading.Tasks.Task<System.Collections.Generic.List<Dalvaza.Domain.MainModule.Entities.DocumentType>> GetDocumentTypesAsync();
}

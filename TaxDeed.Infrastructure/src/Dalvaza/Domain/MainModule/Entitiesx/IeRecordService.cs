#pragma warning disable 1591

namespace Dalvaza.Domain.MainModule.Entitiesx {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord", ConfigurationName="IeRecordService")]
    public interface IeRecordService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPriaPacka" +
            "ge", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPri" +
            "aPackageResponse")]
        SubmitPackageResponse SubmitPriaPackage(SubmitPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPackag" +
            "e", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPa" +
            "ckageResponse")]
        GetPackageResponse GetPriaPackage(GetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterD" +
            "ocTypes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterDocTypesResponse")]
        GetDocTypesResponse GetSubmitterDocTypes(GetDocTypesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterI" +
            "ndexFields", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterIndexFieldsResponse")]
        GetIndexFieldsResponse GetSubmitterIndexFields(GetIndexFieldsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterQ" +
            "ueueCodes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmi" +
            "tterQueueCodesResponse")]
        GetQueueCodesResponse GetSubmitterQueueCodes(GetQueueCodesRequest request);
    }
}

#pragma warning restore 1591

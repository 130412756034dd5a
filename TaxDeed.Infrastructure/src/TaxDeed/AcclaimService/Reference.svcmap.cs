namespace TaxDeed.AcclaimService {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization.Json;
    using Dalvaza.Domain.MainModule.Entitiesx;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord", ConfigurationName="AcclaimService.IeRecordService")]
    public interface IeRecordService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPriaPacka" +
            "ge", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPri" +
            "aPackageResponse")]
        SubmitPackageResponse SubmitPriaPackage(SubmitPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPriaPacka" +
            "ge", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitPri" +
            "aPackageResponse")]
        System.Threading.Tasks.Task<SubmitPackageResponse> SubmitPriaPackageAsync(SubmitPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPackag" +
            "e", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPa" +
            "ckageResponse")]
        GetPackageResponse GetPriaPackage(GetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPackag" +
            "e", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetPriaPa" +
            "ckageResponse")]
        System.Threading.Tasks.Task<GetPackageResponse> GetPriaPackageAsync(GetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterD" +
            "ocTypes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterDocTypesResponse")]
        GetDocTypesResponse GetSubmitterDocTypes(GetDocTypesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterD" +
            "ocTypes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterDocTypesResponse")]
        System.Threading.Tasks.Task<GetDocTypesResponse> GetSubmitterDocTypesAsync(GetDocTypesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterI" +
            "ndexFields", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterIndexFieldsResponse")]
        GetIndexFieldsResponse GetSubmitterIndexFields(GetIndexFieldsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterI" +
            "ndexFields", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSu" +
            "bmitterIndexFieldsResponse")]
        System.Threading.Tasks.Task<GetIndexFieldsResponse> GetSubmitterIndexFieldsAsync(GetIndexFieldsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterQ" +
            "ueueCodes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmi" +
            "tterQueueCodesResponse")]
        GetQueueCodesResponse GetSubmitterQueueCodes(GetQueueCodesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmitterQ" +
            "ueueCodes", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetSubmi" +
            "tterQueueCodesResponse")]
        System.Threading.Tasks.Task<GetQueueCodesResponse> GetSubmitterQueueCodesAsync(GetQueueCodesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitCertifi" +
            "cate", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitCerti" +
            "ficateResponse")]
        SubmitCertificateResponse SubmitCertificate(SubmitCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitCertifi" +
            "cate", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SubmitCerti" +
            "ficateResponse")]
        System.Threading.Tasks.Task<SubmitCertificateResponse> SubmitCertificateAsync(SubmitCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetValidato" +
            "rCertificate", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetVali" +
            "datorCertificateResponse")]
        GetValidatorCertificateResponse GetValidatorCertificate(GetValidatorCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetValidato" +
            "rCertificate", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetVali" +
            "datorCertificateResponse")]
        System.Threading.Tasks.Task<GetValidatorCertificateResponse> GetValidatorCertificateAsync(GetValidatorCertificateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SignRespons" +
            "e", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SignRespo" +
            "nseResponse")]
        string SignResponse(string packageToSign);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SignRespons" +
            "e", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/SignRespo" +
            "nseResponse")]
        System.Threading.Tasks.Task<string> SignResponseAsync(string packageToSign);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRecordin" +
            "gFeeQuote", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRecordi" +
            "ngFeeQuoteResponse")]
        TaxDeed.AcclaimService.RecordingFeeQuoteResponse GetRecordingFeeQuote(TaxDeed.AcclaimService.RecordingFeeQuoteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRecordin" +
            "gFeeQuote", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRecordi" +
            "ngFeeQuoteResponse")]
        System.Threading.Tasks.Task<TaxDeed.AcclaimService.RecordingFeeQuoteResponse> GetRecordingFeeQuoteAsync(TaxDeed.AcclaimService.RecordingFeeQuoteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRedacted" +
            "Image", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRedac" +
            "tedImageResponse")]
        TaxDeed.AcclaimService.GetRedactedImageResponse GetRedactedImage(TaxDeed.AcclaimService.GetRedactedImageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRedacted" +
            "Image", ReplyAction="http://schemas.aptitudesolutions.com/2010/08/eRecord/IeRecordService/GetRedac" +
            "tedImageResponse")]
        System.Threading.Tasks.Task<TaxDeed.AcclaimService.GetRedactedImageResponse> GetRedactedImageAsync(TaxDeed.AcclaimService.GetRedactedImageRequest request);
    }
}

// Client class and data contracts of the eRecord service that the generated proxy names but does
// not hold; each call goes through the WCF channel to the endpoint given.
namespace TaxDeed.AcclaimService
{
    using Dalvaza.Domain.MainModule.Entitiesx;

    [System.Runtime.Serialization.DataContractAttribute(Name="RecordingFeeQuoteRequest", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class RecordingFeeQuoteRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name="RecordingFeeQuoteResponse", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class RecordingFeeQuoteResponse { }
    [System.Runtime.Serialization.DataContractAttribute(Name="GetRedactedImageRequest", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetRedactedImageRequest { }
    [System.Runtime.Serialization.DataContractAttribute(Name="GetRedactedImageResponse", Namespace="http://schemas.aptitudesolutions.com/2010/08/eRecord")]
    public partial class GetRedactedImageResponse { }
    public partial class IeRecordServiceClient : System.ServiceModel.ClientBase<IeRecordService>, IeRecordService
    {
        /// <summary>
        /// Binding and address come from the caller, not from configuration. The channel opens on
        /// the first call, and the client should be closed or aborted when done.
        /// </summary>
        public IeRecordServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// Blocks until the reply arrives. Service faults surface as FaultException, and transport
        /// failures as CommunicationException or TimeoutException. After a transport failure the
        /// channel is faulted, so further calls on this client throw.
        /// </summary>
        public SubmitPackageResponse SubmitPriaPackage(SubmitPackageRequest request) { return base.Channel.SubmitPriaPackage(request); }
        /// <summary>
        /// Returns the channel's Task without awaiting it; completion and faults are observed
        /// through that Task.
        /// </summary>
        public System.Threading.Tasks.Task<SubmitPackageResponse> SubmitPriaPackageAsync(SubmitPackageRequest request) { return base.Channel.SubmitPriaPackageAsync(request); }
        public GetPackageResponse GetPriaPackage(GetPackageRequest request) { return base.Channel.GetPriaPackage(request); }
        public System.Threading.Tasks.Task<GetPackageResponse> GetPriaPackageAsync(GetPackageRequest request) { return base.Channel.GetPriaPackageAsync(request); }
        /// <summary>
        /// GetDocTypesRequest has no data members, so the request goes as an empty element.
        /// </summary>
        public GetDocTypesResponse GetSubmitterDocTypes(GetDocTypesRequest request) { return base.Channel.GetSubmitterDocTypes(request); }
        public System.Threading.Tasks.Task<GetDocTypesResponse> GetSubmitterDocTypesAsync(GetDocTypesRequest request) { return base.Channel.GetSubmitterDocTypesAsync(request); }
        public GetIndexFieldsResponse GetSubmitterIndexFields(GetIndexFieldsRequest request) { return base.Channel.GetSubmitterIndexFields(request); }
        public System.Threading.Tasks.Task<GetIndexFieldsResponse> GetSubmitterIndexFieldsAsync(GetIndexFieldsRequest request) { return base.Channel.GetSubmitterIndexFieldsAsync(request); }
        /// <summary>
        /// The same holds for GetQueueCodesRequest.
        /// </summary>
        public GetQueueCodesResponse GetSubmitterQueueCodes(GetQueueCodesRequest request) { return base.Channel.GetSubmitterQueueCodes(request); }
        public System.Threading.Tasks.Task<GetQueueCodesResponse> GetSubmitterQueueCodesAsync(GetQueueCodesRequest request) { return base.Channel.GetSubmitterQueueCodesAsync(request); }
        /// <summary>
        /// SubmitCertificateRequest and SubmitCertificateResponse have no data members either, so
        /// nothing is sent in the body and no reply field is read back.
        /// </summary>
        public SubmitCertificateResponse SubmitCertificate(SubmitCertificateRequest request) { return base.Channel.SubmitCertificate(request); }
        public System.Threading.Tasks.Task<SubmitCertificateResponse> SubmitCertificateAsync(SubmitCertificateRequest request) { return base.Channel.SubmitCertificateAsync(request); }
        /// <summary>
        /// The validator-certificate request and response likewise carry no data members.
        /// </summary>
        public GetValidatorCertificateResponse GetValidatorCertificate(GetValidatorCertificateRequest request) { return base.Channel.GetValidatorCertificate(request); }
        public System.Threading.Tasks.Task<GetValidatorCertificateResponse> GetValidatorCertificateAsync(GetValidatorCertificateRequest request) { return base.Channel.GetValidatorCertificateAsync(request); }
        /// <summary>
        /// Plain strings in both directions, so the package to sign and the signed result need no
        /// data contract.
        /// </summary>
        public string SignResponse(string packageToSign) { return base.Channel.SignResponse(packageToSign); }
        public System.Threading.Tasks.Task<string> SignResponseAsync(string packageToSign) { return base.Channel.SignResponseAsync(packageToSign); }
        /// <summary>
        /// Fully qualified because the fee-quote contracts are declared in this namespace, while
        /// the other contracts come from Entitiesx through the using directive.
        /// </summary>
        public TaxDeed.AcclaimService.RecordingFeeQuoteResponse GetRecordingFeeQuote(TaxDeed.AcclaimService.RecordingFeeQuoteRequest request) { return base.Channel.GetRecordingFeeQuote(request); }
        public System.Threading.Tasks.Task<TaxDeed.AcclaimService.RecordingFeeQuoteResponse> GetRecordingFeeQuoteAsync(TaxDeed.AcclaimService.RecordingFeeQuoteRequest request) { return base.Channel.GetRecordingFeeQuoteAsync(request); }
        /// <summary>
        /// The redacted-image contracts also have no data members, so only empty elements go out
        /// and come back.
        /// </summary>
        public TaxDeed.AcclaimService.GetRedactedImageResponse GetRedactedImage(TaxDeed.AcclaimService.GetRedactedImageRequest request) { return base.Channel.GetRedactedImage(request); }
        public System.Threading.Tasks.Task<TaxDeed.AcclaimService.GetRedactedImageResponse> GetRedactedImageAsync(TaxDeed.AcclaimService.GetRedactedImageRequest request) { return base.Channel.GetRedactedImageAsync(request); }
    }
}

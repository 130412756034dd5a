// Client class of the IERecordWCFService contract (the generated proxy lacks it); each call goes
// through the WCF channel to the eRecording service at the endpoint given.
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class ERecordWCFServiceClient : System.ServiceModel.ClientBase<IERecordWCFService>, IERecordWCFService
{
    public ERecordWCFServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

    public bool Heartbeat() { return base.Channel.Heartbeat(); }
    public System.Threading.Tasks.Task<bool> HeartbeatAsync() { return base.Channel.HeartbeatAsync(); }
    public string TestService() { return base.Channel.TestService(); }
    public System.Threading.Tasks.Task<string> TestServiceAsync() { return base.Channel.TestServiceAsync(); }
    public bool Submit_PRIA_Package(string priaPackage, string agentKey, string agentPasword, bool doNotWait, int clerkTransactionNumber, bool digitalSigned, int transactionStatus, string errors) { return base.Channel.Submit_PRIA_Package(priaPackage, agentKey, agentPasword, doNotWait, clerkTransactionNumber, digitalSigned, transactionStatus, errors); }
    public System.Threading.Tasks.Task<bool> Submit_PRIA_PackageAsync(string priaPackage, string agentKey, string agentPasword, bool doNotWait, int clerkTransactionNumber, bool digitalSigned, int transactionStatus, string errors) { return base.Channel.Submit_PRIA_PackageAsync(priaPackage, agentKey, agentPasword, doNotWait, clerkTransactionNumber, digitalSigned, transactionStatus, errors); }
    public string Retrieve_PRIA_Package(int recordingId) { return base.Channel.Retrieve_PRIA_Package(recordingId); }
    public System.Threading.Tasks.Task<string> Retrieve_PRIA_PackageAsync(int recordingId) { return base.Channel.Retrieve_PRIA_PackageAsync(recordingId); }
    public string GetRecordingStatus(int recordingId) { return base.Channel.GetRecordingStatus(recordingId); }
    public System.Threading.Tasks.Task<string> GetRecordingStatusAsync(int recordingId) { return base.Channel.GetRecordingStatusAsync(recordingId); }
    public string RetrievePackage(string crossref) { return base.Channel.RetrievePackage(crossref); }
    public System.Threading.Tasks.Task<string> RetrievePackageAsync(string crossref) { return base.Channel.RetrievePackageAsync(crossref); }
    public string GetPackageStatus(string crossref) { return base.Channel.GetPackageStatus(crossref); }
    public System.Threading.Tasks.Task<string> GetPackageStatusAsync(string crossref) { return base.Channel.GetPackageStatusAsync(crossref); }
    public string SubmitPackage(string agentKey, string agentPassword, string priaPackage) { return base.Channel.SubmitPackage(agentKey, agentPassword, priaPackage); }
    public System.Threading.Tasks.Task<string> SubmitPackageAsync(string agentKey, string agentPassword, string priaPackage) { return base.Channel.SubmitPackageAsync(agentKey, agentPassword, priaPackage); }
    public System.Collections.Generic.List<Dalvaza.Domain.MainModule.Entities.DocumentType> GetDocumentTypes() { return base.Channel.GetDocumentTypes(); }
    public System.Threading.Tasks.Task<System.Collections.Generic.List<Dalvaza.Domain.MainModule.Entities.DocumentType>> GetDocumentTypesAsync() { return base.Channel.GetDocumentTypesAsync(); }
}

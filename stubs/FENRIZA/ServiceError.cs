// Stands in for the fault contract of the Dalvaza/FENRIZA distributed services library: the error
// that the eRecording WCF service sends back as a fault.
namespace FENRIZA.DistributedServices.Core.ErrorHandlers
{
    [System.Runtime.Serialization.DataContract(Namespace = "FENRIZA.DistributedServices.Core.ErrorHandlers")]
    public class ServiceError
    {
    }
}

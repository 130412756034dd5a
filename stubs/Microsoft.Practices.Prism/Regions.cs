// Stand-in for Prism's regions and interaction requests (Microsoft.Practices.Prism.Regions,
// .Interactivity.InteractionRequest): the client imports these namespaces and names RegionManager in an
// alias, but calls none of their members.
namespace Microsoft.Practices.Prism.Regions
{
    public class RegionManager
    {
    }
}

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class Notification
    {
    }
}

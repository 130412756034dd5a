// Stand-in for Prism's regions, interaction requests and root namespace (Microsoft.Practices.Prism.Regions,
// .Interactivity.InteractionRequest, Microsoft.Practices.Prism): the client imports these namespaces and
// names RegionManager in an alias, but calls none of their members.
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
        public string Title { get; set; }
        public object Content { get; set; }
    }
}

namespace Microsoft.Practices.Prism
{
    using System.ComponentModel;

    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

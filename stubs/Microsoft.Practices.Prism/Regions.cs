// Stand-in for Prism's regions (Microsoft.Practices.Prism.Regions) and the namespaces the client imports:
// a region manager holding named regions of views.
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }
        ICollection<object> Views { get; }
    }

    public class Region : IRegion
    {
        public string Name { get; set; }
        public ICollection<object> Views { get; } = new List<object>();
    }

    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();
    }
}

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    using System;

    public class Notification
    {
        public string Title { get; set; }
        public object Content { get; set; }
    }

    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(Notification context, Action callback) { Context = context; Callback = callback; }
        public Notification Context { get; }
        public Action Callback { get; }
    }

    public class InteractionRequest<T> where T : Notification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;
        public void Raise(T context) => Raise(context, c => { });
        public void Raise(T context, Action<T> callback) => Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback(context)));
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

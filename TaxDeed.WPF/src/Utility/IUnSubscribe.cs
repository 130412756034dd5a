using System.Linq;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// Interface to Implement a RemoveEvents Method
    /// to Allow Objects to Be Unsubscribed from Events
    /// Before Their Removal.
    /// </summary>
    public interface IUnSubscribe
    {
        /// <summary>
        /// Implementers detach every handler they attached, so the publishers no longer reach them.
        /// </summary>
        void RemoveEvents();
    }
}

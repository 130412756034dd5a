/*
 * Prism aggregator event with a boolean payload and no logic.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region ShowBusy
	public class ShowBusy : CompositePresentationEvent<bool>
	{
        public ShowBusy()
		{
		}
	}
    #endregion
}

/*
 * Prism aggregator event carrying a single boolean payload.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region RefreshReports
    public class RefreshReports : CompositePresentationEvent<bool>
	{
        public RefreshReports()
		{
		}
	}
    #endregion
}

/*
 * Prism aggregator event whose payload is one boolean flag.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region RefreshReportParams
    public class RefreshReportParams : CompositePresentationEvent<bool> 
	{
        public RefreshReportParams()
		{
		}
	}
    #endregion
}

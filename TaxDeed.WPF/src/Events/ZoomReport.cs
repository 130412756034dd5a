/*
 * Prism aggregator event whose payload is a single integer value.
 */
using CrystalDecisions.CrystalReports.Engine;
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region ZoomReport
	public class ZoomReport : CompositePresentationEvent<int>
	{
        public ZoomReport()
		{
		}
	}
    #endregion
}

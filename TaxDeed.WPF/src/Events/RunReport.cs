/*
 * Prism aggregator event whose payload is a Crystal Reports ReportDocument instance.
 */
using CrystalDecisions.CrystalReports.Engine;
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region RunReport
	public class RunReport : CompositePresentationEvent<ReportDocument>
	{
        public RunReport()
		{
		}
	}
    #endregion
}

/*
 * Prism aggregator event carrying a string payload and nothing else.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region PrintReport
    public class PrintReport : CompositePresentationEvent<string>
	{
        public PrintReport()
		{
		}
	}
    #endregion
}

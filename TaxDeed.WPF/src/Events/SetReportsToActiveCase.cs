/*
 * Prism aggregator event carrying a string payload, with only an empty constructor.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    #region SetReportsToActiveCase
    public class SetReportsToActiveCase : CompositePresentationEvent<string>
	{
        public SetReportsToActiveCase()
		{
		}
	}
    #endregion
}

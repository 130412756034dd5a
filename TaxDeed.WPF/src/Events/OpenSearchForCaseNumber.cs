/*
 * Prism aggregator event with a plain string payload and no behavior of its own.
 */
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.Events
{
    #region OpenSearchForCaseNumber
	public class OpenSearchForCaseNumber : CompositePresentationEvent<string>
	{
        public OpenSearchForCaseNumber()
		{
		}
	}
    #endregion
}

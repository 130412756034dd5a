/*
 * Declares tax collector lookup by certNumber and tax collector number, returning a list of
 * TaxCollector matches.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface ITaxCollectorSystemService
	{
		void Init(long loggedinUserId);
		List<TaxCollector> GetTaxCollector(string certNumber, string taxCollectorNumber);
	}
}

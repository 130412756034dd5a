/*
 * After Init with a user id, returns a list of TaxCollector entries matching a certificate number
 * string and a tax collector number string.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ITaxCollectorSystemRepository
    {
        void Init(long loggedinUserId);
        List<TaxCollector> GetTaxCollector(string certNumber, string taxCollectorNumber);
    }
}

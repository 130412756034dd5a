/*
 * Read-only queries, set up by Init with a user id. Recent cases come from a case-list string,
 * audits from a map of table name to id lists, and overrides from a log filter.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRecentCaseRepository
    {
        List<RecentCaseDetail> GetRecentCases(string caselist);
        void Init(long loggedinUserId);
        List<Audit> GetAuditsByTableNameAndIds(Dictionary<string, List<long>> tables);

        List<LogInfo> GetOverrides(LoginfoFilter filter);
    }
}

/*
 * Declares recent-case tracking: recording an opened case id and listing RecentCaseDetail entries.
 * It also declares audit lookup by a map from table name to id lists, and override lookup through
 * a LoginfoFilter.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;

namespace TaxDeed.Application.Custom
{
    public interface IRecentCaseService
    {
        List<RecentCaseDetail> GetRecentCases();
        void Init(long loggedinUserId);
        void CaseOpened(long Id);
        
        List<Audit> GetAuditsByTableNameAndIds(Dictionary<string, List<long>> tables);
        List<LogInfo> GetOverrides(LoginfoFilter filter);
    }
}

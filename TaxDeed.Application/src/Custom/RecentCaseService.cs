/*
 * Keeps a per-user list of recently opened cases as a comma-separated user preference, and passes
 * audit and override queries on to the recent-case repository. Init must run first, because it
 * hands the user id to both the repository and the preference service that every other method
 * relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.Redaction;



namespace TaxDeed.Application.Custom
{
    public class RecentCaseService : IRecentCaseService
    {
        IRecentCaseRepository _recentCaseRepositoy;
        IUserPreferenceManagementService _userPreferencesManagentService;
        long _loggedinUserId;

        public RecentCaseService(IRecentCaseRepository recentCaseRepositoy, IUserPreferenceManagementService userPreferencesManagentService)
        {
            _recentCaseRepositoy = recentCaseRepositoy;
            _userPreferencesManagentService = userPreferencesManagentService;
        }


        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _recentCaseRepositoy.Init(loggedinUserId);
            _userPreferencesManagentService.Init(loggedinUserId);
        }

        public List<RecentCaseDetail> GetRecentCases()
        {
            return _recentCaseRepositoy.GetRecentCases(_userPreferencesManagentService.GetPreference("recentcases"));
        }

        /// <summary>
        /// Moves the opened id to the front of the stored list, drops any earlier copies of it and
        /// keeps at most ten entries. For example, "5,7,3" opened with id 7 becomes "7,5,3". An
        /// empty preference splits into one empty item, so the join gives "7,", which TrimEnd
        /// reduces to "7".
        /// </summary>
        public void CaseOpened(long Id)
        {
            string recentcases = _userPreferencesManagentService.GetPreference("recentcases");
            List<string> cases = recentcases.Split(',').ToList();
            for (int i = cases.Count-1; i >= 0; i-- ) 
            {
                string caseid = cases[i];
                if(caseid.Equals(Id.ToString()))
                {
                    cases.Remove(caseid);
                }
            }

            cases.Insert(0, Id.ToString());
            recentcases = string.Join(",", cases.Take(10).ToArray()).TrimEnd(',');

            _userPreferencesManagentService.SavePreference("recentcases", recentcases, "Case");
        }

        public List<Audit> GetAuditsByTableNameAndIds(Dictionary<string, List<long>> tables)
        {
            return _recentCaseRepositoy.GetAuditsByTableNameAndIds(tables);
        }

        public List<LogInfo> GetOverrides(LoginfoFilter filter)
        {
            return _recentCaseRepositoy.GetOverrides(filter);
        }
    }
}

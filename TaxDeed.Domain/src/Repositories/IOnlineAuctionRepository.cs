/*
 * Queries backing the online auction flow: case ids to submit or receive, alerts and last alert id
 * per id, plus existence checks for a log message and for a deposit.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IOnlineAuctionRepository
    {
        void Init(long loggedinUserId);
        List<long> GetCasesToSubmit();
        List<long> GetCaseToReceive();
        string GetAlerts(long id);
        long GetLastAlertId(long id);
        bool LogInfoMessageExists(string message);
        bool DepositExists(string bidderNumber, string depositReferenceNumber);
        long GetMaxLoginfoId();
    }
}

/*
 * Declares the accounting contract: close-outs looked up by date or by cashier and date, a
 * close-out's payments, marking one reconciled, and the case check requests of one check request.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
    /// <summary>
    /// Contract for close-outs, their payments and reconciliation.
    /// </summary>
    public interface IAccountingService
    {
        void Init(long loggedinUserId);
        List<CaseCheckRequest> GetCaseCheckRequestsByCheckRequest(long id);
        long GetCloseOutId(long cashierId, DateTime date);
        List<CloseOut> GetCloseOuts(DateTime date);
        List<CloseOutPayment> GetCloseOutPayments(CloseOut closeout);
        void SetCloseoutReconciled(CloseOut closeout, bool reconciled, bool isSupervisor);
    }
}

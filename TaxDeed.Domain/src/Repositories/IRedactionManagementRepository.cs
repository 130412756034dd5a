/*
 * After Init with a user id, each method returns one Document chosen by a start date, today's date
 * and a skip count. The send-side query also takes an int delay.
 */
using System;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRedactionManagementRepository
    {
        void Init(long loggedinUserId);
        Document GetDocumentToSendToRedact(DateTime startDate, DateTime today, long toSkip, int delay);
        Document GetDocumentToReceiveFromRedact(DateTime startDate, DateTime today,long toSkip);
    }
}

/*
 * Contract that lists e-records waiting to be submitted and those waiting to be received, with an
 * Init taking a user id.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IERecordManagementRepository
    {
        void Init(long loggedinUserId);
        List<ERecord> GetDocumentsToSubmit();
        List<ERecord> GetDocumentsToReceive();
    }
}

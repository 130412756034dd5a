/*
 * Contract that applies database changes for a domain version, reports success as a Boolean and
 * raises an event when a report file is saved.
 */
using System;

namespace TaxDeed.Domain.Repositories
{
    public interface IDBChangesRepository
    {
        Boolean MakeDBChanges(Int64 domainVersion);
        void Init(Int64 loggedinUserId);
        String GetstringWindowsVersion();
        event SaveReportFileEventHandler ReportFileSaved;
    }
}

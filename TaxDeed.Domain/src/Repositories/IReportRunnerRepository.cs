/*
 * Returns a report's data as a DataTable after Init with a user id. The file also declares a
 * delegate taking a share, a file name and bytes.
 */
using TaxDeed.Domain.Entities;
using System.Data;

namespace TaxDeed.Domain.Repositories
{
    public delegate void SaveReportFileEventHandler(string share, string file, byte[] ba);

    public interface IReportRunnerRepository
    {
        DataTable GetReportDataTable(Report report);
        void Init(long loggedinUserId);
    }
}

/*
 * Declares report access as file bytes or a DataTable, saving report bytes, importing a report
 * from a ReportDTO or a file string, and listing reports.
 */
using System.Collections.Generic;
using System.Data;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface IReportRunnerService
	{
		byte[] GetReportFile(Report report);
		DataTable GetReportDataTable(Report report);
		void SaveReportFile(Report report, byte[] ba);

		void ImportReport(ReportDTO dto);
		void ImportReport(string file);
		List<Report> GetReports();
	    void Init(long loggedinUserId, string serviceEndPoint);
	}
}

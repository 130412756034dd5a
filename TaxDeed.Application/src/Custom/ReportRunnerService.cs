/*
 * Runs and manages stored report definitions. It fetches report data, imports definitions together
 * with their Crystal or SSRS file, reads those files back from a shared folder, and lists the
 * active reports the current user may open. An import is matched against an existing report by
 * code, saved through the report repository's unit of work, and then its file is written through
 * the image management service. File locations come from the ReportsShare and ReportsPath
 * settings, and file access is retried when it throws. Init passes the user id to every repository
 * and service the class holds.
 */
using System.Collections.Generic;
using System.Linq;
using System;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using System.Data;

namespace TaxDeed.Application.Custom
{
    public class ReportRunnerService : IReportRunnerService
    {
        private IReportRunnerRepository _reportRunnerRepository;
        private ISettingRepository _settingRepository;
        private IReportRepository _reportRepository;
        private IPermissionService _permissionService;
		private IImageManagementService _imageManagementService;
		private long _loggedinUserId;

        public ReportRunnerService(IReportRunnerRepository reportRunnerRepository, ISettingRepository settingRepository, IReportRepository reportRepository,
            IPermissionService permissionService, IImageManagementService imageManagementService)
        {
            this._reportRunnerRepository = reportRunnerRepository;
            this._settingRepository = settingRepository;
            this._reportRepository = reportRepository;
            this._permissionService = permissionService;
            this._imageManagementService = imageManagementService;
        }

		/// <summary>
		/// In this class the service end point goes only to the image management service, which
		/// performs the file writes.
		/// </summary>
		public void Init(long loggedinUserId, string serviceEndPoint)
        {
			_loggedinUserId = loggedinUserId;
			_reportRunnerRepository.Init(loggedinUserId);
			_settingRepository.Init(loggedinUserId);
			_reportRepository.Init(loggedinUserId);
			_permissionService.Init(loggedinUserId);
			_imageManagementService.Init(loggedinUserId, serviceEndPoint);
        }
		#region Query Methods
        public DataTable GetReportDataTable(Report report)
        {
            return _reportRunnerRepository.GetReportDataTable(report);
        }
		#endregion
		#region Other Methods

        public void ImportReport(string file)
        {
            ReportDTO dto=ReportDTO.LoadXMLFromFile(file);
            ImportReport(dto);
        }

        public void ImportReport(ReportDTO dto)
        {
            // The DTO becomes a fresh entity graph. Whether it is inserted or updated is decided
            // below, by matching its code against the stored reports.
            var importedReport = ReportDTO.GetDomainEntityFromDTO(dto);

            //find existing row to preserve id
            var existingReport = _reportRepository.GetAll().Where(t => t.Code.NullSafeTrim().ToLower() == dto.Code.NullSafeTrim().ToLower()).FirstOrDefault();
            // Codes are compared after NullSafeTrim and ToLower, so letter case alone never blocks
            // a match. With no match, every id in the imported graph is zeroed, so the whole graph
            // is added as new rows.
            if (existingReport == null)
            {
                //add the imported entity as is
                existingReport = importedReport;
                existingReport.Id = 0;

                foreach(ReportParameter child in existingReport.ReportParameters)
                {
                    child.ReportId = 0;
                    child.Id = 0;
                }
            }
            else
            {
                //add the imported definition and reconcile ids

                foreach (var childToImport in importedReport.ReportParameters)
                {
                    // Parameters are paired by the CompareValue of their names. A matched one
                    // takes the existing row id so it is updated rather than duplicated; an
                    // unmatched one gets 0. SingleOrDefault throws if two existing parameters
                    // compare equal to the same imported one.
                    var item = existingReport.ReportParameters.SingleOrDefault(t => (t.Parameter.CompareValue()) == (childToImport.Parameter.CompareValue()));
                    if (item == null)
                    {
                        childToImport.Id = 0;
                    }
                    else
                    {
                        childToImport.Id = item.Id;
                    }
                }

                var existingReportId = existingReport.Id;
                // The imported graph replaces the loaded one but keeps its id, and each parameter
                // is pointed at that id through ReportId.
                existingReport = importedReport;
                existingReport.Id = existingReportId;

                foreach (ReportParameter child in existingReport.ReportParameters)
                {
                    child.ReportId = existingReportId;
                }
            }

            //add the new row or save graph 
            if (existingReport.Id == 0)
            {
                _reportRepository.Add(existingReport);
            }
            else
            {
                _reportRepository.Modify(existingReport);
            }

            _reportRepository.UnitofWork.Save();

            // The file is written only after the definition has been saved, using the bytes
            // carried in the DTO.
            SaveReportFile(existingReport, dto.CrystalReport);
        }

        public void SaveReportFile(Report report, byte[] ba)
        {
            // Nothing is written for a report whose code counts as empty, for a report type other
            // than Crystal or SSRS, or when no bytes were supplied.
            if (report.Code.IsEmpty())
            {
                return;
            }
            if (!report.IsCrystalReport()
                &&
                !report.IsSSRS())
            {
                return;
            }
            if (ba == null)
                return;


            // Both settings must exist, because the first match is dereferenced directly. The
            // folder is the plain concatenation of the two values, so any separator has to come
            // from the setting values themselves.
            var settingReportsShare = _settingRepository.GetAll().Where(x => x.SettingKey == "ReportsShare").FirstOrDefault().SettingValue;
            var settingReportsPath = _settingRepository.GetAll().Where(x => x.SettingKey == "ReportsPath").FirstOrDefault().SettingValue;
            var folder = settingReportsShare + settingReportsPath;

            // This full name is used only in the log line. The write itself receives the folder
            // and the file name separately.
            var rptFilename = string.Format(@"{0}{1}.{2}", folder, report.Code, report.GetReportExtension());

            int attempt = 0;//retry to overcome file sometimes in use on upload

            while (true)
            {
                try
                {
                    _imageManagementService.SaveFile(folder, report.Code + "." + report.GetReportExtension(), ba);

                    TraceLogging.LogInfo("Report File Saved: " + rptFilename + " bytes=" + ba.Length);

                    break;
                }
                catch (Exception ex)
                {
                    attempt++;
                    // A failed write is retried at once, with no delay. The fourth failure
                    // rethrows, so there are at most four attempts.
                    if (attempt > 3)
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        public byte[] GetReportFile(Report report)
        {
            // Returns null for a report whose code counts as empty, or whose file is not found.
            if (report.Code.IsEmpty())
            {
                return null;
            }

            var settingReportsShare = _settingRepository.GetAll().Where(x => x.SettingKey == "ReportsShare").FirstOrDefault().SettingValue;
            var settingReportsPath = _settingRepository.GetAll().Where(x => x.SettingKey == "ReportsPath").FirstOrDefault().SettingValue;
            var folder = System.IO.Path.Combine(settingReportsShare, settingReportsPath);

            var rptFilename = string.Format(@"{0}{1}.{2}", folder, report.Code, report.GetReportExtension());

            byte[] ba = null;

            int attempt = 0;//retry to overcome file sometimes in use on upload

            while (true)
            {
                try
                {
                    // A missing file is logged rather than raised: the loop breaks and null is
                    // returned.
                    if (System.IO.File.Exists(rptFilename))
                    {
                        TraceLogging.LogInfo("Report File Exists: " + rptFilename);

                        ba = System.IO.File.ReadAllBytes(rptFilename);

                        if (ba == null)
                        {
                            TraceLogging.LogInfo("Report File NOT Loaded");
                        }
                        else
                        {
                            TraceLogging.LogInfo("Report File Loaded, bytecount= " + ba.Length);
                        }
                    }
                    else
                    {
                        TraceLogging.LogInfo("Report File MISSING: " + rptFilename);
                    }

                    break;
                }//try
                catch (Exception ex)
                {
                    // Read failures are retried the same way as saves: at most four attempts
                    // before the exception escapes.
                    attempt++;
                    if (attempt > 3)
                    {
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }//catch
            }//while 
        
            return ba;
        }

        public List<Report> GetReports()
        {
            List<Report> reports = new List<Report>();

            List<Report> reportsFiltered = new List<Report>();

            reports = _reportRepository.GetAll().Where(t => t.Active.GetValueOrDefault(false)).OrderBy(t => t.Description).ToList();

            foreach(Report item in reports)
            {
                if (item.Active.GetValueOrDefault(false))
                {
                    // Only active reports, sorted by description, reach this point. A report with
                    // no right name is listed for every user; otherwise it is listed only when the
                    // permission service grants that right.
                    if (item.RightName.IsEmpty())
                    {
                        reportsFiltered.Add(item);
                    }
                    else
                    {
                        if (_permissionService.DoesHavePermission(item.RightName))
                        {
                            reportsFiltered.Add(item);
                        }
                    }
                }
            }


            return reportsFiltered;
        }

		#endregion
    }
}

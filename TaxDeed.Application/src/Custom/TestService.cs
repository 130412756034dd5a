/*
 * Exercises the data layer with fixed sample data. One call writes a user and a setting inside a
 * transaction scope. Others insert a case with one party, insert a report with code R1, and attach
 * a parameter to that report. Test1 through Test3 save through a repository's unit of work; Test4
 * hands the changed report to the report service.
 */
using System;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Application.CRUD;
using System.Transactions;

namespace TaxDeed.Application.Custom
{
    public class TestService : ITestService
    {
        private ISettingRepository _settingRepository;
        private IUserRepository _userRepository;
        private ISettingService _settingService;
        private ICaseRepository _caseRepository;
        private IReportRepository _reportRepository;
        private IReportService _reportService;
        private long _loggedinUserId;

        public TestService(ISettingRepository settingRepository, IUserRepository userRepository, ISettingService settingService,
            ICaseRepository caseRepository,
            IReportRepository reportRepository,
            IReportService reportService)
        {
            this._settingRepository = settingRepository;
            this._userRepository = userRepository;
            this._settingService = settingService;
            this._caseRepository = caseRepository;
            this._reportRepository = reportRepository;
            this._reportService = reportService;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _settingRepository.Init(loggedinUserId);
            _userRepository.Init(loggedinUserId);
            _settingService.Init(loggedinUserId);

            _caseRepository.Init(loggedinUserId);
            _reportRepository.Init(loggedinUserId);
            _reportService.Init(loggedinUserId);
        }
        #region Query Methods

        public void Test1()
        {
            // Both inserts share one ambient transaction with a fifteen-minute timeout. If Save
            // throws, Complete is skipped and disposing the scope rolls the work back.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
            {
                var uow = _userRepository.UnitofWork;

                var user = new User();
                user.UserName = "testtttt";
                user.CreateDate = DateTime.Now;
                user.ModifyDate = DateTime.Now;
                _userRepository.Add(user);

                var setting = new Setting();
                setting.SettingKey = "testtttt";
                setting.CreateDate = DateTime.Now;
                setting.ModifyDate = DateTime.Now;
                _settingService.Add(setting);

                uow.Save();

                scope.Complete();
            }

        }

        public void Test2()
        {
            var Case = TaxDeed.Domain.Entities.Case.CreateNew();
            Case.ParcelID = "333444";
            Case.CreateDate = DateTime.Now;

            var party = TaxDeed.Domain.Entities.Party.CreateNew();
            party.PartyName = "Fred";
            party.CreateDate = DateTime.Now;

            // The party is attached only through the case's Parties collection and is never added
            // to a repository itself.
            Case.Parties.Add(party);

            _caseRepository.Add(Case);

            _caseRepository.UnitofWork.Save();
        }

        public void Test3()
        {
            var rpt = new TaxDeed.Domain.Entities.Report();
            rpt.Code = "R1";
            rpt.Description = "Test Report";
            _reportRepository.Add(rpt);

            _reportRepository.UnitofWork.Save();
        }



        public void Test4()
        {
            // Test4 needs a report with code R1, such as the one Test3 creates. Without one, rpt
            // stays null and adding the parameter throws a NullReferenceException. The code
            // comparison is exact and case-sensitive.
            Report rpt = null;
            foreach (Report report in this._reportService.GetAll())
            {
                if (report.Code == "R1")
                {
                    rpt = report;
                    break;
                }
            }
            // The new parameter gets no ReportId or Id here; it reaches the report only through
            // the ReportParameters collection.
            var rptParam = new ReportParameter();
            rptParam.Parameter = "CashierBy";
            rptParam.CreateDate = DateTime.Now;
            rpt.ReportParameters.Add(rptParam);
            _reportService.Modify(rpt);
        }



        #endregion
    }
}

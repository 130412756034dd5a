using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Application.CRUD;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Password;

namespace TaxDeed.Application.Custom
{
    public class LogonService: ILogonService
    {
        private IUserRepository _userRepository;
        private IWorkStationService _workStationService;
        private IDBChangesRepository _dBChangesRepository;
        private IImageManagementService _imageManagementService;
        private long _loggedinUserId;

        public LogonService(IUserRepository userRepository,
                            IWorkStationService workStationService,
                            IDBChangesRepository dBChangesRepository,
                            IImageManagementService imageManagementService)
        {
            _userRepository = userRepository;
            _workStationService = workStationService;
            _dBChangesRepository   = dBChangesRepository;
            _imageManagementService = imageManagementService;
        }

        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _userRepository.Init(loggedinUserId);
            _workStationService.Init(loggedinUserId);
            _dBChangesRepository.Init(loggedinUserId);
            _imageManagementService.Init(loggedinUserId, serviceEndPoint);

            this._dBChangesRepository.ReportFileSaved += new SaveReportFileEventHandler(SaveFile);
        }

        void SaveFile(string share, string file, byte[] ba)
        {
            _imageManagementService.SaveFile(share, file, ba);
        }

        public void PerformDBUpdates()
        {
            TraceLogging.LogInfo("DBUpdates - Begin");
            _dBChangesRepository.MakeDBChanges(DomainDBVersion.DomainEntitiesVersion());
            TraceLogging.LogInfo("DBUpdates - End");
        }

        public GetUserAttempt GetUserByLoginAndPassword(string login, string passWord)
        {
            GetUserAttempt response = new GetUserAttempt();
            if ((login??"").Trim()=="") { response.FailureReason = "UserName cannot be blank"; return response; }
            if ((passWord ?? "").Trim() == "") { response.FailureReason = "Password cannot be blank"; return response; }

            var rec = _userRepository.GetAll().Where(t => (t.UserName ?? "").Trim().ToLower() == login.ToLower().Trim())
                                              .FirstOrDefault();
  
            if ( rec == null || (rec.UserName??"").Trim().ToLower() != login.ToLower().Trim()) { response.FailureReason = "Invalid UserName/Password"; return response; }

            if (rec.AgentId.GetValueOrDefault() == 0)
            {
                if ((rec.PasswordHash ?? "").Trim() != passWord.Trim()) { response.FailureReason = "Invalid UserName / Password"; return response; }
            }
            else
            {
                if (!PasswordHash.ValidatePassword(passWord.NullSafeTrim(), rec.PasswordHash.NullSafeTrim()))
                { response.FailureReason = "Invalid UserName / Password"; return response; }
            }

            if  ( !rec.Active.HasValue || !rec.Active.Value ) { response.FailureReason = "User Account is not Active"; return response; }

            response.User = rec;
            return response;
        }

        public TaxDeedConnection Logon(TaxDeedConnection connection)
        {
            TraceLogging.LogInfo("DBUpdates - Begin");
            _dBChangesRepository.MakeDBChanges(DomainDBVersion.DomainEntitiesVersion());
            TraceLogging.LogInfo("DBUpdates - End");

            List<User> users = _userRepository.GetAll();
            string u;
            if (connection.UseWindowsAuthentication)
                u = OSVersionInfo.NetworkLogin().ToLower();
            else
                u = connection.UserName.ToLower();

            foreach (User user in users)
            {
                if ((user.UserName??"").ToLower() == u)
                {
                    if (!connection.UseWindowsAuthentication)
                    {
                        if (user.AgentId.GetValueOrDefault() == 0 )
                        {
                            if ( (user.PasswordHash ?? "").Trim() != connection.Password ) { continue; }
                        }
                        else
                        {
                            if (!PasswordHash.ValidatePassword(connection.Password.NullSafeTrim(), user.PasswordHash.NullSafeTrim()))
                                continue;
                        }

                    }

                    if (user.Active.GetValueOrDefault(false))
                    {
                        connection.LoginAttempResult = true;
                        connection.UserName = user.FullName;
                        connection.UserID = user.Id;
                        TaxDeedConnection.ReadOnlyUser = user.ReadOnly.GetValueOrDefault();

                        List<WorkStation> workstations = _workStationService.GetAll();
                        WorkStation w = WorkStation.GetCurrentUpdatedWorkStation(workstations);

                        w.ApplicationLoginID = user.Id;
                        w.ApplicationLoginUser = user.UserName;
                        w.ApplicationLoginFullName = user.FullName;
                        w.ApplicationVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                        w.LastLogon = _userRepository.GetCurrentDateTime();
                        w.LoggedOn = true;
                        if (w.FirstLogon == null)
                        {
                            w.FirstLogon = w.LastLogon;
                        }
                        if (w.LastLogoff == null)
                        {
                            w.LastLogoff = w.LastLogon;
                        }
                        _workStationService.Modify(w);

                        TraceLogging.LogInfo("Logged On: " + w.ApplicationLoginUser + " (" + w.ApplicationLoginID + ") PC=" + w.WorkstationName);

                        connection.MinWinVersion = _dBChangesRepository.GetstringWindowsVersion().NullSafeTrim();
                        return connection;
                    }
                }
            }

            connection.LoginAttempResult = false;
            return connection;
        }

        public void LogOff()
        {
            try
            {
                List<WorkStation> workstations = _workStationService.GetAll();
                WorkStation w = WorkStation.GetCurrentUpdatedWorkStation(workstations);
                if (w.Id == 0) { return; }
                w.LastLogoff = _userRepository.GetCurrentDateTime();
                w.LoggedOn = false;
                _workStationService.Modify(w);
            }
            catch (Exception) { };
        }
    }
}

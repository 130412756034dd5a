/*
 * Authenticates application users and records their session on the current workstation. Init must
 * run first, because it passes the logged-in user id to the user, workstation, database-change and
 * image services. It also routes report files raised by the database-change repository to the
 * image service for saving. Logon and GetUserByLoginAndPassword both read every user from the
 * repository and match the name without regard to case. Each then checks the password by one of
 * two rules chosen from the user's AgentId. Logon also applies pending database changes and marks
 * the workstation as logged on, which LogOff later reverses.
 */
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

        /// <summary>
        /// Must be called before any other member so each dependency knows the current user. Each
        /// call adds one more ReportFileSaved subscription, so two calls would make each report
        /// file reach SaveFile twice.
        /// </summary>
        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _userRepository.Init(loggedinUserId);
            _workStationService.Init(loggedinUserId);
            _dBChangesRepository.Init(loggedinUserId);
            _imageManagementService.Init(loggedinUserId, serviceEndPoint);

            this._dBChangesRepository.ReportFileSaved += new SaveReportFileEventHandler(SaveFile);
        }

        /// <summary>
        /// Handler for ReportFileSaved: forwards the share, file name and bytes to the image
        /// service, which received the service endpoint in Init.
        /// </summary>
        void SaveFile(string share, string file, byte[] ba)
        {
            _imageManagementService.SaveFile(share, file, ba);
        }

        /// <summary>
        /// Brings the database up to the version the domain entities report; Logon runs the same
        /// steps itself before checking credentials.
        /// </summary>
        public void PerformDBUpdates()
        {
            TraceLogging.LogInfo("DBUpdates - Begin");
            _dBChangesRepository.MakeDBChanges(DomainDBVersion.DomainEntitiesVersion());
            TraceLogging.LogInfo("DBUpdates - End");
        }

        /// <summary>
        /// Returns a GetUserAttempt holding either the matched User or a FailureReason, checked in
        /// this order: blank name, blank password, unknown name, wrong password, inactive account.
        /// An inactive account is therefore only reported when the credentials match.
        /// </summary>
        public GetUserAttempt GetUserByLoginAndPassword(string login, string passWord)
        {
            GetUserAttempt response = new GetUserAttempt();
            if ((login??"").Trim()=="") { response.FailureReason = "UserName cannot be blank"; return response; }
            if ((passWord ?? "").Trim() == "") { response.FailureReason = "Password cannot be blank"; return response; }

            // Names are compared trimmed and lower-cased on both sides, so login " Bob " matches
            // UserName "bob". Only the first match is used, unlike Logon, which tries every user
            // with that name.
            var rec = _userRepository.GetAll().Where(t => (t.UserName ?? "").Trim().ToLower() == login.ToLower().Trim())
                                              .FirstOrDefault();
  
            if ( rec == null || (rec.UserName??"").Trim().ToLower() != login.ToLower().Trim()) { response.FailureReason = "Invalid UserName/Password"; return response; }

            // A null or zero AgentId selects a direct text comparison of the trimmed stored
            // PasswordHash field with the trimmed password. Any other AgentId checks the password
            // through PasswordHash.ValidatePassword.
            if (rec.AgentId.GetValueOrDefault() == 0)
            {
                if ((rec.PasswordHash ?? "").Trim() != passWord.Trim()) { response.FailureReason = "Invalid UserName / Password"; return response; }
            }
            else
            {
                if (!PasswordHash.ValidatePassword(passWord.NullSafeTrim(), rec.PasswordHash.NullSafeTrim()))
                { response.FailureReason = "Invalid UserName / Password"; return response; }
            }

            // A null Active flag counts as inactive.
            if  ( !rec.Active.HasValue || !rec.Active.Value ) { response.FailureReason = "User Account is not Active"; return response; }

            response.User = rec;
            return response;
        }

        /// <summary>
        /// Applies pending database changes, then looks for an active user whose name and password
        /// match. On success it fills the connection with that user's full name and id and records
        /// the logon on this workstation. LoginAttempResult is false when no user qualifies.
        /// </summary>
        public TaxDeedConnection Logon(TaxDeedConnection connection)
        {
            TraceLogging.LogInfo("DBUpdates - Begin");
            _dBChangesRepository.MakeDBChanges(DomainDBVersion.DomainEntitiesVersion());
            TraceLogging.LogInfo("DBUpdates - End");

            List<User> users = _userRepository.GetAll();
            string loginName;
            // With Windows authentication the network login replaces the supplied name, and no
            // password is checked.
            if (connection.UseWindowsAuthentication)
                loginName = OSVersionInfo.NetworkLogin().ToLower();
            else
                loginName = connection.UserName.ToLower();

            foreach (User user in users)
            {
                if ((user.UserName??"").ToLower() == loginName)
                {
                    if (!connection.UseWindowsAuthentication)
                    {
                        if (user.AgentId.GetValueOrDefault() == 0 )
                        {
                            // A wrong password here, or an inactive account below, moves on to the
                            // next user rather than ending the search, so another account with the
                            // same name can still succeed.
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
                        // ReadOnlyUser is set on the TaxDeedConnection type rather than on this
                        // connection object.
                        TaxDeedConnection.ReadOnlyUser = user.ReadOnly.GetValueOrDefault();

                        List<WorkStation> workstations = _workStationService.GetAll();
                        WorkStation workStation = WorkStation.GetCurrentUpdatedWorkStation(workstations);

                        // The workstation record returned for this machine is updated in place and
                        // saved by Modify below.
                        workStation.ApplicationLoginID = user.Id;
                        workStation.ApplicationLoginUser = user.UserName;
                        workStation.ApplicationLoginFullName = user.FullName;
                        workStation.ApplicationVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                        workStation.LastLogon = _userRepository.GetCurrentDateTime();
                        workStation.LoggedOn = true;
                        // FirstLogon and LastLogoff are filled only when still null, both taking
                        // this logon time.
                        if (workStation.FirstLogon == null)
                        {
                            workStation.FirstLogon = workStation.LastLogon;
                        }
                        if (workStation.LastLogoff == null)
                        {
                            workStation.LastLogoff = workStation.LastLogon;
                        }
                        _workStationService.Modify(workStation);

                        TraceLogging.LogInfo("Logged On: " + workStation.ApplicationLoginUser + " (" + workStation.ApplicationLoginID + ") PC=" + workStation.WorkstationName);

                        // The minimum Windows version is read from the database, trimmed and
                        // returned with the connection.
                        connection.MinWinVersion = _dBChangesRepository.GetstringWindowsVersion().NullSafeTrim();
                        return connection;
                    }
                }
            }

            connection.LoginAttempResult = false;
            return connection;
        }

        /// <summary>
        /// Marks the current workstation as logged off at the repository's current time. A
        /// workstation with Id 0 is left unwritten, and any exception is swallowed, so LogOff never
        /// throws.
        /// </summary>
        public void LogOff()
        {
            try
            {
                List<WorkStation> workstations = _workStationService.GetAll();
                WorkStation workStation = WorkStation.GetCurrentUpdatedWorkStation(workstations);
                if (workStation.Id == 0) { return; }
                workStation.LastLogoff = _userRepository.GetCurrentDateTime();
                workStation.LoggedOn = false;
                _workStationService.Modify(workStation);
            }
            catch (Exception) { };
        }
    }
}

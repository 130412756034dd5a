/*
 * Holds a snapshot of one machine's OS, hardware, network identity and login details, matched to
 * stored records by computer name and domain. GetCurrentUpdatedWorkStation picks this machine's
 * record from a collection, or creates one, and UpdateInfo refills its machine fields from
 * OSVersionInfo. Every data property setter goes through OnPropertyChanged, which sets Dirty and
 * raises PropertyChanged, so refreshed or reflectively set values count as changes. Reflection
 * helpers read and write properties by name. Copy round-trips through WorkStationDTO, and the XML
 * methods serialize the object through Serializer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;

namespace TaxDeed.Domain.Entities
{
    public class WorkStation : System.ComponentModel.INotifyPropertyChanged, ICoreLib
    {
        #region Constructor
        /// <summary>
        /// Returns the first record whose WorkstationName and NetworkDomain match this machine,
        /// after refreshing it in place. If no record matches, it returns a new WorkStation filled
        /// the same way, with Id left at 0.
        /// </summary>
        public static WorkStation GetCurrentUpdatedWorkStation(IEnumerable<WorkStation> allWorkStations)
        {
            WorkStation ret = null;

            foreach (var x in allWorkStations)
            {
                // The comparison is trimmed and case-insensitive, so a stored name "PC1 " in
                // domain "corp" matches computer "pc1" in domain "CORP".
                if (x.WorkstationName.NullSafeTrim().ToLower() == OSVersionInfo.ComputerName().NullSafeTrim().ToLower() &&
                    x.NetworkDomain.NullSafeTrim().ToLower() == OSVersionInfo.DomainName().NullSafeTrim().ToLower())
                {
                    ret = x;


                    // UpdateInfo changes and returns the same object, so the matching entry inside
                    // allWorkStations is updated and marked Dirty as well.
                    ret = UpdateInfo(ret);
                    break;
                }
            }

            if (ret == null)
            {
                ret = new WorkStation();
                ret = UpdateInfo(ret);
            }

            return ret;
        }

        public string OSInfo
        {
            get
            {
                // Joins name, edition and service pack with single spaces. An empty service pack
                // leaves a trailing space, e.g. "Windows Pro ".
                return OSName + " " + OSEdition + " " + OSServicePack;
            }
        }

        public string Bit
        {
            get
            {
                // "Bit" is stripped and then added back, so a value of either "64" or "64Bit"
                // shows as "64Bit". For example, OSBits "64Bit" and ProcessorBits "32" give "OS:
                // 64Bit    CPU: 32Bit".
                return "OS: " + OSBits.Replace("Bit", "") + "Bit    CPU: " + ProcessorBits.Replace("Bit", "") + "Bit";
            }
        }

        public string MemoryInfo
        {
            get
            {
                // Example: TotalMemory "8 GB" and AvailableMemory "3 GB" give "8 GB    (3 GB
                // Free)".
                return TotalMemory + "    (" + AvailableMemory + " Free)";
            }
        }

        public string HardDriveInfo
        {
            get
            {
                return TotalHardDriveSpace + "    (" + AvailableHardDriveSpace + " Free)";
            }
        }

        public string DomainInfo
        {
            get
            {
                return WorkstationName + "   " + NetworkDomain + "\\" + NetworkLogin;
            }
        }



        /// <summary>
        /// Overwrites every machine-derived field on ws and leaves the login, audit, Id and logon
        /// fields as they were. Each assignment runs a setter, so ws ends up Dirty and raises one
        /// PropertyChanged per field.
        /// </summary>
        public static WorkStation UpdateInfo(WorkStation ws)
        {
            // Each value is passed through Left with a limit of 255. InstallPath uses 1000
            // instead.
            ws.OSName = OSVersionInfo.Name.Left(255);
            ws.OSEdition = OSVersionInfo.Edition.Left(255);
            ws.OSServicePack = OSVersionInfo.ServicePack.Left(255);
            ws.OSVersion = OSVersionInfo.VersionString.Left(255);
            ws.ProcessorBits = OSVersionInfo.ProcessorBits.ToString().Left(255);
            ws.OSBits = OSVersionInfo.OSBits.ToString().Left(255);
            ws.ProgramBits = OSVersionInfo.ProgramBits.ToString().Left(255);
            ws.ScreenResolution = OSVersionInfo.GetScreenSize().Left(255);
            ws.TotalMemory = OSVersionInfo.TotalMemory().Left(255);
            ws.AvailableMemory = OSVersionInfo.AvailMemory().Left(255);
            
            ws.TotalHardDriveSpace = OSVersionInfo.TotalDriveSpace().Left(255);
            ws.AvailableHardDriveSpace = OSVersionInfo.AvailableDriveSpace().Left(255);
            
            // Name and domain are refreshed here too, so a record found by
            // GetCurrentUpdatedWorkStation keeps matching, and a new record gains the values it
            // will later be matched on.
            ws.WorkstationName = OSVersionInfo.ComputerName().Left(255);
            ws.NetworkDomain = OSVersionInfo.DomainName().Left(255);
            ws.NetworkLogin = OSVersionInfo.NetworkLogin().Left(255);
            ws.ApplicationMemoryUsage = OSVersionInfo.ProgramMemoryUsage().Left(255);
            
            ws.InstallPath = OSVersionInfo.RunFromPath().Left(1000);
            ws.NETFrameWorkVersion = OSVersionInfo.GetNetFrameWorkVersion().Left(255);
            ws.CrystalViewerVersion = OSVersionInfo.CrystalVersion().Left(255);
            ws.CPU = OSVersionInfo.CPU().Left(255);
            ws.GraphicsCard = OSVersionInfo.GraphicsCard().Left(255);
            return ws;
        }

        #endregion


        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Holds the object built by Copy when UpdateDBCopy was last called. It is set only through
        /// that method or this setter.
        /// </summary>
        public WorkStation DBSynch { get; set; }
        public void UpdateDBCopy() {
            DBSynch = Copy();
        }
        
        #endregion

        #region Get/Set By Property
        /// <summary>
        /// Returns the property's value as text. An unknown name, an indexer, a null value or any
        /// exception each gives an empty string. For example, Id 42 gives "42", and a null LoggedOn
        /// gives "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // Type.GetProperty with only a name finds public properties and matches
                // case-sensitively, so "id" finds nothing.
                var progInfo = GetType().GetProperty(name);
                if (progInfo == null)
                {
                    return string.Empty;
                }
                // An indexed property cannot be read without index arguments, so it is turned away
                // before GetValue.
                ParameterInfo[] indineParams = progInfo.GetIndexParameters();
                if (indineParams != null && indineParams.Count() > 0)
                {
                    return string.Empty;
                }
                var val = progInfo.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Like GetPropByName, but the value is cast to DateTime and formatted as
        /// month/day/four-digit year with 24-hour time and milliseconds.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo progInfo = GetType().GetProperty(name);
                if (progInfo == null)
                {
                    return string.Empty;
                }
                ParameterInfo[] indineParams = progInfo.GetIndexParameters();
                if (indineParams != null && indineParams.Count() > 0)
                {
                    return string.Empty;
                }
                var val = progInfo.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                // A Nullable<DateTime> with a value boxes as a plain DateTime, so the cast works
                // for FirstLogon and similar properties. Any other type throws here, and the catch
                // turns that into an empty string.
                DateTime dt = (DateTime)val;
                // In a .NET custom format string, "/" and ":" become the current culture's date
                // and time separators.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Assigns value through the property's setter, so a successful set also marks the object
        /// Dirty and raises PropertyChanged. A property without a setter, such as OSInfo, or a
        /// value of the wrong type throws inside SetValue, and the catch swallows it with no sign
        /// to the caller.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo progInfo = GetType().GetProperty(name);
                if (progInfo == null)
                {
                    return;
                }
                ParameterInfo[] indineParams = progInfo.GetIndexParameters();
                if (indineParams != null && indineParams.Count() > 0)
                {
                    return;
                }
                progInfo.SetValue(this, value);
            }
            catch
            {
            }
        }
        #endregion

        #region Copy
        /// <summary>
        /// Builds the copy by converting to a WorkStationDTO and back, so the copy holds whatever
        /// that round trip carries.
        /// </summary>
        public WorkStation Copy()
        {
            var dto = WorkStationDTO.GetDTOFromDomainEntity(this);
            return WorkStationDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion 
        #region Private Properties
                /// <summary>
                /// Each data property below stores into its backing field, then calls
                /// OnPropertyChanged with its own name. Changing a property name therefore also
                /// means changing that string.
                /// </summary>
                [DataMember]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
                        [DataMember]
        public long? ApplicationLoginID
        {
            get { return _applicationLoginID; }
            set
            {
                _applicationLoginID = value;
                OnPropertyChanged("ApplicationLoginID");
            }
        }
                        [DataMember]
        public string ApplicationLoginUser
        {
            get { return _applicationLoginUser; }
            set
            {
                _applicationLoginUser = value;
                OnPropertyChanged("ApplicationLoginUser");
            }
        }
                        [DataMember]
        public string ApplicationLoginFullName
        {
            get { return _applicationLoginFullName; }
            set
            {
                _applicationLoginFullName = value;
                OnPropertyChanged("ApplicationLoginFullName");
            }
        }
                        [DataMember]
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set
            {
                _applicationVersion = value;
                OnPropertyChanged("ApplicationVersion");
            }
        }
                        [DataMember]
        public string WorkstationName
        {
            get { return _workstationName; }
            set
            {
                _workstationName = value;
                OnPropertyChanged("WorkstationName");
            }
        }
                        [DataMember]
        public string NetworkDomain
        {
            get { return _networkDomain; }
            set
            {
                _networkDomain = value;
                OnPropertyChanged("NetworkDomain");
            }
        }
                        [DataMember]
        public string NetworkLogin
        {
            get { return _networkLogin; }
            set
            {
                _networkLogin = value;
                OnPropertyChanged("NetworkLogin");
            }
        }
                        [DataMember]
        public string OSName
        {
            get { return _oSName; }
            set
            {
                _oSName = value;
                OnPropertyChanged("OSName");
            }
        }
                        [DataMember]
        public string OSEdition
        {
            get { return _oSEdition; }
            set
            {
                _oSEdition = value;
                OnPropertyChanged("OSEdition");
            }
        }
                        [DataMember]
        public string OSServicePack
        {
            get { return _oSServicePack; }
            set
            {
                _oSServicePack = value;
                OnPropertyChanged("OSServicePack");
            }
        }
                        [DataMember]
        public string OSVersion
        {
            get { return _oSVersion; }
            set
            {
                _oSVersion = value;
                OnPropertyChanged("OSVersion");
            }
        }
                        [DataMember]
        public string OSBits
        {
            get { return _oSBits; }
            set
            {
                _oSBits = value;
                OnPropertyChanged("OSBits");
            }
        }
                        [DataMember]
        public string ProcessorBits
        {
            get { return _processorBits; }
            set
            {
                _processorBits = value;
                OnPropertyChanged("ProcessorBits");
            }
        }
                        [DataMember]
        public string ProgramBits
        {
            get { return _programBits; }
            set
            {
                _programBits = value;
                OnPropertyChanged("ProgramBits");
            }
        }
                        [DataMember]
        public string NETFrameWorkVersion
        {
            get { return _nETFrameWorkVersion; }
            set
            {
                _nETFrameWorkVersion = value;
                OnPropertyChanged("NETFrameWorkVersion");
            }
        }
                        [DataMember]
        public string ScreenResolution
        {
            get { return _screenResolution; }
            set
            {
                _screenResolution = value;
                OnPropertyChanged("ScreenResolution");
            }
        }
                        [DataMember]
        public string AvailableMemory
        {
            get { return _availableMemory; }
            set
            {
                _availableMemory = value;
                OnPropertyChanged("AvailableMemory");
            }
        }
                        [DataMember]
        public string TotalMemory
        {
            get { return _totalMemory; }
            set
            {
                _totalMemory = value;
                OnPropertyChanged("TotalMemory");
            }
        }
                        [DataMember]
        public string InstallPath
        {
            get { return _installPath; }
            set
            {
                _installPath = value;
                OnPropertyChanged("InstallPath");
            }
        }
                        [DataMember]
        public string ApplicationMemoryUsage
        {
            get { return _applicationMemoryUsage; }
            set
            {
                _applicationMemoryUsage = value;
                OnPropertyChanged("ApplicationMemoryUsage");
            }
        }
                        [DataMember]
        public string TotalHardDriveSpace
        {
            get { return _totalHardDriveSpace; }
            set
            {
                _totalHardDriveSpace = value;
                OnPropertyChanged("TotalHardDriveSpace");
            }
        }
                        [DataMember]
        public string AvailableHardDriveSpace
        {
            get { return _availableHardDriveSpace; }
            set
            {
                _availableHardDriveSpace = value;
                OnPropertyChanged("AvailableHardDriveSpace");
            }
        }
                        [DataMember]
        public Nullable<DateTime> FirstLogon
        {
            get { return _firstLogon; }
            set
            {
                _firstLogon = value;
                OnPropertyChanged("FirstLogon");
            }
        }
                        [DataMember]
        public Nullable<DateTime> LastLogon
        {
            get { return _lastLogon; }
            set
            {
                _lastLogon = value;
                OnPropertyChanged("LastLogon");
            }
        }
                        [DataMember]
        public Nullable<DateTime> LastLogoff
        {
            get { return _lastLogoff; }
            set
            {
                _lastLogoff = value;
                OnPropertyChanged("LastLogoff");
            }
        }
                        [DataMember]
        public Nullable<bool> LoggedOn
        {
            get { return _loggedOn; }
            set
            {
                _loggedOn = value;
                OnPropertyChanged("LoggedOn");
            }
        }
                        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
                        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
                        [DataMember]
        public Nullable<long> ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
                        [DataMember]
        public Nullable<DateTime> ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
                        [DataMember]
        public string CrystalViewerVersion
        {
            get { return _crystalViewerVersion; }
            set
            {
                _crystalViewerVersion = value;
                OnPropertyChanged("CrystalViewerVersion");
            }
        }
                        [DataMember]
        public string CPU
        {
            get { return _cPU; }
            set
            {
                _cPU = value;
                OnPropertyChanged("CPU");
            }
        }
                        [DataMember]
        public string GraphicsCard
        {
            get { return _graphicsCard; }
            set
            {
                _graphicsCard = value;
                OnPropertyChanged("GraphicsCard");
            }
        }
        #endregion
        #region UIAttributes
        /// <summary>
        /// Backing fields for the data properties. Writing to them directly skips Dirty and
        /// PropertyChanged.
        /// </summary>
        private long _id;
        private Nullable<long> _applicationLoginID;
        private string _applicationLoginUser;
        private string _applicationLoginFullName;
        private string _applicationVersion;
        private string _workstationName;
        private string _networkDomain;
        private string _networkLogin;
        private string _oSName;
        private string _oSEdition;
        private string _oSServicePack;
        private string _oSVersion;
        private string _oSBits;
        private string _processorBits;
        private string _programBits;
        private string _nETFrameWorkVersion;
        private string _screenResolution;
        private string _availableMemory;
        private string _totalMemory;
        private string _installPath;
        private string _applicationMemoryUsage;
        private string _totalHardDriveSpace;
        private string _availableHardDriveSpace;
        private Nullable<DateTime> _firstLogon;
        private Nullable<DateTime> _lastLogon;
        private Nullable<DateTime> _lastLogoff;
        private Nullable<bool> _loggedOn;
        private long _createByUserId;
        private DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<DateTime> _modifyDate;
        private string _crystalViewerVersion;
        private string _cPU;
        private string _graphicsCard;
        #endregion
        #region Variables/Properties
        private bool _dirty;
        /// <summary>
        /// OnPropertyChanged sets this on every write to a tracked property, even when the value is
        /// unchanged. Nothing in this class clears it, so callers reset it through this setter.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
            }
        }
        /// <summary>
        /// Dirty is set before listeners are notified, so a PropertyChanged handler already sees
        /// the object as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            // With no subscribers the event field is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 
        /// <summary>
        /// Each new instance gets its own InstanceID.
        /// </summary>
        public WorkStation() { InstanceID = Guid.NewGuid(); }
        #region XML
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());

        }
        /// <summary>
        /// Writes to a temp file, then moves it to the target. Replaces the target if it already
        /// exists. After a successful move the temp path no longer exists, and the final Delete
        /// call does nothing.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlFile = ToXML();
            string tmp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmp, xmlFile);
            // File.Move throws if the destination exists, so any old target is deleted first.
            // File.Delete does not throw when the file is absent.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmp, file);
            System.IO.File.Delete(tmp);

        }
        /// <summary>
        /// Returns whatever Serializer.DeserializeResponse produces for the given XML text.
        /// </summary>
        public static WorkStation LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<WorkStation>(xml);
        }
        /// <summary>
        /// Reads the whole file, then deserializes it; a missing file throws from File.ReadAllText.
        /// </summary>
        public static WorkStation LoadXMLFromFile(string file)
        {
            string s = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<WorkStation>(s);
        }
        #endregion
        
    }
}

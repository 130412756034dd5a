/*
 * Holds one application log entry as a change-tracked entity. The static CreateNew overloads build
 * either an ERROR entry from an exception or an INFO entry from a message, stamping each with the
 * local time and the machine name. Every data property setter goes through OnPropertyChanged,
 * which marks the object Dirty and raises PropertyChanged. So objects built by the factories start
 * out dirty, while a bare constructor call does not. The ICoreLib members read and write
 * properties by name through reflection and keep a DBSynch snapshot made by round-tripping through
 * LogInfoDTO, and the XML members move the entry to and from text or files through the shared
 * Serializer.
 */
namespace TaxDeed.Domain.Entities
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;

    using TaxDeed.Domain.DTOs;
    using TaxDeed.Infrastructure.CrossCutting.Utilities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    /// <summary>
    /// INotifyPropertyChanged supplies change notification for binding; ICoreLib is met by the
    /// InstanceID, DBSynch and by-name accessor members further down.
    /// </summary>
    public class LogInfo : System.ComponentModel.INotifyPropertyChanged, ICoreLib
    {

        #region private members
        /// <summary>
        /// Key of the entry; no factory assigns it, so a freshly built entry keeps zero here until
        /// a caller sets it.
        /// </summary>
        private long _id;
        private DateTime? _logTime;
        private string _logCategory;
        private string _logMessage;
        private string _logType;
        private string _logStack;
        private string _logSource;
        /// <summary>
        /// Non-nullable, so entries from the two message-only factories keep 0 here, while their
        /// ModifyByUserId stays null.
        /// </summary>
        private long _createByUserId;
        /// <summary>
        /// No factory sets CreateDate, so it holds DateTime's default value until something assigns
        /// it.
        /// </summary>
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _workstationName;
        /// <summary>
        /// Optional links from the entry to a receipt, check request, case or document, where null
        /// means no link; LoginfoFilter carries the same four keys as plain longs.
        /// </summary>
        private long? _receiptId;
        private long? _checkRequestId;
        private long? _caseId;
        private long? _documentId;
        private string _logExtra1;
        private string _logExtra2;

        #endregion // privatemembers

        #region factory
        /// <summary>
        /// Builds an ERROR entry attributed to loggedInUserID, which goes into both the creating
        /// and the modifying user id, with LogTime taken from the local clock.
        /// </summary>
        public static LogInfo CreateNew(Exception ex, long loggedInUserID)
        {
            var temp = new LogInfo
            {
                LogTime = DateTime.Now,
                WorkstationName = OSVersionInfo.ComputerName(),
                CreateByUserId = loggedInUserID,
                ModifyByUserId = loggedInUserID,
                LogCategory = "ERROR"
            };

            // With a null exception the entry is still returned, but message, source, stack and
            // type all stay null instead of empty.
            if (ex != null)
            {
                // The message goes through the Left helper with a 5000 limit and the source and
                // type name with 255, while the stack trace is stored whole.
                temp.LogMessage = ex.Message.Left(5000);
                temp.LogSource = ex.Source.Left(255);
                temp.LogStack = ex.StackTrace;
                temp.LogType = ex.GetType().FullName.Left(255);
            }

            return temp;
        }

        /// <summary>
        /// Builds an INFO entry with no user: CreateByUserId stays 0 and ModifyByUserId stays null,
        /// and source, stack and type become empty strings rather than null.
        /// </summary>
        public static LogInfo CreateNew(string message)
        {
            var temp = new LogInfo
            {
                LogTime = DateTime.Now,
                WorkstationName = OSVersionInfo.ComputerName(),
                LogCategory = "INFO",
                LogMessage = message.Left(5000),
                LogSource = "",
                LogStack = "",
                LogType = ""
            };

            return temp;
        }

        /// <summary>
        /// Same as the one-argument overload, except that LogSource takes the given text as is,
        /// with no Left limit applied.
        /// </summary>
        public static LogInfo CreateNew(string message, string source)
        {
            var temp = new LogInfo
            {
                LogTime = DateTime.Now,
                WorkstationName = OSVersionInfo.ComputerName(),
                LogCategory = "INFO",
                LogMessage = message.Left(5000),
                LogSource = source,
                LogStack = "",
                LogType = ""
            };

            return temp;
        }
        #endregion // factory

        #region Events
        /// <summary>
        /// Raised from OnPropertyChanged after every data property assignment, with the property's
        /// name as the argument.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion // Events

        #region public members

        #region ICorelib implements

        /// <summary>
        /// Given a fresh Guid in the constructor, so two objects loaded for the same Id can still
        /// be told apart in memory.
        /// </summary>
        public System.Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public LogInfo DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a Copy of the current values; each call discards the earlier
        /// snapshot.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Returns a public property's ToString text by name. An unknown name, an indexed property,
        /// a null value or any exception thrown during the lookup yields an empty string. The name
        /// lookup is case-sensitive: with CaseId 42, "CaseId" gives "42" but "caseid" gives "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var PropertyInfo = GetType().GetProperty(name);
                if (null == PropertyInfo)
                {
                    return string.Empty;
                }
                // An indexed property needs arguments that GetValue is not given here, so it is
                // rejected before the read.
                var Indexers = PropertyInfo.GetIndexParameters();
                if (null != Indexers && Indexers.Count() > 0)
                {
                    return string.Empty;
                }
                var v = PropertyInfo.GetValue(this, null);
                if (null == v)
                {
                    return string.Empty;
                }
                return v.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Date variant of GetPropByName that formats the value as month/day/year with 24-hour time
        /// and milliseconds, returning an empty string on the same failures.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var PropertyInfo = GetType().GetProperty(name);
                if (null == PropertyInfo)
                {
                    return string.Empty;
                }
                var Indexers = PropertyInfo.GetIndexParameters();
                if (null != Indexers && Indexers.Count() > 0)
                {
                    return string.Empty;
                }
                var v = PropertyInfo.GetValue(this, null);
                if (null == v)
                {
                    return string.Empty;
                }

                // A filled DateTime? unboxes to DateTime here. A property of any other type throws
                // InvalidCastException, which the catch turns into an empty string, so asking for
                // "LogMessage" returns "".
                DateTime theDate = (DateTime)v;

                return theDate.ToString("MM/dd/yyyy HH:mm:ss.fff");
                

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Assigns a public property by name through its setter, so a successful set marks the
        /// entry Dirty and raises PropertyChanged. Unknown names and indexers return without
        /// effect. A value of the wrong type makes SetValue throw, and the empty catch swallows
        /// that, leaving the property unchanged with no signal to the caller.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var PropertyInfo = GetType().GetProperty(name);
                if (null == PropertyInfo)
                {
                    return;
                }
                var Indexers = PropertyInfo.GetIndexParameters();
                if (null != Indexers && Indexers.Count() > 0)
                {
                    return;
                }
                PropertyInfo.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Return a copy of this object by round-tripping it through its DTO.
        /// </summary>
        public LogInfo Copy()
        {
            LogInfoDTO dto = LogInfoDTO.GetDTOFromDomainEntity(this);
            return LogInfoDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion // ICoreLib implements

        /// <summary>
        /// Constructor, ensure we always have a unique instanceid
        /// </summary>
        public LogInfo()
        {
            // InstanceID is an auto-property, so this assignment does not mark a new object Dirty.
            this.InstanceID = Guid.NewGuid();
        }

        #region DTO members

        #region Id
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        [DataMember]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Every data setter stores the value and then notifies, even when the value is
                // unchanged, so any assignment at all sets Dirty.
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }
        #endregion // Id

        #region LogTime
        /// <summary>
        /// Gets or sets the LogTime.
        /// </summary>
        [DataMember]
        public DateTime? LogTime
        {
            get
            {
                return _logTime;
            }
            set
            {
                // Each factory fills LogTime from DateTime.Now, which is local time rather than
                // UTC.
                _logTime = value;
                this.OnPropertyChanged("LogTime");
            }
        }
        #endregion // LogTime

        #region LogCategory
        /// <summary>
        /// Gets or sets the LogCategory.
        /// </summary>
        [DataMember]
        public string LogCategory
        {
            get
            {
                return _logCategory;
            }
            set
            {
                _logCategory = value;
                this.OnPropertyChanged("LogCategory");
            }
        }
        #endregion // LogCategory

        #region LogMessage
        /// <summary>
        /// Gets or sets the LogMessage.
        /// </summary>
        [DataMember]
        public string LogMessage
        {
            get
            {
                return _logMessage;
            }
            set
            {
                _logMessage = value;
                this.OnPropertyChanged("LogMessage");
            }
        }
        #endregion // LogMessage

        #region LogType
        /// <summary>
        /// Gets or sets the LogType.
        /// </summary>
        [DataMember]
        public string LogType
        {
            get
            {
                return _logType;
            }
            set
            {
                _logType = value;
                this.OnPropertyChanged("LogType");
            }
        }
        #endregion // LogType

        #region LogStack
        /// <summary>
        /// Gets or sets the LogStack.
        /// </summary>
        [DataMember]
        public string LogStack
        {
            get
            {
                return _logStack;
            }
            set
            {
                _logStack = value;
                this.OnPropertyChanged("LogStack");
            }
        }
        #endregion // LogStack

        #region LogSource
        /// <summary>
        /// Gets or sets the LogSource.
        /// </summary>
        [DataMember]
        public string LogSource
        {
            get
            {
                return _logSource;
            }
            set
            {
                _logSource = value;
                this.OnPropertyChanged("LogSource");
            }
        }
        #endregion // LogSource

        #region CreateByUserId
        /// <summary>
        /// Gets or sets the CreateByUserId.
        /// </summary>
        [DataMember]
        public long CreateByUserId
        {
            get
            {
                return _createByUserId;
            }
            set
            {
                _createByUserId = value;
                this.OnPropertyChanged("CreateByUserId");
            }
        }
        #endregion // CreateByUserId

        #region CreateDate
        /// <summary>
        /// Gets or sets the CreateDate.
        /// </summary>
        [DataMember]
        public DateTime CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }
        #endregion // CreateDate

        #region ModifyByUserId
        /// <summary>
        /// Gets or sets the ModifyByUserId.
        /// </summary>
        [DataMember]
        public long? ModifyByUserId
        {
            get
            {
                return _modifyByUserId;
            }
            set
            {
                _modifyByUserId = value;
                this.OnPropertyChanged("ModifyByUserId");
            }
        }
        #endregion // ModifyByUserId

        #region ModifyDate
        /// <summary>
        /// Gets or sets the ModifyDate.
        /// </summary>
        [DataMember]
        public DateTime? ModifyDate
        {
            get
            {
                return _modifyDate;
            }
            set
            {
                _modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }
        #endregion // ModifyDate

        #region WorkstationName
        /// <summary>
        /// Gets or sets the WorkstationName.
        /// </summary>
        [DataMember]
        public string WorkstationName
        {
            get
            {
                return _workstationName;
            }
            set
            {
                _workstationName = value;
                this.OnPropertyChanged("WorkstationName");
            }
        }
        #endregion // WorkstationName

        #region ReceiptId
        /// <summary>
        /// Gets or sets the ReceiptId.
        /// </summary>
        [DataMember]
        public long? ReceiptId
        {
            get
            {
                return _receiptId;
            }
            set
            {
                _receiptId = value;
                this.OnPropertyChanged("ReceiptId");
            }
        }
        #endregion // ReceiptId

        #region CheckRequestId
        /// <summary>
        /// Gets or sets the CheckRequestId.
        /// </summary>
        [DataMember]
        public long? CheckRequestId
        {
            get
            {
                return _checkRequestId;
            }
            set
            {
                _checkRequestId = value;
                this.OnPropertyChanged("CheckRequestId");
            }
        }
        #endregion // CheckRequestId

        #region CaseId
        /// <summary>
        /// Gets or sets the CaseId.
        /// </summary>
        [DataMember]
        public long? CaseId
        {
            get
            {
                return _caseId;
            }
            set
            {
                _caseId = value;
                this.OnPropertyChanged("CaseId");
            }
        }
        #endregion // CaseId

        #region DocumentId
        /// <summary>
        /// Gets or sets the DocumentId.
        /// </summary>
        [DataMember]
        public long? DocumentId
        {
            get
            {
                return _documentId;
            }
            set
            {
                _documentId = value;
                this.OnPropertyChanged("DocumentId");
            }
        }
        #endregion // DocumentId

        #region LogExtra1
        /// <summary>
        /// Gets or sets the LogExtra1.
        /// </summary>
        [DataMember]
        public string LogExtra1
        {
            get
            {
                return _logExtra1;
            }
            set
            {
                _logExtra1 = value;
                this.OnPropertyChanged("LogExtra1");
            }
        }
        #endregion // LogExtra1

        #region LogExtra2
        /// <summary>
        /// Gets or sets the LogExtra2.
        /// </summary>
        [DataMember]
        public string LogExtra2
        {
            get
            {
                return _logExtra2;
            }
            set
            {
                _logExtra2 = value;
                this.OnPropertyChanged("LogExtra2");
            }
        }
        #endregion // LogExtra2

        #endregion // DTO members

        #region AutoSave Dirty Flag
        private bool _dirty;
        /// <summary>
        /// Set to true by every data property change and never cleared inside this class. Its own
        /// setter raises no event, so clearing it is not reported as a change.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        #endregion // AutoSave Dirty Flag

        #region private handlers
        /// <summary>
        /// Dirty is set before the event fires, so handlers already see the flag on. When nobody is
        /// subscribed, only the flag changes.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns this DTOs values as an XML
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            // LoadXML and LoadXMLFromFile read back the text produced here, using the same
            // Serializer.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Saves this DTOs values as an XML in the file provided
        /// File is first saved to a temp file.
        /// </summary>
        /// <param name="file">The file to save to</param>
        public void SaveToXML(string file)
        {
            // The XML is built first, so a serialization failure throws before any file is
            // touched.
            string xml = this.ToXML();
            // GetTempFileName creates an empty file in the temp folder and returns its path; the
            // XML is written there before the target is replaced.
            string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // File.Move throws when the destination exists, so any old file is removed first.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            // Between the delete above and this move, no file exists at the target path.
            File.Move(temp, file);
            // The temp path has already been moved away at this point; File.Delete does not throw
            // when the file is missing.
            File.Delete(temp);
        }

        /// <summary>
        /// Loads an instance of this DTO from an XML passed to it
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static LogInfo LoadXML(string xml)
        {
            // Builds a LogInfo from XML text in the form ToXML writes.
            return Serializer.DeserializeResponse<LogInfo>(xml);
        }

        /// <summary>
        /// Loads an instance of this DTO from XML stored in the file provided
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static LogInfo LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory before deserializing; a missing file makes
            // File.ReadAllText throw.
            return Serializer.DeserializeResponse<LogInfo>(File.ReadAllText(file));
        }
        #endregion
        #endregion // public members
    }
}

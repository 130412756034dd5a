/*
 * Holds the stored fields of a check request queue entry, each behind a property whose setter
 * saves the value, sets Dirty and raises PropertyChanged. Because every change goes through
 * OnPropertyChanged, any assignment, including ones made by the approval methods in the extensions
 * file, leaves the entry marked dirty. Copy builds a separate entity by converting to
 * CheckRequestQueueDTO and back, and UpdateDBCopy keeps such a copy in DBSynch. GetPropByName,
 * GetDatePropByName and SetPropByName reach properties by name through reflection and return an
 * empty string or do nothing on failure. ToXML, SaveToXML, LoadXML and LoadXMLFromFile move an
 * entity to and from XML through Serializer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public partial class CheckRequestQueue : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Raised by every persisted property setter and by the status helpers in the extensions
        /// file.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged; // : INotifyPropertyChanged

        // INotifyPropertyChanged Implementation 
        // triggers the dirty flag...
        private long _id;

        private long? _checkRequestId;

        /// <summary>
        /// A non-null value is what makes IsVoid true. ProcessVoid and ProcessUnVoid set and clear
        /// it together with _voidByUserId.
        /// </summary>
        private DateTime? _voidDate;

        private long? _voidByUserId;

        private string _checkName;

        private string _address1;

        private string _address2;

        private string _city;

        private string _state;

        private string _zip;

        private string _phoneNumber;

        private string _checkNumber;

        private decimal? _amount;

        /// <summary>
        /// IsExported only checks whether this has a value.
        /// </summary>
        private DateTime? _exportDate;

        private long? _exportByUserId;

        /// <summary>
        /// IsCombined is true only for a value above 0, so null and 0 both mean not combined.
        /// </summary>
        private long? _combineToId;

        /// <summary>
        /// Null and false are both read as not approved through GetValueOrDefault. CreateNew stores
        /// false explicitly.
        /// </summary>
        private bool? _approved;

        /// <summary>
        /// Not nullable, so until UpdateFields or a loader sets it, this holds DateTime.MinValue
        /// and ApprovalDays counts from year 1.
        /// </summary>
        private DateTime _createDate;

        /// <summary>
        /// UpdateFields sets this to 0 on every call.
        /// </summary>
        private long _createByUserId;

        private DateTime? _modifyDate;

        private long? _modifyByUserId;

        private long? _checkRequestTypeId;

        private DateTime? _postDate;

        private long? _checkRequestNumber;

        /// <summary>
        /// IsDenied ignores this flag and reads the latest approval row instead. ProcessApprove and
        /// ProcessDeny set it so that it matches that row.
        /// </summary>
        private bool? _denied;

        /// <summary>
        /// UpdateFields fills this with a comma-separated list cut to 900 characters.
        /// </summary>
        private string _caseNumber;

        private string _checkNameLine2;

        private string _checkNameLine3;

        private string _checkNameLine4;

        private string _checkNameCareOf;

        DateTime? _checkIssueDate;

        /// <summary>
        /// A date after today makes IsApprovedAndValid false unless _byPassValidDate is true.
        /// </summary>
        DateTime? _validDate;
        bool? _byPassValidDate;

        string _taxCertificateNumber;
        string _location;

        private string _note;

        /// <summary>
        /// Set by ProcessApprove once no eligible level remains, and cleared by ProcessDeny.
        /// </summary>
        DateTime? _approvedDate = null;

        DateTime? _deniedDate = null;

        /// <summary>
        /// A new Guid is assigned in the constructor, so each constructed object gets its own
        /// value.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Filled by UpdateDBCopy. Nothing in this class reads it.
        /// </summary>
        public CheckRequestQueue DBSynch { get; set; }

        /// <summary>
        /// Keeps a detached copy of the current state, made through the DTO round trip, for later
        /// comparison with the stored values.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Reflection lookup by property name for generic display. An unknown name, an indexer or
        /// any exception gives an empty string, never an error.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // GetProperty(string) matches public properties by exact, case-sensitive name. An
                // ambiguous match throws, and the catch below returns an empty string.
                var prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                var ind = prop.GetIndexParameters();
                // Indexed properties are skipped because GetValue with no index arguments would
                // throw for them.
                if (ind != null && ind.Count() > 0) return String.Empty;

                var value = prop.GetValue(this, null);
                if (value == null) return string.Empty;
                // ToString uses the current culture's default format, unlike GetDatePropByName,
                // which uses a fixed layout. For example, an Amount of 12.5 is shown as "12.5"
                // with no currency symbol.
                return value.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// The value must box to a DateTime. Other types throw, and the exception is caught, so
        /// they return an empty string. A null date also returns an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                var ind = prop.GetIndexParameters();
                if (ind != null && ind.Count() > 0) return String.Empty;

                var dt = prop.GetValue(this, null);
                if (dt == null) return string.Empty;
                // A DateTime? that has a value boxes as a plain DateTime, so this cast works for
                // nullable and non-nullable date properties alike.
                var date = (DateTime)dt;
                // Fixed invariant layout with milliseconds, for example "03/07/2024 14:05:09.120".
                return date.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Failures such as an unknown name or a type mismatch are silently ignored, so the caller
        /// gets no sign that nothing was set.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                // Same lookup rules as GetPropByName: exact, case-sensitive name, and public
                // properties only.
                var prop = this.GetType().GetProperty(name);
                if (prop == null) return;
                var ind = prop.GetIndexParameters();
                if (ind != null && ind.Count() > 0) return;

                // The value must fit the property type. For example, passing the string "12.50"
                // for Amount throws, and the exception is swallowed. A successful set on a stored
                // property also marks Dirty and raises PropertyChanged.
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        #region new Copy Functionality

        /// <summary>
        /// Copying goes through the DTO, so only members the DTO maps are carried over. InstanceID,
        /// Dirty and StatusString may not survive the copy.
        /// </summary>
        public CheckRequestQueue Copy()
        {
            // Both steps are static helpers on CheckRequestQueueDTO. UpdateDBCopy and
            // CopyWithoutIDs both take their copies from this path.
            var dto = DTOs.CheckRequestQueueDTO.GetDTOFromDomainEntity(this);
            return DTOs.CheckRequestQueueDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The approvals collection is created here so the approval methods can add rows to a new
        /// entry without a null check.
        /// </summary>
        public CheckRequestQueue()
        {
            // Only the Guid and the collection are assigned here, and neither goes through
            // OnPropertyChanged, so a newly constructed entry starts with Dirty false.
            InstanceID = Guid.NewGuid();
            // Being an ObservableCollection, it raises collection change notices of its own when
            // ProcessApprove or ProcessDeny add a row.
            this.CheckRequestQueueApprovals = new ObservableCollection<CheckRequestQueueApproval>();
        }
        #endregion
        #region Properties
        [DataMember()]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The setter does not compare old and new values, so assigning the same value
                // again still sets Dirty and raises the event. The other stored properties below
                // follow the same pattern.
                OnPropertyChanged("Id");
            }
        }

        [DataMember()]
        public long? CheckRequestId
        {
            get { return _checkRequestId; }
            set
            {
                _checkRequestId = value;
                OnPropertyChanged("CheckRequestId");
            }
        }

        [DataMember()]
        public DateTime? VoidDate
        {
            get { return _voidDate; }
            set
            {
                _voidDate = value;
                // Assigning any date here turns Status into VOID, whatever Approved holds.
                OnPropertyChanged("VoidDate");
            }
        }

        [DataMember()]
        public long? VoidByUserId
        {
            get { return _voidByUserId; }
            set
            {
                _voidByUserId = value;
                OnPropertyChanged("VoidByUserId");
            }
        }

        [DataMember()]
        public string CheckName
        {
            get { return _checkName; }
            set
            {
                _checkName = value;
                OnPropertyChanged("CheckName");
            }
        }

        [DataMember()]
        public string Address1
        {
            get { return _address1; }
            set
            {
                _address1 = value;
                OnPropertyChanged("Address1");
            }
        }

        [DataMember()]
        public string Address2
        {
            get { return _address2; }
            set
            {
                _address2 = value;
                OnPropertyChanged("Address2");
            }
        }

        [DataMember()]
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        [DataMember()]
        public string State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        [DataMember()]
        public string Zip
        {
            get { return _zip; }
            set
            {
                _zip = value;
                OnPropertyChanged("Zip");
            }
        }

        [DataMember()]
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        [DataMember()]
        public string CheckNumber
        {
            get { return _checkNumber; }
            set
            {
                _checkNumber = value;
                OnPropertyChanged("CheckNumber");
            }
        }

        [DataMember()]
        public decimal? Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                // NextApprovalLevel compares this value against each level's MaxAmount, so
                // changing it can change which level is next.
                OnPropertyChanged("Amount");
            }
        }

        [DataMember()]
        public DateTime? ExportDate
        {
            get { return _exportDate; }
            set
            {
                _exportDate = value;
                OnPropertyChanged("ExportDate");
            }
        }

        [DataMember()]
        public long? ExportByUserId
        {
            get { return _exportByUserId; }
            set
            {
                _exportByUserId = value;
                OnPropertyChanged("ExportByUserId");
            }
        }

        [DataMember()]
        public long? CombineToId
        {
            get { return _combineToId; }
            set
            {
                _combineToId = value;
                OnPropertyChanged("CombineToId");
            }
        }

        [DataMember()]
        public bool? Approved
        {
            get { return _approved; }
            set
            {
                _approved = value;
                // ProcessApprove sets this to true only after the last eligible level is accepted,
                // and ProcessDeny sets it back to false.
                OnPropertyChanged("Approved");
            }
        }

        [DataMember()]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                // ApprovalDays uses only the date part of this value. UpdateFields resets it to
                // now.
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [DataMember()]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }

        [DataMember()]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        [DataMember()]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }

        [DataMember()]
        public long? CheckRequestTypeId
        {
            get { return _checkRequestTypeId; }
            set
            {
                _checkRequestTypeId = value;
                OnPropertyChanged("CheckRequestTypeId");
            }
        }

        [DataMember()]
        public DateTime? PostDate
        {
            get { return _postDate; }
            set
            {
                _postDate = value;
                OnPropertyChanged("PostDate");
            }
        }

        [DataMember()]
        public long? CheckRequestNumber
        {
            get { return _checkRequestNumber; }
            set
            {
                _checkRequestNumber = value;
                OnPropertyChanged("CheckRequestNumber");
            }
        }

        [DataMember()]
        public bool? Denied
        {
            get { return _denied; }
            set
            {
                _denied = value;
                // Written by ProcessApprove and ProcessDeny for storage. Status and IsDenied do
                // not read it.
                OnPropertyChanged("Denied");
            }
        }

        [DataMember()]
        public string CaseNumber
        {
            get { return _caseNumber; }
            set
            {
                _caseNumber = value;
                OnPropertyChanged("CaseNumber");
            }
        }

        [DataMember()]
        public string CheckNameLine2
        {
            get { return _checkNameLine2; }
            set
            {
                _checkNameLine2 = value;
                OnPropertyChanged("CheckNameLine2");
            }
        }

        [DataMember()]
        public string CheckNameLine3
        {
            get { return _checkNameLine3; }
            set
            {
                _checkNameLine3 = value;
                OnPropertyChanged("CheckNameLine3");
            }
        }

        [DataMember()]
        public string CheckNameLine4
        {
            get { return _checkNameLine4; }
            set
            {
                _checkNameLine4 = value;
                OnPropertyChanged("CheckNameLine4");
            }
        }

        [DataMember()]
        public string CheckNameCareOf
        {
            get { return _checkNameCareOf; }
            set
            {
                _checkNameCareOf = value;
                OnPropertyChanged("CheckNameCareOf");
            }
        }

        [DataMember()]
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChanged("Note");
            }
        }

        [DataMember()]
        public DateTime? CheckIssueDate
        {
            get { return _checkIssueDate; }
            set
            {
                _checkIssueDate = value;
                OnPropertyChanged("CheckIssueDate");
            }
        }

        [DataMember()]
        public DateTime? ValidDate
        {
            get { return _validDate; }
            set
            {
                _validDate = value;
                // StatusStringWithApprovals shows a waiting message while this date is after today
                // and no bypass is set.
                OnPropertyChanged("ValidDate");
            }
        }

        [DataMember()]
        public bool? ByPassValidDate
        {
            get { return _byPassValidDate; }
            set
            {
                _byPassValidDate = value;
                OnPropertyChanged("ByPassValidDate");
            }
        }

        [DataMember()]
        public string TaxCertificateNumber
        {
            get { return _taxCertificateNumber; }
            set
            {
                _taxCertificateNumber = value;
                OnPropertyChanged("TaxCertificateNumber");
            }
        }

        [DataMember()]
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }

        [DataMember()]
        public DateTime? ApprovedDate
        {
            get { return _approvedDate; }
            set
            {
                _approvedDate = value;
                OnPropertyChanged("ApprovedDate");
            }
        }

        [DataMember()]
        public DateTime? DeniedDate
        {
            get { return _deniedDate; }
            set
            {
                _deniedDate = value;
                OnPropertyChanged("DeniedDate");
            }
        }


        /// <summary>
        /// Reached through the static ApprovalLevels list, which is shared by all instances rather
        /// than tied to this navigation value.
        /// </summary>
        public virtual CheckRequest CheckRequest { get; set; }
        /// <summary>
        /// This is a plain auto-property, so it raises no change notice itself. ProcessApprove and
        /// ProcessDeny raise "CheckRequestQueueApprovals" by name after they change the rows.
        /// </summary>
        public virtual ICollection<CheckRequestQueueApproval> CheckRequestQueueApprovals { get; set; }
        /// <summary>
        /// No code in this class sets it back to false, so clearing it is up to the caller.
        /// </summary>
        bool _dirty = false;

        public bool Dirty
        {
            get { return _dirty; }
            // Setting Dirty directly raises no PropertyChanged event.
            set { _dirty = value; }
        }

        /// <summary>
        /// Any setter marks the entity dirty, including setters run while loading or copying. The
        /// flag is never cleared here.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;

            if (PropertyChanged != null)
            {

                // Handlers run synchronously inside the setter, before the setter returns.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion

        #region Serialization / Deserialization
        public string ToXML()
        {
            // The runtime type of the object is passed to the serializer along with the object.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            // The XML is built before any file is touched, so a serialization failure leaves the
            // target file as it was.
            var outxml = this.ToXML();

            // The XML is written to a temp file first and then copied into place, replacing any
            // existing target file.
            string tempPath = Path.GetTempFileName();
            try
            {
                // GetTempFileName has already created an empty file, and WriteAllText overwrites
                // it.
                File.WriteAllText(tempPath, outxml);

                // The third argument allows an existing target file to be overwritten.
                File.Copy(tempPath, file, true);
            }
            finally
            {
                // The temp file is always removed, whether or not the copy succeeded.
                File.Delete(tempPath);
            }

        }

        public static CheckRequestQueue LoadXML(string xml)
        {
            // Any parse errors raised by the serializer reach the caller, unlike the reflection
            // helpers above, which swallow their errors.
            return Serializer.DeserializeResponse<CheckRequestQueue>(xml);
        }

        public static CheckRequestQueue LoadXMLFromFile(string file)
        {
            // ReadAllText detects the encoding from a byte order mark and falls back to UTF-8. A
            // missing file throws here.
            var xml = File.ReadAllText(file);
            return LoadXML(xml);
        }
        #endregion

        public override string ToString()
        {
            // Currency formatting uses the current culture. A missing amount is shown as zero.
            return this.CheckName + " - " + this.Amount.GetValueOrDefault().ToString("c");
        }
    }
}

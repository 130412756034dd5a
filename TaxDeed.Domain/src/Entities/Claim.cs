/*
 * Holds one claim record with change tracking: every data property setter stores its value, sets
 * Dirty and raises PropertyChanged through OnPropertyChanged. Copy produces a separate Claim by
 * round-tripping through ClaimDTO, and UpdateDBCopy keeps that result in DBSynch as a snapshot of
 * the record. GetPropByName, GetDatePropByName and SetPropByName reach properties by name through
 * reflection and swallow every exception, so failures show up only as an empty string or an
 * unchanged value. ToXML and the load methods go through the shared Serializer, and SaveToXML
 * writes through a temporary file.
 */
namespace TaxDeed.Domain.Entities {
    using System;
    using System.ComponentModel;
    using System.IO;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using TaxDeed.Domain.DTOs;
    using System.Runtime.Serialization;
    using System.Linq;
    using System.Reflection;
    
    public class Claim : INotifyPropertyChanged, ICoreLib {
        private long _id;
        private long? _caseId;
        private DateTime? _receivedDate;
        private string _description;
        private decimal? _amount;
        private long? _partyId;
        private long? _claimStatusId;
        private DateTime? _decisionDate;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _decisionReason;
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigned a new Guid in the constructor, so two instances with the same Id still differ
        /// here.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Claim DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with the result of Copy; DontResetDBSynch is not checked here.
        /// </summary>
        public void UpdateDBCopy() {
            this.DBSynch = this.Copy();
        }
        /// <summary>
        /// Looks up a public property by its exact, case-sensitive name and returns the value's
        /// ToString, which for numbers follows the current culture; an unknown name, an indexer, a
        /// null value or any exception gives an empty string, so "Amount" holding 12.50 gives
        /// "12.50" under a period-decimal culture while "amount" gives an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return string.Empty;
                // Indexed properties need index arguments, so they are rejected rather than read.
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return string.Empty;
                var value = pi.GetValue(this, null);
                if (value == null)
                    return string.Empty;
                return value.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Works like GetPropByName but formats the value as month/day/year with a 24-hour time and
        /// milliseconds; a null date gives an empty string, and a property that does not hold a
        /// DateTime fails the cast below, which is caught and also gives an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return string.Empty;
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return string.Empty;
                var value = pi.GetValue(this, null);
                if (value == null)
                    return string.Empty;
                // A boxed DateTime? that has a value unboxes as a plain DateTime, so this cast
                // serves both DateTime and DateTime? properties.
                var dateValue = (DateTime)value;
                return dateValue.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Assigns through the property's setter, so a successful call marks Dirty and raises
        /// PropertyChanged; reflection does not convert types, so passing an int for the long Id
        /// throws inside SetValue and the value silently stays unchanged, as it does for an unknown
        /// name or a read-only property.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return;
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return;
                pi.SetValue(this, value);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns a copy of the object.
        /// </summary>
        /// <returns></returns>
        public Claim Copy() {
            // Both directions go through ClaimDTO, so the result holds only what the DTO carries.
            ClaimDTO dto = ClaimDTO.GetDTOFromDomainEntity(this);
            return ClaimDTO.GetDomainEntityFromDTO(dto);
        }
        /// <summary>
        /// constructor to building a child table object
        /// </summary>
        public Claim() {
            /// Initialize 
            this.InstanceID = Guid.NewGuid();
        }
        /// <summary>
        /// Each data property below follows one pattern: the setter assigns the field and then
        /// calls OnPropertyChanged with the property's own name, even when the new value equals the
        /// old one.
        /// </summary>
        [DataMember]
        public long Id {
            get {
                return this._id;
            }
            set {
                this._id = value;
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public long? CaseId {
            get {
                return this._caseId;
            }
            set {
                this._caseId = value;
                OnPropertyChanged("CaseId");
            }
        }
        [DataMember]
        public DateTime? ReceivedDate {
            get {
                return this._receivedDate;
            }
            set {
                this._receivedDate = value;
                OnPropertyChanged("ReceivedDate");
            }
        }
        [DataMember]
        public string Description {
            get {
                return this._description;
            }
            set {
                this._description = value;
                OnPropertyChanged("Description");
            }
        }
        [DataMember]
        public decimal? Amount {
            get {
                return this._amount;
            }
            set {
                this._amount = value;
                OnPropertyChanged("Amount");
            }
        }
        [DataMember]
        public long? PartyId {
            get {
                return this._partyId;
            }
            set {
                this._partyId = value;
                OnPropertyChanged("PartyId");
            }
        }
        [DataMember]
        public long? ClaimStatusId {
            get {
                return this._claimStatusId;
            }
            set {
                this._claimStatusId = value;
                OnPropertyChanged("ClaimStatusId");
            }
        }
        [DataMember]
        public DateTime? DecisionDate {
            get {
                return this._decisionDate;
            }
            set {
                this._decisionDate = value;
                OnPropertyChanged("DecisionDate");
            }
        }
        [DataMember]
        public long CreateByUserId {
            get {
                return this._createByUserId;
            }
            set {
                this._createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
        [DataMember]
        public DateTime CreateDate {
            get {
                return this._createDate;
            }
            set {
                this._createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        [DataMember]
        public long? ModifyByUserId {
            get {
                return this._modifyByUserId;
            }
            set {
                this._modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        [DataMember]
        public DateTime? ModifyDate {
            get {
                return this._modifyDate;
            }
            set {
                this._modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        [DataMember]
        public string DecisionReason {
            get {
                return this._decisionReason;
            }
            set {
                this._decisionReason = value;
                OnPropertyChanged("DecisionReason");
            }
        }
        /// <summary>
        /// navigation property
        /// </summary>
        public virtual Case Case { get; set; }
        /// <summary>
        /// Set to true by OnPropertyChanged on any data property write and cleared only by a caller
        /// assigning false; assigning it directly raises no event.
        /// </summary>
        public bool Dirty {
            get {
                return this._dirty;
            }
            set {
                this._dirty = value;
            }
        }
        /// <summary>
        /// Dirty is set before handlers run, so a handler already sees the object as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            this.Dirty = true;
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Returns a serialized XML string for this object
        /// </summary>
        /// <returns>XML Representation of this object</returns>
        public string ToXML() {
            // Passes the runtime type, so a derived instance is serialized as its own type.
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Serializes the object and saves the XML to a file
        /// </summary>
        /// <param name="file">The XML file to save to</param>
        public void SaveToXML(string file) {
            string result = this.ToXML();
            // Path.GetTempFileName creates an empty file on disk, which the write then fills.
            string tempFile = Path.GetTempFileName();
            try {
                File.WriteAllText(tempFile, result);
                // File.Move throws if the target file already exists, so an existing file is removed first.
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(tempFile, file);
            } finally {
                // After a successful Move the temp path no longer exists and File.Delete does
                // nothing; if the write or move throws, this removes the temp file.
                File.Delete(tempFile);
            }
        }
        /// <summary>
        /// Reconstitutes a Claim from an XML string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>Claim object</returns>
        public static Claim LoadXML(string xml) {
            return Serializer.DeserializeResponse<Claim>(xml);
        }
        /// <summary>
        /// Reconstitutes a Claim from an XML file
        /// </summary>
        /// <param name="file"></param>
        /// <returns>Claim object</returns>
        public static Claim LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<Claim>(xml);
        }
    }
}

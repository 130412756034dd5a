/*
 * Holds one claim status record (code, description, programcontrol and audit fields) with the same
 * change tracking as Claim: every data setter stores its value, sets Dirty and raises
 * PropertyChanged. Copy round-trips through ClaimStatusDTO, UpdateDBCopy keeps that result in
 * DBSynch, and CopyWithoutIDs builds on Copy to return a version with Id reset to 0. Reflection
 * helpers read and write properties by name and turn every failure into an empty string or no
 * change. XML output goes through the shared Serializer, and SaveToXML stages it in a temp file
 * before copying it over the target.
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
    
    public class ClaimStatus : INotifyPropertyChanged, ICoreLib {
        private long _id;
        private string _code;
        private string _description;
        private string _programcontrol;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A new Guid is assigned in the constructor, so it distinguishes instances even when Id
        /// matches.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public ClaimStatus DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with the result of Copy; DontResetDBSynch is not checked here.
        /// </summary>
        public void UpdateDBCopy() {
            this.DBSynch = this.Copy();
        }
        /// <summary>
        /// Case-sensitive lookup: "Code" returns the code text, while "code" finds no property and
        /// returns an empty string; null values, indexers and any exception also give an empty
        /// string.
        /// </summary>
        public string GetPropByName(string name)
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
                return value.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// For CreateDate this yields month/day/year with a 24-hour time and milliseconds; for a
        /// string property such as Code the DateTime cast throws and is caught, giving an empty
        /// string.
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
                // ModifyDate, a DateTime?, unboxes here as a DateTime when it has a value.
                var dateValue = (DateTime)value;
                return dateValue.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// The value must already have the property's exact type: SetPropByName("Id", 5) passes an
        /// int for a long and fails silently, while 5L succeeds and marks Dirty through the setter.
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
        public ClaimStatus Copy() {
            // Both directions go through ClaimStatusDTO, so the result holds only what the DTO
            // carries.
            ClaimStatusDTO dto = ClaimStatusDTO.GetDTOFromDomainEntity(this);
            return ClaimStatusDTO.GetDomainEntityFromDTO(dto);
        }
        /// <summary>
        /// constructor to building a child table object
        /// </summary>
        public ClaimStatus() {
            /// Initialize 
            this.InstanceID = Guid.NewGuid();
        }
        /// <summary>
        /// Every data property below assigns its field and then calls OnPropertyChanged with its
        /// own name, even when the value is unchanged.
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
        public string Code {
            get {
                return this._code;
            }
            set {
                this._code = value;
                OnPropertyChanged("Code");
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
        /// <summary>
        /// Change notifications carry the lower-case name "programcontrol", so listeners matching
        /// on property names must use it exactly.
        /// </summary>
        [DataMember]
        public string programcontrol {
            get {
                return this._programcontrol;
            }
            set {
                this._programcontrol = value;
                OnPropertyChanged("programcontrol");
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
        /// <summary>
        /// Only OnPropertyChanged sets this to true; assigning it directly raises no event.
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
        /// Dirty is set before handlers run, so handlers already see the object as changed.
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
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Serializes the object and saves the XML to a file
        /// </summary>
        /// <param name="file">The XML file to save to</param>
        public void SaveToXML(string file) {
            string result = this.ToXML();
            // The XML goes to a temp file first and is then copied onto the target, replacing any
            // existing file.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, result);
            File.Copy(tempFile, file, true);
            File.Delete(tempFile);
        }
        /// <summary>
        /// Reconstitutes a ClaimStatus from an XML string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>ClaimStatus object</returns>
        public static ClaimStatus LoadXML(string xml) {
            return Serializer.DeserializeResponse<ClaimStatus>(xml);
        }
        /// <summary>
        /// Reconstitutes a ClaimStatus from an XML file
        /// </summary>
        /// <param name="file"></param>
        /// <returns>ClaimStatus object</returns>
        public static ClaimStatus LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<ClaimStatus>(xml);
        }

        /// <summary>
        /// Produces text such as "ClaimStatus id=7" from Id alone, so two instances with equal Id
        /// print the same.
        /// </summary>
        public override string ToString()
        {
            return "ClaimStatus id=" + this.Id;
        }

        /// <summary>
        /// Only Id is reset; CreateByUserId, ModifyByUserId and the dates keep their values, and
        /// because the reset goes through the Id setter the returned copy is marked Dirty, so a
        /// status with Id 7 yields a Dirty copy with Id 0 and the same Code.
        /// </summary>
        public ClaimStatus CopyWithoutIDs() 
        {
            ClaimStatus cs = this.Copy();
            cs.Id = 0;
            return cs;
        }
    }
}

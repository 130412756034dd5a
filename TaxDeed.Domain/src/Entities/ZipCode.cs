/*
 * A zip code record (ZipCode1, City, State, County and audit fields) with change tracking,
 * name-based property access, copying and XML persistence. Each property setter stores its backing
 * field and then calls OnPropertyChanged, which sets Dirty before notifying listeners. Copy builds
 * a new instance through ZipCodeDTO, and both UpdateDBCopy and CopyWithoutIDs build on it.
 * UpdateDBCopy keeps the copy in DBSynch, while CopyWithoutIDs clears its Id. ToXML, SaveToXML and
 * the static loaders move the object to and from XML through the shared Serializer.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Zip code lookup entity. Every setter marks the instance Dirty and raises PropertyChanged.
    /// </summary>
    public class ZipCode : System.ComponentModel.INotifyPropertyChanged, ICoreLib
    {
        #region Constructor
        public override string ToString()
        {
            // Only the Id is shown, e.g. Id 42 gives "ZipCode id=42", and an unsaved record gives
            // "ZipCode id=0".
            return "ZipCode id=" + Id.ToString();
        }
        /// <summary>
        /// Copy meant to be stored as a new record. Setting Id to 0 marks the copy Dirty.
        /// </summary>
        public ZipCode CopyWithoutIDs()
        {
            var ret = Copy();
            // Id is cleared on the copy, not the source, so the original keeps its Id. The other
            // fields keep whatever Copy produced, including CreateByUserId and CreateDate.
            ret.Id = 0;
            return ret;
        }
        #endregion

        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public ZipCode DBSynch { get; set; }
        /// <summary>
        /// DBSynch is replaced with a fresh Copy on each call. Later edits to this instance do not
        /// flow into that stored object.
        /// </summary>
        public void UpdateDBCopy() {
            DBSynch = Copy();
        }
        
        #endregion

        #region Get/Set By Property
        /// <summary>
        /// Unknown names, indexers, null values and exceptions all return an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // The single-argument GetProperty looks only at public instance properties and
                // matches the name case-sensitively. "city" returns an empty string, not the City
                // value.
                var progInfo = GetType().GetProperty(name);
                if (progInfo == null)
                {
                    return string.Empty;
                }
                ParameterInfo[] indineParams = progInfo.GetIndexParameters();
                if (indineParams != null && indineParams.Count() > 0)
                {
                    return string.Empty;
                }
                // A Nullable property with no value, such as an unset ModifyDate, arrives here as
                // null.
                var val = progInfo.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                // Numbers and dates are rendered with the current culture's default ToString
                // format.
                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Formats as MM/dd/yyyy HH:mm:ss.fff. A property that is not a DateTime returns an empty
        /// string through the catch.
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
                // A Nullable<DateTime> that has a value is boxed as a plain DateTime, so this cast
                // works for ModifyDate as well as CreateDate.
                DateTime dt = (DateTime)val;
                // In a custom format string, '/' and ':' take the current culture's date and time
                // separators, so the output can differ from the literal pattern under another
                // culture.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Failures, including wrong value types, are silently ignored.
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
                // No type conversion is done. The value must already fit the property, e.g. the
                // string "5" for Id throws inside SetValue and is swallowed. A successful set goes
                // through the public setter and marks the instance Dirty.
                progInfo.SetValue(this, value);
            }
            catch
            {
            }
        }
        #endregion

        #region Copy
        /// <summary>
        /// Deep copy via ZipCodeDTO. The copy gets a new InstanceID.
        /// </summary>
        public ZipCode Copy()
        {
            var dto = ZipCodeDTO.GetDTOFromDomainEntity(this);
            return ZipCodeDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion 
        #region Private Properties
                [DataMember]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The event is raised even when the new value equals the old one, so assigning the
                // same value still sets Dirty.
                OnPropertyChanged("Id");
            }
        }
                        [DataMember]
        public string ZipCode1
        {
            get { return _zipCode1; }
            set
            {
                _zipCode1 = value;
                OnPropertyChanged("ZipCode1");
            }
        }
                        [DataMember]
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }
                        [DataMember]
        public string State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }
                        [DataMember]
        public string County
        {
            get { return _county; }
            set
            {
                _county = value;
                OnPropertyChanged("County");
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
        #endregion
        #region UIAttributes
        private long _id;
        private string _zipCode1;
        private string _city;
        private string _state;
        private string _county;
        private long _createByUserId;
        private DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<DateTime> _modifyDate;
        #endregion
        #region Variables/Properties
        private bool _dirty;
        /// <summary>
        /// Setting Dirty directly raises no PropertyChanged event. The setters only ever set it to
        /// true, so resetting it to false is up to the code using this object.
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
        /// Handlers run synchronously inside the property setter, after the field has changed. An
        /// exception in a handler reaches the caller of the setter, and the new value stays stored.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 
        /// <summary>
        /// InstanceID tells in-memory objects apart. It is not the database Id.
        /// </summary>
        public ZipCode() { InstanceID = Guid.NewGuid(); }
        #region XML
        public string ToXML()
        {
            // GetType() passes the runtime type, so a subclass instance is serialized with its own
            // type.
            return Serializer.SerializeResponse(this, this.GetType());

        }
        /// <summary>
        /// Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlFile = ToXML();
            // GetTempFileName creates an empty file in the temp folder, which WriteAllText then
            // overwrites.
            string tmp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmp, xmlFile);
            // File.Move fails if the destination exists, so the target is deleted first. Deleting
            // a missing file does not throw, but a missing target directory does.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmp, file);
            // Once Move succeeds the temp path no longer exists, and File.Delete on a missing file
            // does nothing.
            System.IO.File.Delete(tmp);

        }
        public static ZipCode LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ZipCode>(xml);
        }
        public static ZipCode LoadXMLFromFile(string file)
        {
            // Read errors such as a missing file are not caught here and reach the caller.
            string s = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<ZipCode>(s);
        }
        #endregion
        
    }
}

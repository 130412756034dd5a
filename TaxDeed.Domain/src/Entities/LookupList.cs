/*
 * Models one entry of a named lookup list: a ListName that groups entries, a ListValue, and
 * optional typed values, description, display order and an Active flag. CreateNew starts entries
 * active, and CopyWithoutIDs clones an entry through its DTO with the key cleared. Each data
 * property setter marks the object Dirty and raises PropertyChanged. The ICoreLib members read and
 * write properties by name through reflection and keep a DBSynch snapshot, and the XML members
 * round-trip the entry through Serializer.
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
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    /// <summary>
    /// Implements INotifyPropertyChanged for change notification and ICoreLib for the snapshot and
    /// by-name accessors below.
    /// </summary>
    public class LookupList : System.ComponentModel.INotifyPropertyChanged, ICoreLib
    {

        #region private members
        private long _id;
        /// <summary>
        /// Groups entries into lists; LookupListRetriever matches it case-insensitively, after
        /// trimming in its combo methods.
        /// </summary>
        private string _listName;
        private string _listValue;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _description;
        /// <summary>
        /// StringValue, IntegerValue and DateValue hold optional typed data next to the ListValue
        /// text.
        /// </summary>
        private string _stringValue;
        private int? _integerValue;
        private DateTime? _dateValue;
        /// <summary>
        /// Nullable; GetActiveComboItems sorts a missing order as 0, ahead of any positive order.
        /// </summary>
        private int? _displayOrder;
        /// <summary>
        /// Nullable; GetActiveComboItems keeps only entries whose Active is true, so null is
        /// treated like false there.
        /// </summary>
        private bool? _active;
        #endregion // privatemembers

        #region factory
        /// <summary>
        /// Entries made here start with Active true, whereas a plain new LookupList() leaves it
        /// null. Because the initializer goes through the setter, the result is already Dirty.
        /// </summary>
        public static LookupList CreateNew()
        {
            var temp = new LookupList()
                           {
                               Active=true
                           };

            return temp;
        }
        /// <summary>
        /// Joins the name and value with a dash, so ListName "STATES" and ListValue "FL" give
        /// "STATES - FL"; a null part concatenates as empty text.
        /// </summary>
        public override string ToString()
        {
            return this.ListName + " - " + this.ListValue;
        }

        /// <summary>
        /// Clones through Copy and then sets Id to 0, keeping every other value; that assignment
        /// also marks the clone Dirty.
        /// </summary>
        public LookupList CopyWithoutIDs()
        {
            LookupList newLookup = this.Copy();
            newLookup.Id = 0;

            return newLookup;
        }
        #endregion // factory

        #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion // Events

        #region public members

        #region ICorelib implements

        public System.Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public LookupList DBSynch { get; set; }

        /// <summary>
        /// Overwrites DBSynch with a Copy taken at this moment.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Returns a property's ToString text by name, or an empty string for an unknown name, an
        /// indexer, a null value or a reflection error. With DisplayOrder 3, "DisplayOrder" gives
        /// "3", while "displayorder" gives "" because the lookup is case-sensitive.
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
        /// Date variant of GetPropByName: CreateDate, ModifyDate or a filled DateValue come back as
        /// month/day/year with 24-hour time and milliseconds.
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

                // A non-date property fails this cast and lands in the catch, so "ListName"
                // returns an empty string rather than its text.
                DateTime theDate = (DateTime)v;

                return theDate.ToString("MM/dd/yyyy HH:mm:ss.fff");
                

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes a property through its setter, so Dirty and PropertyChanged follow a successful
        /// set. Bad names and indexers hit the early returns, and type mismatches are dropped by
        /// the empty catch, all without any signal to the caller.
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
        public LookupList Copy()
        {
            LookupListDTO dto = LookupListDTO.GetDTOFromDomainEntity(this);
            return LookupListDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion // ICoreLib implements

        /// <summary>
        /// Constructor, ensure we always have a unique instanceid
        /// </summary>
        public LookupList()
        {
            // The Guid goes into an auto-property, so a freshly constructed entry is not Dirty.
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
                // Setters notify on every assignment, whether or not the value changed.
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }
        #endregion // Id

        #region ListName
        /// <summary>
        /// Gets or sets the ListName.
        /// </summary>
        [DataMember]
        public string ListName
        {
            get
            {
                return _listName;
            }
            set
            {
                _listName = value;
                this.OnPropertyChanged("ListName");
            }
        }
        #endregion // ListName

        #region ListValue
        /// <summary>
        /// Gets or sets the ListValue.
        /// </summary>
        [DataMember]
        public string ListValue
        {
            get
            {
                return _listValue;
            }
            set
            {
                _listValue = value;
                this.OnPropertyChanged("ListValue");
            }
        }
        #endregion // ListValue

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

        #region Description
        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                this.OnPropertyChanged("Description");
            }
        }
        #endregion // Description

        #region StringValue
        /// <summary>
        /// Gets or sets the StringValue.
        /// </summary>
        [DataMember]
        public string StringValue
        {
            get
            {
                return _stringValue;
            }
            set
            {
                _stringValue = value;
                this.OnPropertyChanged("StringValue");
            }
        }
        #endregion // StringValue

        #region IntegerValue
        /// <summary>
        /// Gets or sets the IntegerValue.
        /// </summary>
        [DataMember]
        public int? IntegerValue
        {
            get
            {
                return _integerValue;
            }
            set
            {
                _integerValue = value;
                this.OnPropertyChanged("IntegerValue");
            }
        }
        #endregion // IntegerValue

        #region DateValue
        /// <summary>
        /// Gets or sets the DateValue.
        /// </summary>
        [DataMember]
        public DateTime? DateValue
        {
            get
            {
                return _dateValue;
            }
            set
            {
                _dateValue = value;
                this.OnPropertyChanged("DateValue");
            }
        }
        #endregion // DateValue

        #region DisplayOrder
        /// <summary>
        /// Gets or sets the DisplayOrder.
        /// </summary>
        [DataMember]
        public int? DisplayOrder
        {
            get
            {
                return _displayOrder;
            }
            set
            {
                _displayOrder = value;
                this.OnPropertyChanged("DisplayOrder");
            }
        }
        #endregion // DisplayOrder

        #region Active
        /// <summary>
        /// Gets or sets the Active.
        /// </summary>
        [DataMember]
        public bool? Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                this.OnPropertyChanged("Active");
            }
        }
        #endregion // Active

        #endregion // DTO members

        #region AutoSave Dirty Flag
        private bool _dirty;
        /// <summary>
        /// Never cleared inside this class; its setter raises no PropertyChanged.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        #endregion // AutoSave Dirty Flag

        #region private handlers
        /// <summary>
        /// The flag is set before the event fires, so handlers see it on; with no subscriber only
        /// the flag changes.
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
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Saves this DTOs values as an XML in the file provided
        /// File is first saved to a temp file.
        /// </summary>
        /// <param name="file">The file to save to</param>
        public void SaveToXML(string file)
        {
            // Serializing first leaves the target untouched if that step throws.
            string xml = this.ToXML();
            string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // File.Delete does not throw when the file is absent, so a first save to a new path
            // still reaches the Move.
            File.Delete(file);
            File.Move(temp, file);
            // The temp path is gone after the move, and deleting a missing file does nothing.
            File.Delete(temp);
        }

        /// <summary>
        /// Loads an instance of this DTO from an XML passed to it
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static LookupList LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<LookupList>(xml);
        }

        /// <summary>
        /// Loads an instance of this DTO from XML stored in the file provided
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static LookupList LoadXMLFromFile(string file)
        {
            // A missing file makes File.ReadAllText throw before any deserializing starts.
            return Serializer.DeserializeResponse<LookupList>(File.ReadAllText(file));
        }
        #endregion
        #endregion // public members
    }
}

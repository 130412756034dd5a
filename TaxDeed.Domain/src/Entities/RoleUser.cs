/*
 * Holds one link between a role and a user, stored as RoleId and UserId beside its own Id and its
 * creation and change audit fields. Each data setter goes through OnPropertyChanged, which sets
 * Dirty and raises PropertyChanged for bound views. The link is serialized to and from XML with
 * the shared Serializer, saved through a temporary file, and can be read or written by property
 * name through reflection. Copy maps the link through RoleUserDTO; UpdateDBCopy stores that copy
 * in DBSynch, and CopyWithoutIDs clears only the link's own Id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class RoleUser : INotifyPropertyChanged, ICoreLib
    {
        #region Variables
        private long _id;
        private Int64 _roleId;
        private Int64 _userId;
        private Int64 _createByUserId;
        private DateTime _createDate;
        private Int64? _modifyByUserId;
        private DateTime? _modifyDate;
        #endregion 
    
        #region Variables Used For Grid Edit Persistence
        /// <summary>
        /// Inside this class it is only set to true, by OnPropertyChanged; callers clear it through
        /// the Dirty setter.
        /// </summary>
        private Boolean _dirty;
        #endregion

        #region Ctors
        public RoleUser()
        {
            // Each new instance gets its own Guid, independent of Id.
            InstanceID = Guid.NewGuid();
        }
        #endregion
    
        #region Properties

        [DataMember]
        public Int64 Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // Raised even when the value is unchanged, so any assignment marks the link Dirty.
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public Int64 RoleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                _roleId = value;
                OnPropertyChanged("RoleId");
            }
        }
        [DataMember]
        public Int64 UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                OnPropertyChanged("UserId");
            }
        }
        [DataMember]
        public Int64 CreateByUserId
        {
            get
            {
                return _createByUserId;
            }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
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
                OnPropertyChanged("CreateDate");
            }
        }
        [DataMember]
        public Int64? ModifyByUserId
        {
            get
            {
                return _modifyByUserId;
            }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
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
                OnPropertyChanged("ModifyDate");
            }
        }

    
    	/// <summary>
    	/// Navigation to the owning Role; its setter does not call OnPropertyChanged, so assigning
    	/// it leaves Dirty unchanged.
    	/// </summary>
    	public virtual Role Role { get; set; }

        public Boolean Dirty 
        {
            get
            {
                return _dirty;
            }
            set
            {
                // Assigning Dirty raises no PropertyChanged.
                _dirty = value;
            } 
        }
        #endregion 

        #region Methods
        /// <summary>
        /// This event fires when a property of the instance of the data type changes. This is so
        /// the instance of the object can actually be used in a WPF grid.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Set before raising the event, so handlers see Dirty already true.
            Dirty = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            // create a temp file then move to destination
            string TmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(TmpFile, xml);

            // The copy runs only after the temporary file holds the whole XML.
            System.IO.File.Copy(TmpFile, file, true);
            // Copy with overwrite set to true replaces any existing target in one call, and this
            // removes the temporary file afterwards.
            System.IO.File.Delete(TmpFile);
        }
        public static RoleUser LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<RoleUser>(xml);
        }
        public static RoleUser LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory, then parses it like LoadXML.
            string xml = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<RoleUser>(xml);
        }
        #endregion 

        #region Properties Used For UI Functionality
        public RoleUser CopyWithoutIDs()
        {
            var roleuser = Copy();

            // RoleId and UserId are kept. A link with Id 20, RoleId 3 and UserId 8 comes back as
            // Id 0, RoleId 3, UserId 8, marked Dirty by the Id setter.
            roleuser.Id = 0;

            return roleuser;
        }

        #endregion

        #region Properties Used For Server Functionality
        public Guid InstanceID { get; set; }
        public Boolean DontResetDBSynch { get; set; }
        public RoleUser DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            // Each call replaces DBSynch with a fresh copy of the current values.
            DBSynch = Copy();
        }

        /// <summary>
        /// Returns the named public property's value as text: UserId 8 gives "8". An unknown name,
        /// a null value such as an unset ModifyByUserId, or any exception gives an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                //if has a parameter return empty
                ParameterInfo[] ipar = prop.GetIndexParameters();
                // Indexers are skipped because GetValue below passes no index arguments.
                if (ipar != null && ipar.Count() > 0) return string.Empty;
                Object oVal =
                                 prop.GetValue(this, null);
                if (oVal == null) return string.Empty;

                return oVal.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                //if has a parameter return empty
                ParameterInfo[] ipar = prop.GetIndexParameters();
                if (ipar != null && ipar.Count() > 0) return string.Empty;
                //if not a date type, return empty 
                Object oVal =
                                 prop.GetValue(this, null);
                if (oVal == null) return string.Empty;

                // A DateTime? with a value boxes as DateTime and passes; an Int64 such as UserId
                // throws here, and the catch returns an empty string.
                DateTime dt = (DateTime)oVal;

                // Month first, 24-hour clock and milliseconds, with the slash and colon taken from
                // the current culture's separators.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Goes through the property's setter, so RoleId, UserId and the other data properties are
        /// marked Dirty. A missing name or a value of the wrong type, such as the string "abc" for
        /// UserId, is swallowed with no signal to the caller.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return;
                //if has a parameter return empty
                ParameterInfo[] ipar = prop.GetIndexParameters();
                if (ipar != null && ipar.Count() > 0) return;
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        public RoleUser Copy()
        {
            // The copy holds only what RoleUserDTO carries from this entity and back.
            var roleUserDTO = RoleUserDTO.GetDTOFromDomainEntity(this);

            return RoleUserDTO.GetDomainEntityFromDTO(roleUserDTO);
        }
        #endregion
    }

}

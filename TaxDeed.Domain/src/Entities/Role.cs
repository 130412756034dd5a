/*
 * Holds one role record (name, description, an optional active flag, and creation and change audit
 * fields) together with collections of the RoleRight and RoleUser links that belong to it. Data
 * property setters go through OnPropertyChanged, which sets Dirty and raises PropertyChanged so a
 * grid can bind to and edit the role. The role is written to and read from XML through the shared
 * Serializer, and its properties can be read and written by name through reflection. Copy maps the
 * role out to a RoleDTO and back; UpdateDBCopy keeps that copy in DBSynch, and CopyWithoutIDs
 * clears the ids on it and its links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class Role : INotifyPropertyChanged, ICoreLib
    {
        #region Variables
        private bool _selected;
        private long _id;
        private string _roleName;
        private string _roleDescription;
        /// <summary>
        /// Nullable, so a role can be active, inactive or have no value at all.
        /// </summary>
        private Boolean? _active;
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
        public Role()
        {
            // Each new instance gets its own Guid, independent of Id.
            InstanceID = Guid.NewGuid();
            // Both collections start empty rather than null, so code such as CopyWithoutIDs can
            // loop over them. Being ObservableCollection instances, they raise collection-change
            // notifications when items are added or removed.
            RoleRights = new System.Collections.ObjectModel.ObservableCollection<RoleRight>();
            RoleUsers = new System.Collections.ObjectModel.ObservableCollection<RoleUser>();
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
                // Raised even when the value does not change, so any assignment marks the role
                // Dirty.
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public String RoleName
        {
            get
            {
                return _roleName;
            }
            set
            {
                _roleName = value;
                OnPropertyChanged("RoleName");
            }
        }
        [DataMember]
        public String RoleDescription
        {
            get
            {
                return _roleDescription;
            }
            set
            {
                _roleDescription = value;
                OnPropertyChanged("RoleDescription");
            }
        }
        [DataMember]
        public Nullable<Boolean> Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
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
    	/// These setters do not call OnPropertyChanged, so replacing either collection or changing
    	/// its items leaves the role's Dirty flag untouched.
    	/// </summary>
    	public virtual ICollection<RoleRight> RoleRights { get; set; }
    	public virtual ICollection<RoleUser> RoleUsers { get; set; }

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
        public override string ToString()
        {
            // For Id 3 and RoleName Clerk the result is "Role: Id=3 RoleName=Clerk".
            return "Role: " +
                   "Id=" + Id + " " +
                   "RoleName=" + RoleName;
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
            // The whole XML lands in the temporary file before the target path is touched.
            System.IO.File.WriteAllText(TmpFile, xml);

            // File.Move throws when the destination exists, so an existing target is deleted
            // first; between that delete and the move, no file exists at the target path.
            if (System.IO.File.Exists(file))
                System.IO.File.Delete(file);
            System.IO.File.Move(TmpFile, file);
            System.IO.File.Delete(TmpFile);
        }
        public static Role LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Role>(xml);
        }
        public static Role LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory, then parses it like LoadXML.
            string xml = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<Role>(xml);
        }
        #endregion 

        #region Properties Used For UI Functionality
        public Boolean Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                // Bypasses OnPropertyChanged, so selecting a role in the UI does not make it
                // Dirty.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
            }
        }
        /// <summary>
        /// Provides a string representation of the object.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return RoleName;
            }
        }

        public Role CopyWithoutIDs()
        {
            var role = Copy();

            role.Id = 0;

            // Each link in the copy loses its own Id and its RoleId but keeps RightId or UserId,
            // so it still points at the same right or user, and each assignment marks that link
            // Dirty. For example, a link with RoleId 9 and RightId 4 becomes RoleId 0 and RightId
            // 4.
            foreach (var roleright in role.RoleRights)
            {
                roleright.Id = 0;
                roleright.RoleId = 0;
            }

            foreach (var roleuser in role.RoleUsers)
            {
                roleuser.Id = 0;
                roleuser.RoleId = 0;
            }

            return role;
        }

        #endregion

        #region Properties Used For Server Functionality
        public Guid InstanceID { get; set; }
        public Boolean DontResetDBSynch { get; set; }
        public Role DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            // Every call replaces DBSynch with a fresh copy of the current values.
            DBSynch = Copy();
        }

        /// <summary>
        /// Returns the named public property's value as text: RoleName Clerk gives "Clerk". A null
        /// Active, an unknown name or any exception gives an empty string.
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

                // A DateTime? with a value boxes as DateTime, so ModifyDate passes. A Boolean?
                // such as Active, or any other non-date value, throws here, and the catch returns
                // an empty string.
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
        /// Goes through the property's setter, so data properties are marked Dirty. A missing name,
        /// an indexer, a read-only property such as DisplayValue or a value of the wrong type is
        /// swallowed with no signal to the caller.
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

        public Role Copy()
        {
            // What the copy holds, including whether its RoleRights and RoleUsers are filled,
            // depends on what RoleDTO carries from this entity and back.
            var roleDTO = RoleDTO.GetDTOFromDomainEntity(this);

            return RoleDTO.GetDomainEntityFromDTO(roleDTO);
        }
        #endregion
    }

}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Domain record for a system user. Every persisted property setter raises PropertyChanged and
    /// sets Dirty, so any assignment, including an unchanged value, marks the record as modified.
    /// </summary>
    public class User : INotifyPropertyChanged, ICoreLib
    {
        private bool _selected;

        private long _id;

        private string _userName;

        private string _passwordHash;

        private string _fullName;

        private long? _agentId;

        private bool? _active;

        private long _createByUserId;

        private DateTime _createDate;

        private long? _modifyByUserId;

        private DateTime? _modifyDate;

        private byte[] _signature;

        private bool? _readOnly;

        private bool _dirty;

        public override string ToString()
        {
            // Only Id and UserName appear, so the password hash and signature never show up in
            // debug or log text built from this.
            return ("User: Id=" + Id) + " UserName=" + UserName;
        }

        /// <summary>
        /// Selection state for list binding. It raises PropertyChanged directly and never sets
        /// Dirty, so selecting a row does not mark the record as modified.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        public string DisplayValue
        {
            get { return UserName; }
        }

        /// <summary>
        /// The copy keeps every other value, including CreateByUserId and CreateDate. Only Id is
        /// reset to 0, so the result reads as a new record.
        /// </summary>
        public User CopyWithoutIDs()
        {
            User copy = Copy();
            copy.Id = 0;
            return copy;
        }

        /// <summary>
        /// Falls back to the bare login name when FullName is null or whitespace. Otherwise it
        /// gives "name  (Full Name)", with two spaces before the parenthesis.
        /// </summary>
        public string NameInfo
        {
            get
            {
                if (FullName.NullSafeTrim().IsEmpty())
                {
                    return UserName;
                }
                else
                {
                    return UserName + "  (" + FullName.NullSafeTrim() + ")";
                }
            }
        }

        /// <summary>
        /// Starts as an active user with login "new" and an empty hash. No password will match
        /// until ChangePassword is called.
        /// </summary>
        public static User CreateNew()
        {
            User o = new User();
            o.UserName = "new";
            o.PasswordHash = "";
            o.Active = true;
            return o;
        }

        /// <summary>
        /// Stores only the hash of the given password. It also sets AgentId to 1, overwriting any
        /// agent already linked to this user.
        /// </summary>
        public void ChangePassword(string password)
        {
            string hash = TaxDeed.Infrastructure.CrossCutting.Utilities.Password.PasswordHash.CreateHash(password);
            PasswordHash = hash;
            AgentId = 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used by the Service Client to identify a specific instance that exists in the cache
        /// </summary>
        public Guid InstanceID { get; set; }

        /// <summary>
        /// Used by the Service Client to prevent Cache Syncronization between the Domain Object and the TaxDeed database
        /// Set this to TRUE to prevent the DBSynch copy from being automatically Reset
        /// </summary>
        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Used by the Service Client to syncronize Domain Objects with the TaxDeed Database
        /// </summary>
        public User DBSynch { get; set; }

        /// <summary>
        /// Update the Database Copy
        /// </summary>
        public void UpdateDBCopy()
        {
            // The snapshot is a fresh object built through the DTO round trip, so later edits to
            // this instance leave it unchanged.
            DBSynch = this.Copy();
        }

        /// <summary>
        /// Gets the property value if it exists
        /// </summary>
        /// <param name="name">Property Name</param>
        /// <returns>Value of the property or an empty string</returns>
        public string GetPropByName(string name)
        {
            // Any reflection failure gives an empty string, as a missing property or a null value
            // does. Callers cannot tell those cases apart.
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return String.Empty;
                }
                var indexParameters = prop.GetIndexParameters();
                // Indexers are skipped because GetValue with no index arguments would throw for
                // them.
                if ((indexParameters != null) &&
                    (indexParameters.Count() > 0))
                {
                    return String.Empty;
                }
                var temp = prop.GetValue(this, null);
                if (temp == null)
                {
                    return String.Empty;
                }
                return temp.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the date value of the specified property name
        /// Returns the value in the format MM/dd/yyyy HH:mm:ss.fff or an empty string if the property is not found
        /// </summary>
        public string GetDatePropByName(string name)
        {
            // Uses the same lookup rules as GetPropByName. A property that is not a DateTime fails
            // the cast and returns an empty string.
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return String.Empty;
                }
                var indexParameters = prop.GetIndexParameters();
                if ((indexParameters != null) &&
                    (indexParameters.Count() > 0))
                {
                    return String.Empty;
                }
                var temp = prop.GetValue(this, null);
                if (temp == null)
                {
                    return String.Empty;
                }
                DateTime dateValue = (DateTime)temp;
                // For example, 3 Jan 2024 at 14:05:09.25 gives "01/03/2024 14:05:09.250" under the
                // invariant culture. A null ModifyDate returns an empty string before this cast.
                return dateValue.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Sets a property with the specified value, uses reflection to identify a property with a case sensitive name equal to the input string
        /// </summary>
        /// <param name="name">Name of the property, case sensitive</param>
        /// <param name="value">Value to set</param>
        public void SetPropByName(string name, object value)
        {
            // Setting a missing name, an indexer, a read-only property or a value of the wrong
            // type does nothing, and no error is reported.
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }
                var indexParameters = prop.GetIndexParameters();
                if ((indexParameters != null) &&
                    (indexParameters.Count() > 0))
                {
                    return;
                }
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Return a copy of this object
        /// </summary>
        public User Copy()
        {
            // The copy is made by converting to the DTO and back. Only what the DTO mapping
            // carries survives, so InstanceID, Dirty and DBSynch depend on that mapping.
            var userDTO = TaxDeed.Domain.DTOs.UserDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.UserDTO.GetDomainEntityFromDTO(userDTO);
        }

        public User()
        {
            // Each instance gets its own cache identity. The preference collection starts empty
            // rather than null.
            InstanceID = Guid.NewGuid();
            this.UserPreferences = new System.Collections.ObjectModel.ObservableCollection<UserPreference>();
        }

        [DataMember()]
        ///<summary>
        ///User identifier
        ///</summary>
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [DataMember()]
        ///<summary>
        ///User's login name for the system
        ///</summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        [DataMember()]
        ///<summary>
        ///Password hash
        ///</summary>
        public string PasswordHash
        {
            get { return _passwordHash; }
            set
            {
                _passwordHash = value;
                OnPropertyChanged("PasswordHash");
            }
        }

        [DataMember()]
        ///<summary>
        ///User's name to be displayed on reports
        ///</summary>
        public string FullName
        {
            get { return _fullName; }
            set
            {
                _fullName = value;
                OnPropertyChanged("FullName");
            }
        }

        [DataMember()]
        ///<summary>
        ///User's agent associated with him
        ///</summary>
        public long? AgentId
        {
            get { return _agentId; }
            set
            {
                _agentId = value;
                OnPropertyChanged("AgentId");
            }
        }

        [DataMember()]
        ///<summary>
        ///Indicates whether this record is active or not
        ///</summary>
        public bool? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        [DataMember()]
        ///<summary>
        ///Date and time and employee ID of user created the record.
        ///</summary>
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
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [DataMember()]
        ///<summary>
        ///Date and time and employee ID of the last edited user. Or NULL if a new record.
        ///</summary>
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
        ///<summary>
        ///Signature of the Employee [Attention - Note the type is an Image OLE object]
        ///</summary>
        public byte[] Signature
        {
            get { return _signature; }
            set
            {
                _signature = value;
                OnPropertyChanged("Signature");
            }
        }

        [DataMember()]
        ///<summary>
        ///Indicates whether this record is read only
        ///</summary>
        public bool? ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }

        ///<summary>
        ///Setting relationship
        ///</summary>
        public virtual ICollection<UserPreference> UserPreferences { get; set; }

        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Dirty is set before handlers run, so a handler already sees the record as modified.
            this.Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Serialises the runtime type, so a derived class writes its own shape.
        /// </summary>
        public string ToXML()
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // The XML is written to a temporary file first and then moved into place. The target
            // is never left half-written. An existing target file is replaced.
            string tempFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFile, xml);
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFile, file);
            // After a successful Move the temporary path no longer exists, and deleting a missing
            // file does not throw.
            System.IO.File.Delete(tempFile);
        }

        public static User LoadXML(string xml)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<User>(xml);
        }

        public static User LoadXMLFromFile(string file)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<User>(System.IO.File.ReadAllText(file));
        }
    }
}

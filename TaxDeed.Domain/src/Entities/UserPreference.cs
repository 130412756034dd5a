using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// A per-user setting, stored as a key and a value within a category. Every persisted setter
    /// sets Dirty, including assignments that leave the value unchanged.
    /// </summary>
    public class UserPreference : INotifyPropertyChanged, ICoreLib
    {
        private long _id;

        private long _userId;

        private string _settingKey;

        private string _settingValue;

        private string _category;

        private long _createByUserId;

        private DateTime _createDate;

        private long? _modifyByUserId;

        private DateTime? _modifyDate;

        private bool _dirty;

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
        public UserPreference DBSynch { get; set; }

        /// <summary>
        /// Update the Database Copy
        /// </summary>
        public void UpdateDBCopy()
        {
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
            // does.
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
            // A property that is not a DateTime fails the cast and returns an empty string, as an
            // unknown name does.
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
                // For example, 3 Jan 2024 at 14:05:09.25 gives "01/03/2024 14:05:09.250".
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
            // An unknown name, an indexer or a wrong value type is ignored without any error.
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
        public UserPreference Copy()
        {
            // The copy is made through the DTO mapping, so only the fields that mapping carries
            // are kept.
            var userPreferenceDTO = TaxDeed.Domain.DTOs.UserPreferenceDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.UserPreferenceDTO.GetDomainEntityFromDTO(userPreferenceDTO);
        }

        public UserPreference()
        {
            InstanceID = Guid.NewGuid();
        }

        [DataMember()]
        ///<summary>
        ///Setting identifier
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
        ///User identifier
        ///</summary>
        public long UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged("UserId");
            }
        }

        [DataMember()]
        ///<summary>
        ///Setting key
        ///</summary>
        public string SettingKey
        {
            get { return _settingKey; }
            set
            {
                _settingKey = value;
                OnPropertyChanged("SettingKey");
            }
        }

        [DataMember()]
        ///<summary>
        ///Setting value
        ///</summary>
        public string SettingValue
        {
            get { return _settingValue; }
            set
            {
                _settingValue = value;
                OnPropertyChanged("SettingValue");
            }
        }

        [DataMember()]
        ///<summary>
        ///Setting Category
        ///</summary>
        public string Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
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

        ///<summary>
        ///User that owns this setting
        ///</summary>
        public virtual User User { get; set; }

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
            // Dirty is set before handlers run, so they already see the record as modified.
            this.Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string ToXML()
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // The XML goes to a temporary file and then moves to the target. Replaces the target if
            // it already exists.
            string tempFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFile, xml);
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFile, file);
            // After a successful Move the temporary path no longer exists, and deleting a missing
            // file does not throw.
            System.IO.File.Delete(tempFile);
        }

        public static UserPreference LoadXML(string xml)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<UserPreference>(xml);
        }

        public static UserPreference LoadXMLFromFile(string file)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<UserPreference>(System.IO.File.ReadAllText(file));
        }

        /// <summary>
        /// Looks up setting values in a fixed list of preferences. Prefs must not be null, or the
        /// loops throw.
        /// </summary>
        public class Retriever
        {
            /// <summary>
            /// Create a preference retriever with the specific set of input preferences
            /// </summary>
            public Retriever(List<UserPreference> prefs)
            {
                this.Prefs = prefs;
            }

            /// <summary>
            /// List of preferences to search
            /// </summary>
            public List<UserPreference> Prefs { get; set; }

            public string GetPreference(string key)
            {
                foreach (var item in Prefs)
                {
                    // Keys are compared trimmed and lowercased, with null treated as empty. The
                    // first match in list order wins.
                    if ((key ?? "").Trim().ToLower() == (item._settingKey ?? "").Trim().ToLower())
                    { return item.SettingValue; }
                }
                // An empty string is returned both when no key matches and when the matched value
                // is empty.
                return "";
            }

            public string GetPreference(string category, string key)
            {
                foreach (var item in Prefs)
                {
                    // The first preference matching both key and category wins. Key and category
                    // use the same trimmed, lowercased and null-as-empty comparison.
                    if ((key ?? "").Trim().ToLower() == (item._settingKey ?? "").Trim().ToLower())
                    {
                        if ((category ?? "").Trim().ToLower() == (item._category ?? "").Trim().ToLower())
                        { return item.SettingValue; }
                    }
                }
                // An empty string is returned when no pair matches, the same result as an empty
                // stored value.
                return "";
            }
        }
    }
}

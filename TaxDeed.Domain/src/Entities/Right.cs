/*
 * Holds one right record (name, description, and who created or last changed it and when) as an
 * object a grid can bind to and edit. Each data property setter goes through OnPropertyChanged,
 * which sets Dirty and raises PropertyChanged. The object is written to and read from XML through
 * the shared Serializer, and SaveToXML stages that XML in a temporary file before it reaches the
 * target path. Properties can also be read and written by name through reflection. Copy maps the
 * entity out to a RightDTO and back, and UpdateDBCopy keeps that copy in DBSynch.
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
    public class Right : INotifyPropertyChanged, ICoreLib
    {
        #region Variables
        private bool _selected;
        private long _id;
        private string _rightName;
        private string _rightDescription;
        private Int64 _createByUserId;
        private DateTime _createDate;
        private Int64? _modifyByUserId;
        private DateTime? _modifyDate;
        #endregion 
    
        #region Variables Used For Grid Edit Persistence
        /// <summary>
        /// Inside this class it is only ever set to true, by OnPropertyChanged; callers clear it
        /// through the Dirty setter.
        /// </summary>
        private Boolean _dirty;
        #endregion

        #region Ctors
        public Right()
        {
            // Each constructed instance gets a new Guid, so two instances with the same Id still
            // have different InstanceID values.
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
                // The event and the Dirty flag fire even when the new value equals the old one, so
                // assigning an unchanged Id still marks the instance Dirty.
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public String RightName
        {
            get
            {
                return _rightName;
            }
            set
            {
                _rightName = value;
                OnPropertyChanged("RightName");
            }
        }
        [DataMember]
        public String RightDescription
        {
            get
            {
                return _rightDescription;
            }
            set
            {
                _rightDescription = value;
                OnPropertyChanged("RightDescription");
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
        /// Setting Dirty raises no PropertyChanged, so bound views are not told when it changes.
        /// </summary>
        public Boolean Dirty 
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
        #endregion 

        #region Methods
        /// <summary>
        /// This event fires when a property of the instance of the data type changes. This is so
        /// the instance of the object can actually be used in a WPF grid.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Dirty is set before the event is raised, so handlers already see the instance as
            // Dirty.
            Dirty = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public override string ToString()
        {
            // For Id 7 and RightName Admin this yields "Right: Id=7 RightName=Admin"; a null
            // RightName leaves nothing after the equals sign.
            return "Right: " +
                   "Id=" + Id + " " +
                   "RightName=" + RightName;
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
            // The XML is written in full to the temporary file first, so a failure while writing
            // leaves any file at the target path as it was.
            System.IO.File.WriteAllText(TmpFile, xml);

            // The temporary file is copied over the target path, replacing any existing file,
            // and the Delete that follows removes the temporary file.
            System.IO.File.Copy(TmpFile, file, true);
            System.IO.File.Delete(TmpFile);
        }
        public static Right LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Right>(xml);
        }
        public static Right LoadXMLFromFile(string file)
        {
            // The whole file is read into memory and then parsed the same way as LoadXML.
            string xml = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<Right>(xml);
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
                // Raises the event directly instead of through OnPropertyChanged, so selecting or
                // clearing a row does not mark the Right Dirty.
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
                return RightName;
            }
        }

        public Right CopyWithoutIDs()
        {
            var right = Copy();

            // Assigning Id through its setter marks the copy Dirty; for a Right with Id 15 the
            // copy has Id 0 and keeps whatever name, description and audit fields Copy carried
            // over.
            right.Id = 0;

            return right;
        }

        #endregion

        #region Properties Used For Server Functionality
        public Guid InstanceID { get; set; }
        public Boolean DontResetDBSynch { get; set; }
        public Right DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            // Each call replaces the previous snapshot with a fresh copy of the current values.
            DBSynch = Copy();
        }

        /// <summary>
        /// Looks the public property up by name, skips indexers and returns the value's ToString;
        /// Id 42 gives "42", while an unknown name, a null value such as an unset ModifyDate, or an
        /// exception from the getter gives an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                //if has a parameter return empty
                ParameterInfo[] ipar = prop.GetIndexParameters();
                // An indexer would need index arguments, and GetValue below passes none.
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

                // A DateTime? holding a value boxes as a plain DateTime, so ModifyDate passes this
                // cast; a property of any other type, such as Id, throws here and the catch
                // returns an empty string.
                DateTime dt = (DateTime)oVal;

                // Month first, 24-hour clock, with milliseconds; the slash and colon are replaced
                // by the current culture's date and time separators.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The value goes through the property's own setter, so a data property is marked Dirty and
        /// raises PropertyChanged. An unknown name, an indexer, a read-only property such as
        /// DisplayValue, or a value of the wrong type (for example the string "abc" for Id) changes
        /// nothing and reports nothing to the caller.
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

        public Right Copy()
        {
            // The copy holds only what RightDTO carries from this entity and back; no fields are
            // copied directly here.
            var rightDTO = RightDTO.GetDTOFromDomainEntity(this);

            return RightDTO.GetDomainEntityFromDTO(rightDTO);
        }
        #endregion
    }

}

using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using ExpressMath;

using TaxDeed.Domain;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Change-tracked row placing one fee in an action, ordered by Sequence.
    /// </summary>
    public class ActionDetail : INotifyPropertyChanged, ICoreLib
    {
        #region Instance Variables
        private Int64 _id = 0;
        private Int64? _actionId;
        private Int64? _feeId;
        private decimal? _sequence;
        private Int64 _createByUserId = 0;
        private DateTime _createDate;
        private Int64? _modifyByUserId;
        private DateTime? _modifyDate;
        private bool _dirty = false;
        #endregion

        #region PropertyChanged/Dirty
        //to get updates/signals when property on this instance is changed
        public event PropertyChangedEventHandler PropertyChanged;

        //id of this instance to be tracked
        public Guid InstanceID { get; set; }

        //ref to current value of this entity in the db, this is used to compare dirty for fields
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot taken by UpdateDBCopy, compared against the live values to find changed fields.
        /// </summary>
        public ActionDetail DBSynch { get; set; }

        //call this by repo/svc to make this fields as if we just came from db
        public void UpdateDBCopy()
        {
            //copy this instance into new one and set as dbsynch
            this.DBSynch = this.Copy();
        }

        #endregion

        #region PropertyGetByName/PropertySetByname/CopyFn
        /// <summary>
        /// Returns the named property as text, or empty when the name is unknown, the property is
        /// indexed, the value is null, or reading throws.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null) { return string.Empty; }
                ParameterInfo[] rg = info.GetIndexParameters();
                if (rg != null)
                {
                    if (rg.Count() > 0) { return string.Empty; }
                    else
                    {
                        object val = info.GetValue(this, null);
                        if (val == null) { return string.Empty; }
                        else
                        {
                            return val.ToString();
                        }
                    }
                }
            }
            catch { return string.Empty; }
            return string.Empty;
        }

        /// <summary>
        /// Formats a date property as "MM/dd/yyyy HH:mm:ss.fff"; a non-date value fails the cast
        /// and comes back empty.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null) { return string.Empty; }
                ParameterInfo[] rg = info.GetIndexParameters();
                if (rg != null)
                {
                    if (rg.Count() > 0) { return string.Empty; }
                    else
                    {
                        object val = info.GetValue(this, null);
                        if (val == null) { return string.Empty; }
                        else
                        {
                            DateTime d = (DateTime)val;
                            return d.ToString("MM/dd/yyyy HH:mm:ss.fff");
                        }
                    }
                }
            }
            catch { return string.Empty; }
            return string.Empty;
        }


        //use this to set with required conversions
        public void SetPropByName(string name, object value)
        {
            // Any failure, such as a value of the wrong type, is swallowed and the property is
            // left unchanged.
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null) { return; }
                ParameterInfo[] rg = info.GetIndexParameters();
                if (rg != null)
                {
                    if (rg.Count() > 0) { return; }
                    else
                    {
                        info.SetValue(this, value);
                    }
                }
            }
            catch { }
            return;
        }

        //this function uses the DTO lib to create a new copy of this entity
        public ActionDetail Copy()
        {
            // The DTO round-trip decides what is copied, including whether the ActionHeader
            // reference is carried over.
            ActionDetailDTO dto = ActionDetailDTO.GetDTOFromDomainEntity(this);
            return ActionDetailDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion

        //by default we want to add a new instance id so that we can
        //identify the same image's comparison
        public ActionDetail()
        {
            // Each instance gets its own Guid so two copies of the same row can be told apart.
            this.InstanceID = Guid.NewGuid();
        }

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
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public Int64? ActionId
        {
            get
            {
                return _actionId;
            }
            set
            {
                _actionId = value;
                OnPropertyChanged("ActionId");
            }
        }
        [DataMember]
        public Int64? FeeId
        {
            get
            {
                return _feeId;
            }
            set
            {
                _feeId = value;
                OnPropertyChanged("FeeId");
            }
        }
        [DataMember]
        public decimal? Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                _sequence = value;
                OnPropertyChanged("Sequence");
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

        #endregion

        #region Relationships
        /// <summary>
        /// Navigation back to the owning header; it is not marked DataMember.
        /// </summary>
        public virtual ActionHeader ActionHeader { get; set; }
        #endregion

        #region partial validation fn

        /// <summary>
        /// whenever we do a save, we will want to ignore
        /// any values (flags) that mark a property as dirty
        /// better to always call this function so that we
        /// always start with a "non dirty" entity
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// this is where we set the dirty flag which means that
        /// we will always save this entity
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Dirty is set on every assignment, even when the new value equals the old one.
            this.Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region reg entity handling..all common partial fn should be here
        #region XML serialization
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }

        //file
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // Writes to a temp file first and then copies it over the target, replacing any
            // existing file.
            string temp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(temp, xml);
            // Copy overwrites the target file if it already exists.
            System.IO.File.Copy(temp, file, true);
            System.IO.File.Delete(temp);
        }

        //xml is serialized entire object in xml format
        public static ActionDetail LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ActionDetail>(xml);
        }

        //file
        public static ActionDetail LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory before deserializing.
            return Serializer.DeserializeResponse<ActionDetail>(System.IO.File.ReadAllText(file));
        }
        #endregion
        #endregion

        #region is per new objects in a copy
        //create a copy of everything in this branch cuz they are used in moving/copying records independently
        //so that a person can create many profiles without doing a ton more work
        //for move things without ids, these Ids should equal 0 so that it is
        //simple to serialize everything each time and the copy/move becomes a "mem operation" that differs
        //only in the end where the prop :Id" is empty..hence new row is inserted on save with defaults
        public ActionDetail CopyWithoutIDs()
        {
            //normal copy..call this fn from the 'main'/'part' where we can access dto
            ActionDetail E = this.Copy();

            //set record ids = 0 so we always insert as "new" rec when we save
            E.Id = 0;

            // ActionId is kept, so the copy still belongs to the same header; setting Id also
            // marks the copy dirty.
            return E;
        }
        #endregion
    }
}

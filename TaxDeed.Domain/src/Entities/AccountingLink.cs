/*
 * Holds one accounting link record as a change-tracked entity: every property setter records the
 * new value, marks the instance dirty and raises PropertyChanged. Reflection helpers read and
 * write properties by name as strings and swallow errors, while Copy round-trips through
 * AccountingLinkDTO to produce a separate instance that UpdateDBCopy stores in DBSynch as a
 * snapshot for later comparison. Instances can also be serialized to and from XML text or files
 * through the shared Serializer. LinkType turns the void flag into the action to take for this
 * link.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Linq;

using TaxDeed.Domain;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Exposes INotifyPropertyChanged so bound views or repositories can observe edits, with the
    /// Dirty flag as a simpler summary that any edit happened.
    /// </summary>
    public class AccountingLink : INotifyPropertyChanged, ICoreLib
    {
        #region Instance Variables
        /// <summary>
        /// Zero is the unsaved value for the key.
        /// </summary>
        private Int64 _id = 0;
        private string _voucherId;
        private Int64? _checkId;
        private decimal? _checkAmount;
        private string _checkNumber;
        private DateTime? _checkIssueDate;
        private string _voidFlag;
        private DateTime? _voidDate;
        private string _voidReason;
        private bool? _processed;
        private Int64 _createByUserId = 0;
        private DateTime _createDate;
        private Int64? _modifyByUserId;
        private DateTime? _modifyDate;
        private bool? _processError;
        private string _processErrorText;
        /// <summary>
        /// Starts false, and only OnPropertyChanged or an explicit Dirty assignment changes it, so
        /// a freshly constructed entity is clean until a property setter runs.
        /// </summary>
        private bool _dirty = false;
        #endregion

        #region PropertyChanged/Dirty
        //to get updates/signals when property on this instance is changed
        public event PropertyChangedEventHandler PropertyChanged;

        //id of this instance to be tracked
        public Guid InstanceID { get; set; }

        //ref to current value of this entity in the db, this is used to compare dirty for fields
        public bool DontResetDBSynch { get; set; }
        public AccountingLink DBSynch { get; set; }

        //call this by repo/svc to make this fields as if we just came from db
        public void UpdateDBCopy()
        {
            //copy this instance into new one and set as dbsynch
            this.DBSynch = this.Copy();
        }

        #endregion

        #region PropertyGetByName/PropertySetByname/CopyFn
        /// <summary>
        /// Returns the named property's value as text, or an empty string when the name matches no
        /// public property, the property is indexed, the value is null or reflection throws.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null) { return string.Empty; }
                // An indexed property would need arguments that GetValue is not given here, so
                // those are reported as empty instead of being read.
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
        /// Like GetPropByName but formats the value as month/day/year with 24-hour time and
        /// milliseconds; a nullable DateTime arrives boxed as a plain DateTime, so the cast works
        /// for both.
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
                            // A property that is not a DateTime makes this cast throw, which the
                            // catch turns into an empty string.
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
            // Any failure, such as a value whose type does not match the property, is swallowed,
            // so callers get no signal that nothing was set.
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
                        // Goes through the property setter, so a successful set also marks the
                        // entity dirty and raises PropertyChanged.
                        info.SetValue(this, value);
                    }
                }
            }
            catch { }
            return;
        }

        //this function uses the DTO lib to create a new copy of this entity
        public AccountingLink Copy()
        {
            // Which fields the copy carries is decided by the two DTO conversion methods, not by
            // this class.
            AccountingLinkDTO dto = AccountingLinkDTO.GetDTOFromDomainEntity(this);
            return AccountingLinkDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion

        //by default we want to add a new instance id so that we can
        //identify the same image's comparison
        public AccountingLink()
        {
            // InstanceID is an auto-property, so this assignment does not touch Dirty.
            this.InstanceID = Guid.NewGuid();
        }

        #region Properties
        /// <summary>
        /// Every setter here raises the change and sets Dirty even when the new value equals the
        /// old one, so assigning the same Id still counts as an edit.
        /// </summary>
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
        public string VoucherId
        {
            get
            {
                return _voucherId;
            }
            set
            {
                _voucherId = value;
                OnPropertyChanged("VoucherId");
            }
        }
        [DataMember]
        public Int64? CheckId
        {
            get
            {
                return _checkId;
            }
            set
            {
                _checkId = value;
                OnPropertyChanged("CheckId");
            }
        }
        [DataMember]
        public decimal? CheckAmount
        {
            get
            {
                return _checkAmount;
            }
            set
            {
                _checkAmount = value;
                OnPropertyChanged("CheckAmount");
            }
        }
        [DataMember]
        public string CheckNumber
        {
            get
            {
                return _checkNumber;
            }
            set
            {
                _checkNumber = value;
                OnPropertyChanged("CheckNumber");
            }
        }
        [DataMember]
        public DateTime? CheckIssueDate
        {
            get
            {
                return _checkIssueDate;
            }
            set
            {
                _checkIssueDate = value;
                OnPropertyChanged("CheckIssueDate");
            }
        }
        /// <summary>
        /// Read by LinkType below to decide what to do with this link.
        /// </summary>
        [DataMember]
        public string VoidFlag
        {
            get
            {
                return _voidFlag;
            }
            set
            {
                _voidFlag = value;
                OnPropertyChanged("VoidFlag");
            }
        }
        [DataMember]
        public DateTime? VoidDate
        {
            get
            {
                return _voidDate;
            }
            set
            {
                _voidDate = value;
                OnPropertyChanged("VoidDate");
            }
        }
        [DataMember]
        public string VoidReason
        {
            get
            {
                return _voidReason;
            }
            set
            {
                _voidReason = value;
                OnPropertyChanged("VoidReason");
            }
        }
        [DataMember]
        public bool? Processed
        {
            get
            {
                return _processed;
            }
            set
            {
                _processed = value;
                OnPropertyChanged("Processed");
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
        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until set.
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
        [DataMember]
        public bool? ProcessError
        {
            get
            {
                return _processError;
            }
            set
            {
                _processError = value;
                OnPropertyChanged("ProcessError");
            }
        }
        [DataMember]
        public string ProcessErrorText
        {
            get
            {
                return _processErrorText;
            }
            set
            {
                _processErrorText = value;
                OnPropertyChanged("ProcessErrorText");
            }
        }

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
            // Reading this says only whether some setter ran since the last reset, not which field
            // changed; DBSynch is the snapshot for field-level comparison.
            get { return _dirty; }
            // Setting this directly raises no PropertyChanged event, so clearing it after a save
            // is silent.
            set { _dirty = value; }
        }

        /// <summary>
        /// this is where we set the dirty flag which means that
        /// we will always save this entity
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // The flag is set before handlers run, so a handler that checks Dirty already sees
            // true.
            this.Dirty = true;
            // With no subscribers only the dirty flag changes.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region XML serialization
        public string ToXML()
        {
            // Passing the runtime type means a derived instance serializes as its own type.
            return Serializer.SerializeResponse(this, GetType());
        }

        //file
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The XML is written to a temporary file first, so the target is not touched until the
            // full text has been written.
            string temp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(temp, xml);
            // Replaces the target file if it already exists.
            System.IO.File.Delete(file);
            System.IO.File.Move(temp, file);
            // After the move the temp path no longer exists; File.Delete does not throw for a
            // missing file.
            System.IO.File.Delete(temp);
        }

        //xml is serialized entire object in xml format
        public static AccountingLink LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<AccountingLink>(xml);
        }

        //file
        public static AccountingLink LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory before deserializing.
            return Serializer.DeserializeResponse<AccountingLink>(System.IO.File.ReadAllText(file));
        }
        #endregion

        public override string ToString()
        {
            // For an entity with Id 42 this gives "AccountingLink id=42".
            return "AccountingLink id=" + this.Id.ToString();
        }

        //what to do with this link, based on the void flag
        public AccountingLinkType LinkType
        {
            get
            {
                // The flag is normalised by NullSafeTrimToLower before matching, so the cases are
                // in lowercase: "c" gives Void; "p", "r" or an empty flag give
                // UpdateCheckNumberAndDate; any other value, for example "x", gives DoNothing.
                switch (VoidFlag.NullSafeTrimToLower())
                {
                    case "c":
                        return AccountingLinkType.Void;
                    case "":
                    case "p":
                    case "r":
                        return AccountingLinkType.UpdateCheckNumberAndDate;
                    default:
                        return AccountingLinkType.DoNothing;
                }
            }
        }
    }
}

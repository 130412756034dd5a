/*
 * Holds one approval record for a check-request queue entry as a change-tracking entity. Each data
 * property setter stores its value, sets Dirty and raises PropertyChanged. Copies are made by a
 * round trip through CheckRequestQueueApprovalDTO, and UpdateDBCopy keeps one such copy in DBSynch
 * as a snapshot. The reflection helpers read and write properties by name as strings, and return
 * empty strings or do nothing rather than throw. XML text and files are written and read through
 * the shared Serializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class CheckRequestQueueApproval : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Backing fields for the DataMember properties below; assigning them directly skips both
        /// the Dirty flag and PropertyChanged.
        /// </summary>
        private long _id;
        private long? _checkRequestQueueId;
        private string _status;
        private string _comment;
        private long? _approvalLevelId;
        private DateTime _createDate;
        private long _createByUserId;
        private DateTime? _modifyDate;
        private long? _modifyByUserId;
        /// <summary>
        /// Set to true by every data property setter through OnPropertyChanged; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot filled by UpdateDBCopy; it stays null until that method runs or a caller
        /// assigns it.
        /// </summary>
        public CheckRequestQueueApproval DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            // Replaces any earlier snapshot with a fresh Copy of the current values.
            DBSynch = this.Copy();
        }


        /// <summary>
        /// Looks the name up among public properties (case-sensitive) and returns ToString of the
        /// value. An unknown name, an indexer, a null value or any exception gives an empty string,
        /// so callers cannot tell a missing property from a null one. For example,
        /// "ApprovalLevelId" holding 7 gives "7" and holding null gives "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var propInfo = GetType().GetProperty(name);
                if (propInfo == null)
                    return string.Empty;
                // An indexed property needs arguments that GetValue(this, null) cannot supply, so
                // it is rejected before the read.
                var indexParams = propInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var value = propInfo.GetValue(this, null);
                if (value == null)
                    return string.Empty;

                return value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetPropByName, but the value is cast to DateTime and formatted as
        /// month/day/year with 24-hour time and milliseconds. The slashes and colons follow the
        /// current culture's separators. A DateTime? with a value boxes as DateTime, so ModifyDate
        /// works, while a null ModifyDate gives "". A non-date property such as Status makes the
        /// cast throw, which is caught and also gives "".
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var propInfo = GetType().GetProperty(name);
                if (propInfo == null)
                    return string.Empty;
                var indexParams = propInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var value = propInfo.GetValue(this, null);
                if (value == null)
                    return string.Empty;

                return ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Assigns through the property setter, so a successful set marks Dirty and raises
        /// PropertyChanged. Every failure is swallowed with no signal: an unknown name, an indexer,
        /// a read-only property or a value of the wrong type, such as a string for Id, leaves the
        /// object unchanged.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var propInfo = GetType().GetProperty(name);
                if (propInfo == null)
                    return;
                var indexParams = propInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return;
                propInfo.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The copy is made by converting to CheckRequestQueueApprovalDTO and back, so the two
        /// mapping methods of that DTO decide which members it carries.
        /// </summary>
        public CheckRequestQueueApproval Copy()
        {
            var obj = TaxDeed.Domain.DTOs.CheckRequestQueueApprovalDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CheckRequestQueueApprovalDTO.GetDomainEntityFromDTO(obj);
        }

        public CheckRequestQueueApproval()
        {
            // Each instance gets a new InstanceID, which tells instances apart even while Id is
            // still 0.
            InstanceID = System.Guid.NewGuid();
        }
        
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value;  OnPropertyChanged("Id"); }
        }
        
        [DataMember]
        public long? CheckRequestQueueId
        {
            get { return _checkRequestQueueId; }
            set { _checkRequestQueueId = value;  OnPropertyChanged("CheckRequestQueueId"); }
        }
        
        [DataMember]
        public string Status
        {
            get { return _status; }
            set { _status = value;  OnPropertyChanged("Status"); }
        }
        
        [DataMember]
        public string Comment
        {
            get { return _comment; }
            set { _comment = value;  OnPropertyChanged("Comment"); }
        }
        
        [DataMember]
        public long? ApprovalLevelId
        {
            get { return _approvalLevelId; }
            set { _approvalLevelId = value;  OnPropertyChanged("ApprovalLevelId"); }
        }
        
        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value;  OnPropertyChanged("CreateDate"); }
        }
        
        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set { _createByUserId = value;  OnPropertyChanged("CreateByUserId"); }
        }
        
        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value;  OnPropertyChanged("ModifyDate"); }
        }
        
        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set { _modifyByUserId = value;  OnPropertyChanged("ModifyByUserId"); }
        }
        /// <summary>
        /// Navigation reference to the owning queue entry. Unlike the properties above, it has no
        /// DataMember attribute and its setter does not mark Dirty.
        /// </summary>
        public virtual CheckRequestQueue CheckRequestQueue { get; set; }

        /// <summary>
        /// Plain flag with no change notification, so clearing it does not mark the object dirty
        /// again.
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
        
        void OnPropertyChanged(string propertyName)
        {
            // Dirty is set before the event fires, so handlers already see the object as changed.
            // Assigning a property its current value still counts as a change.
            Dirty = true;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ToXML()
        {
            // Serializes using the runtime type from GetType(), so a subclass is written with its
            // own members.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            string xmlData = this.ToXML();
            // GetTempFileName creates an empty file. The XML is written there in full and then
            // moved, so the target path only ever appears with complete content. File.Move throws
            // if the target already exists, so an existing target is deleted first.
            string tempFile = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(tempFile, xmlData);
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                System.IO.File.Move(tempFile, file);
            }
            finally
            {
                // This also runs after a successful Move, when tempFile no longer exists;
                // File.Delete does not throw for a missing file.
                System.IO.File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Takes XML text, not a path; LoadXMLFromFile reads a whole file and deserializes its text
        /// in the same way.
        /// </summary>
        public static CheckRequestQueueApproval LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApproval>(xml);
        }

        public static CheckRequestQueueApproval LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApproval>(System.IO.File.ReadAllText(file));
        }

        public override string ToString()
        {
           
                // Returns Status alone, which may be null.
                return (Status);
             
        }
        

        public static CheckRequestQueueApproval CreateNew()
        {
            return new CheckRequestQueueApproval();
        }

        public CheckRequestQueueApproval CopyWithoutIDs()
        {
            CheckRequestQueueApproval newItem = this.Copy();
            // Only Id is cleared, so CheckRequestQueueId and ApprovalLevelId keep their values and
            // the copy still points at the same queue entry. Setting Id goes through the setter,
            // so the copy is marked Dirty.
            newItem.Id = 0;
      
      return newItem;
        }

    }
}

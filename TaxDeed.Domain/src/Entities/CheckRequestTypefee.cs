/*
 * Links a check request type to one fee, with a sequence and a payment amount type, as a
 * change-tracking entity. Each data property setter marks Dirty and raises PropertyChanged. Copies
 * go through CheckRequestTypeFeeDTO, and UpdateDBCopy keeps one such copy in DBSynch.
 * CheckRequestType.HasFeeWithBaseBid reads PaymentAmountType from these rows. XML save and load go
 * through the shared Serializer, and the reflection helpers get and set properties by name without
 * throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class CheckRequestTypeFee : INotifyPropertyChanged, ICoreLib
    {
        private long _id;
        private long? _checkRequestTypeId;
        private long? _feeId;
        private int? _sequence;
        /// <summary>
        /// Compared with "basebid" by CheckRequestType.HasFeeWithBaseBid through CompareValue;
        /// CreateNew sets it to an empty string.
        /// </summary>
        private string _paymentAmountType;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        /// <summary>
        /// Set to true by every data property setter; nothing in this class clears it.
        /// </summary>
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot filled by UpdateDBCopy, null until then unless a caller assigns it.
        /// </summary>
        public CheckRequestTypeFee DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }


        /// <summary>
        /// Returns ToString of the named public property, or an empty string for a missing, indexed
        /// or null property or any exception. For example, Sequence holding 2 gives "2" and holding
        /// null gives "".
        /// </summary>
        public string GetPropByName(string name)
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

                return value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Formats CreateDate or a non-null ModifyDate as month/day/year with 24-hour time and
        /// milliseconds. Any other property fails the cast inside the try and gives "".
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
        /// A successful set goes through the setter and marks Dirty, while a wrong type, a
        /// read-only property or an unknown name is ignored silently.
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
        /// Round trip through CheckRequestTypeFeeDTO; that DTO's mapping decides which members the
        /// copy carries.
        /// </summary>
        public CheckRequestTypeFee Copy()
        {
            var obj = TaxDeed.Domain.DTOs.CheckRequestTypeFeeDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CheckRequestTypeFeeDTO.GetDomainEntityFromDTO(obj);
        }

        public CheckRequestTypeFee()
        {
            // A fresh InstanceID tells new rows apart while their Id is still 0.
            InstanceID = System.Guid.NewGuid();
        }
        
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value;  OnPropertyChanged("Id"); }
        }
        
        [DataMember]
        public long? CheckRequestTypeId
        {
            get { return _checkRequestTypeId; }
            set { _checkRequestTypeId = value;  OnPropertyChanged("CheckRequestTypeId"); }
        }
        
        [DataMember]
        public long? FeeId
        {
            get { return _feeId; }
            set { _feeId = value;  OnPropertyChanged("FeeId"); }
        }
        
        [DataMember]
        public int? Sequence
        {
            get { return _sequence; }
            set { _sequence = value;  OnPropertyChanged("Sequence"); }
        }
        
        [DataMember]
        public string PaymentAmountType
        {
            get { return _paymentAmountType; }
            set { _paymentAmountType = value;  OnPropertyChanged("PaymentAmountType"); }
        }
        
        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set { _createByUserId = value;  OnPropertyChanged("CreateByUserId"); }
        }
        
        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value;  OnPropertyChanged("CreateDate"); }
        }
        
        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set { _modifyByUserId = value;  OnPropertyChanged("ModifyByUserId"); }
        }
        
        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value;  OnPropertyChanged("ModifyDate"); }
        }
        /// <summary>
        /// Navigation back to the owning type. It has no DataMember attribute, setting it does not
        /// mark Dirty, and nothing here keeps it in step with CheckRequestTypeId.
        /// </summary>
        public virtual CheckRequestType CheckRequestType { get; set; }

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
        /// Dirty is set before handlers run, and assigning an unchanged value still counts as a
        /// change.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ToXML()
        {
            // Serializes using the runtime type, so a subclass is written with its own members.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            string xmlData = this.ToXML();
            // The XML is written to a new temp file first and then copied onto the target,
            // replacing the target if it already exists.
            string tempFile = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(tempFile, xmlData);
                System.IO.File.Copy(tempFile, file, true);
            }
            finally
            {
                // The temp file is always removed, and deleting a missing path does not throw.
                System.IO.File.Delete(tempFile);
            }
        }

        public static CheckRequestTypeFee LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestTypeFee>(xml);
        }

        /// <summary>
        /// Reads the whole file as text and deserializes it in the same way as LoadXML.
        /// </summary>
        public static CheckRequestTypeFee LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestTypeFee>(System.IO.File.ReadAllText(file));
        }

        public override string ToString()
        {
           
                return "CheckRequestTypeFee id=" + this.Id.ToString();
             
        }
        

        /// <summary>
        /// Only Sequence and PaymentAmountType get defaults, and both go through setters, so the
        /// item starts Dirty. CheckRequestTypeId and FeeId stay null and Id stays 0.
        /// </summary>
        public static CheckRequestTypeFee CreateNew()
        {
            var item = new CheckRequestTypeFee();
            item.Sequence = 0;
            item.PaymentAmountType = "";
            return item;
        }

        public CheckRequestTypeFee CopyWithoutIDs()
        {
            CheckRequestTypeFee newItem = this.Copy();
            // Only Id is cleared; CheckRequestTypeId and FeeId are kept, so the copy links the
            // same type and fee.
            newItem.Id = 0;
      return newItem;
        }
    }
}

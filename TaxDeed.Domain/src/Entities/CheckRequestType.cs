/*
 * Models a check request type: settings that control how check requests of this type are handled,
 * plus its fee rows in CheckRequestTypeFees. It follows the same change-tracking pattern as the
 * other entities. Each data property setter marks Dirty and raises PropertyChanged, copies go
 * through CheckRequestTypeDTO, and the reflection helpers get and set properties by name without
 * throwing. It also derives approval decisions from the amount settings. AutoApproveOn and
 * AutoDenyOn check whether the thresholds are usable, and AutoAppproveAmount and AutoDenyAmount
 * apply them to one amount. The approval-queue helpers compare an amount with
 * MinAmountForApprovalQueue and date a queue entry ApprovalDays ahead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class CheckRequestType : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Backing fields for the DataMember properties; writing them directly skips Dirty and
        /// PropertyChanged.
        /// </summary>
        private long _id;
        private string _description;
        private int? _sequence;
        private string _programControl;
        private bool? _active;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private long? _partyTypeId;
        private bool? _autoDisburse;
        private bool? _includePaidFeesOnly;
        /// <summary>
        /// The decimal thresholds, the auto-deny flag and ApprovalDays are read through
        /// GetValueOrDefault in the rules below, so null behaves as 0 or false.
        /// </summary>
        private decimal? _minAmountForApprovalQueue;
        private bool? _autoDenyWhenAmountLessThanAutoApprove;
        private decimal? _autoApproveMinAmount;
        private decimal? _autoApproveMaxAmount;
        private int? _approvalDays;
        /// <summary>
        /// Set to true by every data property setter; nothing in this class clears it.
        /// </summary>
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot filled by UpdateDBCopy; it stays null until that method runs or a caller
        /// assigns it.
        /// </summary>
        public CheckRequestType DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }


        /// <summary>
        /// Returns ToString of the named public property. A missing, indexed, null or throwing
        /// property gives an empty string; Active holding true gives "True".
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
        /// Only CreateDate and ModifyDate hold dates here. Any other property fails the DateTime
        /// cast inside the try and gives an empty string, as does a null ModifyDate.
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
        /// Goes through the setters, so a successful call marks Dirty. Setting CheckRequestTypeFees
        /// this way replaces the collection without marking Dirty. Any failure is swallowed
        /// silently.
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
        /// Converts to CheckRequestTypeDTO and back, so that DTO's mapping decides what the copy
        /// carries, including whether fee rows come along.
        /// </summary>
        public CheckRequestType Copy()
        {
            var obj = TaxDeed.Domain.DTOs.CheckRequestTypeDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CheckRequestTypeDTO.GetDomainEntityFromDTO(obj);
        }

        public CheckRequestType()
        {
            InstanceID = System.Guid.NewGuid();
            // The fee collection starts empty rather than null, so HasFeeWithBaseBid can enumerate
            // it on a new instance.
            this.CheckRequestTypeFees = new ObservableCollection<CheckRequestTypeFee>();
        }
        
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value;  OnPropertyChanged("Id"); }
        }
        
        [DataMember]
        public string Description
        {
            get { return _description; }
            set { _description = value;  OnPropertyChanged("Description"); }
        }
        
        [DataMember]
        public int? Sequence
        {
            get { return _sequence; }
            set { _sequence = value;  OnPropertyChanged("Sequence"); }
        }
        
        [DataMember]
        public string ProgramControl
        {
            get { return _programControl; }
            set { _programControl = value;  OnPropertyChanged("ProgramControl"); }
        }
        
        [DataMember]
        public bool? Active
        {
            get { return _active; }
            set { _active = value;  OnPropertyChanged("Active"); }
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
        
        [DataMember]
        public long? PartyTypeId
        {
            get { return _partyTypeId; }
            set { _partyTypeId = value;  OnPropertyChanged("PartyTypeId"); }
        }
        
        [DataMember]
        public bool? AutoDisburse
        {
            get { return _autoDisburse; }
            set { _autoDisburse = value;  OnPropertyChanged("AutoDisburse"); }
        }
        
        [DataMember]
        public bool? IncludePaidFeesOnly
        {
            get { return _includePaidFeesOnly; }
            set { _includePaidFeesOnly = value;  OnPropertyChanged("IncludePaidFeesOnly"); }
        }
        
        [DataMember]
        public decimal? MinAmountForApprovalQueue
        {
            get { return _minAmountForApprovalQueue; }
            set { _minAmountForApprovalQueue = value;  OnPropertyChanged("MinAmountForApprovalQueue"); }
        }
        
        [DataMember]
        public bool? AutoDenyWhenAmountLessThanAutoApprove
        {
            get { return _autoDenyWhenAmountLessThanAutoApprove; }
            set { _autoDenyWhenAmountLessThanAutoApprove = value;  OnPropertyChanged("AutoDenyWhenAmountLessThanAutoApprove"); }
        }
        
        [DataMember]
        public decimal? AutoApproveMinAmount
        {
            get { return _autoApproveMinAmount; }
            set { _autoApproveMinAmount = value;  OnPropertyChanged("AutoApproveMinAmount"); }
        }
        
        [DataMember]
        public decimal? AutoApproveMaxAmount
        {
            get { return _autoApproveMaxAmount; }
            set { _autoApproveMaxAmount = value;  OnPropertyChanged("AutoApproveMaxAmount"); }
        }
        
        [DataMember]
        public int? ApprovalDays
        {
            get { return _approvalDays; }
            set { _approvalDays = value;  OnPropertyChanged("ApprovalDays"); }
        }
        /// <summary>
        /// Has no DataMember attribute and no change notification, so adding or removing fees does
        /// not set Dirty.
        /// </summary>
        public virtual ICollection<CheckRequestTypeFee> CheckRequestTypeFees { get; set; }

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
            return Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            string xmlData = this.ToXML();
            // The XML is written to a temp file first and then copied over the target with
            // overwrite on, so an existing file is replaced.
            string tempFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFile, xmlData);
            System.IO.File.Copy(tempFile, file, true);
            System.IO.File.Delete(tempFile);
        }

        public static CheckRequestType LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestType>(xml);
        }

        public static CheckRequestType LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestType>(System.IO.File.ReadAllText(file));
        }

        public override string ToString()
        {
           
                // Identifies the item by Id only, so every unsaved item with Id 0 prints the same
                // text.
                return "CheckRequestType id=" + this.Id.ToString();
             
        }

        public CheckRequestType CopyWithoutIDs()
        {
            CheckRequestType newItem = this.Copy();
            // Only Id is cleared; PartyTypeId and the other settings carry over from the DTO round
            // trip.
            newItem.Id = 0;
            return newItem;
        }
        /// <summary>
        /// Sets defaults through the setters, so the new item starts Dirty. With both auto-approve
        /// limits at 0, AutoApproveOn is off, and AutoDenyOn is off because its flag is false. The
        /// 0 minimum lets every amount of 0 or more qualify for the approval queue, and
        /// ApprovalDays 0 dates queue entries at the current moment. Id and CreateDate keep their
        /// type defaults.
        /// </summary>
        public static CheckRequestType CreateNew()
        {
            var item = new CheckRequestType();
            item.Active = true;
            item.AutoDisburse = false;
            item.PartyTypeId = 0;
            item.Sequence = 0;
            item.ProgramControl = "";
            item.Description = "";
            item.IncludePaidFeesOnly = true;
            item.MinAmountForApprovalQueue = 0;
            item.AutoDenyWhenAmountLessThanAutoApprove = false;
            item.ApprovalDays = 0;
            item.AutoApproveMinAmount = 0;
            item.AutoApproveMaxAmount = 0;
            return item;
        }
        
        /// <summary>
        /// Recomputed on each read. It returns true at the first fee whose PaymentAmountType,
        /// passed through CompareValue, equals "basebid"; an empty fee collection gives false.
        /// </summary>
        public bool HasFeeWithBaseBid
        {
            get
            {
                foreach (var item in this.CheckRequestTypeFees)
                {
                    if (item.PaymentAmountType.CompareValue() == "basebid")
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Static list shared by all instances; it is null until something assigns it.
        /// </summary>
        public static List<CheckRequestType> Items { get; set; }
        /// <summary>
        /// Both limits must be positive and the minimum must not exceed the maximum. For example,
        /// min 100 with max 500 is on, while min 500 with max 100, or min 0, is off.
        /// </summary>
        public bool AutoApproveOn()
        {
            if (this.AutoApproveMinAmount.GetValueOrDefault() > 0)
                if (this.AutoApproveMaxAmount.GetValueOrDefault() > 0)
                    return this.AutoApproveMinAmount.GetValueOrDefault() <= this.AutoApproveMaxAmount.GetValueOrDefault();

            return false;
        }

        /// <summary>
        /// Needs only the flag and a positive AutoApproveMinAmount. The maximum and the min-max
        /// order are not checked, so it can be on while AutoApproveOn is off.
        /// </summary>
        public bool AutoDenyOn()
        {
            if (this.AutoDenyWhenAmountLessThanAutoApprove.GetValueOrDefault())
                return this.AutoApproveMinAmount.GetValueOrDefault() > 0;

            return false;
        }

        /// <summary>
        /// Inclusive at both ends. With min 100 and max 500, the amounts 100, 250 and 500 are
        /// approved, while 99.99 and 500.01 are not. The method returns false whenever
        /// AutoApproveOn is false.
        /// </summary>
        public bool AutoAppproveAmount(decimal amount)
        {
            if (!AutoApproveOn())
                return false;
            if (amount >= AutoApproveMinAmount.GetValueOrDefault())
                return amount <= AutoApproveMaxAmount.GetValueOrDefault();

            return false;
        }
        /// <summary>
        /// Strictly below the minimum. With min 100, max 500 and the flag on, 99.99 is denied, 100
        /// to 500 is approved, and 600 falls under neither rule.
        /// </summary>
        public bool AutoDenyAmount(decimal amount)
        {
            if (!AutoDenyOn())
                return false;
            return amount < AutoApproveMinAmount.GetValueOrDefault();
        }

        /// <summary>
        /// Inclusive comparison. A null minimum counts as 0, so any amount of 0 or more qualifies;
        /// a minimum of 250 accepts 250 and rejects 249.99.
        /// </summary>
        public bool AmountQualifiesForMinAmountForApprovalQueue(decimal amount)
        {
            return amount >= MinAmountForApprovalQueue.GetValueOrDefault();
        }

        public DateTime GetValidDateForApprovalQueue()
        {
            // Uses local time. A null ApprovalDays gives the current moment, 3 gives the same
            // clock time three days later, and a negative value gives a past date.
            return DateTime.Now.AddDays(ApprovalDays.GetValueOrDefault());
        }

    }
}

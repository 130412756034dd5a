/*
 * Holds one case's auction-sale record: sale and advertising dates, bidder and new-owner details,
 * deposit data, and status flags. Every stored property goes through OnPropertyChanged, which
 * raises change notification and sets Dirty. Reflection helpers read and write properties by name,
 * and Copy and UpdateDBCopy keep a snapshot built by a round trip through CaseAuctionDateDTO. The
 * pulled/posted status is computed from Status together with the optional CaseObject. Deposits
 * live either in the scalar BidderDeposit, PaymentReferenceNumber and PaymentTypeId fields or in
 * DepositPaymentBreakdown as XML; DepositPayments unpacks them into a list and
 * UpdateDepositPaymentBreakdown writes them back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using System.Collections.ObjectModel;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Implements INotifyPropertyChanged so UI bindings see edits, and ICoreLib for the by-name
    /// accessors, Copy and XML methods used below.
    /// </summary>
    public class CaseAuctionDate : INotifyPropertyChanged, ICoreLib
    {
        private long _id;
        private Nullable<long> _caseId;
        private Nullable<System.DateTime> _auctionSaleDate;
        private Nullable<System.DateTime> _advertisingDate1;
        private Nullable<System.DateTime> _advertisingDate2;
        private Nullable<System.DateTime> _advertisingDate3;
        private Nullable<System.DateTime> _advertisingDate4;
        private long _createByUserId;
        private System.DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<System.DateTime> _modifyDate;
        private Nullable<long> _auctionDateId;
        private Nullable<decimal> _bidderBid;
        private Nullable<decimal> _bidderDeposit;
        private string _bidderName;
        private string _bidderPhone;
        private string _bidderAddress1;
        private string _bidderAddress2;
        private string _bidderCity;
        private string _bidderState;
        private string _bidderZip;
        private string _status;
        private Nullable<bool> _struck;
        private Nullable<bool> _noBids;
        private Nullable<bool> _resale;
        private Nullable<bool> _lOLA;
        private Nullable<System.DateTime> _dateLettersMailed;
        private Nullable<long> _paymentTypeId;
        private string _paymentReferenceNumber;
        private Nullable<int> _recordingPages;
        private Nullable<System.DateTime> _oneTimeReAddDate;
        private string _bidderOnlineAuctionNumber;
        private string _newOwnerName;
        private string _newOwnerPhone;
        private string _newOwnerAddress1;
        private string _newOwnerAddress2;
        private string _newOwnerCity;
        private string _newOwnerState;
        private string _newOwnerZip;
        private string _depositPaymentBreakdown;
        /// <summary>
        /// Lazy cache for DepositPayments. It is filled on the first read from the deposit fields
        /// and is not rebuilt when those fields change later.
        /// </summary>
        private ObservableCollection<Payment> _depositPayments;

        /// <summary>
        /// Assigned a fresh Guid in the constructor, so every separately constructed instance gets
        /// its own value even when its data matches another's.
        /// </summary>
        public Guid InstanceID { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Snapshot of this entity made by UpdateDBCopy. It is a separate object, so later edits to
        /// this instance do not change it.
        /// </summary>
        public CaseAuctionDate DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with a new Copy of the current values, so it must run after the edits
        /// that the snapshot should include.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Reads a public instance property by its exact, case-sensitive name and returns ToString
        /// of its value. An unknown name, an indexer, a null value or any exception (including one
        /// thrown inside a getter such as StatusEx) gives an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                // Indexers are refused because GetValue with a null index array throws for them.
                var indexParameters = prop.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                    return string.Empty;
                object value = prop.GetValue(this, null);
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
        /// Same lookup as GetPropByName, but the value is formatted as month/day/year with 24-hour
        /// time and milliseconds. The '/' and ':' in the pattern are the current culture's date and
        /// time separators.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                var indexParameters = prop.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                    return string.Empty;
                object value = prop.GetValue(this, null);
                if (value == null)
                    return string.Empty;
                // A Nullable<DateTime> with a value is boxed as a plain DateTime, so this cast
                // works for both DateTime and DateTime? properties. Any other type throws
                // InvalidCastException, which the catch turns into an empty string.
                DateTime dt = (DateTime)value;
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes a public property by name and swallows every failure. A wrong value type, a
        /// getter-only property or an unknown name all leave the object unchanged with no error.
        /// Setting Posted or NotPosted succeeds but their setters discard the value.
        /// </summary>
        public void SetPropByName(string name, object value)

        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return;
                var indexParameters = prop.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                    return;
                // Goes through the property setter, so a successful write also raises
                // PropertyChanged and sets Dirty.
                prop.SetValue(this, value);
            }
            catch
            { }
        }
        /// <summary>
        /// Builds the copy by converting to CaseAuctionDateDTO and back. The members that mapping
        /// carries decide what the copy holds, and the result is a new, separate object.
        /// </summary>
        public CaseAuctionDate Copy()
        {
            var dto = CaseAuctionDateDTO.GetDTOFromDomainEntity(this);
            return CaseAuctionDateDTO.GetDomainEntityFromDTO(dto);
        }       

        /// <summary>
        /// Only InstanceID is set here, so the flags and RecordingPages stay null. CreateNew is the
        /// factory that gives them values.
        /// </summary>
        public CaseAuctionDate()
        {
            this.InstanceID = Guid.NewGuid();
        }
        /// <summary>
        /// Every persisted property below follows one pattern: store the field, then call
        /// OnPropertyChanged with its own name, which also marks the entity Dirty.
        /// </summary>
        [DataMemberAttribute()]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        [DataMemberAttribute()]
        public Nullable<long> CaseId
        {
            get { return _caseId; }
            set
            {
                _caseId = value;
                OnPropertyChanged("CaseId");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> AuctionSaleDate
        {
            get { return _auctionSaleDate; }
            set
            {
                _auctionSaleDate = value;
                OnPropertyChanged("AuctionSaleDate");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> AdvertisingDate1
        {
            get { return _advertisingDate1; }
            set
            {
                _advertisingDate1 = value;
                OnPropertyChanged("AdvertisingDate1");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> AdvertisingDate2
        {
            get { return _advertisingDate2; }
            set
            {
                _advertisingDate2 = value;
                OnPropertyChanged("AdvertisingDate2");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> AdvertisingDate3
        {
            get { return _advertisingDate3; }
            set
            {
                _advertisingDate3 = value;
                OnPropertyChanged("AdvertisingDate3");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> AdvertisingDate4
        {
            get { return _advertisingDate4; }
            set
            {
                _advertisingDate4 = value;
                OnPropertyChanged("AdvertisingDate4");
            }
        }
        [DataMemberAttribute()]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
        [DataMemberAttribute()]
        public System.DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        [DataMemberAttribute()]
        public Nullable<long> ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        [DataMemberAttribute()]
        public Nullable<long> AuctionDateId
        {
            get { return _auctionDateId; }
            set
            {
                _auctionDateId = value;
                OnPropertyChanged("AuctionDateId");
            }
        }
        [DataMemberAttribute()]
        public Nullable<decimal> BidderBid
        {
            get { return _bidderBid; }
            set
            {
                _bidderBid = value;
                OnPropertyChanged("BidderBid");
            }
        }
        [DataMemberAttribute()]
        public Nullable<decimal> BidderDeposit
        {
            get { return _bidderDeposit; }
            set
            {
                _bidderDeposit = value;
                OnPropertyChanged("BidderDeposit");
            }
        }
        [DataMemberAttribute()]
        public string BidderName
        {
            get { return _bidderName; }
            set
            {
                _bidderName = value;
                OnPropertyChanged("BidderName");
            }
        }
        [DataMemberAttribute()]
        public string BidderPhone
        {
            get { return _bidderPhone; }
            set
            {
                _bidderPhone = value;
                OnPropertyChanged("BidderPhone");
            }
        }
        [DataMemberAttribute()]
        public string BidderAddress1
        {
            get { return _bidderAddress1; }
            set
            {
                _bidderAddress1 = value;
                OnPropertyChanged("BidderAddress1");
            }
        }
        [DataMemberAttribute()]
        public string BidderAddress2
        {
            get { return _bidderAddress2; }
            set
            {
                _bidderAddress2 = value;
                OnPropertyChanged("BidderAddress2");
            }
        }
        [DataMemberAttribute()]
        public string BidderCity
        {
            get { return _bidderCity; }
            set
            {
                _bidderCity = value;
                OnPropertyChanged("BidderCity");
            }
        }
        [DataMemberAttribute()]
        public string BidderState
        {
            get { return _bidderState; }
            set
            {
                _bidderState = value;
                OnPropertyChanged("BidderState");
            }
        }
        [DataMemberAttribute()]
        public string BidderZip
        {
            get { return _bidderZip; }
            set
            {
                _bidderZip = value;
                OnPropertyChanged("BidderZip");
            }
        }
        [DataMemberAttribute()]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        [DataMemberAttribute()]
        public Nullable<bool> Struck
        {
            get { return _struck; }
            set
            {
                _struck = value;
                OnPropertyChanged("Struck");
            }
        }
        [DataMemberAttribute()]
        public Nullable<bool> NoBids
        {
            get { return _noBids; }
            set
            {
                _noBids = value;
                OnPropertyChanged("NoBids");
            }
        }
        [DataMemberAttribute()]
        public Nullable<bool> Resale
        {
            get { return _resale; }
            set
            {
                _resale = value;
                OnPropertyChanged("Resale");
            }
        }
        [DataMemberAttribute()]
        public Nullable<bool> LOLA
        {
            get { return _lOLA; }
            set
            {
                _lOLA = value;
                OnPropertyChanged("LOLA");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> DateLettersMailed
        {
            get { return _dateLettersMailed; }
            set
            {
                _dateLettersMailed = value;
                OnPropertyChanged("DateLettersMailed");
            }
        }
        [DataMemberAttribute()]
        public Nullable<long> PaymentTypeId
        {
            get { return _paymentTypeId; }
            set
            {
                _paymentTypeId = value;
                OnPropertyChanged("PaymentTypeId");
            }
        }
        [DataMemberAttribute()]
        public string PaymentReferenceNumber
        {
            get { return _paymentReferenceNumber; }
            set
            {
                _paymentReferenceNumber = value;
                OnPropertyChanged("PaymentReferenceNumber");
            }
        }
        [DataMemberAttribute()]
        public Nullable<int> RecordingPages
        {
            get { return _recordingPages; }
            set
            {
                _recordingPages = value;
                OnPropertyChanged("RecordingPages");
            }
        }
        [DataMemberAttribute()]
        public Nullable<System.DateTime> OneTimeReAddDate
        {
            get { return _oneTimeReAddDate; }
            set
            {
                _oneTimeReAddDate = value;
                OnPropertyChanged("OneTimeReAddDate");
            }
        }
        [DataMemberAttribute()]
        public string BidderOnlineAuctionNumber
        {
            get { return _bidderOnlineAuctionNumber; }
            set
            {
                _bidderOnlineAuctionNumber = value;
                OnPropertyChanged("BidderOnlineAuctionNumber");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerName
        {
            get { return _newOwnerName; }
            set
            {
                _newOwnerName = value;
                OnPropertyChanged("NewOwnerName");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerPhone
        {
            get { return _newOwnerPhone; }
            set
            {
                _newOwnerPhone = value;
                OnPropertyChanged("NewOwnerPhone");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerAddress1
        {
            get { return _newOwnerAddress1; }
            set
            {
                _newOwnerAddress1 = value;
                OnPropertyChanged("NewOwnerAddress1");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerAddress2
        {
            get { return _newOwnerAddress2; }
            set
            {
                _newOwnerAddress2 = value;
                OnPropertyChanged("NewOwnerAddress2");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerCity
        {
            get { return _newOwnerCity; }
            set
            {
                _newOwnerCity = value;
                OnPropertyChanged("NewOwnerCity");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerState
        {
            get { return _newOwnerState; }
            set
            {
                _newOwnerState = value;
                OnPropertyChanged("NewOwnerState");
            }
        }
        [DataMemberAttribute()]
        public string NewOwnerZip
        {
            get { return _newOwnerZip; }
            set
            {
                _newOwnerZip = value;
                OnPropertyChanged("NewOwnerZip");
            }
        }

        [DataMemberAttribute()]
        public string DepositPaymentBreakdown
        {
            get { return _depositPaymentBreakdown; }
            set
            {
                _depositPaymentBreakdown = value;
                OnPropertyChanged("DepositPaymentBreakdown");
            }
        }
        
        /// <summary>
        /// Navigation to the owning case. The status and payment logic further down reads
        /// CaseObject instead, which is a separate property that callers must assign themselves.
        /// </summary>
        public virtual Case Case { get; set; }

        /// <summary>
        /// Set to true by every OnPropertyChanged call and never cleared here. Resetting it after a
        /// save is up to the caller through the public setter.
        /// </summary>
        private bool _dirty;
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
            }
        }
        /// <summary>
        /// Central change hook. Dirty is set before any listener runs, so a handler that reads
        /// Dirty already sees true.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;            
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Serializes the whole object with the shared Serializer, using the runtime type.
        /// </summary>
        public string ToXML()        
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Writes to a temp file first and then copies it into place, replacing any existing target
        /// file.
        /// </summary>
        public void SaveToXML(string file)
        {
            var result = ToXML();
            var tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, result);
            // The third argument lets Copy overwrite an existing target file instead of throwing.
            File.Copy(tempFile, file, true);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Inverse of ToXML for XML text already in memory. The result is a new instance with its
        /// own InstanceID and no DBSynch snapshot.
        /// </summary>
        public static CaseAuctionDate LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CaseAuctionDate>(xml);
        }

        public static CaseAuctionDate LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CaseAuctionDate>(File.ReadAllText(file));
        }

        public override string ToString()
        {
            // A null AuctionSaleDate is printed as DateTime.MinValue instead of as blank text.
            return "CaseAuctionDate Id=" + this.Id.ToString()+ " AuctionDate=" + this.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);
        }

        /// <summary>
        /// Factory for a new record: the four flags become false and RecordingPages becomes 0
        /// instead of null. Each assignment goes through a setter, so the returned object already
        /// reports Dirty as true.
        /// </summary>
        public static CaseAuctionDate CreateNew()
        {
            var result = new CaseAuctionDate();
            result.NoBids = false;
            result.Struck = false;
            result.Resale = false;
            result.LOLA = false;
            result.NoBids = false;
            result.RecordingPages = 0;
            return result;
        }

        #region Pulled
        /// <summary>
        /// Both Posted and NotPosted are computed on every read. Their empty setters let two-way
        /// bindings or SetPropByName assign them without error, but the assigned value is ignored.
        /// </summary>
        public bool Posted { get { return this.IsPosted(); } set { } }
        public bool NotPosted { get { return !this.Posted; } set { } }

        /// <summary>
        /// Optional link to the case record. When it is null, the redeemed and pulled checks below
        /// rely only on Status.
        /// </summary>
        public TaxDeed.Domain.Entities.Case CaseObject { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Trims and lowercases the text, then compares. True when Status is posted or pulled, or
        /// when StatusEx is redeemed or pulled. For example, with an empty Status and a CaseObject
        /// whose StatusId equals StatIdForRedeem, StatusEx is REDEEMED, so this returns true.
        /// </summary>
        public bool IsPosted()
        { return (this.Status.NullSafeTrim().ToLower()=="posted" ||
                this.Status.NullSafeTrim().ToLower() == "pulled" ||
                this.StatusEx.NullSafeTrim().ToLower() == "REDEEMED".ToLower() ||
                this.StatusEx.NullSafeTrim().ToLower() == "pulled"); }

        /// <summary>
        /// Switches the pulled marker on Status between "PULLED" and empty.
        /// </summary>
        public void TogglePulled()        
        {
            // A redeemed case is locked: the method returns before Status changes and before any
            // notification is raised.
            if (this.CaseObject != null)
            {
                if(this.CaseObject.StatIdForRedeem==this.CaseObject.StatusId)
                {
                    return;
                }
            }
            // Cases are matched on the value returned by CompareValue. A value of pulled becomes
            // empty and an empty value becomes "PULLED". Posted, or any value not listed, leaves
            // Status unchanged.
            switch (this.Status.CompareValue())
            {
                case "pulled":  this.Status = "";
                                break;
                case "":this.Status = "PULLED";
                        break;
                case "posted":
                        break;

            } 
            // Runs even when Status did not change, so bindings on StatusEx, Posted, NotPosted and
            // CanChangePulled always refresh. This call also sets Dirty.
            OnStatusExChanged();
        }
        /// <summary>
        /// Uses the same guards as TogglePulled: false for a redeemed case or a posted Status. It
        /// does not look at CaseObject's pulled status id.
        /// </summary>
        public bool CanChangePulled
        {
            get
            {
                if (this.CaseObject!=null)
                {
                    if (this.CaseObject.StatIdForRedeem == this.CaseObject.StatusId)
                    {
                        return false;
                    }
                }
                if (this.Status.NullSafeTrim().ToLower() == "posted")
                {
                    return false;
                }
                return true;
            }            
        }
        /// <summary>
        /// StatusEx, Posted, NotPosted and CanChangePulled are derived values with no setters of
        /// their own that raise events. Anything that changes Status or CaseObject must call this
        /// method so bindings see their new values.
        /// </summary>
        public void OnStatusExChanged()
        {
            this.RaisePropertyChanged("StatusEx");
            this.RaisePropertyChanged("Posted");
            this.RaisePropertyChanged("NotPosted");
            this.RaisePropertyChanged("CanChangePulled");
        }
        /// <summary>
        /// Public route into the private OnPropertyChanged, so raising an event this way also marks
        /// the entity Dirty.
        /// </summary>
        public void RaisePropertyChanged(string propName)
        {
            OnPropertyChanged(propName);
        }
        /// <summary>
        /// Displayed status. A non-empty Status always wins. When Status is empty, the case's
        /// redeem status id gives "REDEEMED", which is checked before the pulled status id that
        /// gives "PULLED".
        /// </summary>
        public string StatusEx
        {
            get
            {
                if (!this.Status.IsEmpty())
                {
                    return this.Status;
                }
                if (this.CaseObject != null)
                {
                    if (this.CaseObject.StatIdForRedeem == this.CaseObject.StatusId)
                    {
                        return "REDEEMED";
                    }
                    if (this.CaseObject.StatIdForPulled == this.CaseObject.StatusId)
                    {
                        return "PULLED";
                    }
                }
                // Reached when Status is empty and no case status applies. This returns Status as
                // it is, null or empty, not a literal.
                return this.Status;
            }            
        }

        /// <summary>
        /// Status text of the case's final-payment receipt, found by scanning
        /// CaseObject.CaseReceipts.
        /// </summary>
        public string FinalPaymentStatus
        {
            get
            {
                var result = "";
                if (this.CaseObject == null)
                    return "";
                // All four tests require ReceiptTypeId to equal ReceiptTypeForPayment, and the
                // last accepts any status. So the loop stops at the first receipt of that type in
                // collection order and returns its Status. The result is an empty string when
                // there is no CaseObject or no receipt of that type.
                foreach (var cr in this.CaseObject.CaseReceipts)
                {
                    if (cr.Receipt.ReceiptTypeId == this.CaseObject.ReceiptTypeForPayment && cr.Receipt.IsPosted())
                    {
                        result = cr.Receipt.Status;
                        break;
                    }
                    if (cr.Receipt.ReceiptTypeId == this.CaseObject.ReceiptTypeForPayment && cr.Receipt.IsRevised())
                    {
                        result = cr.Receipt.Status;
                        break;
                    }
                    if (cr.Receipt.ReceiptTypeId == this.CaseObject.ReceiptTypeForPayment && cr.Receipt.Status.IsEmpty())
                    {
                        result = cr.Receipt.Status;
                        break;
                    }
                    if (cr.Receipt.ReceiptTypeId == this.CaseObject.ReceiptTypeForPayment)
                    {
                        result = cr.Receipt.Status;
                        break;
                    }
                }
                return result;
            }
        }
        #endregion

        #region Legacy
        /// <summary>
        /// Parses DepositPaymentBreakdown, which UpdateDepositPaymentBreakdown writes from
        /// CaseResult.ToXML, and passes "caseresult" as the second argument to the Serializer.
        /// </summary>
        public CaseResult GetCaseResult()
        {            
            return Serializer.DeserializeResponse<CaseResult>(this.DepositPaymentBreakdown.NullSafeTrim(),"caseresult");
        }

        /// <summary>
        /// Deposit list built once from the stored fields. Without a breakdown, it is a single
        /// payment made from the scalar deposit fields. With a breakdown, it is the payments parsed
        /// from the XML.
        /// </summary>
        public ObservableCollection<Payment> DepositPayments
        {
            get
            {
                if (_depositPayments == null)
                {
                    _depositPayments = new ObservableCollection<Payment>();
                    // In this branch exactly one payment is added, even when BidderDeposit is
                    // null. The list then holds one zero-amount entry instead of being empty.
                    if (this.DepositPaymentBreakdown.IsEmpty())
                    {
                        var p = new Payment();
                        p.Amount = this.BidderDeposit.GetValueOrDefault();
                        p.AuthNum = this.PaymentReferenceNumber.NullSafeTrim();
                        p.PaymentTypeId = this.PaymentTypeId.GetValueOrDefault();
                        _depositPayments.Add(p);
                    }
                    else
                    {
                        // When deserialization returns null, the cache stays as the empty list
                        // made above, so later reads give Count 0.
                        var legacy = GetCaseResult();
                        if (legacy != null)
                        {
                            _depositPayments = new ObservableCollection<Payment>(legacy.Payments);
                            // Falls back to the scalar deposit only when the parsed list is empty
                            // or totals zero and BidderDeposit is positive. The scalar payment is
                            // appended after any zero-amount entries, for example giving 0, 0 and
                            // then 250.
                            if (_depositPayments.Count == 0 || _depositPayments.Sum(t => t.Amount) == 0)
                            {
                                if (this.BidderDeposit.GetValueOrDefault() > 0)
                                {
                                    var p = new Payment();
                                    p.Amount = this.BidderDeposit.GetValueOrDefault();
                                    p.AuthNum = this.PaymentReferenceNumber.NullSafeTrim();
                                    p.PaymentTypeId = this.PaymentTypeId.GetValueOrDefault();
                                    _depositPayments.Add(p);
                                }
                            }
                        }
                    }
                }
                return _depositPayments;
            }
        }

        public bool PaymentModified { get; set; }

        /// <summary>
        /// Writes the edited DepositPayments back to the stored fields; the list's count picks the
        /// storage form. With 0 payments, all four fields become null. With 1, the scalar fields
        /// hold it and the XML is cleared. With 2 or more, the scalar fields are cleared and every
        /// payment goes into the XML. For example, 100 and 50 give BidderDeposit null, a
        /// two-payment breakdown, and a TotalDeposit of 150.
        /// </summary>
        public void UpdateDepositPaymentBreakdown()
        {
            // Reading DepositPayments here fills the cache first if it has not been read yet, so
            // this call never works on an unbuilt list.
            if (this.DepositPayments.Count == 0)
            {
                this.BidderDeposit = null;
                this.PaymentReferenceNumber = null;
                this.PaymentTypeId = null;
                this.DepositPaymentBreakdown = null;
            }
            else if (this.DepositPayments.Count == 1)
            {
                this.BidderDeposit = this.DepositPayments[0].Amount;
                this.PaymentReferenceNumber = this.DepositPayments[0].AuthNum;
                this.PaymentTypeId = this.DepositPayments[0].PaymentTypeId;
                this.DepositPaymentBreakdown = null;
            }
            else
            {
                this.BidderDeposit = null;
                this.PaymentReferenceNumber = null;
                this.PaymentTypeId = null;
                var cr = new CaseResult();
                cr.Payments = this.DepositPayments.ToList();
                this.DepositPaymentBreakdown = cr.ToXML();
            }

            // Raised directly because TotalDeposit has no backing field. The scalar setters above
            // have already marked the entity Dirty.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs("TotalDeposit"));
        }

        /// <summary>
        /// Reads and writes the first payment's amount. The getter returns null only when the list
        /// is empty. The setter creates a blank first payment when needed and stores null as 0.
        /// </summary>
        public decimal? FirstBidderDeposit
        {
            get { if (this.DepositPayments.Count == 0)
                    return null;
                return this.DepositPayments[0].Amount;
            }
            // The setter changes the cached Payment in place and raises events directly. It does
            // not set Dirty or update the stored fields until UpdateDepositPaymentBreakdown runs.
            set { if (this.DepositPayments.Count == 0)
                    this.DepositPayments.Add(new Payment());
                this.DepositPayments[0].Amount = value.GetValueOrDefault();

                if (this.PropertyChanged != null)
                { 
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FirstBidderDeposit"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DepositPayments"));
                }
            }
        }
        /// <summary>
        /// Works like FirstBidderDeposit but for the first payment's type id; a null value is
        /// stored as 0.
        /// </summary>
        public long? FirstPaymentTypeId
        {
            get
            {
                if (this.DepositPayments.Count == 0)
                    return null;
                return this.DepositPayments[0].PaymentTypeId;
            }
            set
            {
                if (this.DepositPayments.Count == 0)
                    this.DepositPayments.Add(new Payment());
                this.DepositPayments[0].PaymentTypeId = value.GetValueOrDefault();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FirstPaymentTypeId"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DepositPayments"));
                }
            }
        }
        /// <summary>
        /// Works like FirstBidderDeposit but for the first payment's AuthNum. Null is stored as it
        /// is, not replaced.
        /// </summary>
        public string FirstPaymentReferenceNumber
        {
            get
            {
                if (this.DepositPayments.Count == 0)
                    return null;
                return this.DepositPayments[0].AuthNum;
            }
            set
            {
                if (this.DepositPayments.Count == 0)
                    this.DepositPayments.Add(new Payment());
                this.DepositPayments[0].AuthNum = value;

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FirstPaymentReferenceNumber"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DepositPayments"));
                }
            }
        }

        /// <summary>
        /// Sum of all payment amounts, or null when the list is empty. With the one-entry list
        /// built from an empty breakdown and a null BidderDeposit, this gives 0, not null.
        /// </summary>
        public decimal? TotalDeposit
        {
            get
            {
                if (this.DepositPayments.Count == 0)                
                    return null;
                return this.DepositPayments.Sum(t => t.Amount);                
            }
            // Assigning the total changes only the first payment. With payments of 100 and 50,
            // setting 200 makes the first 200, so a later read gives 250.
            set
            {
                this.FirstBidderDeposit = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TotalDeposit"));
            }
        }

        /// <summary>
        /// Raises change events for every computed payment property at once, for use after
        /// DepositPayments items are edited directly. It does not set Dirty or touch the stored
        /// fields.
        /// </summary>
        public void UpdatePaymentProperties()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("FirstBidderDeposit"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("FirstPaymentTypeId"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("FirstPaymentReferenceNumber"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("TotalDeposit"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("DepositPayments"));
            }
        }
        #endregion
    }
}

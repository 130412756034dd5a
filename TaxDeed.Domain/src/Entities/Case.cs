/*
 * Models one tax deed case as a bindable entity. It holds scalar fields persisted through
 * change-notifying properties, child collections of parties, documents, fees, receipts, check
 * requests and auction dates, and many members that derive money totals, counts, dates and display
 * strings from those children. Many amounts start from TotalFee, which sums the DisburseAmount of
 * CaseFees whose program control matches a code; applicantpayout, the surplus figures and the
 * interest members are built on those sums. Lookup ids, party type ids, the status list and rule
 * switches are plain properties that callers fill before reading the derived members; left at 0 or
 * null, lookups match nothing, match untyped rows or fall to default branches. Setting any
 * persisted property marks the case Dirty, while computed members are announced only when
 * OnTotalFeesChange or UpdateLedgers raise their names.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;
using ExpressMath;
using System.Reflection;
using System.Text;
using System.Runtime.Serialization;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Implements INotifyPropertyChanged for data binding, and ICoreLib. Besides the persisted
    /// values, an instance carries a DBSynch snapshot, cached link, owner and applicant strings
    /// that stay empty until their Set methods run, and configuration ids that many computed
    /// members read.
    /// </summary>
    public class Case : INotifyPropertyChanged, ICoreLib
    {
		/// <summary>
		/// Backing fields for the persisted properties. Within this class each one is read and
		/// written only by its own property, so every change passes through OnPropertyChanged.
		/// </summary>
		private long _id;
		private string _parcelID;
		private string _taxCollectorNumber;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private string _taxCertificateNumber;
		private DateTime? _saleDate;
		private DateTime? _applicationDate;
		private long? _statusId;
		private decimal? _baseBid;
		private decimal? _highBid;
		private decimal? _surplus;
		private string _fullLegal;
		private long? _auctionDateId;
		private DateTime? _issuedDate;
		private decimal? _assessedValue;
		private bool? _vacantProperty;
		private string _propertyAddress1;
		private string _propertyAddress2;
		private string _propertyCity;
		private string _propertyState;
		private string _propertyZip;
		private bool? _homestead;
		private string _caseNumber;
		private bool? _sheriffPosting;
		private bool? _countyHeld;
		private decimal? _sheriffFee;
		private int? _advertisingDates;
		private DateTime? _certificationDate;
		private DateTime? _receivedDate;
		private decimal? _totalCertified;
		private decimal? _line1;
		private decimal? _line2;
		private decimal? _line3;
		private decimal? _line4;
		private decimal? _line5;
		private decimal? _line6;
		private decimal? _line7;
		private string _location;
		private bool? _showInSurplusList;
		private decimal? _bidCredit;
		private decimal? _openingBid;
		private string _onlineAuctionStatus;
		private string _onlineAuctionKey;
		private bool? _onlineAuctionNeedToSend;
		private int? _pagesToRecord;
		private int? _buildings;
		private decimal? _surplusFundsToDisburse;
		private decimal? _surplusFees;
		private decimal? _surplusDisbursed;
		private decimal? _surplusRemaining;
		private DateTime? _surplusLastCalculatedDate;
		private int? _caseType;
        #region properties
		/// <summary>
		/// Every persisted property follows one pattern: assign the backing field, then call
		/// OnPropertyChanged with the property's own name. There is no equality check, so assigning
		/// the same value again still sets Dirty and raises PropertyChanged. A rename must keep the
		/// string literal in step with the property name, or listeners will watch a name that is
		/// never raised.
		/// </summary>
		[DataMember]		public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
		[DataMember]		public string ParcelID
        {
            get { return _parcelID; }
            set { _parcelID = value; OnPropertyChanged("ParcelID"); }
        }
		[DataMember]		public string TaxCollectorNumber
        {
            get { return _taxCollectorNumber; }
            set { _taxCollectorNumber = value; OnPropertyChanged("TaxCollectorNumber"); }
        }
		[DataMember]		public long CreateByUserId
        {
            get { return _createByUserId; }
            set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); }
        }
		/// <summary>
		/// CreateDate is not nullable, so a case that never had it set holds DateTime.MinValue
		/// rather than null.
		/// </summary>
		[DataMember]		public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }
		[DataMember]		public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
        }
		[DataMember]		public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value; OnPropertyChanged("ModifyDate"); }
        }
		[DataMember]		public string TaxCertificateNumber
        {
            get { return _taxCertificateNumber; }
            set { _taxCertificateNumber = value; OnPropertyChanged("TaxCertificateNumber"); }
        }
		[DataMember]		public DateTime? SaleDate
        {
            get { return _saleDate; }
            set { _saleDate = value; OnPropertyChanged("SaleDate"); }
        }
		[DataMember]		public DateTime? ApplicationDate
        {
            get { return _applicationDate; }
            set { _applicationDate = value; OnPropertyChanged("ApplicationDate"); }
        }
		/// <summary>
		/// StatusId is compared against StatIdForLOLA, StatIdForPulled, StatIdForRedeem and the ids
		/// in StatusList. ISLOLA, StatusDesc, UpdateCaseAuctionStatus and RedeemedWashOut read a
		/// null value as 0. OnlineAuctionStatusRefCode and CheckToUpdateOnlineAuction compare the
		/// nullable directly, so there a null matches no status.
		/// </summary>
		[DataMember]		public long? StatusId
        {
            get { return _statusId; }
            set { _statusId = value; OnPropertyChanged("StatusId"); }
        }
		[DataMember]		public decimal? BaseBid
        {
            get { return _baseBid; }
            set { _baseBid = value; OnPropertyChanged("BaseBid"); }
        }
		[DataMember]		public decimal? HighBid
        {
            get { return _highBid; }
            set { _highBid = value; OnPropertyChanged("HighBid"); }
        }
		[DataMember]		public decimal? Surplus
        {
            get { return _surplus; }
            set { _surplus = value; OnPropertyChanged("Surplus"); }
        }
		[DataMember]		public string FullLegal
        {
            get { return _fullLegal; }
            set { _fullLegal = value; OnPropertyChanged("FullLegal"); }
        }
		/// <summary>
		/// AuctionDateId selects which CaseAuctionDates entry is current. The lookups read null as
		/// 0 on both sides, so a null id matches an entry whose AuctionDateId is null or 0.
		/// </summary>
		[DataMember]		public long? AuctionDateId
        {
            get { return _auctionDateId; }
            set { _auctionDateId = value; OnPropertyChanged("AuctionDateId"); }
        }
		[DataMember]		public DateTime? IssuedDate
        {
            get { return _issuedDate; }
            set { _issuedDate = value; OnPropertyChanged("IssuedDate"); }
        }
		[DataMember]		public decimal? AssessedValue
        {
            get { return _assessedValue; }
            set { _assessedValue = value; OnPropertyChanged("AssessedValue"); }
        }
		[DataMember]		public bool? VacantProperty
        {
            get { return _vacantProperty; }
            set { _vacantProperty = value; OnPropertyChanged("VacantProperty"); }
        }
		[DataMember]		public string PropertyAddress1
        {
            get { return _propertyAddress1; }
            set { _propertyAddress1 = value; OnPropertyChanged("PropertyAddress1"); }
        }
		[DataMember]		public string PropertyAddress2
        {
            get { return _propertyAddress2; }
            set { _propertyAddress2 = value; OnPropertyChanged("PropertyAddress2"); }
        }
		[DataMember]		public string PropertyCity
        {
            get { return _propertyCity; }
            set { _propertyCity = value; OnPropertyChanged("PropertyCity"); }
        }
		[DataMember]		public string PropertyState
        {
            get { return _propertyState; }
            set { _propertyState = value; OnPropertyChanged("PropertyState"); }
        }
		[DataMember]		public string PropertyZip
        {
            get { return _propertyZip; }
            set { _propertyZip = value; OnPropertyChanged("PropertyZip"); }
        }
		[DataMember]		public bool? Homestead
        {
            get { return _homestead; }
            set { _homestead = value; OnPropertyChanged("Homestead"); }
        }
		[DataMember]		public string CaseNumber
        {
            get { return _caseNumber; }
            set { _caseNumber = value; OnPropertyChanged("CaseNumber"); }
        }
		[DataMember]		public bool? SheriffPosting
        {
            get { return _sheriffPosting; }
            set { _sheriffPosting = value; OnPropertyChanged("SheriffPosting"); }
        }
		[DataMember]		public bool? CountyHeld
        {
            get { return _countyHeld; }
            set { _countyHeld = value; OnPropertyChanged("CountyHeld"); }
        }
		[DataMember]		public decimal? SheriffFee
        {
            get { return _sheriffFee; }
            set { _sheriffFee = value; OnPropertyChanged("SheriffFee"); }
        }
		[DataMember]		public int? AdvertisingDates
        {
            get { return _advertisingDates; }
            set { _advertisingDates = value; OnPropertyChanged("AdvertisingDates"); }
        }
		[DataMember]		public DateTime? CertificationDate
        {
            get { return _certificationDate; }
            set { _certificationDate = value; OnPropertyChanged("CertificationDate"); }
        }
		[DataMember]		public DateTime? ReceivedDate
        {
            get { return _receivedDate; }
            set { _receivedDate = value; OnPropertyChanged("ReceivedDate"); }
        }
		[DataMember]		public decimal? TotalCertified
        {
            get { return _totalCertified; }
            set { _totalCertified = value; OnPropertyChanged("TotalCertified"); }
        }
		/// <summary>
		/// Line1 through Line7 and TotalCertified are subtracted in applicantpayout when CountyHeld
		/// is true and the matching DisburseCountyHeld...ToTaxCollector flag is set.
		/// RecertifyAmount subtracts either Line7 or TotalCertified from applicantpayout, depending
		/// on the fee formula.
		/// </summary>
		[DataMember]		public decimal? Line1
        {
            get { return _line1; }
            set { _line1 = value; OnPropertyChanged("Line1"); }
        }
		[DataMember]		public decimal? Line2
        {
            get { return _line2; }
            set { _line2 = value; OnPropertyChanged("Line2"); }
        }
		[DataMember]		public decimal? Line3
        {
            get { return _line3; }
            set { _line3 = value; OnPropertyChanged("Line3"); }
        }
		[DataMember]		public decimal? Line4
        {
            get { return _line4; }
            set { _line4 = value; OnPropertyChanged("Line4"); }
        }
		[DataMember]		public decimal? Line5
        {
            get { return _line5; }
            set { _line5 = value; OnPropertyChanged("Line5"); }
        }
		[DataMember]		public decimal? Line6
        {
            get { return _line6; }
            set { _line6 = value; OnPropertyChanged("Line6"); }
        }
		[DataMember]		public decimal? Line7
        {
            get { return _line7; }
            set { _line7 = value; OnPropertyChanged("Line7"); }
        }
		[DataMember]		public string Location
        {
            get { return _location; }
            set { _location = value; OnPropertyChanged("Location"); }
        }
		[DataMember]		public bool? ShowInSurplusList
        {
            get { return _showInSurplusList; }
            set { _showInSurplusList = value; OnPropertyChanged("ShowInSurplusList"); }
        }
		[DataMember]		public decimal? BidCredit
        {
            get { return _bidCredit; }
            set { _bidCredit = value; OnPropertyChanged("BidCredit"); }
        }
		[DataMember]		public decimal? OpeningBid
        {
            get { return _openingBid; }
            set { _openingBid = value; OnPropertyChanged("OpeningBid"); }
        }
		[DataMember]		public string OnlineAuctionStatus
        {
            get { return _onlineAuctionStatus; }
            set { _onlineAuctionStatus = value; OnPropertyChanged("OnlineAuctionStatus"); }
        }
		[DataMember]		public string OnlineAuctionKey
        {
            get { return _onlineAuctionKey; }
            set { _onlineAuctionKey = value; OnPropertyChanged("OnlineAuctionKey"); }
        }
		/// <summary>
		/// CheckToUpdateOnlineAuction sets this to true when the generated auction data changes.
		/// Nothing in this class sets it back to false.
		/// </summary>
		[DataMember]		public bool? OnlineAuctionNeedToSend
        {
            get { return _onlineAuctionNeedToSend; }
            set { _onlineAuctionNeedToSend = value; OnPropertyChanged("OnlineAuctionNeedToSend"); }
        }
		[DataMember]		public int? PagesToRecord
        {
            get { return _pagesToRecord; }
            set { _pagesToRecord = value; OnPropertyChanged("PagesToRecord"); }
        }
		/// <summary>
		/// Buildings is read through BuildingsToPost, which treats null, zero and negative counts
		/// as one building. CreateNew starts it at 1.
		/// </summary>
		[DataMember]		public int? Buildings
        {
            get { return _buildings; }
            set { _buildings = value; OnPropertyChanged("Buildings"); }
        }
		/// <summary>
		/// UpdateSurplusFundsAmounts writes the four Surplus* amounts and SurplusLastCalculatedDate
		/// together. They are stored values, so they go stale until that method runs again.
		/// </summary>
		[DataMember]		public decimal? SurplusFundsToDisburse
        {
            get { return _surplusFundsToDisburse; }
            set { _surplusFundsToDisburse = value; OnPropertyChanged("SurplusFundsToDisburse"); }
        }
		[DataMember]		public decimal? SurplusFees
        {
            get { return _surplusFees; }
            set { _surplusFees = value; OnPropertyChanged("SurplusFees"); }
        }
		[DataMember]		public decimal? SurplusDisbursed
        {
            get { return _surplusDisbursed; }
            set { _surplusDisbursed = value; OnPropertyChanged("SurplusDisbursed"); }
        }
		[DataMember]		public decimal? SurplusRemaining
        {
            get { return _surplusRemaining; }
            set { _surplusRemaining = value; OnPropertyChanged("SurplusRemaining"); }
        }
		[DataMember]		public DateTime? SurplusLastCalculatedDate
        {
            get { return _surplusLastCalculatedDate; }
            set { _surplusLastCalculatedDate = value; OnPropertyChanged("SurplusLastCalculatedDate"); }
        }
		/// <summary>
		/// CaseType holds the integer value of a TheCaseType member. TypeofCase maps it back,
		/// sending null and unknown values to Normal.
		/// </summary>
		[DataMember]		public int? CaseType
        {
            get { return _caseType; }
            set { _caseType = value; OnPropertyChanged("CaseType"); }
        }
        /// <summary>
        /// The constructor fills each child collection with an empty ObservableCollection, so they
        /// are non-null after construction unless a caller assigns null. Many members here iterate
        /// them without null checks.
        /// </summary>
        public virtual ICollection<Party> Parties { get; set; }
        public virtual ICollection<Document> Documents { get; set; }
        public virtual ICollection<Note> Notes { get; set; }
        public virtual ICollection<Task> Tasks { get; set; }
        public virtual ICollection<CaseFee> CaseFees { get; set; }
        public virtual ICollection<CaseAuctionDate> CaseAuctionDates { get; set; }
        public virtual ICollection<CaseReceipt> CaseReceipts { get; set; }
        public virtual ICollection<CaseCheckRequest> CaseCheckRequests { get; set; }
        public virtual ICollection<Claim> Claims { get; set; }
        #endregion
        #region DTO
        /// <summary>
        /// Starts null and is filled only by UpdateDBCopy or by a caller assigning DBSynch.
        /// </summary>
        private Case _dbSynch;

        /// <summary>
        /// Assigned a new Guid in the constructor, so two separately constructed instances differ
        /// even when their Id values match.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Case DBSynch
        {
            get
            {
                return _dbSynch;
            }
            set
            {
                _dbSynch = value;
            }
        }
        /// <summary>
        /// Replaces the snapshot with a new Case produced by Copy, so DBSynch holds the values as
        /// they stood at this call. The previous snapshot object is dropped rather than updated.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }
        /// <summary>
        /// Reads a public property of the runtime type by its exact, case-sensitive name through
        /// reflection and returns its ToString text. An unknown name, an indexer, a null value or
        /// any exception, including an ambiguous match, all give an empty string. Callers therefore
        /// cannot tell a blank value from a bad name. Numbers and dates are formatted with the
        /// current culture.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var myType = this.GetType();
                var propInfo = myType.GetProperty(name);

                if (propInfo == null)
                {
                    return string.Empty;
                }

                // An indexed property cannot be read with a null index list, so indexers are
                // turned away before GetValue runs.
                var para = propInfo.GetIndexParameters();
                if (para != null && para.Count() > 0)
                {
                    return string.Empty;
                }


                var val = propInfo.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }

                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses the same lookup as GetPropByName, but casts the value to DateTime and writes it as
        /// month/day/year with a 24-hour time and milliseconds. A nullable date that has a value
        /// boxes as a plain DateTime, so the cast works for both DateTime and DateTime? properties.
        /// A non-date property throws InvalidCastException, which the catch turns into an empty
        /// string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var myType = this.GetType();
                var propInfo = myType.GetProperty(name);

                if (propInfo == null)
                {
                    return string.Empty;
                }

                var para = propInfo.GetIndexParameters();
                if (para != null && para.Count() > 0)
                {
                    return string.Empty;
                }


                var val = propInfo.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                return ((DateTime)val).ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Writes a property by exact name through reflection without any type conversion, so the
        /// value must already be assignable to the property type. Unknown names, indexers,
        /// read-only properties and mismatched types all end silently with nothing changed, because
        /// every exception is swallowed. When the write succeeds on a persisted property, its
        /// setter still raises OnPropertyChanged and sets Dirty.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var myType = this.GetType();
                var propInfo = myType.GetProperty(name);

                if (propInfo == null)
                {
                    return;
                }

                var para = propInfo.GetIndexParameters();
                if (para != null && para.Count() > 0)
                {
                    return;
                }

                propInfo.SetValue(this, value);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a separate Case by converting this one to a CaseDTO and back. The copy holds
        /// whatever that round trip carries.
        /// </summary>
        public Case Copy()
        {
            var dto = Domain.DTOs.CaseDTO.GetDTOFromDomainEntity(this);

            return Domain.DTOs.CaseDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion
        /// <summary>
        /// Every child collection starts as an empty ObservableCollection, and InstanceID gets a
        /// fresh Guid. No persisted property is set here, so a plain new Case is not Dirty, unlike
        /// one returned by CreateNew.
        /// </summary>
        public Case()
        {
            InstanceID = Guid.NewGuid();
            Parties = new ObservableCollection<Party>();
            Documents = new ObservableCollection<Document>();
            Notes = new ObservableCollection<Note>();
            Tasks = new ObservableCollection<Task>();
            CaseFees = new ObservableCollection<CaseFee>();
            CaseAuctionDates = new ObservableCollection<CaseAuctionDate>();
            CaseReceipts = new ObservableCollection<CaseReceipt>();
            CaseCheckRequests = new ObservableCollection<CaseCheckRequest>();
            Claims = new ObservableCollection<Claim>();
        }

        /// <summary>
        /// Every persisted setter sets this to true through OnPropertyChanged. Nothing in this
        /// class clears it; resetting it is left to callers through the Dirty setter.
        /// </summary>
        private bool _dirty = false;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Dirty is set before the event is raised, so a handler that reads Dirty already sees
        /// true. With no subscribers the event field is null and only the flag changes.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Serialize / DeSerialize
        /// <summary>
        /// Serializes the object with the shared Serializer. It passes the runtime type, so a
        /// derived type is written with its own members.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Writes the XML to a new temporary file first. Only then does it delete any existing
        /// target and move the temporary file into its place, so an exception while serializing or
        /// writing leaves the old file as it was. File.Move needs the target path to be free, which
        /// is why the existing file is deleted just before the move.
        /// </summary>
        public void SaveToXML(string file)
        {
            string contents = ToXML();
            string tmp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmp, contents);
            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
            System.IO.File.Move(tmp, file);
            System.IO.File.Delete(tmp);
        }
        /// <summary>
        /// Parses XML in the form ToXML writes back into a Case through the shared Serializer.
        /// LoadXMLFromFile does the same after reading the whole file as text.
        /// </summary>
        public static Case LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Case>(xml);
        }
        public static Case LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<Case>(System.IO.File.ReadAllText(file));
        }
        #endregion

        public delegate void MessageHandler(string message);
        /// <summary>
        /// RaiseMessage passes its text to subscribers of this event. With no subscribers,
        /// RaiseMessage does nothing.
        /// </summary>
        public event MessageHandler TheMessage;
        /// <summary>
        /// RaiseMessage
        /// </summary>
        /// <param name="message"></param>
        public void RaiseMessage(string message)
        {
            if (TheMessage != null)
            {
                TheMessage(message);
            }
        }
        #region DontReset
        /// <summary>
        /// These are plain settings without DataMember or change notification. Assigning them
        /// neither raises PropertyChanged nor marks the case Dirty.
        /// </summary>
        public bool ERecordNoSendCaseNumAndParcel{ get;set;}
        public bool AuctionReviewFirst { get; set; }
        public bool UseFastAutoDisburseCall { get; set; }

        #endregion

        #region Images

        /// <summary>
        /// Marks document images as selected from a comma-separated list of
        /// caseId.documentId.imageSequence triples. Every image on every document is deselected
        /// first, so the list replaces the old selection instead of adding to it. For example, with
        /// Id 12 the list "12.5.2,13.5.1,12.x.3" selects only image sequence 2 of document 5: the
        /// second entry names another case, and the third fails to parse its document id.
        /// </summary>
        public void SetSelectedImages(string list)
        {
            foreach (var d in Documents)
            {
                foreach (var i in d.DocumentImages)
                {
                    i.Selected = false;
                }
            }
            // A null list throws here, after the deselection loop has already run. An empty string
            // yields one empty entry, which the three-part test discards, so nothing ends up
            // selected.
            var theList=list.Split(',');
            foreach (var l in theList)
            {
                var x=l.Split('.');
                if (x.Length==3)
                {
                    long caseId=0;
                    long documentId = 0;
                    long imageSeq = 0;
                    // A failed TryParse leaves 0, and a document id or sequence of 0 is rejected
                    // below. The case id must equal this.Id, so on a case with Id 0 a case part
                    // that fails to parse still matches.
                    long.TryParse(x[0], out caseId);
                    long.TryParse(x[1], out documentId);
                    long.TryParse(x[2], out imageSeq);
                    if (caseId==this.Id && documentId>0 && imageSeq>0)
                    {
                        var document = Documents.FirstOrDefault(t => t.Id == documentId);
                        // A missing document gives null through ?., which stops the image search.
                        // An image with a null ImageSequence reads as 0, which never equals a
                        // sequence above 0.
                        var image=document?.DocumentImages.FirstOrDefault(t => t.ImageSequence.GetValueOrDefault() == imageSeq);
                        if (image != null)
                        {
                            image.Selected=true;
                        }
                    }
                }
            }
        }
        #endregion
        #region Misc Calculated Fields

        /// <summary>
        /// Joins the four advertising dates of the current auction date entry as MM/dd/yyyy,
        /// separated by ", ". The entry is the first CaseAuctionDates item whose AuctionDateId
        /// equals this case's, both read with null as 0, and its id must be above 0; otherwise the
        /// result is an empty string. A null advertising date is not left out: it prints as
        /// DateTime.MinValue in the same format.
        /// </summary>
        public string AdvertisingDatesComma
        {
            get
            {
                string dates = "";
                var caseAuction = CaseAuctionDates.FirstOrDefault(t=>t.AuctionDateId.GetValueOrDefault() == this.AuctionDateId.GetValueOrDefault());
                if (caseAuction != null)
                {
                    if (caseAuction.AuctionDateId.GetValueOrDefault() > 0)
                    {
                        dates += caseAuction.AdvertisingDate1.GetValueOrDefault().ToString("MM/dd/yyyy") + ", ";
                        dates += caseAuction.AdvertisingDate2.GetValueOrDefault().ToString("MM/dd/yyyy") + ", ";
                        dates += caseAuction.AdvertisingDate3.GetValueOrDefault().ToString("MM/dd/yyyy") + ", ";
                        dates += caseAuction.AdvertisingDate4.GetValueOrDefault().ToString("MM/dd/yyyy");
                    }
                }
                return dates;
            }
        }
        /// <summary>
        /// AdvertisingDatesLine
        /// </summary>
        public string AdvertisingDatesLine
        {
            // Selects and formats the dates the same way as AdvertisingDatesComma, but separates
            // them with newlines. The result is four lines with no trailing newline.
            get
            {
                string dates = "";
                var caseAuction = CaseAuctionDates.FirstOrDefault(t => t.AuctionDateId.GetValueOrDefault() == this.AuctionDateId.GetValueOrDefault());
                if (caseAuction != null)
                {
                    if (caseAuction.AuctionDateId.GetValueOrDefault() > 0)
                    {
                        dates += caseAuction.AdvertisingDate1.GetValueOrDefault().ToString("MM/dd/yyyy") + "\n";
                        dates += caseAuction.AdvertisingDate2.GetValueOrDefault().ToString("MM/dd/yyyy") + "\n";
                        dates += caseAuction.AdvertisingDate3.GetValueOrDefault().ToString("MM/dd/yyyy") + "\n";
                        dates += caseAuction.AdvertisingDate4.GetValueOrDefault().ToString("MM/dd/yyyy");
                    }
                }
                return dates;
            }
        }

        /// <summary>
        /// A null TaxCertificateNumber concatenates as empty text, so this does not throw on it.
        /// </summary>
        public override string ToString()
        {
            return "Case: Id=" + Id.ToString() + "  Tax Cert=" + TaxCertificateNumber;
        }
        /// <summary>
        /// BuildingsToPost
        /// </summary>
        public int BuildingsToPost
        {
            // Treats a null, zero or negative Buildings as one building, so null or 0 gives 1 and
            // 3 gives 3. The setter writes through Buildings, which raises its change notification
            // and marks the case Dirty. Assigning 0 stores 0, while the getter still reports 1.
            get
            {
                if (Buildings.GetValueOrDefault() <= 0)
                {
                    return 1;
                }
                return Buildings.GetValueOrDefault();
            }
            set
            {
                Buildings = value;
            }
        }
        /// <summary>
        /// NonCountyHeld
        /// </summary>
        public bool NonCountyHeld
        {
            // A null CountyHeld counts as not county held, so this is true for both false and
            // null.
            get
            {
                return (CountyHeld.GetValueOrDefault() == false);
            }
        }
        /// <summary>
        /// Is LOLA
        /// </summary>
        public bool ISLOLA
        {
            // Compares the configured LOLA status id with StatusId, reading null as 0. When
            // StatIdForLOLA is left at 0 and StatusId is null, the result is true.
            get
            {
                return StatIdForLOLA == StatusId.GetValueOrDefault();
            }
        }

        /// <summary>
        /// LandsAvailableAmount
        /// </summary>
        public decimal LandsAvailableAmount
        {
            // This is the total DisburseAmount of fees with program control dr513.19.2, read
            // through dr513_192.
            get { return dr513_192; }
        }
        /// <summary>
        /// LandsAvailableAmountFormatted
        /// </summary>
        public string LandsAvailableAmountFormatted
        {
            get { return LandsAvailableAmount.ToString("c"); }
        }
        /// <summary>
        /// LandsAvailableDate
        /// </summary>
        public DateTime LandsAvailableDate
        {
            // Returns the FeeDate of the first dr513.19.1 fee in collection order, reading a null
            // FeeDate as DateTime.MinValue. With no such fee it returns DateTime.MinValue.
            // ReAdvertisingFeesInterestForRedeemed looks up the same code but takes the fee with
            // the highest Id, so when several exist the two can pick different fees.
            get
            {
                foreach (var l in CaseFees)
                {
                    if (l.ProgramControl.NullSafeTrim().ToLower() == "dr513.19.1")
                    {
                        return l.FeeDate.GetValueOrDefault();
                    }
                }
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// LandsAvailableDateFormatted
        /// </summary>
        public string LandsAvailableDateFormatted
        {
            get { return LandsAvailableDate.ToString("MM/dd/yyyy"); }
        }
        /// <summary>
        /// LandsAvaiablePurchaseInfo
        /// </summary>
        public string LandsAvaiablePurchaseInfo
        {
            // Empty unless ISLOLA is true. Otherwise it is the currency-formatted amount, five
            // spaces, then "Valid Through:" with the abbreviated month and four-digit year of
            // LandsAvailableDate, in parentheses.
            get 
            {
                if (ISLOLA == false)
                {
                    return "";
                }
                return LandsAvailableAmountFormatted + "     (Valid Through: " + LandsAvailableDate.ToString("MMM yyyy") + ")";
            }
        }

        /// <summary>
        /// Turns CaseNumber into a file-name-safe string. The common reserved characters are first
        /// replaced with underscores, so "12:TD/45" becomes "12_TD_45" rather than "12TD45". Any
        /// remaining characters that are invalid in file names or paths are then removed. The
        /// replacement must come first, because the removal loops would otherwise delete those
        /// characters. A null CaseNumber throws on the first Replace.
        /// </summary>
        public string FileSafeCaseNumber
        {
            get
            {
                string file = CaseNumber;
                file = file.Replace(@"\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_")
                    .Replace(">", "_").Replace("|", "_").Replace("\"", "_");
                foreach (var c in System.IO.Path.GetInvalidFileNameChars())
                {
                    file = file.Replace(c.ToString(), "");
                }
                foreach (var c in System.IO.Path.GetInvalidPathChars())
                {
                    file = file.Replace(c.ToString(), "");
                }
                return file;
            }
        }

        /// <summary>
        /// GetCurrentCaseAuctionDate
        /// </summary>
        /// <returns></returns>
        public CaseAuctionDate GetCurrentCaseAuctionDate()
        {
            // Returns the first CaseAuctionDates entry whose AuctionDateId equals this case's,
            // both read with null as 0, or null when none matches. Unlike AdvertisingDatesComma,
            // it does not require the id to be above 0.
            foreach (var l in CaseAuctionDates)
            {
                if (this.AuctionDateId.GetValueOrDefault() == l.AuctionDateId.GetValueOrDefault())
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Holds the last auction data built by CheckToUpdateOnlineAuction. Its XML is the baseline
        /// that decides whether the case is flagged for sending again.
        /// </summary>
        public OnlineAuctionCaseData OnlineAuctionData { get; set; }
        /// <summary>
        /// Rebuilds the online auction data and flags the case for sending when its XML differs
        /// from the last copy built. It returns early for a case with Id 0, a case with no auction
        /// date, a status whose program control compares to "sold", or a sale date already past. A
        /// null SaleDate reads as DateTime.MinValue, so such a case also returns early. StatusList
        /// must be set before calling, because it is iterated without a null check. On the first
        /// run OnlineAuctionData is null, so any built data counts as different and the flag is
        /// set.
        /// </summary>
        public void CheckToUpdateOnlineAuction()
        {
            if (this.Id == 0)
            {
                return;
            }
            if (this.AuctionDateId.GetValueOrDefault() == 0)
            {
                return;
            }
            foreach (var s in StatusList)
            {
                if (s.Id == this.StatusId && s.ProgramControl.CompareValue() == "sold")
                {
                    return;
                }
            }
            
            if (DateTime.Now > this.SaleDate.GetValueOrDefault())
            {
                return;
            }
            var auctionData = TaxDeed.Domain.Entities.Custom.OnlineAuction.OnlineAuctionCaseData.GetOnlineAuctionCaseDate(this);
            var xmlcurrent = auctionData.ToXML();
            var xmlprevious = OnlineAuctionData?.ToXML();
            if (xmlcurrent != xmlprevious)
            {
                OnlineAuctionNeedToSend = true;
            }
            // The new data is stored even when it matched the old. The flag is only ever raised
            // here, never cleared.
            OnlineAuctionData=auctionData;
        }

        /// <summary>
        /// True only when three conditions hold: at least one auction deposit fee has been paid, no
        /// auction deposit fee is still unpaid, and at least one auction payment fee is unpaid. For
        /// example, one paid deposit and one unpaid payment give true. Adding a second, unpaid
        /// deposit makes it false, and it is also false once every payment is paid.
        /// </summary>
        public bool CanAuctionPaymentBeProcessed()
        {
            bool ReadyForAuctionDeposit=false;
            bool NeedToShowAuctionDeposit=false;
            bool NeedToShowAuctionPayment = false;
            foreach (var f in this.CaseFees)
            {
                switch (f.ProgramControl.CompareValue())
                {
                    case "auctiondeposit":
                        if (f.HasBeenPaid)
                        {
                            ReadyForAuctionDeposit=true;
                        }
                        if (f.HasNotBeenPaid)
                        {
                            NeedToShowAuctionDeposit = true;
                        }
                        break;
                    case "auctionpayment":
                        if (f.HasNotBeenPaid)
                        {
                            NeedToShowAuctionPayment = true;
                        }
                        break;
                }
            }
            if (ReadyForAuctionDeposit == true
                &&
                NeedToShowAuctionDeposit==false
                &&
                NeedToShowAuctionPayment == true
                )
            {
                return true;
            }
            return false;
        }
        #endregion
        #region ADC
        /// <summary>
        /// Checks whether the case fee found for a program control appears on a fee line of any
        /// check request, of any type. Only the first matching case fee's Id is used, so a second
        /// fee with the same code on a check request is not seen. An absent code gives Id 0 and the
        /// answer false.
        /// </summary>
        public bool DoesCaseFeeIdExistonCheckRequest(string programControl)
        {
            var feeId = this.GetCaseFeeIdByProgramControl(programControl);
            if (feeId <= 0)
            {
                return false;
            }
            foreach (var chk in this.CaseCheckRequests)
            {
                foreach (var i in chk.CaseCheckRequestFees)
                {
                    if (i.CaseFeeId == feeId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// DoesCaseFeeIdExistonCheckRequest
        /// </summary>
        /// <param name="feeId"></param>
        /// <param name="checkRequestTypeId"></param>
        /// <returns></returns>
        public bool DoesCaseFeeIdExistonCheckRequest(long feeId, long checkRequestTypeId)
        {
            
            // Looks up the case fee with the highest Id for this FeeId, then checks whether it
            // sits on a check request of the given type. Each CaseCheckRequest must have a
            // non-null CheckRequest, because its type id is read directly. A fee id with no case
            // fee returns false before any check request is read.
            var caseFeeId = this.GetCaseFeeIdByFeeID(feeId);
            if (caseFeeId <= 0)
            {
                return false;
            }
            foreach (var chk in this.CaseCheckRequests)
            {
                if (chk.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == checkRequestTypeId)
                {
                    foreach (var i in chk.CaseCheckRequestFees)
                    {
                        if (i.CaseFeeId == caseFeeId)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// TotalPaidForItems
        /// </summary>
        /// <returns></returns>
        public decimal TotalPaidForItems(CaseReceipt cr)
        {
            // Sums the DisburseAmount of the case fees that the receipt's fee lines point to. Each
            // fee line is matched against every case fee. A case fee on two lines of the receipt
            // is therefore counted twice, and a line whose CaseFeeId matches no fee adds nothing.
            decimal totalPaid = 0;
            foreach (var crf in cr.CaseReceiptFees)
            {
                foreach (var cf in this.CaseFees)
                {
                    if (cf.Id == crf.CaseFeeId)
                    {
                        totalPaid += cf.DisburseAmount;
                    }
                }
            }
            return totalPaid;
        }
        /// <summary>
        /// ReadyToUpdateSurplus
        /// </summary>
        public bool ReadyToUpdateSurplus
        {
            // Ready means money has gone to check requests from the auction payment or the
            // lands-available total, or a strucktotal fee exists. Even then, a surplus clerk fee
            // or surplus mail fee with a total above zero but nothing disbursed to check requests
            // yet holds it back. For example, a disbursed auction payment of 9000 with a clerk fee
            // of 50 not yet disbursed gives false. Once the clerk fee is disbursed, it gives true.
            get
            {
                bool ready = false;
                ready = AmountThatHasBeenDisbursedToCheckRequests("auctionpayment") > 0m
                    || AmountThatHasBeenDisbursedToCheckRequests("landsavailabletotal") > 0m
                    || this.GetCaseFeeIdByProgramControl("strucktotal") > 0;
                if (ready && TotalFee("SurplusClerkFee") > 0
                    && AmountThatHasBeenDisbursedToCheckRequests("SurplusClerkFee") == 0
                    )
                {
                    ready = false;
                }
                if (ready && TotalFee("SurplusMailFee") > 0
                    && AmountThatHasBeenDisbursedToCheckRequests("SurplusMailFee") == 0
                    )
                {
                    ready = false;
                }
                return ready;
            }
        }

        #endregion
        #region Surplus Ledger
        /// <summary>
        /// Ledgers
        /// </summary>
        public ObservableCollection<Ledger> Ledgers { get; set; }
        /// <summary>
        /// UpdateLedgers
        /// </summary>
        public void UpdateLedgers(bool updateBalance = true)
        {
            // Rebuilds the surplus ledger from receipts and check requests that are posted, voided
            // or revised, skipping entries with no Receipt or CheckRequest. Ledgers starts null
            // and is created on first use, then cleared and refilled on every call. Rows get a
            // running Balance, and when any exist two summary rows are appended. With
            // updateBalance true, the final balance is written into Surplus, which marks the case
            // Dirty.
            if (Ledgers == null)
            {
                Ledgers = new ObservableCollection<Ledger>();
            }
            Ledgers.Clear();
            Ledger l = null;
            var list = new List<Ledger>();
            foreach (var r in CaseReceipts)
            {
                if (r.Receipt != null)
                {
                    if (r.Receipt.IsPosted() || r.Receipt.IsVoided() || r.Receipt.IsRevised())
                    {
                        l = Ledger.Create(r);
                        list.Add(l);
                    }
                }
            }
            foreach (var cr in this.CaseCheckRequests)
            {
                if (cr.CheckRequest != null)
                {
                    if (cr.CheckRequest.IsPosted() || cr.CheckRequest.IsVoided() || cr.CheckRequest.IsRevised())
                    {
                        l = Ledger.Create(cr);
                        list.Add(l);
                    }
                }
            }
            decimal balance = 0;
            decimal receipt = 0;
            decimal checks = 0;
            int i = 0;
            // Sorting by Date and then Type before accumulating is what makes Balance a running
            // figure. If two rows carry BalanceAdjustment 1000 and -400 in that order, their
            // Balance values are 1000 and 600, and their Seq values are 1 and 2.
            foreach (var t in list.OrderBy(t => t.Date).ThenBy(t => t.Type))
            {
                receipt += t.Credit;
                checks += t.Debit;
                balance += t.BalanceAdjustment;
                t.Balance = balance;
                i++;
                t.Seq = i;
                Ledgers.Add(t);
            }
            // The two summary rows continue the Seq numbering, so after two data rows they get 3
            // and 4. The first summary row is blank. The TOTAL row carries the summed Credit and
            // Debit and the final balance, 600 in the example above. Both summary rows are stamped
            // with the current time.
            if (Ledgers.Count > 0)
            {
                l = new Ledger();
                l.SummaryRow = true;
                l.Date = DateTime.Now;
                i++;
                l.Seq = i;
                Ledgers.Add(l);
                l = new Ledger();
                l.SummaryRow = true;
                l.Date = DateTime.Now;
                l.Note = "TOTAL";
                l.Credit = receipt;
                l.Debit = checks;
                l.Balance = balance;
                i++;
                l.Seq = i;
                Ledgers.Add(l);
            }
            // With updateBalance false, the ledger is rebuilt for display only and Surplus keeps
            // its stored value.
            if (updateBalance)
            {
                Surplus = balance;
            }
            // These two formatted members are computed from Surplus and have no setters that raise
            // notifications, so their names are raised here by hand. The Surplus setter itself
            // raises only "Surplus".
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SurplusFormatted"));
                PropertyChanged(this, new PropertyChangedEventArgs("LedgerBalanceFormatted"));
            }
        }
        /// <summary>
        /// UpdateSurplusFundsAmounts
        /// </summary>
        public void UpdateSurplusFundsAmounts(decimal fundsToSubtract)
        {
            // The amount to disburse is the purchase amount less fundsToSubtract, and remaining is
            // that amount less fees and disbursements. For example, a purchase amount of 5000 with
            // fundsToSubtract 200, fees 150 and disbursed 1000 gives SurplusFundsToDisburse 4800
            // and SurplusRemaining 3650. When the purchase amount is 0, both are forced to 0,
            // while SurplusFees and SurplusDisbursed keep their computed values.
            var fundsToDisburse = GetSurplusFundsToDisburseAmount();
            SurplusFundsToDisburse = fundsToDisburse - fundsToSubtract;
            SurplusFees = GetSurplusFeesAmount();
            SurplusDisbursed = GetSurplusFundsDisbursedAmount();
            // Reads back the nullable properties assigned just above. All three are non-null at
            // this point, so the subtraction yields a value.
            SurplusRemaining = SurplusFundsToDisburse - SurplusFees - SurplusDisbursed;
            if (fundsToDisburse == 0)
            {
                SurplusFundsToDisburse = 0;
                SurplusRemaining = 0;
            }
            SurplusLastCalculatedDate = DateTime.Now;
        }
        /// <summary>
        /// GetSurplusFundsToDisburseAmount
        /// </summary>
        /// <returns></returns>
        private decimal GetSurplusFundsToDisburseAmount()
        {
            // The amount available to disburse is the purchase-type amount, with no further
            // adjustment here.
            return GetPurchaseTypeAmount();
        }
        /// <summary>
        /// Sums two sources of surplus fees. The first is the detail disburse amount of every
        /// surplus clerk fee and surplus mail fee, paid or not. The second is the Amount of each
        /// surplus-funds check request whose party is found and has the clerk party type.
        /// </summary>
        private decimal GetSurplusFeesAmount()
        {
            decimal fees = 0;
            foreach (var t in this.CaseFees.Where(t => t.ProgramControl.NullSafeTrimToLower() == "SurplusClerkFee".NullSafeTrimToLower() || t.ProgramControl.NullSafeTrimToLower() == "SurplusMailFee".NullSafeTrimToLower()))
            {
                fees += t.GetDetailDisburseAmount();
            }
            // The surplus-funds type id is looked up again inside the filter for each check
            // request, reading the shared CheckRequestType list each time.
            foreach (var t in this.CaseCheckRequests.Where(t => t.CheckRequest != null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == this.GetSurplusFundsCheckRequestTypeID()))
            {
                var party = this.Parties.FirstOrDefault(t2 => t2.Id == t.CheckRequest.PartyId.GetValueOrDefault());
                // Check requests whose party is missing, or whose party type is 0, are not counted
                // as fees.
                if (party != null && party.PartyTypeId.GetValueOrDefault() != 0)
                {
                    if (party.PartyTypeId.GetValueOrDefault() == this.GetClerkPartyTypeId())
                    {
                        fees += t.Amount.GetValueOrDefault();
                    }
                }
            }

            return fees;
        }
        /// <summary>
        /// GetSurplusFundsCheckRequestTypeID
        /// </summary>
        /// <returns></returns>
        private long GetSurplusFundsCheckRequestTypeID()
        {
            // Returns 0 when CheckRequestType.Items has not been loaded. When it has been loaded,
            // an item with program control "surplusfunds" must be present, because Id is read from
            // the FirstOrDefault result without a null check.
            if (CheckRequestType.Items == null)
            {
                return 0;
            }
            return CheckRequestType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "surplusfunds").Id;
        }
        /// <summary>
        /// GetClerkPartyTypeId
        /// </summary>
        /// <returns></returns>
        public long GetClerkPartyTypeId()
        {
            // Returns 0 when PartyType.Items is not loaded. Otherwise a party type with program
            // control "clerk" must exist, because Id is read from the search result directly. This
            // reads the shared list, not the PartyTypeForClerk property.
            if (PartyType.Items == null)
            {
                return 0;
            }
            return PartyType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "clerk").Id;
        }

		/// <summary>
		/// GetLOLAReceiptTypeId
		/// </summary>
		/// <returns></returns>
		public long GetLOLAReceiptTypeId()
		{
			// Finds the lands-available receipt type id, or 0 when ReceiptType.Items is not
			// loaded. When the list is loaded, the "landsavailable" item must exist, for the same
			// reason as the lookups above.
			if (ReceiptType.Items == null)
			{
				return 0;
			}
			return ReceiptType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "landsavailable").Id;
		}
		/// <summary>
		/// GetStruckReceiptTypeId
		/// </summary>
		/// <returns></returns>
		public long GetStruckReceiptTypeId()
		{
			// Same lookup for the struck-to-applicant receipt type.
			if (ReceiptType.Items == null)
			{
				return 0;
			}
			return ReceiptType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "strucktoapplicant").Id;
		}
		/// <summary>
		/// GetAuctionPaymentReceiptTypeId
		/// </summary>
		/// <returns></returns>
		public long GetAuctionPaymentReceiptTypeId()
		{
			// Same lookup for the buyer auction payment receipt type. Both sides pass through
			// NullSafeTrimToLower, so the mixed-case literal is normalised the same way as the
			// stored value.
			if (ReceiptType.Items == null)
			{
				return 0;
			}
			return ReceiptType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "BuyerAuctionPayment".NullSafeTrimToLower()).Id;
		}
        /// <summary>
        /// PurchaseType
        /// </summary>
        public PurchaseType PurchaseType
        {
            // Decides how the case was bought from its posted receipts, in a fixed priority. A
            // posted lands-available receipt gives LOLA; otherwise a posted struck receipt gives
            // StruckToApplicant; otherwise a posted buyer auction payment receipt gives
            // AuctionWin; otherwise the result is NotPurchased. Each loop returns on its first
            // element, so it works as an existence test. A case with both a posted struck receipt
            // and a posted auction payment receipt reports StruckToApplicant. Entries without a
            // Receipt are ignored.
            get
            {
				// first check for LOLA
				foreach (var l in CaseReceipts.Where(t =>
				{
					if (t.Receipt != null)
					{
						if (t.Receipt.ReceiptTypeId.GetValueOrDefault() == GetLOLAReceiptTypeId())
						{
							return (t.Receipt.IsPosted());
						}
					}
					return false;
				}))
				{
					return PurchaseType.LOLA;
				}
				// then check for Struck
				foreach (var l in CaseReceipts.Where(t =>
				{
					if (t.Receipt != null)
					{
						if (t.Receipt.ReceiptTypeId.GetValueOrDefault() == GetStruckReceiptTypeId())
						{
							return (t.Receipt.IsPosted());
						}
					}
					return false;
				}))
				{
					return PurchaseType.StruckToApplicant;
				}
				// then check for auction win
				foreach (var l in CaseReceipts.Where(t =>
				{
					if (t.Receipt != null)
					{
						if (t.Receipt.ReceiptTypeId.GetValueOrDefault() == GetAuctionPaymentReceiptTypeId())
						{
							return (t.Receipt.IsPosted());
						}
					}
					return false;
				}))
				{
					return PurchaseType.AuctionWin;
				}
				// return not purchased
				return PurchaseType.NotPurchased;
            }
        }
        /// <summary>
        /// GetPurchaseTypeAmount
        /// </summary>
        /// <returns></returns>
        private decimal GetPurchaseTypeAmount()
        {
            // Adds up the money behind a surplus. It starts with the first paid surplus clerk fee
            // and the first paid surplus mail fee. If both give 0, it returns 0 at once, which
            // makes UpdateSurplusFundsAmounts zero the disburse and remaining figures. Otherwise
            // it adds the purchase money for the case's PurchaseType.
            decimal amt = 0;
            // Only the first paid fee of each code is counted, so a second paid clerk fee adds
            // nothing.
            amt += CaseFees.FirstOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "SurplusClerkFee".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
            amt += CaseFees.FirstOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "SurplusMailFee".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
            if (amt == 0)
            {
                return amt;
            }
            // AuctionWin adds every paid positive bid credit, the last paid deposit and the first
            // paid payment. StruckToApplicant adds the first paid strucktotal, LOLA adds the first
            // paid lands-available total, and NotPurchased adds nothing. For example, a clerk fee
            // of 100 and a mail fee of 20, plus a bid credit of 300, a deposit of 1000 and a
            // payment of 8000, give 9420.
            switch (this.PurchaseType)
            {
                case PurchaseType.AuctionWin:
                    foreach (var c in this.CaseFees.Where(t => t.ProgramControl.NullSafeTrimToLower() == "bidcredit" && t.HasBeenPaid))
                    {
                        // Only bid credits with a positive detail disburse amount are added; zero
                        // or negative ones leave the total unchanged.
                        if (c != null && c.GetDetailDisburseAmount() > 0)
                        {
                            amt += c.GetDetailDisburseAmount();
                        }
                    }
                    // The deposit uses LastOrDefault, which takes the last paid deposit in
                    // collection order, while the payment uses the first paid one.
                    amt += CaseFees.LastOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "AuctionDeposit".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
                    amt += CaseFees.FirstOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "AuctionPayment".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
                    break;
                case PurchaseType.StruckToApplicant:
                    amt += CaseFees.FirstOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "strucktotal".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
                    break;
                case PurchaseType.LOLA:
                    amt += CaseFees.FirstOrDefault(t => t.HasBeenPaid && t.ProgramControl.NullSafeTrimToLower() == "LandsAvailableTotal".NullSafeTrimToLower())?.GetDetailDisburseAmount() ?? 0;
                    break;
            }
            return amt;
        }
        /// <summary>
        /// GetSurplusFundsDisbursedAmount
        /// </summary>
        /// <returns></returns>
        private decimal GetSurplusFundsDisbursedAmount()
        {
            // Sums the Amount of surplus-funds check requests whose party is found with a non-zero
            // type other than the clerk type. Together with GetSurplusFeesAmount, this splits
            // surplus-funds check requests by party. Clerk requests count as fees, other parties
            // count as disbursements, and requests with no matching party or a type of 0 count in
            // neither.
            decimal disbursed = 0;
            foreach (var t in this.CaseCheckRequests.Where(t => t.CheckRequest != null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == this.GetSurplusFundsCheckRequestTypeID()))
            {
                var party = this.Parties.FirstOrDefault(t2 => t2.Id == t.CheckRequest.PartyId.GetValueOrDefault());
                if (party != null && party.PartyTypeId.GetValueOrDefault() != 0)
                {
                    // Voided check requests are excluded from the disbursed total.
                    if (party.PartyTypeId.GetValueOrDefault() != this.GetClerkPartyTypeId() && t.CheckRequest.IsVoided() == false)
                    {
                        disbursed += t.Amount.GetValueOrDefault();
                    }
                }
            }
            return disbursed;
        }
		#endregion
        /// <summary>
        /// CreateNew
        /// </summary>
        /// <returns></returns>
        public static Case CreateNew()
        {
			// Builds a new case with its flags false, one building, zeroed surplus figures and the
			// Normal case type, then runs UpdateLedgers(true). With empty collections that
			// produces no ledger rows and sets Surplus to 0. Each assignment goes through a
			// persisted setter, so the returned case is already Dirty.
			var entity = new Case();
			entity.VacantProperty = false;
			entity.Homestead = false;
			entity.CountyHeld = false;
			entity.SheriffPosting = false;
			entity.ShowInSurplusList = false;
            entity.Buildings = 1;
            entity.SurplusFundsToDisburse = 0;
            entity.SurplusFees = 0;
            entity.SurplusDisbursed = 0;
            entity.SurplusRemaining = 0;
            entity.CaseType = (int)TheCaseType.Normal;
			entity.UpdateLedgers(true);
			return entity;
        }
		/// <summary>
		/// AddCaseAuctionDate
		/// </summary>
		public CaseAuctionDate AddCaseAuctionDate(AuctionDate auctionDate)
		{
			// Adds a CaseAuctionDate copied from auctionDate unless one for the same auction date
			// already exists; in that case it returns null and adds nothing. When the collection
			// is empty, lastDate is null and a new entry is always added. Otherwise lastDate
			// becomes the entry whose AuctionDateId matches auctionDate.Id, or null. The new entry
			// takes CaseId from this case, so a case with Id 0 passes 0.
			var lastDate = CaseAuctionDates.OrderByDescending(t => t.Id).FirstOrDefault();
			if (CaseAuctionDates != null)
			{
                if (CaseAuctionDates.Count > 0)
                {
                    lastDate = CaseAuctionDates.FirstOrDefault(t => t.AuctionDateId.GetValueOrDefault() == auctionDate.Id);
                }
			}
			if (lastDate != null && lastDate.AuctionDateId == auctionDate.Id)
			{
				return null;
			}
			var entity = CaseAuctionDate.CreateNew();
			entity.CaseId = this.Id;
			entity.AuctionSaleDate = auctionDate.AuctionSaleDate;
			entity.AdvertisingDate1 = auctionDate.AdvertisingDate1;
			entity.AdvertisingDate2 = auctionDate.AdvertisingDate2;
			entity.AdvertisingDate3 = auctionDate.AdvertisingDate3;
			entity.AdvertisingDate4 = auctionDate.AdvertisingDate4;
			entity.AuctionDateId = auctionDate.Id;
			this.CaseAuctionDates.Add(entity);
			return entity;
		}
        /// <summary>
        /// Written only by SetLinks. These stay empty until it runs and are not recomputed when
        /// ParcelID or TaxCollectorNumber change.
        /// </summary>
        private string _propertyAppraiserLink = "";
        private string _taxCollectorLink = "";
        /// <summary>
        /// SetLinks
        /// </summary>
        /// <param name="propLink"></param>
        /// <param name="taxLink"></param>
        public void SetLinks(string propLink, string taxLink)
        {
            // Fills the property appraiser and tax collector link templates with this case's
            // values. The placeholders [parcelid], [parcelidnodash], [parcelidnodashordot] and
            // [taxcollectornumber] are matched regardless of letter case. For example, with
            // ParcelID "12-34.5" the template "x[ParcelIdNoDash]" becomes "x1234.5", and
            // "x[parcelidnodashordot]" becomes "x12345". A null template throws once it reaches
            // ReplaceString.
            if (propLink.NullSafeTrim().ToLower().IndexOf("[parcelid]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                // Before any replacement, each template is tested for each placeholder with
                // IndexOf > 0. If it contains a placeholder whose source value is blank, the whole
                // template is cleared to an empty string, so HasPropertyAppraiseLink or
                // HasTaxCollectorLink then reports false. The tax collector template goes through
                // the same four checks.
                propLink = "";
            }
            if (propLink.NullSafeTrim().ToLower().IndexOf("[parcelidnodash]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                propLink = "";
            }
            if (propLink.NullSafeTrim().ToLower().IndexOf("[parcelidnodashordot]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                propLink = "";
            }
            if (propLink.NullSafeTrim().ToLower().IndexOf("[taxcollectornumber]") > 0 && this.TaxCollectorNumber.NullSafeTrim() == "")
            {
                propLink="";
            }
            
            if (taxLink.NullSafeTrim().ToLower().IndexOf("[parcelid]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                taxLink = "";
            }
            if (taxLink.NullSafeTrim().ToLower().IndexOf("[parcelidnodash]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                taxLink = "";
            }
            if (taxLink.NullSafeTrim().ToLower().IndexOf("[parcelidnodashordot]") > 0 && this.ParcelID.NullSafeTrim() == "")
            {
                taxLink = "";
            }
            if (taxLink.NullSafeTrim().ToLower().IndexOf("[taxcollectornumber]") > 0 && this.TaxCollectorNumber.NullSafeTrim() == "")
            {
                taxLink = "";
            }
            
            // "[parcelid]" includes its closing bracket, so it never matches inside
            // "[parcelidnodash]" or "[parcelidnodashordot]". The four replacements can therefore
            // run in any order.
            propLink = ReplaceString(propLink, "[parcelid]", this.ParcelID.NullSafeTrim(), StringComparison.CurrentCultureIgnoreCase);
            propLink = ReplaceString(propLink, "[parcelidnodash]", this.ParcelID.NullSafeTrim().Replace("-", ""), StringComparison.CurrentCultureIgnoreCase);
            propLink = ReplaceString(propLink, "[parcelidnodashordot]", this.ParcelID.NullSafeTrim().Replace("-", "").Replace(".", ""), StringComparison.CurrentCultureIgnoreCase);
            propLink = ReplaceString(propLink, "[taxcollectornumber]", this.TaxCollectorNumber.NullSafeTrim(), StringComparison.CurrentCultureIgnoreCase);

            taxLink = ReplaceString(taxLink, "[parcelid]", this.ParcelID.NullSafeTrim(), StringComparison.CurrentCultureIgnoreCase);
            taxLink = ReplaceString(taxLink, "[parcelidnodash]", this.ParcelID.NullSafeTrim().Replace("-",""), StringComparison.CurrentCultureIgnoreCase);
            taxLink = ReplaceString(taxLink, "[parcelidnodashordot]", this.ParcelID.NullSafeTrim().Replace("-", "").Replace(".",""), StringComparison.CurrentCultureIgnoreCase);
            taxLink = ReplaceString(taxLink, "[taxcollectornumber]", this.TaxCollectorNumber.NullSafeTrim(), StringComparison.CurrentCultureIgnoreCase);

            _propertyAppraiserLink = propLink;
            _taxCollectorLink = taxLink;
        }
        /// <summary>
        /// Replaces every occurrence of oldValue in str using the given comparison, building the
        /// result in a StringBuilder. Searching resumes in the original string just past each
        /// match, so text inserted from newValue is never searched again. For example, "a[X]b[x]"
        /// with oldValue "[x]", newValue "1" and an ignore-case comparison gives "a1b1". With no
        /// match, the original text is returned unchanged.
        /// </summary>
        public static string ReplaceString(string str, string oldValue, string newValue, StringComparison comparison)
        { 
            StringBuilder sb = new StringBuilder();
 
            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;
 
                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            // Appends whatever follows the last match, or the whole string when there was no
            // match.
            sb.Append(str.Substring(previousIndex));
 
            return sb.ToString();
        }
        /// <summary>
        /// PropertyAppraiserLink
        /// </summary>
        public string PropertyAppraiserLink
        {
            // Empty until SetLinks runs. HasPropertyAppraiseLink and HasTaxCollectorLink test
            // these cached values through IsEmpty.
            get
            {
                return _propertyAppraiserLink;
            }
        }
        /// <summary>
        /// HasPropertyAppraiseLink
        /// </summary>
        public bool HasPropertyAppraiseLink
        {
            get { return _propertyAppraiserLink.IsEmpty() ? false : true; }
        }
        /// <summary>
        /// TaxCollectorLink
        /// </summary>
        public string TaxCollectorLink
        {
            get
            {
                return _taxCollectorLink;
            }
        }
        /// <summary>
        /// HasTaxCollectorLink
        /// </summary>
        public bool HasTaxCollectorLink
        {
            get { return _taxCollectorLink.IsEmpty() ? false : true; }
        }

        /// <summary>
        /// Set only by SetOwners, so it reflects Parties as they were at that call.
        /// </summary>
        private string _owners = "";
        /// <summary>
        /// Owners
        /// </summary>
        public string Owners
        {
            get 
            {
                return _owners;
            }
        }
        /// <summary>
        /// SetOwners
        /// </summary>
        public void SetOwners(long ptID)
        {
            // Lists the names of parties with the given party type and a non-empty name, one per
            // line ending in CRLF, with a comma after every name except the last. For example,
            // names A and B give "A,\r\nB\r\n". A party whose PartyTypeId is null never matches.
            // The count and the loop use the same filter, which is why the last name gets no
            // comma.
            string list = "";
            int numOwners = this.Parties.Where(t => (t.PartyName.IsEmpty() == false && t.PartyTypeId == ptID)).ToList().Count;
            int i = 0;
            foreach (var t in this.Parties.Where(t => (t.PartyName.IsEmpty() == false && t.PartyTypeId == ptID)))
            {
                i++;
                if (t.PartyTypeId.GetValueOrDefault() == ptID)
                {
					list += t.PartyName+ (i < numOwners ? "," : "") + "\r\n";
                }
            }
            _owners = list;

        }

        private string _applicants = "";
        /// <summary>
        /// Applicants
        /// </summary>
        public string Applicants
        {
            get
            {
                return _applicants;
            }
        }
        /// <summary>
        /// SetApplicants
        /// </summary>
        public void SetApplicants(long ptID)
        {
            // Lists the name of every party with the given party type, each followed by CRLF.
            // Unlike SetOwners, it adds no commas and keeps blank or null names, which leave an
            // empty line.
            string list = "";
            foreach (var t in this.Parties)
            {
                if (t.PartyTypeId == ptID)
                {
                    list += t.PartyName + "\r\n";
                }
            }
            _applicants = list;
        }
        /// <summary>
        /// Plain stored text with no change notification; nothing here derives it from StatusId.
        /// </summary>
        private string _status = "";
        /// <summary>
        /// Status
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// SaleDateFormatted
        /// </summary>
        public string SaleDateFormatted
        {
            // Each Formatted getter of this kind returns an empty string for a null value. Dates
            // print as MM/dd/yyyy, and money uses the current culture's "c" currency format.
            get
            {
                if (SaleDate.HasValue == false)
                {
                    return "";
                }
                return SaleDate.GetValueOrDefault(DateTime.MinValue).ToString("MM/dd/yyyy");
            }
        }
        /// <summary>
        /// IsuedDateFormatted
        /// </summary>
        public string IsuedDateFormatted
        {
            get
            {
                if (IssuedDate.HasValue == false)
                {
                    return "";
                }
                return IssuedDate.GetValueOrDefault(DateTime.MinValue).ToString("MM/dd/yyyy");
            }
        }
        /// <summary>
        /// ApplicationDateFormatted
        /// </summary>
        public string ApplicationDateFormatted
        {
            get
            {
                if (ApplicationDate.HasValue == false)
                {
                    return "";
                }
                return ApplicationDate.GetValueOrDefault(DateTime.MinValue).ToString("MM/dd/yyyy");
            }
        }
        /// <summary>
        /// BaseBidFormatted
        /// </summary>
        public string BaseBidFormatted
        {
            get
            {
                if (BaseBid.HasValue == false)
                {
                    return "";
                }
                return BaseBid.GetValueOrDefault().ToString("c");
            }
        }
        /// <summary>
        /// OpeningBidFormatted
        /// </summary>
        public string OpeningBidFormatted
        {
            get
            {
                if (OpeningBid.HasValue == false)
                {
                    return "";
                }
                return OpeningBid.GetValueOrDefault().ToString("c");
            }
        }
        /// <summary>
        /// BidCreditFormatted
        /// </summary>
        public string BidCreditFormatted
        {
            get
            {
                if (BidCredit.HasValue == false)
                {
                    return "";
                }
                return BidCredit.GetValueOrDefault().ToString("c");
            }
        }
        /// <summary>
        /// HighBidFormatted
        /// </summary>
        public string HighBidFormatted
        {
            get
            {
                if (HighBid.HasValue == false)
                {
                    return "";
                }
                return HighBid.GetValueOrDefault().ToString("c");
            }
        }
        /// <summary>
        /// SurplusFormatted
        /// </summary>
        public string SurplusFormatted
        {
            // Empty when Surplus is null or when StatusProgramControl does not compare to "sold",
            // so an unsold case shows no surplus even if one is stored. The setter discards any
            // value.
            get
            {
				if (Surplus.HasValue == false || this.StatusProgramControl.CompareValue() != "sold")
                {
                    return "";
                }
                return Surplus.GetValueOrDefault().ToString("c");
            }
            set
            {
            }
        }
        /// <summary>
        /// LedgerBalanceFormatted
        /// </summary>
        public string LedgerBalanceFormatted
        {
            // Same text as SurplusFormatted without the sold-status test, so it shows the stored
            // Surplus for any status. The setter discards any value.
            get
            {
                if (Surplus.HasValue == false)
                {
                    return "";
                }
                return Surplus.GetValueOrDefault().ToString("c");
            }
            set
            {
            }
        }
        /// <summary>
        /// PropertyAddressFull
        /// </summary>
        public string PropertyAddressFull
        {
            get
            {
                return (PropertyAddress1.NullSafeTrim() + " " + PropertyAddress2.NullSafeTrim()).NullSafeTrim() + ((PropertyAddress1.NullSafeTrim() + " " + PropertyAddress2.NullSafeTrim()).NullSafeTrim() != "" ? ", " : "") +
                    PropertyCity.NullSafeTrim() + (PropertyCity.NullSafeTrim() != "" ? ", " : "") + PropertyState.NullSafeTrim() + " " + PropertyZip.NullSafeTrim();
            }
        }
        /// <summary>
        /// AssessedAs
        /// </summary>
        public string AssessedAs
        {
            // A null VacantProperty counts as Improved; only an explicit true gives Vacant.
            get
            {
                if (VacantProperty.GetValueOrDefault(false) == false)
                {
                    return "Improved";
                }
                return "Vacant";
            }
        }
		/// <summary>
		/// AddFee
		/// </summary>
		/// <param name="fee"></param>
		public void AddFee(Fee fee)
		{
			// Hands the fee definition and this case to FeeCalculation.AddAndCalculateFeeToCase.
			FeeCalculation.AddAndCalculateFeeToCase(fee, this);
		}
		/// <summary>
		/// UpdateFees
		/// </summary>
		public void UpdateFees()
		{
			// Delegates the recalculation of this case's fees to FeeCalculation.UpdateCaseFees.
			FeeCalculation.UpdateCaseFees(this);
		}
		/// <summary>
        /// AddFee
        /// </summary>
        /// <param name="fee"></param>
        public void AddFee(CaseFee fee)
        {
            // The fee is added to CaseFees before FeeCalculation.UpdateCaseFee runs, so it is
            // already part of the case during that call.
            CaseFees.Add(fee);
            FeeCalculation.UpdateCaseFee(this, fee);
        }
        /// <summary>
        /// TotalFees
        /// </summary>
        /// <returns></returns>
        public decimal TotalFees()
        {
            // Sums DisburseAmount over every case fee, regardless of code or paid state.
            // TotalFeesFormatted shows the result as currency.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                amt += cf.DisburseAmount;
            }
            return amt;
        }
        public string TotalFeesFormatted
        {
            get
            {
                return TotalFees().ToString("c");
            }
        }
        /// <summary>
        /// Raises PropertyChanged for the fee-derived members, most of which are computed getters
        /// with no notifying setter. Callers run it after changing CaseFees so that bound views
        /// re-read these totals. It does not touch Dirty. The names listed here must match member
        /// names exactly, including lower-case ones such as applicantpayout.
        /// </summary>
        public void OnTotalFeesChange()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("TotalFeesFormatted"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("applicantpayout"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("applicantbill"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_bidcredit"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("omittedtaxes"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("LandsAvailableInterest"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("LandsAvailableTotal"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_8"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_81"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_82"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_8total"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_9"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_10"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_101"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_102"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_10total"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_11"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_12"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_121"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_122"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_1299"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_13"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_14"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_15"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_16"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_17"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_18"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_19"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_192"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("BidCredit"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("OpeningBidAmount"));

                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_121total"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_10total"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_11total"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("dr513_18total"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("RecertifyAmount"));
            }
        }
        /// <summary>
        /// AmountLeftToDisburse
        /// </summary>
        /// <returns></returns>
        public decimal AmountLeftToDisburse(string programcontrol)
        {
            // Sums AmountLeftToDisburse(true) over fees whose program control matches by
            // CompareValue on both sides. The true argument is passed unchanged to each CaseFee.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.CompareValue() == programcontrol.CompareValue())
                {
                    amt += cf.AmountLeftToDisburse(true);
                }
            }
            return amt;
        }
        /// <summary>
        /// AmountLeftToDisburseToCheckRequest
        /// </summary>
        /// <returns></returns>
        public decimal AmountLeftToDisburseToCheckRequest(string programcontrol)
        {
            // Same matching, summing what each fee still has to disburse to check requests.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.CompareValue() == programcontrol.CompareValue())
                {
                    amt += cf.AmountLeftToDisburseToCheckRequest(true);
                }
            }
            return amt;
        }
        /// <summary>
        /// AmountLeftToDisburseToCheckRequest
        /// </summary>
        /// <param name="caseFeeID"></param>
        /// <returns></returns>
        public decimal AmountLeftToDisburseToCheckRequest(long caseFeeID)
        {
            // Same sum, restricted to the case fee with this Id; it gives 0 when none matches.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.Id == caseFeeID)
                {
                    amt += cf.AmountLeftToDisburseToCheckRequest(true);
                }
            }
            return amt;
        }
        /// <summary>
        /// AmountLeftToDisburse
        /// </summary>
        /// <returns></returns>
        public decimal AmountLeftToDisburse(long feeID)
        {
            // Sums what is left to disburse for every case fee created from the given FeeId.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.FeeId == feeID)
                {
                    amt += cf.AmountLeftToDisburse(true);
                }
            }
            return amt;
        }
        /// <summary>
        /// GetCaseFeeByFeeIdThatHasNotBeenPaid
        /// </summary>
        /// <param name="feeID"></param>
        /// <returns></returns>
        public CaseFee GetCaseFeeByFeeIdThatHasNotBeenPaid(long feeID)
        {
            // Returns the first case fee in collection order with this FeeId that reports
            // HasNotBeenPaid, or null.
            foreach (var cf in CaseFees)
            {
                if (cf.FeeId == feeID)
                {
                    if (cf.HasNotBeenPaid)
                    {
                        return cf;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// DoesCaseFeeExistByProgramControl
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <returns></returns>
        public bool DoesCaseFeeExistByProgramControl(string programcontrol)
        {
            // Program controls are compared after NullSafeTrim and ToLower on both sides, so
            // letter case does not matter; ToLower uses the current culture. The lookups below
            // match the same way and return the first fee in collection order.
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// GetCaseFeeByProgramControl
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <returns></returns>
        public CaseFee GetCaseFeeByProgramControl(string programcontrol)
        {
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    return cf;
                }
            }
            return null;
        }
        /// <summary>
        /// GetCaseFeeIdByProgramControl
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <returns></returns>
        public long GetCaseFeeIdByProgramControl(string programcontrol)
        {
            // Returns 0 when no fee matches. DoesCaseFeeIdExistonCheckRequest and
            // ReadyToUpdateSurplus read that 0 as absent.
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    return cf.Id;
                }
            }
            return 0;
        }
        /// <summary>
        /// GetCaseFeeIdByFeeID
        /// </summary>
        /// <param name="feeID"></param>
        /// <returns></returns>
        public long GetCaseFeeIdByFeeID(long feeID)
        {
            // Searches newest first by Id, so when several fees share a FeeId it returns the
            // highest Id. Returns 0 when none match.
            foreach (var cf in CaseFees.OrderByDescending(t => t.Id))
            {
                if (cf.FeeId == feeID)
                {
                    return cf.Id;
                }
            }
            return 0;
        }
        /// <summary>
        /// GetAmountLeftToDisburseForCheckRequestByFeeID
        /// </summary>
        /// <param name="feeID"></param>
        /// <returns></returns>
        public decimal GetAmountLeftToDisburseForCheckRequestByFeeID(long feeID)
        {
            // Returns the amount left for check requests on the newest case fee from this FeeId
            // only, not the sum across all of them. Returns 0 when none exist.
            foreach (var cf in CaseFees.OrderByDescending(t => t.Id))
            {
                if (cf.FeeId == feeID)
                {
                    return cf.AmountLeftToDisburseToCheckRequest(true);
                }
            }
            return 0;
        }
        /// <summary>
        /// UpdateFee
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <param name="amount"></param>
        public void UpdateFee(string programcontrol, decimal amount)
        {
            // Sets QuantityTotal on the newest fee with this program control that has not been
            // paid or disbursed, then stops. If every matching fee is paid or disbursed, nothing
            // changes. The amount parameter goes to QuantityTotal, not Quantity.
            foreach (var cf in CaseFees.Where(t=>t.HasNotBeenPaidOrDisbursed).OrderByDescending(t => t.Id))
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    cf.QuantityTotal = amount;
                    break;
                }
            }
        }
        /// <summary>
        /// UpdateFeeQuantity
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <param name="amount"></param>
        public void UpdateFeeQuantity(string programcontrol, decimal amount)
        {
            // Uses the same selection as UpdateFee but writes Quantity instead.
            foreach (var cf in CaseFees.Where(t => t.HasNotBeenPaidOrDisbursed).OrderByDescending(t => t.Id))
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    cf.Quantity = amount;
                    break;
                }
            }
        }
        /// <summary>
        /// FeeQuantity
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <returns></returns>
        public decimal FeeQuantity(string programcontrol)
        {
            // Sums Quantity across all fees with this program control, paid or not.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    amt += cf.Quantity;
                }
            }
            return amt;
        }
        /// <summary>
        /// FeeQuantityInt
        /// </summary>
        /// <param name="programcontrol"></param>
        /// <returns></returns>
        public int FeeQuantityInt(string programcontrol)
        {
            // Convert.ToInt32 rounds half to even, so a summed quantity of 2.5 gives 2 and 3.5
            // gives 4. A sum outside the int range throws OverflowException.
            return Convert.ToInt32(this.FeeQuantity(programcontrol));
        }
        /// <summary>
        /// TotalFee
        /// </summary>
        /// <returns></returns>
        public decimal TotalFee(long feeID)
        {
            // Sums DisburseAmount of fees whose FeeId matches, reading a null FeeId as 0. A feeID
            // of 0 therefore totals the fees that have no fee id. The ordering does not change the
            // sum.
            decimal amt = 0;
            foreach (var cf in CaseFees.OrderByDescending(t => t.Id))
            {
                if (cf.FeeId.GetValueOrDefault() == feeID)
                {
                    amt += cf.DisburseAmount;
                }
            }
            return amt;
        }
		/// <summary>
		/// TotalAdjustmentsFees - Adjustments to Applicant Payout
		/// </summary>
		/// <returns></returns>
		public decimal TotalAdjustmentsFees()
		{
			// This is the total of the dr513.12.2 fees.
			return TotalFee("dr513.12.2");
		}
		/// <summary>
		/// TotalFee
		/// </summary>
		/// <returns></returns>
		public decimal TotalFee(string programcontrol)
        {
            // This is the core total behind many derived money members. It sums DisburseAmount
            // over fees whose program control matches after NullSafeTrim and ToLower. For example,
            // two dr513.8 fees with DisburseAmount 10 and 15 give 25, and a code with no fees
            // gives 0.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    amt += cf.DisburseAmount;
                }
            }
            return amt;
        }
        /// <summary>
        /// TotalFeeContains
        /// </summary>
        /// <returns></returns>
        public decimal TotalFeeContains(string programcontrol)
        {
            // Matches by substring instead of equality, so "index" picks up INDEX, INDEXING and
            // any other code containing those letters. A fee whose code contains two of the words
            // searched by different calls is counted by both.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower().Contains(programcontrol.NullSafeTrim().ToLower()))
                {
                    amt += cf.DisburseAmount;
                }
            }
            return amt;
        }
        /// <summary>
        /// TotalPaid
        /// </summary>
        /// <returns></returns>
        public decimal TotalPaid(string programcontrol)
        {
            // Sums AmountThatHasBeenPaid, not DisburseAmount, for the matching fees.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    amt += cf.AmountThatHasBeenPaid; 
                }
            }
            return amt;
        }
        /// <summary>
        /// AmountThatHasBeenDisbursedToCheckRequests
        /// </summary>
        /// <returns></returns>
        public decimal AmountThatHasBeenDisbursedToCheckRequests(string programcontrol)
        {
            // Sums what matching fees have already disbursed to check requests.
            // ReadyToUpdateSurplus tests these sums against zero.
            decimal amt = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    amt += cf.AmountThatHasBeenDisbursedToCheckRequests; 
                }
            }
            return amt;
        }
        /// <summary>
        /// omittedtaxes
        /// </summary>
        public decimal omittedtaxes
        {
            // These three each read a single fee total by program control through TotalFee, and
            // OnTotalFeesChange raises all three names.
            get
            {
                return this.TotalFee("OmittedTaxes");
            }
        }
        /// <summary>
        /// LandsAvailableInterest
        /// </summary>
        public decimal LandsAvailableInterest
        {
            get
            {
                return this.TotalFee("LandsAvailableInterest");
            }
        }
        /// <summary>
        /// LandsAvailableTotal
        /// </summary>
        public decimal LandsAvailableTotal
        {
            get
            {
                return this.TotalFee("LandsAvailableTotal");
            }
        }
        /// <summary>
        /// RecertifyAmount
        /// </summary>
        public decimal RecertifyAmount
        {
            // Finds the dr513.17 fee definition in the shared FeeCalculation.Fees list and its
            // disbursement named "total". If that formula mentions line7, the result is
            // applicantpayout minus Line7; otherwise it is applicantpayout minus TotalCertified.
            // For example, applicantpayout 1200 with TotalCertified 900 gives 300. The result can
            // be negative.
            get
            {
                if (FeeCalculation.Fees == null || FeeCalculation.Fees.Count == 0)
                {
                    return 0;
                }
				var applicantBillFee = FeeCalculation.Fees.FirstOrDefault(t=>t.ProgramControl.CompareValue()=="dr513.17");
                // A missing definition, or one with Id 0, gives 0, as does a missing or Id-0
                // disbursement below.
                if (applicantBillFee == null || applicantBillFee.Id == 0)
                {
                    return 0;
                }
                var fd=applicantBillFee.FeeDisbursements.FirstOrDefault(t=>t.VariableName.CompareValue()=="total");
                if (fd == null || fd.Id == 0)
                {
                    return 0;
                }
                // The formula text is tested with Contains, so any mention of line7 anywhere in it
                // selects Line7 over TotalCertified.
                if (fd.FormulaFunction.CompareValue().Contains("line7"))
                {
                    return this.applicantpayout - Line7.GetValueOrDefault();
                }
                return this.applicantpayout - TotalCertified.GetValueOrDefault();
            }
        }
        /// <summary>
        /// applicantpayout
        /// </summary>
        public decimal applicantpayout
        {
            // Starts from dr513.17, less dr513.15 and dr513.16, plus the lands-available interest.
            // For example, dr513.17 of 2000, dr513.15 of 300, dr513.16 of 50 and no interest give
            // 1650.
            get
            {
                decimal total = dr513_17 - dr513_15 - dr513_16
                + LandsAvailableInterest;
                // For a county-held case, each line and TotalCertified whose DisburseCountyHeld
                // flag is set is also subtracted. With only the Line1 flag set and Line1 at 400,
                // the 1650 above becomes 1250.
                if (CountyHeld.GetValueOrDefault())
                {
                    if (this.DisburseCountyHeldLine1ToTaxCollector)
                    {
                        total -= Line1.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine2ToTaxCollector)
                    {
                        total -= Line2.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine3ToTaxCollector)
                    {
                        total -= Line3.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine4ToTaxCollector)
                    {
                        total -= Line4.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine5ToTaxCollector)
                    {
                        total -= Line5.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine6ToTaxCollector)
                    {
                        total -= Line6.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldLine7ToTaxCollector)
                    {
                        total -= Line7.GetValueOrDefault();
                    }
                    if (this.DisburseCountyHeldTotalCertifiedToTaxCollector)
                    {
                        total -= TotalCertified.GetValueOrDefault();
                    }
                }
                return total;
            }
        }
        /// <summary>
        /// applicantbill
        /// </summary>
        public decimal applicantbill
        {
            // This is the dr513.14 total less the dr513.13 total, so it is negative when dr513.13
            // is larger.
            get
            {
                return (TotalFee("dr513.14") - TotalFee("dr513.13"));
            }
        }
        /// <summary>
        /// This is the total of the dr513.bidcredit fees. That code is separate from the
        /// "bidcredit" fees that GetPurchaseTypeAmount reads.
        /// </summary>
        public decimal dr513_bidcredit
        {
            get
            {
                return TotalFee("dr513.bidcredit");
            }
        }
        /// <summary>
        /// dr513_8
        /// </summary>
        public decimal dr513_8
        {
            get
            {
                return (TotalFee("dr513.8"));
            }
        }
        public decimal dr513_81
        {
            get
            {
                return (TotalFee("dr513.8.1"));
            }
        }
        public decimal dr513_82
        {
            get
            {
                return (TotalFee("dr513.8.2"));
            }
        }
        /// <summary>
        /// Adds only dr513.8 and dr513.8.1; dr513.8.2 has its own member and is left out.
        /// </summary>
        public decimal dr513_8total
        {
            get
            {
                return (dr513_8 + dr513_81);
            }
        }
        public decimal dr513_9
        {
            get
            {
                return (TotalFee("dr513.9"));
            }
        }
        public decimal dr513_10
        {
            get
            {
                return (TotalFee("dr513.10"));
            }
        }
        /// <summary>
        /// Adds dr513.10 and dr513.10.1; dr513.10.2 stays out of this total.
        /// </summary>
        public decimal dr513_10total
        {
            get
            {
                return (dr513_10 + dr513_101);
            }
        }
        public decimal dr513_101
        {
            get
            {
                return (TotalFee("dr513.10.1"));
            }
        }
        public decimal dr513_102
        {
            get
            {
                return (TotalFee("dr513.10.2"));
            }
        }

        public decimal dr513_11
        {
            get
            {
                return (TotalFee("dr513.11"));
            }
        }
        public decimal dr513_111
        {
            get
            {
                return (TotalFee("dr513.11.1"));
            }
        }
        public decimal dr513_112
        {
            get
            {
                return (TotalFee("dr513.11.2"));
            }
        }
        public decimal dr513_113
        {
            get
            {
                return (TotalFee("dr513.11.3"));
            }
        }
        /// <summary>
        /// Adds dr513.11 and its three sub-codes, dr513.11.1 to dr513.11.3.
        /// </summary>
        public decimal dr513_11total
        {
            get
            {
                return (dr513_11 + dr513_111 + dr513_112 + dr513_113);
            }
        }
        public decimal dr513_12
        {
            get
            {
                return (TotalFee("dr513.12"));
            }
        }
        public decimal dr513_121
        {
            get
            {
                return (TotalFee("dr513.12.1"));
            }
        }
        public decimal dr513_1211
        {
            get
            {
                return (TotalFee("dr513.12.11"));
            }
        }
        public decimal dr513_1212
        {
            get
            {
                return (TotalFee("dr513.12.12"));
            }
        }
        /// <summary>
        /// Adds dr513.12.1 and dr513.12.11; dr513.12.12 is not included.
        /// </summary>
        public decimal dr513_121total
        {
            get
            {
                return (dr513_121 + dr513_1211);
            }
        }
        public decimal dr513_122
        {
            get
            {
                return (TotalFee("dr513.12.2"));
            }
        }
        public decimal dr513_1299
        {
            get
            {
                return (TotalFee("dr513.12.99"));
            }
        }
        public decimal dr513_13
        {
            get
            {
                return (TotalFee("dr513.13"));
            }
        }
        public decimal dr513_14
        {
            get
            {
                return (TotalFee("dr513.14"));
            }
        }
        public decimal dr513_15
        {
            get
            {
                return (TotalFee("dr513.15"));
            }
        }
        public decimal dr513_16
        {
            get
            {
                return (TotalFee("dr513.16"));
            }
        }
        public decimal dr513_17
        {
            get
            {
                return (TotalFee("dr513.17"));
            }
        }
        public decimal dr513_18
        {
            get
            {
                return (TotalFee("dr513.18"));
            }
        }
        public decimal dr513_181
        {
            get
            {
                return (TotalFee("dr513.18.1"));
            }
        }
        public decimal dr513_182
        {
            get
            {
                return (TotalFee("dr513.18.2"));
            }
        }
        public decimal dr513_183
        {
            get
            {
                return (TotalFee("dr513.18.3"));
            }
        }
        /// <summary>
        /// Adds dr513.18 and its three sub-codes.
        /// </summary>
        public decimal dr513_18total
        {
            get
            {
                return (dr513_18 + dr513_181 + dr513_182 + dr513_183);
            }
        }
        public decimal dr513_19
        {
            get
            {
                return (TotalFee("dr513.19"));
            }
        }
        public decimal dr513_191
        {
            get
            {
                return (TotalFee("dr513.19.1"));
            }
        }
        public decimal dr513_192
        {
            get
            {
                return (TotalFee("dr513.19.2"));
            }
        }
        /// <summary>
        /// Uses exact matches on two codes, unlike TotalFeeContains, so a code such as "REINDEX" is
        /// not included.
        /// </summary>
        public decimal IndexingFee
        {
            get
            {
                return (TotalFee("INDEX") + TotalFee("INDEXING"));
            }
        }
        public decimal TaxDeedPostageFee
        {
            get
            {
                return (TotalFee("TaxDeedPostage"));
            }
        }
        /// <summary>
        /// Adds substring matches on "Index", "Recording" and "abstract" to dr513_11total. Because
        /// matching is by substring, a fee whose code contains two of those words is counted once
        /// for each.
        /// </summary>
        public decimal GrantStreetFees
        {
            get
            {
                return (TotalFeeContains("Index") + TotalFeeContains("Recording") + dr513_11total + TotalFeeContains("abstract"));
            }
        }
        /// <summary>
        /// PartyTypeCount
        /// </summary>
        /// <returns></returns>
        public long PartyTypeCount(long partyTypeID)
        {
            // Counts parties of the given type, reading null types as 0. A type id of 0 returns 0
            // rather than counting untyped parties.
            if (partyTypeID == 0)
            {
                return 0;
            }
            long regular = 0;
            foreach (var p in Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == partyTypeID))
            {
                regular++;
            }
            return regular;
        }
        /// <summary>
        /// RegularMailApplicant
        /// </summary>
        /// <returns></returns>
        public long RegularMailApplicant
        {
            // Each per-role mail counter passes its configured party type id to the matching
            // helper, and an unset id of 0 yields 0. The certified, foreign and foreign-fee groups
            // below follow the same pattern.
            get
            {
                return PartyTypeRegularMailCount(PartyTypeForApplicant);
            }
        }
        /// <summary>
        /// RegularMailOwner
        /// </summary>
        /// <returns></returns>
        public long RegularMailOwner
        {
            get
            {
                return PartyTypeRegularMailCount(PartyTypeForOwner);
            }
        }
        /// <summary>
        /// RegularMailOccupant
        /// </summary>
        /// <returns></returns>
        public long RegularMailOccupant
        {
            get
            {
                return PartyTypeRegularMailCount(PartyTypeForOccupant);
            }
        }
        /// <summary>
        /// RegularMailContigOwner
        /// </summary>
        /// <returns></returns>
        public long RegularMailContigOwner
        {
            get
            {
                return PartyTypeRegularMailCount(PartyTypeForContigOwner);
            }
        }
        /// <summary>
        /// RegularMailCertHolder
        /// </summary>
        /// <returns></returns>
        public long RegularMailCertHolder
        {
            get
            {
                return PartyTypeRegularMailCount(PartyTypeForCertHolder);
            }
        }

        /// <summary>
        /// CertifiedMailApplicant
        /// </summary>
        /// <returns></returns>
        public long CertifiedMailApplicant
        {
            get
            {
                return PartyTypeCertifiedMailCount(PartyTypeForApplicant);
            }
        }
        /// <summary>
        /// CertifiedMailOwner
        /// </summary>
        /// <returns></returns>
        public long CertifiedMailOwner
        {
            get
            {
                return PartyTypeCertifiedMailCount(PartyTypeForOwner);
            }
        }
        /// <summary>
        /// CertifiedMailOccupant
        /// </summary>
        /// <returns></returns>
        public long CertifiedMailOccupant
        {
            get
            {
                return PartyTypeCertifiedMailCount(PartyTypeForOccupant);
            }
        }
        /// <summary>
        /// CertifiedMailCertHolder
        /// </summary>
        /// <returns></returns>
        public long CertifiedMailCertHolder
        {
            get
            {
                return PartyTypeCertifiedMailCount(PartyTypeForCertHolder);
            }
        }
        /// <summary>
        /// CertifiedMailContigOwner
        /// </summary>
        /// <returns></returns>
        public long CertifiedMailContigOwner
        {
            get
            {
                return PartyTypeCertifiedMailCount(PartyTypeForContigOwner);
            }
        }


        /// <summary>
        /// ForeignMailApplicant
        /// </summary>
        /// <returns></returns>
        public long ForeignMailApplicant
        {
            get
            {
                return PartyTypeForeignMailCount(PartyTypeForApplicant);
            }
        }
        /// <summary>
        /// ForeignMailOwner
        /// </summary>
        /// <returns></returns>
        public long ForeignMailOwner
        {
            get
            {
                return PartyTypeForeignMailCount(PartyTypeForOwner);
            }
        }
        /// <summary>
        /// ForeignMailCertHolder
        /// </summary>
        /// <returns></returns>
        public long ForeignMailCertHolder
        {
            get
            {
                return PartyTypeForeignMailCount(PartyTypeForCertHolder);
            }
        }
        /// <summary>
        /// ForeignMailOccupant
        /// </summary>
        /// <returns></returns>
        public long ForeignMailOccupant
        {
            get
            {
                return PartyTypeForeignMailCount(PartyTypeForOccupant);
            }
        }
        /// <summary>
        /// ForeignMailContigOwner
        /// </summary>
        /// <returns></returns>
        public long ForeignMailContigOwner
        {
            get
            {
                return PartyTypeForeignMailCount(PartyTypeForContigOwner);
            }
        }



        /// <summary>
        /// ForeignMailFeesApplicant
        /// </summary>
        /// <returns></returns>
        public decimal ForeignMailFeesApplicant
        {
            get
            {
                return PartyTypeForeignMailFeesTotal(PartyTypeForApplicant);
            }
        }
        /// <summary>
        /// ForeignMailFeesCertHolder
        /// </summary>
        /// <returns></returns>
        public decimal ForeignMailFeesCertHolder
        {
            get
            {
                return PartyTypeForeignMailFeesTotal(PartyTypeForCertHolder);
            }
        }
        /// <summary>
        /// ForeignMailFeesOwner
        /// </summary>
        /// <returns></returns>
        public decimal ForeignMailFeesOwner
        {
            get
            {
                return PartyTypeForeignMailFeesTotal(PartyTypeForOwner);
            }
        }
        /// <summary>
        /// ForeignMailFeesOccupant
        /// </summary>
        /// <returns></returns>
        public decimal ForeignMailFeesOccupant
        {
            get
            {
                return PartyTypeForeignMailFeesTotal(PartyTypeForOccupant);
            }
        }
        /// <summary>
        /// ForeignMailFeesContigOwner
        /// </summary>
        /// <returns></returns>
        public decimal ForeignMailFeesContigOwner
        {
            get
            {
                return PartyTypeForeignMailFeesTotal(PartyTypeForContigOwner);
            }
        }




        /// <summary>
        /// PartyTypeRegularMailCount
        /// </summary>
        /// <returns></returns>
        public long PartyTypeRegularMailCount(long partyTypeID)
        {
            // Counts addresses, not parties: every address flagged for regular mail on a party of
            // the given type adds one. An owner with two regular-mail addresses plus one with none
            // gives 2. A null flag counts as false, and a type of 0 returns 0.
            if (partyTypeID == 0)
            {
                return 0;
            }
            long regular = 0;
            foreach (var p in Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == partyTypeID))
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.RegularMail.GetValueOrDefault(false))
                    {
                        regular++;
                    }
                }
            }
            return regular;
        }
        /// <summary>
        /// PartyTypeCertifiedMailCount
        /// </summary>
        /// <returns></returns>
        public long PartyTypeCertifiedMailCount(long partyTypeID)
        {
            // Same count over addresses flagged for certified mail.
            if (partyTypeID == 0)
            {
                return 0;
            }
            long regular = 0;
            foreach (var p in Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == partyTypeID))
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.CertifiedMail.GetValueOrDefault(false))
                    {
                        regular++;
                    }
                }
            }
            return regular;
        }
        /// <summary>
        /// PartyTypeForeignMailCount
        /// </summary>
        /// <returns></returns>
        public long PartyTypeForeignMailCount(long partyTypeID)
        {
            // Same count over addresses flagged as foreign.
            if (partyTypeID == 0)
            {
                return 0;
            }
            long regular = 0;
            foreach (var p in Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == partyTypeID))
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.ForeignAddress.GetValueOrDefault(false))
                    {
                        regular++;
                    }
                }
            }
            return regular;
        }
        /// <summary>
        /// PartyTypeForeignMailFeesTotal
        /// </summary>
        /// <returns></returns>
        public decimal PartyTypeForeignMailFeesTotal(long partyTypeID)
        {
            // Sums ForeignMailFee over the foreign addresses of parties of the given type, reading
            // a null fee as 0.
            if (partyTypeID == 0)
            {
                return 0;
            }
            decimal total = 0;
            foreach (var p in Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == partyTypeID))
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.ForeignAddress.GetValueOrDefault(false))
                    {
                        total += a.ForeignMailFee.GetValueOrDefault(0);
                    }
                }
            }
            return total;
        }





        /// <summary>
        /// RegularMail
        /// </summary>
        public long RegularMail
        {
            // Counts regular-mail addresses across all parties of any type. CertifiedMail and
            // ForeignMail below count the same way for their own flags.
            get
            {
                long Regular = 0;
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.RegularMail.GetValueOrDefault(false))
                        {
                            Regular += 1;
                        }
                    }
                }
                return Regular;
            }
        }

        /// <summary>
        /// CertifiedMail
        /// </summary>
        public long CertifiedMail
        {
            get
            {
                long Regular = 0;
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.CertifiedMail.GetValueOrDefault(false))
                        {
                            Regular += 1;
                        }
                    }
                }
                return Regular;
            }
        }

        /// <summary>
        /// ForeignMail
        /// </summary>
        public long ForeignMail
        {
            get
            {
                long Regular = 0;
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.ForeignAddress.GetValueOrDefault(false))
                        {
                            Regular += 1;
                        }
                    }
                }
                return Regular;
            }
        }
        /// <summary>
        /// ForeignMailFees
        /// </summary>
        public decimal ForeignMailFees
        {
            // Sums foreign mail fees over every party's foreign addresses, with null fees counting
            // 0.
            get
            {
                decimal total = 0;
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.ForeignAddress.GetValueOrDefault(false))
                        {
                            total += a.ForeignMailFee.GetValueOrDefault(0);
                        }
                    }
                }
                return total;
            }
        }
        /// <summary>
        /// SheriffPostingCountForSheriff
        /// </summary>
        public long SheriffPostingCountForSheriff(long Id)
        {
            // Counts addresses across all parties whose SheriffId, with null read as 0, equals Id.
            // Passing 0 counts addresses with no sheriff at all.
            long Regular = 0;
            foreach (var p in this.Parties)
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.SheriffId.GetValueOrDefault(0) == Id)
                    {
                        Regular += 1;
                    }
                }
            }
            return Regular;
        }

        /// <summary>
        /// NonLocalSheriffPostingCount
        /// </summary>
        public long NonLocalSheriffPostingCount
        {
            // Counts addresses that have a sheriff other than LocalSheriffId. With LocalSheriffId
            // left at 0, every address with a sheriff counts.
            get
            {
                long Regular = 0;
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.SheriffId.GetValueOrDefault(0) > 0)
                        {
                            if (a.SheriffId.GetValueOrDefault() != LocalSheriffId)
                            {
                                Regular += 1;
                            }
                        }
                    }
                }
                return Regular;
            }
        }
        /// <summary>
        /// NonLocalSheriffs
        /// </summary>
        public long NonLocalSheriffs
        {
            // Counts parties, not addresses, using the party-level SheriffId. It can therefore
            // differ from NonLocalSheriffPostingCount for the same case.
            get
            {
                long Regular = 0;
                foreach (var p in this.Parties.Where(t => t.SheriffId.GetValueOrDefault() > 0))
                {
                    if (p.SheriffId.GetValueOrDefault(0) != LocalSheriffId)
                    {
                        Regular += 1;
                    }
                }
                return Regular;
            }
        }

        /// <summary>
        /// SheriffPostingCount
        /// </summary>
        public long SheriffPostingCount
        {
            // Counts one posting for the case itself when SheriffPosting is true, plus one for
            // each address with a sheriff. A posted case with two such addresses gives 3.
            get
            {
                long Regular = 0;
                if (SheriffPosting.GetValueOrDefault(false))
                {
                    Regular++;
                }
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.SheriffId.GetValueOrDefault(0) > 0)
                        {
                            Regular += 1;
                        }
                    }
                }
                return Regular;
            }
        }
        /// <summary>
        /// SheriffPostingFees
        /// </summary>
        public decimal SheriffPostingFees
        {
            // Mirrors SheriffPostingCount in money: the case SheriffFee when posting, plus each
            // address's SheriffFee when it has a sheriff, with nulls counting 0.
            get
            {
                decimal total = 0;
                if (SheriffPosting.GetValueOrDefault(false))
                {
                    total += SheriffFee.GetValueOrDefault(0);
                }
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.SheriffId.GetValueOrDefault(0) > 0)
                        {
                            total += a.SheriffFee.GetValueOrDefault(0);
                        }
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// SheriffPostingFeesIgnoringWhatsBeenPaid
        /// </summary>
        public decimal SheriffPostingFeesIgnoringWhatsBeenPaid
        {
            // Computed the same way as SheriffPostingFees.
            get
            {
                decimal total = 0;
                if (SheriffPosting.GetValueOrDefault(false))
                {
                    total += SheriffFee.GetValueOrDefault(0);
                }
                foreach (var p in this.Parties)
                {
                    foreach (var a in p.PartyAddresses)
                    {
                        if (a.SheriffId.GetValueOrDefault(0) > 0)
                        {
                            total += a.SheriffFee.GetValueOrDefault(0);
                        }
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Computes interest up to the sale date on the codes dr513.8.1, dr513.10.1 and
        /// dr513.12.11. ReAdvertisingFeeInterestMonthChoice decides the months: from the
        /// certification, received or application date to the sale date, or from the fee's own date
        /// to the sale date. Any other choice uses the application date. Each fee adds 0.015 times
        /// months times its TotalAmount, so a fee of 200 over 10 months adds 30.
        /// </summary>
        public decimal ReAdvertisingFeesInterest
        {
            get
            {
                decimal amt = 0;
                int months = 0;
                foreach (var cf in CaseFees)
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8.1":
                        case "dr513.10.1":
                        case "dr513.12.11":
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = MonthsFromCertificationDateToSaleDate;
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = MonthsFromReceivedDateToSaleDate;
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(), cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = MonthsFromApplicationDateToSaleDate;
                                    break;
                            }
                            // Negative month counts are raised to 0, so a fee dated after the sale
                            // date adds nothing.
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount;
                            break;
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// ReAdvertisingFeesInterestForRedeemed
        /// </summary>
        public decimal ReAdvertisingFeesInterestForRedeemed
        {
            // Uses the same codes and rate as ReAdvertisingFeesInterest, but months run from the
            // base date to a redemption date instead of the sale date. Here a null base date is
            // passed to MonthDiff as DateTime.MinValue. The sale-date version instead uses the
            // MonthsFrom helpers, which return 0 for a missing date.
            get
            {
                decimal amt = 0;
                int months = 0;
                // Defaults to the current time, and is replaced by the FeeDate of the newest
                // dr513.19.1 fee when one exists.
                DateTime redeemedDate = DateTime.Now;
                foreach (var f in this.CaseFees.OrderByDescending(t => t.Id))
                {
                    if (f.ProgramControl.CompareValue() == "dr513.19.1")
                    {
                        redeemedDate = f.FeeDate.GetValueOrDefault();
                        break;
                    }
                }
                // A fee found with a null FeeDate yields DateTime.MinValue, and this test turns
                // that into the current time as well.
                if (redeemedDate == DateTime.MinValue)
                {
                    redeemedDate = DateTime.Now;
                }
                foreach (var cf in CaseFees)
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8.1":
                        case "dr513.10.1":
                        case "dr513.12.11":
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, CertificationDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ReceivedDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ApplicationDate.GetValueOrDefault());
                                    break;
                            }
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount;
                            break;
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// RedemptionInterestAmount
        /// </summary>
        public decimal RedemptionInterestAmount(string feeProgramcontrol, bool allButLast = false, bool last = false)
        {
            // Computes interest on the fees of one program control up to the redemption date,
            // found the same way as in ReAdvertisingFeesInterestForRedeemed. allButLast keeps
            // every matching fee except the newest by Id, and last keeps only the newest. For
            // three fees with Ids 1, 2 and 3, allButLast sums fees 1 and 2 and last sums fee 3.
            // With both true it sums nothing, since no fee passes both tests.
            decimal amt = 0;
            int months = 0;
            DateTime redeemedDate = DateTime.Now;
            foreach (var f in this.CaseFees.OrderByDescending(t => t.Id))
            {
                if (f.ProgramControl.CompareValue() == "dr513.19.1")
                {
                    redeemedDate = f.FeeDate.GetValueOrDefault();
                    break;
                }
            }
            if (redeemedDate == DateTime.MinValue)
            {
                redeemedDate = DateTime.Now;
            }
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.CompareValue() == feeProgramcontrol.CompareValue())
                {
                    if (!allButLast || IsFeeAllButLast(cf))
                    {
                        if (!last || IsFeeLast(cf))
                        {
                            // Months follow the same ReAdvertisingFeeInterestMonthChoice rule.
                            // Each fee adds 0.015 times months times TotalAmount after negative
                            // months become 0.
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, CertificationDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ReceivedDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ApplicationDate.GetValueOrDefault());
                                    break;
                            }
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount;
                        }
                    }
                }
            }
            return amt;
        }
        /// <summary>
        /// SaleInterestAmount
        /// </summary>
        public decimal SaleInterestAmount(string feeProgramcontrol)
        {
            // Computes interest on the fees of one program control up to the sale date, using the
            // same month choice, zero floor and 0.015 monthly factor as the other interest
            // members.
            decimal amt = 0;
            int months = 0;
            foreach (var cf in CaseFees)
            {
                if (cf.ProgramControl.CompareValue() == feeProgramcontrol.CompareValue())
                {
                    switch (ReAdvertisingFeeInterestMonthChoice)
                    {
                        case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                            months = MonthsFromCertificationDateToSaleDate;
                            break;
                        case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                            months = MonthsFromReceivedDateToSaleDate;
                            break;
                        case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                            months = ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(), cf.FeeDate.GetValueOrDefault());
                            break;
                        default:// by default Application to Sale date
                            months = MonthsFromApplicationDateToSaleDate;
                            break;
                    }
                    if (months < 0)
                    {
                        months = 0;
                    }
                    amt += 0.015m * months * cf.TotalAmount;
                }
            }
            return amt;
        }
        /// <summary>
        /// FeeInterest
        /// </summary>
        public decimal FeeInterest
        {
            // Computes interest up to the sale date on fees whose codes start with dr513.8,
            // dr513.9, dr513.10, dr513.11 or dr513.12, tested on the first seven or eight
            // characters through Left. The prefixes also catch sub-codes such as dr513.8.1 and
            // dr513.11.2. That is why dr513.12.99 is skipped by name before the prefix test. Codes
            // such as dr513.19.1 fail every prefix.
            get
            {
                decimal amt = 0;
                int months = 0;
                foreach (var cf in CaseFees)
                {
                    var pc=cf.ProgramControl.CompareValue();
                    if (pc=="dr513.12.99") 
                    {
                        continue;
                    }
                    if (pc.Left(7)=="dr513.8" || pc.Left(7) == "dr513.9" || pc.Left(8) == "dr513.10"
                        || pc.Left(8) == "dr513.11" || pc.Left(8) == "dr513.12"
                        )
                    {
                        switch (ReAdvertisingFeeInterestMonthChoice)
                        {
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                months = MonthsFromCertificationDateToSaleDate;
                                break;
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                months = MonthsFromReceivedDateToSaleDate;
                                break;
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                months = ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(), cf.FeeDate.GetValueOrDefault());
                                break;
                            default:// by default Application to Sale date
                                months = MonthsFromApplicationDateToSaleDate;
                                break;
                        }
                        if (months < 0)
                        {
                            months = 0;
                        }
                        amt += 0.015m * months * cf.TotalAmount;
                    }
                }
                return amt;
            }
        }

        /// <summary>
        /// FeeInterest2
        /// </summary>
        public decimal FeeInterest2
        {
            // Computes sale-date interest over an explicit list of codes rather than prefixes. It
            // includes dr513.8.1, dr513.10.1, dr513.12.11 and dr513.12.2. It leaves out dr513.8.2,
            // dr513.10.2, dr513.12.12 and the dr513.11 sub-codes, all of which FeeInterest's
            // prefixes take.
            get
            {
                decimal amt = 0;
                int months = 0;
                foreach (var cf in CaseFees)
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8":
                        case "dr513.8.1":
                        case "dr513.9":
                        case "dr513.10":
                        case "dr513.10.1":
                        case "dr513.11":
                        case "dr513.12":
                        case "dr513.12.1":
                        case "dr513.12.11":
                        case "dr513.12.2":
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = MonthsFromCertificationDateToSaleDate;
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = MonthsFromReceivedDateToSaleDate;
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(), cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = MonthsFromApplicationDateToSaleDate;
                                    break;
                            }
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount;
                            break;
                    }
                }
                return amt;
            }
        }

        /// <summary>
        /// FeeInterestForRedeemed
        /// </summary>
        public decimal FeeInterestForRedeemed
        {
            // Computes prefix-selected fee interest up to the redemption date. Each term is
            // multiplied by RedeemApplicantBillWashOut, which is 0 or 1, so when it is 0 the whole
            // result is 0.
            get
            {
                decimal amt = 0;
                int months = 0;
                DateTime redeemedDate = DateTime.Now;
                foreach (var f in this.CaseFees.OrderByDescending(t => t.Id))
                {
                    if (f.ProgramControl.CompareValue() == "dr513.19.1")
                    {
                        redeemedDate = f.FeeDate.GetValueOrDefault();
                        break;
                    }
                }
                if (redeemedDate == DateTime.MinValue)
                {
                    redeemedDate = DateTime.Now;
                }
                foreach (var cf in CaseFees)
                {
                    var pc=cf.ProgramControl.CompareValue();
                    if (pc == "dr513.12.99")
                    {
                        continue;
                    }
                    if (pc.Left(7) == "dr513.8" || pc.Left(7) == "dr513.9" || pc.Left(8) == "dr513.10"
                        || pc.Left(8) == "dr513.11" || pc.Left(8) == "dr513.12"
                        )
                    {
                        switch (ReAdvertisingFeeInterestMonthChoice)
                        {
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, CertificationDate.GetValueOrDefault());
                                break;
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ReceivedDate.GetValueOrDefault());
                                break;
                            case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, cf.FeeDate.GetValueOrDefault());
                                break;
                            default:// by default Application to Sale date
                                months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ApplicationDate.GetValueOrDefault());
                                break;
                        }
                        if (months < 0)
                        {
                            months = 0;
                        }
                        amt += 0.015m * months * cf.TotalAmount * RedeemApplicantBillWashOut;
                    }
                }
                return amt;
            }
        }

        /// <summary>
        /// IsFeeAllButLast
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        public bool IsFeeAllButLast(CaseFee cf)
        {
            // True when cf is a fee of its program control but not the newest by Id. Fees with the
            // same code are numbered in Id order, and only positions below the count are accepted.
            // For three fees with Ids 1, 2 and 3 it is true for 1 and 2 and false for 3. A lone
            // fee is never all-but-last. Identity is compared by InstanceID, not by reference or
            // Id.
            var count = CaseFees.Count(t => t.ProgramControl.NullSafeTrim().ToLower() == cf.ProgramControl.NullSafeTrim().ToLower());
            var i = 0;
            foreach (var f in CaseFees.OrderBy(t => t.Id))
            {
                if (f.ProgramControl.NullSafeTrim().ToLower() == cf.ProgramControl.NullSafeTrim().ToLower())
                {
                    i++;
                    if (i < count)
                    {
                        if (f.InstanceID == cf.InstanceID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// IsFeeLast
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        public bool IsFeeLast(CaseFee cf)
        {
            // True when cf has the same InstanceID as the newest fee, by Id, with its program
            // control.
            foreach (var f in CaseFees.OrderByDescending(t => t.Id))
            {
                if (f.ProgramControl.NullSafeTrim().ToLower() == cf.ProgramControl.NullSafeTrim().ToLower())
                {
                    return f.InstanceID == cf.InstanceID;
                }
            }
            return false;
        }
        /// <summary>
        /// FeeInterestForRedeemed2
        /// </summary>
        public decimal FeeInterestForRedeemed2
        {
            // Computes redemption interest in two passes with separate multipliers. The base codes
            // are multiplied by RedeemApplicantBillWashOut, and the re-advertising codes
            // dr513.8.1, dr513.10.1 and dr513.12.11 by RedeemReAdvertiseWashOut, so either group
            // can be zeroed on its own. The redemption date and month counts are found as in
            // FeeInterestForRedeemed.
            get
            {
                decimal amt = 0;
                int months = 0;
                DateTime redeemedDate = DateTime.Now;
                foreach (var f in this.CaseFees.OrderByDescending(t => t.Id))
                {
                    if (f.ProgramControl.CompareValue() == "dr513.19.1")
                    {
                        redeemedDate = f.FeeDate.GetValueOrDefault();
                        break;
                    }
                }
                if (redeemedDate == DateTime.MinValue)
                {
                    redeemedDate = DateTime.Now;
                }
                foreach (var cf in CaseFees)
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8":
                        case "dr513.9":
                        case "dr513.10":
                        case "dr513.11":
                        case "dr513.12":
                        case "dr513.12.1":
                        case "dr513.12.2":
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, CertificationDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ReceivedDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ApplicationDate.GetValueOrDefault());
                                    break;
                            }
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount * RedeemApplicantBillWashOut;
                            break;
                    }
                }
                foreach (var cf in CaseFees)
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8.1":
                        case "dr513.10.1":
                        case "dr513.12.11":
                            switch (ReAdvertisingFeeInterestMonthChoice)
                            {
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.CertificationToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, CertificationDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.ReceivedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ReceivedDate.GetValueOrDefault());
                                    break;
                                case (int)ReAdvertisingFeeInterestMonthChoiceType.FeeAddedToSaleDate:
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, cf.FeeDate.GetValueOrDefault());
                                    break;
                                default:// by default Application to Sale date
                                    months = ExpressMath.ExpressionEngine.MonthDiff(redeemedDate, ApplicationDate.GetValueOrDefault());
                                    break;
                            }
                            if (months < 0)
                            {
                                months = 0;
                            }
                            amt += 0.015m * months * cf.TotalAmount * RedeemReAdvertiseWashOut;
                            break;
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// PreviousPostageFeesPaid
        /// </summary>
        public decimal PreviousPostageFeesPaid
        {
            // Returns TotalPaid for dr513.9, or 0 when that total is negative.
            get
            {
                if (TotalPaid("dr513.9") >= 0)
                {
                    return TotalPaid("dr513.9");
                }
                return 0;
            }
        }
        /// <summary>
        /// GetSheriffFee
        /// </summary>
        /// <returns></returns>
        public decimal GetSheriffFee(long sheriffId)
        {
            // Sums the sheriff fees owed to one sheriff. The case SheriffFee counts when the
            // sheriff is LocalSheriffId, whether or not SheriffPosting is set, plus each address
            // fee assigned to that sheriff. A local sheriff with a case fee of 40 and two
            // addresses at 25 each gives 90.
            decimal total = 0;
            if (sheriffId == LocalSheriffId)
            {
                total += SheriffFee.GetValueOrDefault(0);
            }
            foreach (var p in this.Parties)
            {
                foreach (var a in p.PartyAddresses)
                {
                    if (a.SheriffId.GetValueOrDefault(0) == sheriffId)
                    {
                        total += a.SheriffFee.GetValueOrDefault(0);
                    }
                }
            }
            return total;
        }
        /// <summary>
        /// MonthsFromOldestFeeDateToSaleDate
        /// </summary>
        public int MonthsFromOldestFeeDateToSaleDate
        {
            // Counts months from the earliest fee date to the sale date. Fees are sorted by
            // FeeDate with null read as DateTime.MinValue, and the first fee with a listed base
            // code and a real date wins. If none qualifies, the earliest real date of any fee is
            // used. With no fee date or no sale date it returns 0, and the month difference is
            // floored at 0.
            get
            {
                DateTime oldestFeeDate = DateTime.MinValue;
                foreach (var cf in CaseFees.OrderBy(t=>t.FeeDate.GetValueOrDefault()))
                {
                    switch (cf.ProgramControl.CompareValue())
                    {
                        case "dr513.8":
                        case "dr513.9":
                        case "dr513.10":
                        case "dr513.11":
                        case "dr513.12":
                        case "dr513.12.1":
                        case "dr513.12.2":
                            oldestFeeDate = cf.FeeDate.GetValueOrDefault();
                            break;
                    }
                    if (oldestFeeDate != DateTime.MinValue)
                    {
                        break;
                    }
                }
                if (oldestFeeDate == DateTime.MinValue)
                {
                    foreach (var cf in CaseFees.OrderBy(t => t.FeeDate.GetValueOrDefault()))
                    {
                        oldestFeeDate = cf.FeeDate.GetValueOrDefault();
                        if (oldestFeeDate != DateTime.MinValue)
                        {
                            break;
                        }
                    }
                }
                if (oldestFeeDate == DateTime.MinValue)
                {
                    return 0;
                }
                if (SaleDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(DateTime.MinValue), oldestFeeDate), 0);
            }
        }

        /// <summary>
        /// MonthsFromApplicationDateToSaleDate
        /// </summary>
        public int MonthsFromApplicationDateToSaleDate
        {
            // Counts months from the application date to the sale date, floored at 0, or 0 when
            // either date is missing. The certification and received versions below follow the
            // same rule, and the interest members use all three for their sale-date month choices.
            get
            {
                if (ApplicationDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                if (SaleDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(DateTime.MinValue), ApplicationDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromCertificationDateToSaleDate
        /// </summary>
        public int MonthsFromCertificationDateToSaleDate
        {
            get
            {
                if (CertificationDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                if (SaleDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }

                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(DateTime.MinValue), CertificationDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromReceivedDateToSaleDate
        /// </summary>
        public int MonthsFromReceivedDateToSaleDate
        {
            get
            {
                if (ReceivedDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                if (SaleDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(SaleDate.GetValueOrDefault(DateTime.MinValue), ReceivedDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromApplicationDateToToday
        /// </summary>
        public int MonthsFromApplicationDateToToday
        {
            // Counts months from the application date to the current time, floored at 0, and
            // returns 0 when the date is missing. The certification, received and sale versions
            // below work the same way.
            get
            {
                if (ApplicationDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(DateTime.Now, ApplicationDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromCertificationDateToToday
        /// </summary>
        public int MonthsFromCertificationDateToToday
        {
            get
            {
                if (CertificationDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(DateTime.Now, CertificationDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromReceivedDateToToday
        /// </summary>
        public int MonthsFromReceivedDateToToday
        {
            get
            {
                if (ReceivedDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(DateTime.Now, ReceivedDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// MonthsFromSaleDateToToday
        /// </summary>
        public int MonthsFromSaleDateToToday
        {
            get
            {
                if (SaleDate.GetValueOrDefault(DateTime.MinValue) == DateTime.MinValue)
                {
                    return 0;
                }
                return Math.Max(ExpressMath.ExpressionEngine.MonthDiff(DateTime.Now, SaleDate.GetValueOrDefault(DateTime.MinValue)), 0);
            }
        }
        /// <summary>
        /// StatusDesc
        /// </summary>
        public string StatusDesc
        {
            // Returns the description of the StatusList entry whose Id equals StatusId, with null
            // read as 0. It is empty when the list is not set or no status matches.
            get
            {
                if (StatusList == null)
                {
                    return "";
                }
                var status = StatusList.FirstOrDefault(t => t.Id == this.StatusId.GetValueOrDefault());
                if (status == null)
                {
                    return "";
                }
                return status.Description;
            }
        }
        /// <summary>
        /// OnlineAuctionStatusRefCode
        /// </summary>
        public string OnlineAuctionStatusRefCode
        {
            // Returns the online auction code of the matching status, falling back to StatusDesc.
            // StatusList must be set, because it is iterated without a null check. A null StatusId
            // matches no status here, because the nullable is compared directly.
            get
            {
                foreach (var t in StatusList)
                {
                    if (t.Id == this.StatusId)
                    {
                        return t.OnlineAuctionCode;
                    }
                }
                return this.StatusDesc;
            }
        }
		/// <summary>
		/// UpdateCaseAuctionStatus
		/// </summary>
		public void UpdateCaseAuctionStatus()
		{
            // Keeps the pulled marker of the current auction date entries in step with the case
            // status. Nothing happens when StatIdForPulled is 0.
            if (StatIdForPulled.Equals(0))
            {
                return;
            }
			// Entries marked "posted" are left alone. An entry marked pulled is cleared once the
			// case leaves the pulled status, and any other entry becomes "PULLED" while the case
			// is in it.
			foreach (var cad in this.CaseAuctionDates.Where(t=>t.AuctionDateId.GetValueOrDefault()==this.AuctionDateId.GetValueOrDefault()))
			{
                if (cad.Status.CompareValue() != "posted")
                {
                    if (cad.Status.CompareValue() == "pulled")
                    {
                        if (StatIdForPulled != StatusId.GetValueOrDefault())
                        {
                            cad.Status = "";
                        }
                    }
                    else
                    {
                        if (StatIdForPulled == StatusId.GetValueOrDefault())
                        {
                            cad.Status = "PULLED";
                        }
                    }
                }
			}
		}
        /// <summary>
        /// StatIdForRedeem
        /// </summary>
        public long StatIdForRedeem { get; set; }
        /// <summary>
        /// These settings are plain auto-properties without DataMember or notification. They start
        /// at 0 or false and are left to the caller to fill. With a party type id left at 0, the
        /// helpers that guard on 0 return 0, while lookups such as PartyForApplicant read null
        /// party types as 0 and can match untyped parties.
        /// </summary>
        public long StatIdForPulled { get; set; }
        public long StatIdForLOLA { get; set; }
        public long ReceiptTypeForReAdvertise { get; set; }
        public long ReceiptTypeForDeposit { get; set; }
        public long ReceiptTypeForPayment { get; set; }
        public long ReAdvertiseDepositFeeID { get; set; }
        public long ReAdvertiseBidCreditFeeID { get; set; }
        public long PartyTypeForApplicant { get; set; }
        public long PartyTypeForBidder { get; set; }
        public long PartyTypeForNewOwner { get; set; }
        public long PartyTypeForOwner { get; set; }
        public long PartyTypeForContigOwner { get; set; }
        public long PartyTypeForCertHolder { get; set; }
        public long PartyTypeForOccupant { get; set; }
        public long PartyTypeForPostOffice { get; set; }
        public long PartyTypeForClerk { get; set; }
        public long LocalSheriffId { get; set; }
        /// <summary>
        /// Holds a ReAdvertisingFeeInterestMonthChoiceType value as an int. Any value outside the
        /// three named choices falls to the application-date rule in every interest member.
        /// </summary>
        public int ReAdvertisingFeeInterestMonthChoice { get; set; }
        /// <summary>
        /// When this is 0, both redemption washouts return 1, so redemption interest is counted in
        /// full.
        /// </summary>
        public int RedemptionAmountRule { get; set; }
        public bool WaitForFirstAddDateToSendToOnlineAuction { get; set; }
        public bool DisburseCountyHeldLine1ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine2ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine3ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine4ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine5ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine6ToTaxCollector { get; set; }
        public bool DisburseCountyHeldLine7ToTaxCollector { get; set; }
        public bool DisburseCountyHeldTotalCertifiedToTaxCollector { get; set; }
        public long RedemptionTaskTypeID { get; set; }
        /// <summary>
        /// StatusProgramControl
        /// </summary>
        public string StatusProgramControl { get; set; }
        /// <summary>
        /// GetPartyByPartyType
        /// </summary>
        /// <param name="partyTypeId"></param>
        /// <returns></returns>
        public Party GetPartyByPartyType(long partyTypeId)
        {
            // Returns the first party in collection order with this type. The nullable PartyTypeId
            // is compared directly, so a party with no type never matches.
            foreach (var p in this.Parties)
            {
                if (p.PartyTypeId == partyTypeId)
                {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// HasPostOfficeParty
        /// </summary>
        public bool HasPostOfficeParty
        {
            // Party types are read with null as 0 here, so with PartyTypeForPostOffice left at 0 a
            // party with no type counts as a post office party.
            get
            {
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault() == this.PartyTypeForPostOffice)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// PartyForApplicant
        /// </summary>
        public Party PartyForApplicant
        {
            // Returns the first party of the applicant type, or null; each call scans Parties
            // again.
            get
            {
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault() == this.PartyTypeForApplicant)
                    {
                        return p;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Applicant
        /// </summary>
        public string Applicant
        {
            get
            {
                // Empty when there is no applicant party. PartyForApplicant is evaluated twice
                // here, scanning Parties each time.
                if (PartyForApplicant == null)
                {
                    return "";
                }
                return PartyForApplicant.PartyName;
            }
        }
        /// <summary>
        /// PartyForOwner
        /// </summary>
        public Party PartyForOwner
        {
            get
            {
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault() == this.PartyTypeForOwner)
                    {
                        return p;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// PropertyOwners
        /// </summary>
        public string PropertyOwners
        {
            get
            {
                if (PartyForOwner == null)
                {
                    return "";
                }
                return PartyForOwner.PartyName;
            }
        }
        /// <summary>
        /// CertificateNumber
        /// </summary>
        public string CertificateNumber
        {
            // Returns TaxCertificateNumber passed through NullSafeTrim.
            get
            {
                return TaxCertificateNumber.NullSafeTrim();
            }
        }
        /// <summary>
        /// PartyForClerk
        /// </summary>
        public Party PartyForClerk
        {
            get
            {
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault() == this.PartyTypeForClerk)
                    {
                        return p;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// PartyForPostOffice
        /// </summary>
        public Party PartyForPostOffice
        {
            get
            {
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault() == this.PartyTypeForPostOffice)
                    {
                        return p;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// StatusList
        /// </summary>
        public List<Status> StatusList { get; set; }

        /// <summary>
        /// RedeemApplicantBillWashOut
        /// </summary>
        public decimal RedeemApplicantBillWashOut
        {
            // Returns 1 when RedemptionAmountRule is 0. Otherwise it returns 1 if any of the
            // dr513.10, dr513.12 or dr513.12.2 fees has a total above 0 and nothing left to
            // disburse to check requests, and 0 when none is in that state. For example, a
            // dr513.10 total of 100 fully disbursed gives 1, while the same total with 100 still
            // left gives 0.
            get
            {
                if (RedemptionAmountRule == 0)
                {
                    return 1;
                }
                bool lookGood = true;
                if (TotalFee("dr513.10") > 0 && AmountLeftToDisburseToCheckRequest("dr513.10") == 0)
                {
                    lookGood = false;
                }
                if (TotalFee("dr513.12") > 0 && AmountLeftToDisburseToCheckRequest("dr513.12") == 0)
                {
                    lookGood = false;
                }
                if (TotalFee("dr513.12.2") > 0 && AmountLeftToDisburseToCheckRequest("dr513.12.2") == 0)
                {
                    lookGood = false;
                }
                if (lookGood)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// RedeemReAdvertiseWashOut
        /// </summary>
        public decimal RedeemReAdvertiseWashOut
        {
            // Returns 0 only when the rule is set and dr513.10.1 fees exist with an amount still
            // left for check requests; every other case gives 1.
            get
            {
                if (RedemptionAmountRule == 0)
                {
                    return 1;
                }
                if (TotalFee("dr513.10.1") > 0 && AmountLeftToDisburseToCheckRequest("dr513.10.1") > 0)
                {
                    return 0;
                }
                return 1;
            }
        }

        /// <summary>
        /// RedeemedWashOut
        /// </summary>
        public bool RedeemedWashOut
        {
            // False when the case status is the redeem status, and true otherwise. With
            // StatIdForRedeem at 0, a case with no status counts as redeemed and gives false.
            get
            {
                if (this.StatusId.GetValueOrDefault()==StatIdForRedeem)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// RedeemTaskCompleteWashOut
        /// </summary>
        public decimal RedeemTaskCompleteWashOut
        {
            // Returns 1 when no redemption task type is configured.
            get
            {
                if (RedemptionTaskTypeID == 0)
                {
                    return 1;
                }
                // Takes the last task of that type in collection order, so an earlier completed
                // task does not count if a later one is still open.
                var task = Tasks.LastOrDefault(t => t.TaskTypeId == RedemptionTaskTypeID);
                if (task == null || task.Completed.GetValueOrDefault()==false)
                {
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// ERecordConsideration
        /// </summary>
        /// <returns></returns>
        public decimal ERecordConsideration()
        {
            // If any lands-available total fee has been paid, returns the total of all such fees,
            // paid or not. Otherwise it falls back to HighOrBaseBid.
            foreach (var l in this.CaseFees)
            {
                var s = l.ProgramControl.CompareValue();
                if (s == "landsavailabletotal" && l.HasBeenPaid)
                {
                    return TotalFee("LandsAvailableTotal");
                }
            }
            return HighOrBaseBid;
        }
        /// <summary>
        /// HighOrBaseBid
        /// </summary>
        public decimal HighOrBaseBid
        {
            // Returns the larger of HighBid, with null read as 0, and the dr513.17 total. A high
            // bid of 3000 against a dr513.17 of 3500 gives 3500, and a bid of 4000 gives 4000.
            get
            {
                if (HighBid.GetValueOrDefault() < dr513_17)
                {
                    return dr513_17;
                }
                return HighBid.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Deposits
        /// </summary>
        public decimal Deposits
        {
            // Totals paid auction deposits using TotalAmount rather than DisburseAmount.
            get
            {
                decimal amt = 0;
                foreach (var cf in CaseFees)
                {
                    if (cf.ProgramControl.CompareValue() == "auctiondeposit" && cf.HasBeenPaid)
                    {
                        amt += cf.TotalAmount;
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// DepositAmountThatHasNotBeenPaid
        /// </summary>
        public decimal DepositAmountThatHasNotBeenPaid
        {
            // Returns the payments on the first revised deposit receipt, or 0 when none exists.
            // Every CaseReceipt needs a non-null Receipt here, because the filter reads it without
            // a check.
            get
            {
                decimal amt = 0;
                foreach (var cr in CaseReceipts.Where(t => t.Receipt.IsRevised()))
                {
                    if (cr.Receipt.ReceiptTypeId.GetValueOrDefault() == this.ReceiptTypeForDeposit)
                    {
                        return cr.Receipt.TotalPayments();
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// CalculatedBidCredit
        /// </summary>
        public decimal CalculatedBidCredit
        {
            // Returns the deposit amount less the re-advertising costs still to disburse, floored
            // at 0. A deposit of 1000 with 250 of costs gives 750, and a deposit of 200 gives 0.
            get
            {
                return Math.Max(0, DepositAmountThatHasNotBeenPaid - ReAdvertisingCostsLeftToDisburse);
            }
        }

        /// <summary>
        /// ReAdvertisingCostsLeftToDisburse
        /// </summary>
        public decimal ReAdvertisingCostsLeftToDisburse
        {
            // Sums what is still left to disburse on fees flagged as paid out of the deposit, paid
            // or not.
            get
            {
                decimal amt = 0;
                foreach (var cf in CaseFees)
                {
                    if (cf.PaidOutofDeposit.GetValueOrDefault())
                    {
                        amt += cf.AmountLeftToDisburse(true);
                    }
                }
                return amt;
            }
        }

        /// <summary>
        /// ReAdvertisingCostsPaidOutOfDeposit
        /// </summary>
        public decimal ReAdvertisingCostsPaidOutOfDeposit
        {
            // Sums the TotalAmount of fees that are both paid and flagged as paid out of the
            // deposit.
            get
            {
                decimal amt = 0;
                foreach (var cf in CaseFees)
                {
                    if (cf.HasBeenPaid)
                    {
                        if (cf.PaidOutofDeposit.GetValueOrDefault())
                        {
                            amt += cf.TotalAmount;
                        }
                    }
                }
                return amt;
            }
        }
        /// <summary>
        /// GetPaymentReceipt
        /// </summary>
        public CaseReceipt GetPaymentReceipt()
        {
            // Returns the first posted receipt of the payment receipt type, or null. Every
            // CaseReceipt needs a non-null Receipt.
            foreach (var cr in CaseReceipts.Where(t => t.Receipt.IsPosted()))
            {
                if (cr.Receipt.ReceiptTypeId.GetValueOrDefault() == ReceiptTypeForPayment)
                {
                    return cr;
                }
            }
            return null;
        }

        /// <summary>
        /// GetFirstDepositReceiptWithoutReadvertisingFees
        /// </summary>
        public CaseReceipt GetFirstDepositReceiptWithoutReadvertisingFees()
        {
            // Returns the first posted deposit receipt whose fee lines point at no fee paid out of
            // the deposit; a deposit receipt with no fee lines qualifies. Returns null when every
            // deposit receipt carries such a fee.
            bool hasRTFees = false;
            foreach (var cr in CaseReceipts.Where(t => t.Receipt.IsPosted()))
            {
                // The flag is reset for each receipt, so one receipt's result does not carry over
                // to the next.
                hasRTFees = false;
                if (cr.Receipt.ReceiptTypeId.GetValueOrDefault() == ReceiptTypeForDeposit)
                {
                    foreach (var crf in cr.CaseReceiptFees)
                    {
                        foreach (var cf in this.CaseFees)
                        {
                            if (cf.Id == crf.CaseFeeId)
                            {
                                if (cf.PaidOutofDeposit.GetValueOrDefault())
                                {
                                    hasRTFees = true;
                                    break;
                                }
                            }
                        }
                        if (hasRTFees)
                        {
                            break;
                        }
                    }
                    if (!hasRTFees)
                    {
                        return cr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// BidCreditAmount
        /// </summary>
        public decimal BidCreditAmount
        {
            // Works over posted deposit receipts that include at least one fee paid out of the
            // deposit. For each, it sums the TotalAmount of linked fees whose FeeId is the
            // re-advertise deposit or bid credit fee. For example, a receipt with such a fee plus
            // a re-advertise deposit fee of 500 and a bid credit fee of 100 adds 600. Without a
            // paid-out-of-deposit fee the receipt adds nothing. Both running values reset per
            // receipt.
            get
            {
                decimal amt = 0;
                bool ReadvertisingFeesIncluded = false;
                decimal ReadvertisingFees = 0;
                foreach (var cr in CaseReceipts.Where(t => t.Receipt.IsPosted()))
                {
                    ReadvertisingFeesIncluded = false;
                    ReadvertisingFees = 0;
                    if (cr.Receipt.ReceiptTypeId.GetValueOrDefault() == ReceiptTypeForDeposit)
                    {
                        foreach (var crf in cr.CaseReceiptFees)
                        {
                            foreach (var cf in this.CaseFees)
                            {
                                if (cf.Id == crf.CaseFeeId)
                                {
                                    if (cf.PaidOutofDeposit.GetValueOrDefault())
                                    {
                                        ReadvertisingFeesIncluded = true;
                                    }
                                    if (cf.FeeId == ReAdvertiseDepositFeeID)
                                    {
                                        ReadvertisingFees += cf.TotalAmount;
                                    }
                                    if (cf.FeeId == ReAdvertiseBidCreditFeeID)
                                    {
                                        ReadvertisingFees += cf.TotalAmount;
                                    }
                                }
                            }
                        }
                        if (ReadvertisingFeesIncluded)
                        {
                            amt += ReadvertisingFees;
                        }
                    }
                }
                return amt;
            }
        }

        /// <summary>
        /// PaymentCredit
        /// </summary>
        public decimal PaymentCredit
        {
            // Returns the part of BidCreditAmount that exceeds the dr513.17 total, or 0. A credit
            // of 1200 against 1000 gives 200, and a credit of 800 gives 0.
            get
            {
                if (dr513_17 - BidCreditAmount < 0)
                {
                    return Math.Abs(dr513_17 - BidCreditAmount);
                }
                return 0;
            }
        }

        /// <summary>
        /// OpeningBidAmount
        /// </summary>
        public decimal OpeningBidAmount
        {
            // Returns the absolute gap between the dr513.17 total and BidCreditAmount. 1000 less a
            // credit of 800 gives 200, and 1000 against a credit of 1200 also gives 200. The
            // setter discards any value.
            get
            {
                return Math.Abs(dr513_17 - BidCreditAmount);
            }
            set
            {
            }
        }

        /// <summary>
        /// InitialSurplusAmount
        /// </summary>
        public decimal InitialSurplusAmount
        {
            // Adjusts the high bid for the bid credit, floors the result at 0, then adds the
            // dr513.15 total. With a payment credit, that credit is subtracted from the high bid;
            // otherwise the bid credit is added and dr513.17 subtracted. For example, a high bid
            // of 5000 and dr513.17 of 1000 give 4800 with a credit of 1200, and 4300 with a credit
            // of 300. The setter discards any value.
            get
            {
                decimal amt = 0;
                if (PaymentCredit > 0)
                {
                    amt += HighBid.GetValueOrDefault() - PaymentCredit;
                }
                else
                {
                    amt += HighBid.GetValueOrDefault() + BidCreditAmount - dr513_17;
                }
                if (amt < 0)
                {
                    amt = 0;
                }
                amt += dr513_15;
                return amt;
            }
            set
            {
            }
        }

        /// <summary>
        /// SingleMailFees
        /// </summary>
        public decimal SingleMailFees
        {
            // Works out the postage amount for one mailing round from the number of dr513.9
            // postage fees and dr513.8 fees. With one postage fee or fewer, or exactly one dr513.8
            // fee, it returns the whole dr513.9 total.
            get
            {
                int postageFeeCount = 0;
                int stampFeeCount = 0;
                foreach (var cf in this.CaseFees)
                {
                    if (cf.ProgramControl.CompareValue() == "dr513.9")
                    {
                        postageFeeCount++;
                    }
                    if (cf.ProgramControl.CompareValue() == "dr513.8")
                    {
                        stampFeeCount++;
                    }
                }
                // The equal-count case below returns the newest postage fee's DisburseAmount
                // instead of the total.
                if (postageFeeCount <= 1 || stampFeeCount == 1)
                {
                    return dr513_9;
                }

                if (postageFeeCount == stampFeeCount)
                {
                    foreach (var cf in this.CaseFees.OrderByDescending(t=>t.Id))
                    {
                        if (cf.ProgramControl.CompareValue() == "dr513.9")
                        {
                            return cf.DisburseAmount;
                        }
                    }
                }
                // With more postage fees than dr513.8 fees, the total is divided evenly: 3 postage
                // fees totalling 90 with 2 dr513.8 fees give 45. Any other mix returns the whole
                // total.
                if (postageFeeCount > stampFeeCount && stampFeeCount>0)
                {
                    return dr513_9 / stampFeeCount;
                }
                return dr513_9;
            }
        }
        /// <summary>
        /// ApplicantPaidReAdFees
        /// </summary>
        public bool ApplicantPaidReAdFees
        {
            // True when a receipt paid by the first applicant party covers the first dr513.8.1 or
            // dr513.10.1 fee. Without an applicant party the id stays 0, so only receipts whose
            // PartyId equals 0 can match. Once found, the result stays true while the outer loop
            // goes on. The fee ids are looked up again for every fee line.
            get
            {
                bool retval=false;
                long partyId=0;
                //Find the ApplicantTypeparty
                foreach (var p in this.Parties)
                {
                    if (p.PartyTypeId.GetValueOrDefault()==this.PartyTypeForApplicant)
                    {
                        partyId = p.Id;
                        break;
                    }
                }
                foreach (var cr in this.CaseReceipts)
                {
                    foreach (var crf in cr.CaseReceiptFees)
                    {
                        if (crf.CaseFeeId==GetCaseFeeIdByProgramControl("dr513.8.1") 
                            || crf.CaseFeeId==GetCaseFeeIdByProgramControl("dr513.10.1"))
                        {
                            if (cr.PartyId==partyId)
                            {
                                retval=true;
                                break;
                            }
                        }
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// SimpleFileSafeCaseNumber
        /// </summary>
        public string SimpleFileSafeCaseNumber
        {
            // Returns the file-safe form of the part of CaseNumber after its first colon. For
            // "AB:12/3", the text after the colon plus the added padding goes through NullSafeTrim
            // before "/" is replaced with "_". A number without a colon is used whole. The rest
            // follows FileSafeCaseNumber: reserved characters become underscores, then invalid
            // characters are removed. A null CaseNumber throws on Contains.
            get
            {
                string file = CaseNumber;
                if (file.Contains(":"))
                {
                    file += "  ";
                    file = (file.Substring(file.IndexOf(":") + 1)).NullSafeTrim();
                }
                file = file.Replace(@"\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_")
                    .Replace(">", "_").Replace("|", "_").Replace("\"", "_");
                foreach (var c in System.IO.Path.GetInvalidFileNameChars())
                {
                    file = file.Replace(c.ToString(),"");
                }
                foreach (var c in System.IO.Path.GetInvalidPathChars())
                {
                    file = file.Replace(c.ToString(), "");
                }
                return file;
            }
        }
        /// <summary>
        /// TypeofCase
        /// </summary>
        public TheCaseType TypeofCase
        {
            // Maps CaseType through GetCaseTypeFromInt, reading null as 0. IsNormalCase,
            // IsEscrowCase and IsMiscCase compare against this result.
            get
            {
                return GetCaseTypeFromInt(CaseType.GetValueOrDefault());
            }
        }
        /// <summary>
        /// IsNormalCase
        /// </summary>
        public bool IsNormalCase
        {
            get
            {
                return (this.TypeofCase == TheCaseType.Normal);
            }
        }
        /// <summary>
        /// IsEscrowCase
        /// </summary>
        public bool IsEscrowCase
        {
            get
            {
                return (this.TypeofCase == TheCaseType.Escrow);
            }
        }
        /// <summary>
        /// IsMiscCase
        /// </summary>
        public bool IsMiscCase
        {
            get
            {
                return (this.TypeofCase == TheCaseType.Misc);
            }
        }
        /// <summary>
        /// GetCaseTypeFromInt
        /// </summary>
        public static TheCaseType GetCaseTypeFromInt(int type)
        {
            // Escrow and Misc map to themselves. Every other integer, including values not defined
            // in TheCaseType, maps to Normal.
            switch (type)
            {
                case (int)TheCaseType.Escrow:
                    return TheCaseType.Escrow;
                case (int)TheCaseType.Misc:
                    return TheCaseType.Misc;
                default:
                    return TheCaseType.Normal;
            }
        }
    }
}

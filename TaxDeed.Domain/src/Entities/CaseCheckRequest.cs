using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
namespace TaxDeed.Domain.Entities
{
	/// <summary>
	/// This is a change-tracked link between one case and one check request. It also acts as one
	/// ledger line.
	/// </summary>
	public class CaseCheckRequest : INotifyPropertyChanged, ICoreLib, ILedger
	{
		private long _id;
		private long? _caseId;
		private long? _checkRequestId;
		private decimal? _amount;
		private long? _partyId;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private string _status;
		private string _checkNumber;
		private DateTime? _checkDate;
		public event PropertyChangedEventHandler PropertyChanged;
		public Guid InstanceID { get; set; }
		public bool DontResetDBSynch { get; set; }
		public CaseCheckRequest DBSynch { get; set; }
		public void UpdateDBCopy()
		{
			// The snapshot is a separate object made by round-tripping through the DTO, so later
			// edits do not show in DBSynch. The snapshot holds only what the DTO carries.
			DBSynch = Copy();
		}
		public string GetPropByName(string name)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return string.Empty; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				// Indexers need arguments that this lookup cannot supply, so they read as empty.
				if (indexParamets != null && indexParamets.Count() > 0) { return string.Empty; }
				object objValue = pi.GetValue(this, null);
				if (objValue == null) { return string.Empty; }
				return objValue.ToString();
			}
			catch { return string.Empty; }
		}
		public string GetDatePropByName(string name)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return string.Empty; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				if (indexParamets != null && indexParamets.Count() > 0) { return string.Empty; }
				object objValue = pi.GetValue(this, null);
				if (objValue == null) { return string.Empty; }
				// Example: 5 March 2024 at 14:07:09.25 becomes "03/05/2024 14:07:09.250". A
				// property that is not a DateTime fails the cast, and the catch returns empty.
				return ((DateTime)objValue).ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch { return string.Empty; }
		}
		public void SetPropByName(string name, object value)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				if (indexParamets != null && indexParamets.Count() > 0) { return; }
				// Type mismatches and unknown names are swallowed, so a failed set leaves the
				// entity unchanged and gives no error.
				pi.SetValue(this, value);
			}
			catch { }
		}
		public CaseCheckRequest Copy()
		{
			var _dto = DTOs.CaseCheckRequestDTO.GetDTOFromDomainEntity(this);
			return DTOs.CaseCheckRequestDTO.GetDomainEntityFromDTO(_dto);
		}
		public CaseCheckRequest()
		{
			this.InstanceID = Guid.NewGuid();
			// The fee collection starts empty and is never null on a new instance, so callers can
			// add to it at once.
			this.CaseCheckRequestFees = new System.Collections.ObjectModel.ObservableCollection<TaxDeed.Domain.Entities.CaseCheckRequestFee>();
		}
		#region Primitive Properties
		[DataMember]
		public long Id
		{
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}
		[DataMember]
		public long? CaseId
		{
			get { return _caseId; }
			set
			{
				_caseId = value;
				OnPropertyChanged("CaseId");
			}
		}
		[DataMember]
		public long? CheckRequestId
		{
			get { return _checkRequestId; }
			set
			{
				_checkRequestId = value;
				OnPropertyChanged("CheckRequestId");
			}
		}
		[DataMember]
		public decimal? Amount
		{
			get { return _amount; }
			set
			{
				_amount = value;
				OnPropertyChanged("Amount");
			}
		}
		[DataMember]
		public long? PartyId
		{
			get { return _partyId; }
			set
			{
				_partyId = value;
				OnPropertyChanged("PartyId");
			}
		}
		[DataMember]
		public long CreateByUserId
		{
			get { return _createByUserId; }
			set
			{
				_createByUserId = value;
				OnPropertyChanged("CreateByUserId");
			}
		}
		[DataMember]
		public DateTime CreateDate
		{
			get { return _createDate; }
			set
			{
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
		[DataMember]
		public long? ModifyByUserId
		{
			get { return _modifyByUserId; }
			set
			{
				_modifyByUserId = value;
				OnPropertyChanged("ModifyByUserId");
			}
		}
		[DataMember]
		public DateTime? ModifyDate
		{
			get { return _modifyDate; }
			set
			{
				_modifyDate = value;
				OnPropertyChanged("ModifyDate");
			}
		}
		[DataMember]
		public string Status
		{
			get { return _status; }
			set
			{
				_status = value;
				OnPropertyChanged("Status");
			}
		}
		[DataMember]
		public string CheckNumber
		{
			get { return _checkNumber; }
			set
			{
				_checkNumber = value;
				OnPropertyChanged("CheckNumber");
			}
		}
		[DataMember]
		public DateTime? CheckDate
		{
			get { return _checkDate; }
			set
			{
				_checkDate = value;
				OnPropertyChanged("CheckDate");
			}
		}
		#endregion
		#region Navigation Properties
		public virtual Case Case { get; set; }
		public virtual ICollection<CaseCheckRequestFee> CaseCheckRequestFees { get; set; }
		#endregion
		#region Object State
		private bool _dirty;
		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}
		/// <summary>
		/// Every setter comes through here, so any assignment marks the entity Dirty, even when the
		/// value does not change. Dirty is never cleared here; callers must reset it.
		/// </summary>
		private void OnPropertyChanged(String propertyName)
		{
			Dirty = true;
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
		#region XML Serializations
		/// <summary>
		/// Converts this entity object into an XML serialized string
		/// </summary>
		/// <returns>XML Serialized string of this object</returns>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// Saves this object to the given file in XML format
		/// </summary>
		/// <param name="file">The file to save this object to</param>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// The XML is written to a temp file first, so a failed write never leaves a
			// half-written target. An old file at the target is replaced.
			string tempfile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempfile, xml);
			System.IO.File.Delete(file);
			System.IO.File.Move(tempfile, file);
			System.IO.File.Delete(tempfile);
		}
		/// <summary>
		/// Loads a previously serialized CaseCheckRequest object from an XML string.
		/// Returns a new CaseCheckRequest object deserialized from the XML string.
		/// </summary>
		/// <param name="xml">String of XML that was previously serialized from a CaseCheckRequest using the 
		/// Utilities.Serializer.Serializer static method of SerializeResponse</param>
		/// <returns>New CaseCheckRequest instance of object deserialized from the given XML string</returns>
		public static CaseCheckRequest LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CaseCheckRequest>(xml);
		}
		/// <summary>
		/// Loads a previously serialized CaseCheckRequest object from an XML string stored in the given file.
		/// Returns a new CaseCheckRequest object deserialized from the XML string.
		/// </summary>
		/// <param name="file">Filename and path of the file containing the serialized XML string to convert
		/// to an object reference</param>
		/// <returns>New CaseCheckRequest instance of object deserialized from the given XML string</returns>
		public static CaseCheckRequest LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CaseCheckRequest>(System.IO.File.ReadAllText(file));
		}
		#endregion
		#region ToString
		/// <summary>
		/// String representation of this object
		/// </summary>
		/// <returns>String of this object in human readable format</returns>
		public override string ToString()
		{
			return $"CaseCheckRequest id={this.Id}";
		}
		#endregion
		#region Extended Properties
	    public bool PreSaveDirty { get; set; }
	    public bool Posted
	    {
	        get
	        {
	            // With no CheckRequest loaded, the request counts as posted, so it is treated as
	            // locked rather than editable.
	            if (this.CheckRequest == null) { return true; }
	            return (this.CheckRequest.IsPosted() || this.CheckRequest.IsVoided());
	        }
	        // Posted is always computed from CheckRequest, so any assigned value is ignored.
	        set {}
	    }
	    public bool IsForeignParty
	    {
	        get
	        {
	            // A missing case or party list gives false rather than throwing.
	            if (CaseObject == null || CaseObject.Parties == null) { return false; }
	            // A null PartyId becomes 0 and only matches a party whose Id is 0. When several
	            // parties share the Id, the last one wins.
	            Party party = CaseObject.Parties.LastOrDefault(t => t.Id == PartyId.GetValueOrDefault(0));
	            return party != null && party.FirstForeign;
	        }
	    }

        public CheckRequest CheckRequest { get; set; }
	    public Case CaseObject { get; set; }
		#endregion Extended Properties
		
		#region ILedger
        /// <summary>
        /// Interface ILedger: Get the Ledger Date for this CaseCheckRequest
        /// </summary>
        public DateTime LedgerDate {
		    // All ILedger members except LedgerCredit and LedgerType read CheckRequest and throw
		    // if it is null, so it must be set before the request is used as a ledger line. A null
		    // CashierDate becomes DateTime.MinValue, and the time of day is dropped.
		    get { return this.CheckRequest.CashierDate.GetValueOrDefault().Date; }
		}
	    /// <summary>
	    /// Interface ILedger: Get the Ledger Party for this CaseCheckRequest
	    /// </summary>
	    public string LedgerParty {
	        get { return this.CheckRequest.ReceiptName.NullSafeTrim(); }
	    }
	    /// <summary>
	    /// Interface ILedger: Get the Ledger Credit amount for this CaseCheckRequest
	    /// </summary>
	    public decimal LedgerCredit {
	        // A check request only pays money out, so it never credits the ledger.
	        get { return 0; }
	    }
	    /// <summary>
	    /// Interface ILedger: Get the Ledger Debit amount for this CaseCheckRequest
	    /// </summary>
	    public decimal LedgerDebit {
	        get
	        {
	            // Voided is tested before revised, so a request that is both shows no debit and
	            // its note says "VOIDED".
	            if (this.CheckRequest.IsVoided()) { return 0; }
	            if (this.CheckRequest.IsRevised()) { return 0; }
	            // A missing Amount counts as zero, so it debits nothing instead of throwing.
	            return this.Amount.GetValueOrDefault(0);
	        }
	    }
	    /// <summary>
	    /// Interface ILedger: Get the Ledger Type for this CaseCheckRequest
	    /// </summary>
	    public int LedgerType {
	        get { return (int) TaxDeed.Domain.Entities.LedgerType.CheckRequest; }
	    }
	    /// <summary>
	    /// Interface ILedger: Get the Ledger Note for this CaseCheckRequest
	    /// </summary>
	    public string LedgerNote {
	        get
	        {
	            // The prefix order matches LedgerDebit, so a zero debit always comes with a VOIDED
	            // or REVISED note.
	            if (this.CheckRequest.IsVoided())
	            {
	                return "VOIDED: " + this.CheckRequest.Note.NullSafeTrim();
	            }
	            if (this.CheckRequest.IsRevised())
	            {
	                return "REVISED: " + this.CheckRequest.Note.NullSafeTrim();
	            }
                return this.CheckRequest.Note.NullSafeTrim();
	        }
	    }
	    /// <summary>
	    /// Interface ILedger: Get the Ledger GLs for this CaseCheckRequest
	    /// </summary>
	    public System.Collections.ObjectModel.ObservableCollection<ReceiptGL> GLs {
	        // Only GL rows whose CaseId equals this request's CaseId are kept, so one check
	        // request shared by several cases gives each case its own share. A null CaseId matches
	        // only rows with a null CaseId. Each read builds a new collection, so adding to the
	        // result does not change CheckRequest.ReceiptGLs.
	        get { return new System.Collections.ObjectModel.ObservableCollection<ReceiptGL>(this.CheckRequest.ReceiptGLs.Where(t => t.CaseId == this.CaseId)); }
	    }
	    /// <summary>
        /// Interface ILedger: Get the Ledger Description
        /// </summary>
        public string LedgerDescription
	    {
	        get { return $"Check Request # {this.CheckRequest.CheckRequestNumber}"; }
	    }
	    #endregion ILedger
	}
}

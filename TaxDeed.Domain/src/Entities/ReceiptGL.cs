/*
 * Holds one record linked to a receipt, payment, case and fee by nullable ids, with amounts and
 * escrow balances. Every [DataMember] setter stores its value and calls OnPropertyChanged, which
 * sets Dirty and then raises PropertyChanged, so any write through a setter marks the entity
 * changed, reflective or not. Copy rebuilds an entity by converting this one to a ReceiptGLDTO and
 * back, and UpdateDBCopy keeps that result in DBSynch. The by-name accessors use reflection and
 * turn every failure into an empty string or a silent no-op.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
	public class ReceiptGL : INotifyPropertyChanged, ICoreLib
	{
		/// <summary>
		/// Shows only the Id, e.g. Id 42 gives "ReceiptGL (42) " with a trailing space.
		/// </summary>
		public override string ToString()
		{
			return "ReceiptGL (" + Id + ") ";
		}

		/// <summary>
		/// Sets most nullable ids, Amount and CloseOutId to zero, PaymentRefNum to "" and
		/// ReverseEntry to false. ReceiptId, CaseId, CaseFeeDisbursementId, ReceiptDate, the escrow
		/// fields and the Modify fields stay null. Each assignment goes through a setter, so the
		/// returned entity already has Dirty set to true, unlike one made with the bare
		/// constructor.
		/// </summary>
		public static ReceiptGL CreateNew()
		{
			ReceiptGL receiptGl = new ReceiptGL();
			receiptGl.CaseFeeId = new long?((long) 0);
			receiptGl.FeeId = new long?((long) 0);
			receiptGl.FeeGLId = new long?((long) 0);
			receiptGl.FeeDisbursementId = new long?((long) 0);
			receiptGl.ReceiptPaymentId = new long?((long) 0);
			receiptGl.PaymentTypeId = new long?((long) 0);
			receiptGl.PaymentRefNum = "";
			receiptGl.PaymentGLId = new long?((long) 0);
			receiptGl.Amount = new decimal?(new decimal());
			receiptGl.ReceiptByUserId = new long?((long) 0);
			receiptGl.ReverseEntry = new bool?(false);
			receiptGl.CloseOutId = new long?((long) 0);
			return receiptGl;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Guid InstanceID { get; set; }

		public bool DontResetDBSynch { get; set; }

		public ReceiptGL DBSynch { get; set; }

		/// <summary>
		/// DBSynch holds the Copy taken at the moment of this call. It is a plain auto-property, so
		/// replacing it does not touch Dirty.
		/// </summary>
		public void UpdateDBCopy()
		{
			DBSynch = Copy();
		}

		/// <summary>
		/// Finds a public property on the runtime type by exact, case-sensitive name. An unknown
		/// name, an indexer, a null value or any exception all give an empty string, so callers
		/// cannot tell a missing property from a null one. For example, CaseId left null by
		/// CreateNew returns "", while FeeId returns "0".
		/// </summary>
		public string GetPropByName(string name)
		{
			try
			{
				var propertyInfo = GetType().GetProperty(name);
				if (propertyInfo == null)
					return string.Empty;

				var indexParameters = propertyInfo.GetIndexParameters();
				if (indexParameters != null && indexParameters.Count() > 0)
					return string.Empty;

				var value = propertyInfo.GetValue(this, null);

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
		/// Uses the same lookup rules as GetPropByName and then casts to DateTime. The cast
		/// succeeds for DateTime and for a DateTime? holding a value, since a nullable boxes as its
		/// underlying type. Any other property type throws InvalidCastException and yields "".
		/// </summary>
		public string GetDatePropByName(string name)
		{
			try
			{
				var propertyInfo = GetType().GetProperty(name);
				if (propertyInfo == null)
					return string.Empty;

				var indexParameters = propertyInfo.GetIndexParameters();
				if (indexParameters != null && indexParameters.Count() > 0)
					return string.Empty;

				var value = propertyInfo.GetValue(this, null);

				if (value == null)
					return string.Empty;

				DateTime value2 = (DateTime) value;
				// In a custom format, '/' and ':' are replaced by the current culture's
				// separators, so the output is month/day/year with 24-hour time and milliseconds,
				// but its separators vary by culture.
				return value2.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// A successful set runs the property's setter, so it marks Dirty and raises
		/// PropertyChanged. A value of the wrong type, such as the string "5" for FeeId, throws
		/// inside SetValue; the exception is swallowed and FeeId keeps its old value. Unknown names
		/// and indexers are ignored in the same way.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
			try
			{
				var propertyInfo = GetType().GetProperty(name);
				if (propertyInfo == null)
					return;

				var indexParameters = propertyInfo.GetIndexParameters();
				if (indexParameters != null && indexParameters.Count() > 0)
					return;

				propertyInfo.SetValue(this, value);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds a new ReceiptGL from a ReceiptGLDTO made from this one. Which fields carry over
		/// depends on those two conversions.
		/// </summary>
		public ReceiptGL Copy()
		{
			var obj = ReceiptGLDTO.GetDTOFromDomainEntity(this);
			return ReceiptGLDTO.GetDomainEntityFromDTO(obj);
		}

		/// <summary>
		/// Each new instance gets its own InstanceID. All nullable fields start null and Dirty
		/// starts false.
		/// </summary>
		public ReceiptGL()
		{
			InstanceID = Guid.NewGuid();
		}

		/// <summary>
		/// Like every tracked setter below, this marks Dirty and raises PropertyChanged even when
		/// the new value equals the current one, because there is no comparison.
		/// </summary>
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
		public long? ReceiptId
		{
			get { return _receiptId; }
			set
			{
				_receiptId = value; 
				OnPropertyChanged("ReceiptId");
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
		public long? CaseFeeId
		{
			get { return _caseFeeId; }
			set
			{
				_caseFeeId = value; 
				OnPropertyChanged("CaseFeeId");
			}
		}

		[DataMember]
		public long? CaseFeeDisbursementId
		{
			get { return _caseFeeDisbursementId; }
			set
			{
				_caseFeeDisbursementId = value; 
				OnPropertyChanged("CaseFeeDisbursementId");
			}
		}

		[DataMember]
		public long? FeeId
		{
			get { return _feeId; }
			set
			{
				_feeId = value; 
				OnPropertyChanged("FeeId");
			}
		}

		[DataMember]
		public long? FeeDisbursementId
		{
			get { return _feeDisbursementId; }
			set
			{
				_feeDisbursementId = value; 
				OnPropertyChanged("FeeDisbursementId");
			}
		}

		[DataMember]
		public long? FeeGLId
		{
			get { return _feeGLId; }
			set
			{
				_feeGLId = value; 
				OnPropertyChanged("FeeGLId");
			}
		}

		[DataMember]
		public long? ReceiptPaymentId
		{
			get { return _receiptPaymentId; }
			set
			{
				_receiptPaymentId = value; 
				OnPropertyChanged("ReceiptPaymentId");
			}
		}

		[DataMember]
		public long? PaymentTypeId
		{
			get { return _paymentTypeId; }
			set
			{
				_paymentTypeId = value; 
				OnPropertyChanged("PaymentTypeId");
			}
		}

		[DataMember]
		public string PaymentRefNum
		{
			get { return _paymentRefNum; }
			set
			{
				_paymentRefNum = value; 
				OnPropertyChanged("PaymentRefNum");
			}
		}

		[DataMember]
		public long? PaymentGLId
		{
			get { return _paymentGLId; }
			set
			{
				_paymentGLId = value; 
				OnPropertyChanged("PaymentGLId");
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
		public DateTime? ReceiptDate
		{
			get { return _receiptDate; }
			set
			{
				_receiptDate = value; 
				OnPropertyChanged("ReceiptDate");
			}
		}

		[DataMember]
		public long? ReceiptByUserId
		{
			get { return _receiptByUserId; }
			set
			{
				_receiptByUserId = value; 
				OnPropertyChanged("ReceiptByUserId");
			}
		}

		[DataMember]
		public bool? ReverseEntry
		{
			get { return _reverseEntry; }
			set
			{
				_reverseEntry = value; 
				OnPropertyChanged("ReverseEntry");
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
		public string Location
		{
			get { return _location; }
			set
			{
				_location = value; 
				OnPropertyChanged("Location");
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
		public long? PartyLookupId
		{
			get { return _partyLookupId; }
			set
			{
				_partyLookupId = value; 
				OnPropertyChanged("PartyLookupId");
			}
		}

		[DataMember]
		public decimal? EscrowBalanceBefore
		{
			get { return _escrowBalanceBefore; }
			set
			{
				_escrowBalanceBefore = value; 
				OnPropertyChanged("EscrowBalanceBefore");
			}
		}

		[DataMember]
		public decimal? EscrowAmountApplied
		{
			get { return _escrowAmountApplied; }
			set
			{
				_escrowAmountApplied = value; 
				OnPropertyChanged("EscrowAmountApplied");
			}
		}

		[DataMember]
		public decimal? EscrowBalanceAfter
		{
			get { return _escrowBalanceAfter; }
			set
			{
				_escrowBalanceAfter = value; 
				OnPropertyChanged("EscrowBalanceAfter");
			}
		}

		[DataMember]
		public bool? NSF
		{
			get { return _nSF; }
			set
			{
				_nSF = value; 
				OnPropertyChanged("NSF");
			}
		}

		[DataMember]
		public long? ReverseId
		{
			get { return _reverseId; }
			set
			{
				_reverseId = value; 
				OnPropertyChanged("ReverseId");
			}
		}

		[DataMember]
		public long? CloseOutId
		{
			get { return _closeOutId; }
			set
			{
				_closeOutId = value; 
				OnPropertyChanged("CloseOutId");
			}
		}

		/// <summary>
		/// As a plain auto-property, this neither sets Dirty nor raises PropertyChanged.
		/// </summary>
		public virtual Receipt Receipt { get; set; }

		/// <summary>
		/// Every tracked setter sets this to true, and nothing in this class sets it back to false,
		/// so callers must clear it themselves.
		/// </summary>
		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		private long _id;
		private long? _receiptId;
		private long? _caseId;
		private long? _caseFeeId;
		private long? _caseFeeDisbursementId;
		private long? _feeId;
		private long? _feeDisbursementId;
		private long? _feeGLId;
		private long? _receiptPaymentId;
		private long? _paymentTypeId;
		private string _paymentRefNum;
		private long? _paymentGLId;
		private decimal? _amount;
		private DateTime? _receiptDate;
		private long? _receiptByUserId;
		private bool? _reverseEntry;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private string _location;
		private long? _checkRequestId;
		private long? _partyLookupId;
		private decimal? _escrowBalanceBefore;
		private decimal? _escrowAmountApplied;
		private decimal? _escrowBalanceAfter;
		private bool? _nSF;
		private long? _reverseId;
		private long? _closeOutId;
		private bool _dirty;

		/// <summary>
		/// Dirty is set before the event, so handlers already see the entity as changed. With no
		/// subscribers, only Dirty changes.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			Dirty = true;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Passes the runtime type, so a derived class is serialized as its own type.
		/// </summary>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, GetType());
		}

		/// <summary>
		/// The XML is written to a temp file first, so the target path only ever receives a
		/// complete file. An existing target is deleted first, since File.Move throws if the target
		/// already exists. After the move the temp path is gone, and File.Delete does not throw for
		/// a missing file.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = ToXML();
			// GetTempFileName creates an empty file on disk, which WriteAllText then overwrites.
			var tempFile = System.IO.Path.GetTempFileName();
			try
			{
				System.IO.File.WriteAllText(tempFile, xml);
				if (System.IO.File.Exists(file))
					System.IO.File.Delete(file);
				System.IO.File.Move(tempFile, file);
			}
			finally
			{
				// Also runs when the write or move throws, so the temp file is still removed.
				System.IO.File.Delete(tempFile);
			}
		}

		public static ReceiptGL LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptGL>(xml);
		}

		public static ReceiptGL LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptGL>(System.IO.File.ReadAllText(file));
		}
	}
}

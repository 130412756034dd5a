/*
 * Holds one payment on a receipt: payment type, tendered and applied amounts, refund, change,
 * overage, card holder details and signature bytes. Each [DataMember] setter, and the CreditInfo
 * setter, stores its value and calls OnPropertyChanged, which sets Dirty before raising
 * PropertyChanged. Copy round-trips through ReceiptPaymentDTO, and UpdateDBCopy stores the result
 * in DBSynch. The reflection helpers get and set properties by name, turning failures into empty
 * strings or no-ops, and the XML methods go through the shared Serializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
	public class ReceiptPayment : INotifyPropertyChanged, ICoreLib
	{
		private CreditCardInformation _creditInfo;

		/// <summary>
		/// Tracked like the data members, so assigning it marks Dirty, but it has no [DataMember]
		/// attribute.
		/// </summary>
		public CreditCardInformation CreditInfo
		{
			get { return _creditInfo; }
			set
			{
				_creditInfo = value;
				OnPropertyChanged("CreditInfo");
			}
		}

		/// <summary>
		/// The "c" format uses the current culture's currency symbol and decimals. Under en-US, Id
		/// 7 with PaymentAmount 25 gives "ReceiptPayment (7) $25.00". A null PaymentAmount leaves
		/// only the Id part.
		/// </summary>
		public override string ToString()
		{
			if (PaymentAmount != null)
				return "ReceiptPayment (" + Id + ") " + PaymentAmount.Value.ToString("c");
			else
				return "ReceiptPayment (" + Id + ") ";
		}

		/// <summary>
		/// Sets PaymentTypeId and CloseOutId to 0, sets PaymentAmountTendered, PaymentAmount,
		/// Refund, Change and Overage to 0, and sets ReferenceNumber and Status to "". ReceiptId,
		/// Signature, NSF, UVPaymentAmount and OutsideCreditCardFee stay null. Because the setters
		/// ran, the new entity is already Dirty.
		/// </summary>
		public static ReceiptPayment CreateNew()
		{
			ReceiptPayment receiptPayment = new ReceiptPayment();
			receiptPayment.PaymentTypeId = new long?((long) 0);
			receiptPayment.PaymentAmountTendered = new decimal?(new decimal());
			receiptPayment.PaymentAmount = new decimal?(new decimal());
			receiptPayment.Refund = new decimal?(new decimal());
			receiptPayment.Change = new decimal?(new decimal());
			receiptPayment.Overage = new decimal?(new decimal());
			receiptPayment.ReferenceNumber = "";
			receiptPayment.Status = "";
			receiptPayment.CloseOutId = new long?((long) 0);
			return receiptPayment;
		}

		/// <summary>
		/// A plain auto-property with no [DataMember], so setting it neither marks Dirty nor raises
		/// PropertyChanged.
		/// </summary>
		public bool ProcessNSFOrUnNSFCheck { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public Guid InstanceID { get; set; }

		public bool DontResetDBSynch { get; set; }

		public ReceiptPayment DBSynch { get; set; }

		/// <summary>
		/// DBSynch holds the Copy taken at the moment of this call. Replacing it does not touch
		/// Dirty.
		/// </summary>
		public void UpdateDBCopy()
		{
			DBSynch = Copy();
		}

		/// <summary>
		/// Returns the value's ToString, or "" for an unknown name, an indexer, a null value or any
		/// exception. Signature returns "System.Byte[]", the array type's name, not its contents.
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
		/// Only DateTime and a DateTime? holding a value pass the cast. CreateDate is non-nullable,
		/// so it always formats, while an unset ModifyDate yields "".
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
				// As in the format above, '/' and ':' take the current culture's separators.
				return value2.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// A successful set runs the setter and so marks Dirty. A value of the wrong type, such as
		/// a string for PaymentAmount, throws inside SetValue and is swallowed, leaving the old
		/// value in place.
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
		/// Builds a new ReceiptPayment from a ReceiptPaymentDTO made from this one. Which fields
		/// carry over depends on those two conversions.
		/// </summary>
		public ReceiptPayment Copy()
		{
			ReceiptPaymentDTO obj = ReceiptPaymentDTO.GetDTOFromDomainEntity(this);
			return ReceiptPaymentDTO.GetDomainEntityFromDTO(obj);
		}

		/// <summary>
		/// Each new instance gets its own InstanceID. All nullable fields start null and Dirty
		/// starts false.
		/// </summary>
		public ReceiptPayment()
		{
			InstanceID = Guid.NewGuid();
		}

		/// <summary>
		/// Like every tracked setter below, this marks Dirty even when the value is unchanged,
		/// because there is no comparison.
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
		public decimal? PaymentAmountTendered
		{
			get { return _paymentAmountTendered; }
			set
			{
				_paymentAmountTendered = value; 
				OnPropertyChanged("PaymentAmountTendered");
			}
		}

		[DataMember]
		public decimal? PaymentAmount
		{
			get { return _paymentAmount; }
			set
			{
				_paymentAmount = value; 
				OnPropertyChanged("PaymentAmount");
			}
		}

		[DataMember]
		public decimal? Refund
		{
			get { return _refund; }
			set
			{
				_refund = value; 
				OnPropertyChanged("Refund");
			}
		}

		[DataMember]
		public decimal? Change
		{
			get { return _change; }
			set
			{
				_change = value; 
				OnPropertyChanged("Change");
			}
		}

		[DataMember]
		public decimal? Overage
		{
			get { return _overage; }
			set
			{
				_overage = value; 
				OnPropertyChanged("Overage");
			}
		}

		[DataMember]
		public string ReferenceNumber
		{
			get { return _referenceNumber; }
			set
			{
				_referenceNumber = value; 
				OnPropertyChanged("ReferenceNumber");
			}
		}

		/// <summary>
		/// Only assigning a new array marks Dirty. Changing bytes inside the current array never
		/// calls this setter.
		/// </summary>
		[DataMember]
		public byte[] Signature
		{
			get { return _signature; }
			set
			{
				_signature = value; 
				OnPropertyChanged("Signature");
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
		public long? GLNumberId
		{
			get { return _gLNumberId; }
			set
			{
				_gLNumberId = value; 
				OnPropertyChanged("GLNumberId");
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

		[DataMember]
		public decimal? UVPaymentAmount
		{
			get { return _uVPaymentAmount; }
			set
			{
				_uVPaymentAmount = value; 
				OnPropertyChanged("UVPaymentAmount");
			}
		}

		[DataMember]
		public string AuthorizationCode
		{
			get { return _authorizationCode; }
			set
			{
				_authorizationCode = value; 
				OnPropertyChanged("AuthorizationCode");
			}
		}

		[DataMember]
		public string Info
		{
			get { return _info; }
			set
			{
				_info = value; 
				OnPropertyChanged("Info");
			}
		}

		[DataMember]
		public string DLNumber
		{
			get { return _dLNumber; }
			set
			{
				_dLNumber = value; 
				OnPropertyChanged("DLNumber");
			}
		}

		[DataMember]
		public decimal? OutsideCreditCardFee
		{
			get { return _outsideCreditCardFee; }
			set
			{
				_outsideCreditCardFee = value; 
				OnPropertyChanged("OutsideCreditCardFee");
			}
		}

		[DataMember]
		public string CreditCardFirstName
		{
			get { return _creditCardFirstName; }
			set
			{
				_creditCardFirstName = value; 
				OnPropertyChanged("CreditCardFirstName");
			}
		}

		[DataMember]
		public string CreditCardLastName
		{
			get { return _creditCardLastName; }
			set
			{
				_creditCardLastName = value; 
				OnPropertyChanged("CreditCardLastName");
			}
		}

		[DataMember]
		public string CreditCardPhoneNumber
		{
			get { return _creditCardPhoneNumber; }
			set
			{
				_creditCardPhoneNumber = value; 
				OnPropertyChanged("CreditCardPhoneNumber");
			}
		}

		[DataMember]
		public long? InvoiceOrderId
		{
			get { return _invoiceOrderId; }
			set
			{
				_invoiceOrderId = value; 
				OnPropertyChanged("InvoiceOrderId");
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

		/// <summary>
		/// As a plain auto-property, this is not tracked by Dirty or PropertyChanged.
		/// </summary>
		public virtual Receipt Receipt { get; set; }

		/// <summary>
		/// Nothing in this class resets this to false, so callers must clear it after saving.
		/// </summary>
		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		private long _id;
		private long? _receiptId;
		private long? _paymentTypeId;
		private decimal? _paymentAmountTendered;
		private decimal? _paymentAmount;
		private decimal? _refund;
		private decimal? _change;
		private decimal? _overage;
		private string _referenceNumber;
		private byte[] _signature;
		private string _status;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private long? _gLNumberId;
		private long? _closeOutId;
		private decimal? _uVPaymentAmount;
		private string _authorizationCode;
		private string _info;
		private string _dLNumber;
		private decimal? _outsideCreditCardFee;
		private string _creditCardFirstName;
		private string _creditCardLastName;
		private string _creditCardPhoneNumber;
		private long? _invoiceOrderId;
		private bool? _nSF;
		private bool _dirty;

		/// <summary>
		/// Dirty is set before the event, so handlers see the entity as changed. With no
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
		/// Writes to a temp file and then moves it into place, so the target never holds partial
		/// XML. An existing target is deleted before the move. The Delete after it finds nothing, and
		/// File.Delete does not throw for a missing path.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = ToXML();
			// GetTempFileName creates an empty file on disk, which WriteAllText then overwrites.
			var tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			if (System.IO.File.Exists(file))
				System.IO.File.Delete(file);
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}

		public static ReceiptPayment LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptPayment>(xml);
		}

		public static ReceiptPayment LoadXMLFromFile(string file)
		{
			// Reads the whole file as text, then deserializes it the same way as LoadXML.
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptPayment>(System.IO.File.ReadAllText(file));
		}
	}
}

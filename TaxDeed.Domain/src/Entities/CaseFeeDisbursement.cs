/*
 * Holds one disbursement line of a case fee: its formula inputs, the calculated and overridden
 * amounts, two parallel sets of paid and outstanding totals (plain and CR), and audit fields.
 * Every stored property's setter goes through OnPropertyChanged, which marks the instance Dirty
 * and raises PropertyChanged, so any write flags the object as changed, including those made by
 * CreateNew and SetPropByName. Reflection helpers read and write properties by name and turn any
 * failure into an empty result. Copy and UpdateDBCopy build snapshots through the DTO conversion,
 * and the XML methods pass the whole instance through the shared Serializer.
 */
namespace TaxDeed.Domain.Entities
{
    using ExpressMath;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    /// <summary>
    /// IFeeDetail is implemented explicitly only for VariableType, so the public VariableType stays
    /// an int while interface callers see it as a FeeVariableType.
    /// </summary>
    public class CaseFeeDisbursement : INotifyPropertyChanged, ICoreLib, IFeeDetail
    {
        #region Primitive Properties
        /// <summary>
        /// Like every data property below, the setter does no equality check, so assigning the
        /// value it already holds still sets Dirty and raises PropertyChanged.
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
        private long _id;

        [DataMember]
        public Nullable<long> CaseFeeId
        {
            get { return _caseFeeId; }
            set
            {
                _caseFeeId = value;
                OnPropertyChanged("CaseFeeId");
            }
        }
        private Nullable<long> _caseFeeId;

        [DataMember]
        public Nullable<long> FeeDisbursementId
        {
            get { return _feeDisbursementId; }
            set
            {
                _feeDisbursementId = value;
                OnPropertyChanged("FeeDisbursementId");
            }
        }
        private Nullable<long> _feeDisbursementId;

        [DataMember]
        public Nullable<long> GLNumberId
        {
            get { return _gLNumberId; }
            set
            {
                _gLNumberId = value;
                OnPropertyChanged("GLNumberId");
            }
        }
        private Nullable<long> _gLNumberId;

        [DataMember]
        public decimal TotalDisbursement
        {
            get { return _totalDisbursement; }
            set
            {
                _totalDisbursement = value;
                OnPropertyChanged("TotalDisbursement");
            }
        }
        private decimal _totalDisbursement;

        [DataMember]
        public decimal AmountPaid
        {
            get { return _amountPaid; }
            set
            {
                _amountPaid = value;
                OnPropertyChanged("AmountPaid");
            }
        }
        private decimal _amountPaid;

        /// <summary>
        /// Stored, not derived: nothing in this class recomputes it from TotalDisbursement and
        /// AmountPaid, so callers must keep the three consistent.
        /// </summary>
        [DataMember]
        public decimal AmountOutstanding
        {
            get { return _amountOutstanding; }
            set
            {
                _amountOutstanding = value;
                OnPropertyChanged("AmountOutstanding");
            }
        }
        private decimal _amountOutstanding;

        [DataMember]
        public string VariableName
        {
            get { return _variableName; }
            set
            {
                _variableName = value;
                OnPropertyChanged("VariableName");
            }
        }
        private string _variableName;

        [DataMember]
        public decimal BaseValue
        {
            get { return _baseValue; }
            set
            {
                _baseValue = value;
                OnPropertyChanged("BaseValue");
            }
        }
        private decimal _baseValue;

        [DataMember]
        public System.DateTime DateVariable
        {
            get { return _dateVariable; }
            set
            {
                _dateVariable = value;
                OnPropertyChanged("DateVariable");
            }
        }
        private System.DateTime _dateVariable;

        [DataMember]
        public string FormulaFunction
        {
            get { return _formulaFunction; }
            set
            {
                _formulaFunction = value;
                OnPropertyChanged("FormulaFunction");
            }
        }
        private string _formulaFunction;

        [DataMember]
        public string CalcBasedOn
        {
            get { return _calcBasedOn; }
            set
            {
                _calcBasedOn = value;
                OnPropertyChanged("CalcBasedOn");
            }
        }
        private string _calcBasedOn;

        /// <summary>
        /// Any int is accepted here; the explicit IFeeDetail property casts it to FeeVariableType
        /// without checking that the value is a defined member.
        /// </summary>
        [DataMember]
        public int VariableType
        {
            get { return _variableType; }
            set
            {
                _variableType = value;
                OnPropertyChanged("VariableType");
            }
        }
        private int _variableType;

        [DataMember]
        public decimal CalculatedAmount
        {
            get { return _calculatedAmount; }
            set
            {
                _calculatedAmount = value;
                OnPropertyChanged("CalculatedAmount");
            }
        }
        private decimal _calculatedAmount;

        /// <summary>
        /// This, not CalculatedAmount, is the figure that both AmountLeftToDisburse methods and
        /// ToString read.
        /// </summary>
        [DataMember]
        public decimal OverridenAmount
        {
            get { return _overridenAmount; }
            set
            {
                _overridenAmount = value;
                OnPropertyChanged("OverridenAmount");
            }
        }
        private decimal _overridenAmount;

        [DataMember]
        public bool Overriden
        {
            get { return _overriden; }
            set
            {
                _overriden = value;
                OnPropertyChanged("Overriden");
            }
        }
        private bool _overriden;

        [DataMember]
        public decimal MinAmount
        {
            get { return _minAmount; }
            set
            {
                _minAmount = value;
                OnPropertyChanged("MinAmount");
            }
        }
        private decimal _minAmount;

        [DataMember]
        public decimal MaxAmount
        {
            get { return _maxAmount; }
            set
            {
                _maxAmount = value;
                OnPropertyChanged("MaxAmount");
            }
        }
        private decimal _maxAmount;

        [DataMember]
        public bool AddToTotal
        {
            get { return _addToTotal; }
            set
            {
                _addToTotal = value;
                OnPropertyChanged("AddToTotal");
            }
        }
        private bool _addToTotal;

        [DataMember]
        public bool Disburse
        {
            get { return _disburse; }
            set
            {
                _disburse = value;
                OnPropertyChanged("Disburse");
            }
        }
        private bool _disburse;

        [DataMember]
        public bool ShowToUser
        {
            get { return _showToUser; }
            set
            {
                _showToUser = value;
                OnPropertyChanged("ShowToUser");
            }
        }
        private bool _showToUser;

        [DataMember]
        public int DisplayOrder
        {
            get { return _displayOrder; }
            set
            {
                _displayOrder = value;
                OnPropertyChanged("DisplayOrder");
            }
        }
        private int _displayOrder;

        /// <summary>
        /// Working log the fee calculator appends to before it copies the text into the property below.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public System.Text.StringBuilder CalculationDetailBuilder { get; set; } = new System.Text.StringBuilder();

        [DataMember]
        public string CalculationDetail
        {
            get { return _calculationDetail; }
            set
            {
                _calculationDetail = value;
                OnPropertyChanged("CalculationDetail");
            }
        }
        private string _calculationDetail;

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
        private long _createByUserId;

        [DataMember]
        public System.DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        private System.DateTime _createDate;

        [DataMember]
        public Nullable<long> ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        private Nullable<long> _modifyByUserId;

        [DataMember]
        public Nullable<System.DateTime> ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        private Nullable<System.DateTime> _modifyDate;

        /// <summary>
        /// Parallel to AmountPaid; only AmountLeftToDisburseToCheckRequest subtracts it.
        /// </summary>
        [DataMember]
        public decimal AmountPaidCR
        {
            get { return _amountPaidCR; }
            set
            {
                _amountPaidCR = value;
                OnPropertyChanged("AmountPaidCR");
            }
        }
        private decimal _amountPaidCR;

        [DataMember]
        public decimal AmountOutstandingCR
        {
            get { return _amountOutstandingCR; }
            set
            {
                _amountOutstandingCR = value;
                OnPropertyChanged("AmountOutstandingCR");
            }
        }
        private decimal _amountOutstandingCR;
        #endregion Primitive Properties

        #region Navigation Properties
        public virtual CaseFee CaseFee { get; set; }

        #endregion Navigation Properties

        #region Member Variables
        /// <summary>
        /// Starts false and the constructor leaves it so, but the first setter call on any data
        /// property flips it to true.
        /// </summary>
        private bool _dirty = false;

        #endregion

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set to a fresh Guid in the constructor, so it tells in-memory instances apart even while
        /// Id is still 0.
        /// </summary>
        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Snapshot of this entity, filled by UpdateDBCopy; this class only writes it and never
        /// compares against it.
        /// </summary>
        public CaseFeeDisbursement DBSynch { get; set; }

        /// <summary>
        /// Replaces the snapshot with a new instance built by Copy at the moment of the call, so
        /// later edits happen on this object, not on the stored snapshot.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Returns the named property's value as text, or an empty string when the name matches no
        /// property, the property is indexed, its value is null, or reading throws.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo pInfo = GetType().GetProperty(name);
                if (pInfo == null)
                {
                    return string.Empty;
                }
                // An indexed property would need index arguments, and GetValue with null would
                // throw, so such properties are refused up front.
                ParameterInfo[] indexParams = pInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return string.Empty;
                }
                // A null Nullable<long> or Nullable<DateTime> boxes to null and so yields an empty
                // string; decimals and dates format with the current culture.
                object value = pInfo.GetValue(this, null);
                if (value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetPropByName, but the value is formatted as a date with millisecond
        /// precision.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo pInfo = GetType().GetProperty(name);
                if (pInfo == null)
                {
                    return string.Empty;
                }
                ParameterInfo[] indexParams = pInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return string.Empty;
                }
                object value = pInfo.GetValue(this, null);
                if (value == null)
                {
                    return string.Empty;
                }
                // The cast succeeds for boxed DateTime and DateTime? values alike; any other
                // property type throws InvalidCastException, which the catch turns into an empty
                // string.
                var date = (DateTime?)value;
                // Month, day, four-digit year, 24-hour time and milliseconds; in a custom format
                // string the '/' and ':' are replaced by the current culture's date and time
                // separators.
                return date.Value.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Assigns through the property's own setter, so a successful call marks the entity Dirty
        /// and raises PropertyChanged.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo pInfo = GetType().GetProperty(name);
                if (pInfo == null)
                {
                    return;
                }
                ParameterInfo[] indexParams = pInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return;
                }
                // The value must already fit the property's type; a mismatch or a property with no
                // setter throws, and the empty catch drops the error, so the caller gets no signal
                // that nothing changed.
                pInfo.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Round-trips through CaseFeeDisbursementDTO, so the copy holds whatever that conversion
        /// carries across rather than this object's own references.
        /// </summary>
        public CaseFeeDisbursement Copy()
        {
            var dto = TaxDeed.Domain.DTOs.CaseFeeDisbursementDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CaseFeeDisbursementDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Only InstanceID is set, so every data property keeps its type default; use CreateNew for
        /// the non-null defaults.
        /// </summary>
        public CaseFeeDisbursement()
        {
            InstanceID = Guid.NewGuid();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting Dirty directly bypasses OnPropertyChanged and raises no event, and it is the
        /// only way in this class to clear the flag.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        #endregion

        /// <summary>
        /// Dirty is set before the event fires, so a handler already sees the entity as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region toString()
        /// <summary>
        /// Passes the runtime type, so a derived instance is serialized as its own type.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file first and then moves it into place, so the target path never holds
        /// a half-written file. An earlier save at the target is deleted first.
        /// </summary>
        public void SaveToXML(String file)
        {
            var xml = ToXML();

            // GetTempFileName creates an empty file, so the temp path already exists before the
            // XML is written into it.
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xml);
            // File.Move throws if the destination exists, so any earlier save is removed first;
            // File.Delete raises no error when the file is missing.
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        /// <summary>
        /// Builds a new instance from XML text through the same Serializer that ToXML uses.
        /// </summary>
        public static CaseFeeDisbursement LoadXML(String xml)
        {
            return Serializer.DeserializeResponse<CaseFeeDisbursement>(xml);
        }

        public static CaseFeeDisbursement LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CaseFeeDisbursement>(File.ReadAllText(file));
        }

        /// <summary>
        /// For example, Id 12, VariableName "Recording" and OverridenAmount 25.5 under an en-US
        /// culture give "CaseFeeDisbursement Fee(12) : Recording  $25.50 date=" followed by the
        /// month/day/year of DateVariable.
        /// </summary>
        public override string ToString()
        {
            return "CaseFeeDisbursement Fee(" + Id + ") : " + VariableName + "  " + OverridenAmount.ToString("c") + " date=" + DateVariable.ToString("MM/dd/yyyy");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Each assignment runs a setter, so the result comes back with Dirty already true. Strings
        /// get "" rather than null, and GLNumberId gets 0 rather than null. Id, CaseFeeId,
        /// FeeDisbursementId, the audit fields and the CR amounts keep their type defaults.
        /// </summary>
        public static CaseFeeDisbursement CreateNew()
        {
            var result = new CaseFeeDisbursement();
            result.GLNumberId = 0;
            result.AddToTotal = false;
            result.AmountOutstanding = 0;
            result.AmountPaid = 0;
            result.BaseValue = 0;
            result.CalcBasedOn = "";
            result.CalculatedAmount = 0;
            result.CalculationDetail = "";
            result.DateVariable = new DateTime(2000, 1, 1);
            result.Disburse = false;
            result.DisplayOrder = 0;
            result.FormulaFunction = "";
            result.MaxAmount = 0;
            result.MinAmount = 0;
            result.Overriden = false;
            result.OverridenAmount = 0;
            result.ShowToUser = false;
            result.TotalDisbursement = 0;
            result.VariableName = "";
            result.VariableType = (int)FeeVariableType.NumericVariable;
            return result;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns 0 when the line is not disbursed, or when the override is zero or negative and
        /// positiveValuesOnly is true. Otherwise it returns OverridenAmount minus AmountPaid, which
        /// can go negative after overpayment: 150 overridden with 40 paid gives 110, and 0
        /// overridden with 25 paid and positiveValuesOnly false gives -25.
        /// </summary>
        public decimal AmountLeftToDisburse(bool positiveValuesOnly = true)
        {
            if (this.Disburse == false || (this.OverridenAmount <= 0 && positiveValuesOnly))
            {
                return 0;
            }
            return this.OverridenAmount - this.AmountPaid;
        }

        /// <summary>
        /// Same rule as AmountLeftToDisburse but subtracts AmountPaidCR. With an override of 150,
        /// AmountPaid 150 and AmountPaidCR 60, this returns 90 while the other method returns 0.
        /// </summary>
        public decimal AmountLeftToDisburseToCheckRequest(bool positiveValuesOnly = true)
        {
            if (this.Disburse == false || (this.OverridenAmount <= 0 && positiveValuesOnly))
            {
                return 0;
            }
            return this.OverridenAmount - this.AmountPaidCR;
        }
        #endregion

        #region IFeeDetail

        /// <summary>
        /// A plain cast of the stored int, so an undefined number becomes an unnamed
        /// FeeVariableType value instead of throwing.
        /// </summary>
        FeeVariableType IFeeDetail.VariableType
        {
            get { return (FeeVariableType)this.VariableType; }
        }

        #endregion
    }
}

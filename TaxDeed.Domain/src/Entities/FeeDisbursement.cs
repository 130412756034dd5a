/*
 * Holds one fee-disbursement row as a bindable entity: its amounts, limits, formula text, flags
 * and audit fields. Every public setter stores the value, sets Dirty and raises PropertyChanged,
 * so any change marks the object changed, whether it comes from a property, CreateNew or
 * SetPropByName. Copy round-trips through FeeDisbursementDTO, and UpdateDBCopy keeps such a copy
 * in DBSynch as a snapshot of the state at that moment. The name-based helpers use reflection and
 * turn every failure into an empty string or a silent return. XML text and files are written and
 * read through the shared Serializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using ExpressMath;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Implements IFeeDetail partly through the explicit VariableType below, which exposes the
    /// stored int as a FeeVariableType.
    /// </summary>
    public class FeeDisbursement : IFeeDetail, INotifyPropertyChanged, ICoreLib
    {
        #region Private Fields
        
        private long _id;
        private Nullable<long> _feeId;
        private Nullable<long> _gLNumberId;
        private DateTime _startDate;
        private DateTime _endDate;
        private long _createByUserId;
        private DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<DateTime> _modifyDate;
        private string _variableName;
        private decimal _baseValue;
        private DateTime _dateVariable;
        private string _formulaFunction;
        private string _calcBasedOn;
        private int _variableType;
        private decimal _calculatedAmount;
        private decimal _overridenAmount;
        private bool _overriden;
        private decimal _minAmount;
        private decimal _maxAmount;
        private bool _addToTotal;
        private bool _disburse;
        private bool _showToUser;
        private int _displayOrder;
        private string _calculationDetail;
        private string _reportCategory;
        /// <summary>
        /// Every property setter sets this flag through OnPropertyChanged, and nothing in this
        /// class clears it. The public Dirty setter is the only way to set it back to false.
        /// </summary>
        private bool _dirty;

        #endregion Private Fields

        /// <summary>
        /// The constructor only assigns InstanceID, an auto-property with no notification, so a new
        /// object starts with Dirty false. CreateNew, by contrast, returns an object with Dirty
        /// true.
        /// </summary>
        public FeeDisbursement()
        {
            InstanceID = Guid.NewGuid();
        }

        #region Public Properties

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
        public Nullable<long> FeeId
        {
            get { return _feeId; }
            set
            {
                _feeId = value;
                OnPropertyChanged("FeeId");
            }
        }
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
        [DataMember]
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        [DataMember]
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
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
        public Nullable<long> ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        [DataMember]
        public Nullable<DateTime> ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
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
        [DataMember]
        public DateTime DateVariable
        {
            get { return _dateVariable; }
            set
            {
                _dateVariable = value;
                OnPropertyChanged("DateVariable");
            }
        }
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
        /// <summary>
        /// OverridenAmount and Overriden are independent. Setting one changes neither the other nor
        /// CalculatedAmount.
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
        /// <summary>
        /// MinAmount and MaxAmount are stored as given. Nothing here keeps MinAmount at or below
        /// MaxAmount, and CreateNew starts both at 0.
        /// </summary>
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
        /// <summary>
        /// Working log the fee calculator appends to before it copies the text into the property below.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public System.Text.StringBuilder CalculationDetailBuilder { get; set; } = new System.Text.StringBuilder();

        /// <summary>
        /// This is the text that is serialized. CalculationDetailBuilder is marked to be skipped by
        /// both XML and data-contract serialization, so only text copied into this property travels
        /// with the entity.
        /// </summary>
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
        [DataMember]
        public string ReportCategory
        {
            get { return _reportCategory; }
            set
            {
                _reportCategory = value;
                OnPropertyChanged("ReportCategory");
            }
        }

        /// <summary>
        /// Fee and GL are plain auto-properties. Assigning them neither sets Dirty nor raises
        /// PropertyChanged, and they carry no DataMember attribute.
        /// </summary>
        public virtual Fee Fee { get; set; }

        public GLNumber GL { get; set; }

        /// <summary>
        /// Builds a row with explicit defaults: empty strings instead of null, zero amounts, every
        /// flag false, and a validity window from 1 Jan 2000 to 1 Jan 2100. Id, FeeId, GLNumberId
        /// and the audit fields keep their type defaults (0, null, DateTime.MinValue). Each
        /// assignment goes through a setter, so the returned object already has Dirty true.
        /// </summary>
        public static FeeDisbursement CreateNew()
        {
            var r = new FeeDisbursement();

            r.AddToTotal = false;
            r.BaseValue = 0;
            r.CalcBasedOn = "";
            r.CalculatedAmount = 0;
            r.CalculationDetail = "";
            r.DateVariable = new DateTime(2000, 1, 1);
            r.Disburse = false;
            r.DisplayOrder = 0;
            r.EndDate = new DateTime(2100, 1, 1);
            r.FormulaFunction = "";
            r.MaxAmount = 0;
            r.MinAmount = 0;
            r.Overriden = false;
            r.OverridenAmount = 0;
            r.ShowToUser = false;
            r.StartDate = new DateTime(2000, 1, 1);
            r.VariableName = "";
            // VariableType is stored as an int. The enum is cast to int here and cast back by the
            // explicit IFeeDetail.VariableType.
            r.VariableType = (int)FeeVariableType.NumericVariable;

            return r;
        }


        #endregion Public Properties

        #region IFeeDetail

        /// <summary>
        /// Seen through IFeeDetail, the stored int is cast to FeeVariableType with no range check.
        /// An int that matches no enum member comes back as an undefined enum value rather than an
        /// error.
        /// </summary>
        FeeVariableType IFeeDetail.VariableType
        {
            get
            {
                return (FeeVariableType)VariableType;
            }
        }

        #endregion IFeeDetail

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Marks the object dirty before notifying, so Dirty becomes true even when no handler is
        /// attached. It runs on every set, including when the new value equals the old one.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public FeeDisbursement DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a Copy of the current state, taken at the moment of the call.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Finds a public property by exact, case-sensitive name and returns its ToString, which
        /// follows the current culture for decimals and dates. An unknown name, an indexer, a null
        /// value or any thrown exception all give string.Empty, so an empty result cannot tell a
        /// missing property from an empty one. For example, DisplayOrder 3 gives "3", and a null
        /// Fee gives "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }

                var attrs = prop.GetIndexParameters();
                if (attrs != null && attrs.Count() > 0)
                {
                    // index property, can't deal with that yet
                    return string.Empty;
                }
                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                return val.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same lookup as GetPropByName, then casts the value to DateTime and formats it
        /// month first with milliseconds. For example, 1 Jan 2000 gives "01/01/2000 00:00:00.000",
        /// with separators taken from the current culture. A null ModifyDate returns empty, and so
        /// does a non-date property, whose cast fails.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }

                var attrs = prop.GetIndexParameters();
                if (attrs != null && attrs.Count() > 0)
                {
                    // index property, can't deal with that yet
                    return string.Empty;
                }
                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }
                var date = (DateTime)val;
                return date.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes through the normal setter, so a successful set marks Dirty and raises
        /// PropertyChanged. The value must already fit the property's type; a string is not parsed
        /// into a number or date. A mismatch, an unknown name, a read-only property or an indexer
        /// leaves the object unchanged and gives the caller no signal.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }

                var attrs = prop.GetIndexParameters();
                if (attrs != null && attrs.Count() > 0)
                {
                    // index property, can't deal with that yet
                    return;
                }
                prop.SetValue(this, value);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ICoreLib

        /// <summary>
        /// Builds the copy by converting to FeeDisbursementDTO and back, so the copy holds whatever
        /// that conversion carries over.
        /// </summary>
        public FeeDisbursement Copy()
        {
            var dto = FeeDisbursementDTO.GetDTOFromDomainEntity(this);
            return FeeDisbursementDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Resets only Id to 0. FeeId and GLNumberId keep their values, so the copy still points at
        /// the same fee and GL number. Setting Id through its setter marks the copy dirty.
        /// </summary>
        public FeeDisbursement CopyWithoutIDs()
        {
            var newT = Copy();
            newT.Id = 0;
            return newT;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes by the runtime type, so an instance of a derived class is written as that
        /// class.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file first, then moves it onto the target. Replaces the target if it
        /// already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();

            var tmpfile = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tmpfile, xml);

            // Deleting a target that does not exist does not throw, so the first save to a new
            // path gets past this line. The Move still needs the target directory to exist.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmpfile, file);
            // This line runs only after a successful Move, when the temp path is already gone.
            // Deleting a missing file does not throw.
            System.IO.File.Delete(tmpfile);
        }

        /// <summary>
        /// Parses XML text into an entity through the shared Serializer. LoadXMLFromFile reads the
        /// whole file as text and passes it here.
        /// </summary>
        public static FeeDisbursement LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<FeeDisbursement>(xml);
        }

        public static FeeDisbursement LoadXMLFromFile(string file)
        {
            var txt = System.IO.File.ReadAllText(file);

            return LoadXML(txt);
        }

        #endregion Serialization

        #region ToString

        /// <summary>
        /// Shows OverridenAmount as current-culture currency whether or not Overriden is set. For
        /// example, Id 5, VariableName "Rec" and OverridenAmount 12.5 give "FeeDisbursement Fee(5)
        /// : Rec  $12.50" under a US culture.
        /// </summary>
        public override string ToString()
        {
            return "FeeDisbursement Fee(" + Id + ") : " + VariableName + "  " + OverridenAmount.ToString("c");
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using ExpressMath;
using TaxDeed.Domain.DTOs;
using System.Collections.ObjectModel;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// A fee header whose disbursement lines hold the formulas. Change tracking and XML persistence
    /// match ERecord.
    /// </summary>
    public class Fee : IFeeHeader, INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// This helps in debugging to see a better string in the debugger.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // TotalAmount is formatted as currency for the current culture.
            return "Fee: Id=" + Id + " Description=" + Description + "  Amount=" + TotalAmount.ToString("c");
        }

        //if fee has GL change, apply to all Description for fee W. That is why extra property (GLIDForTotal) is added so that all fees that have same code can get the change.
        public void OnGLChange()
        {
            //we propogate this change to all the feeheader that has description "W" using DAL.
            OnPropertyChanged("GLIDForTotal");
        }

        /// <summary>
        /// Reads the GL id from the first disbursement whose VariableName compares as "total". It
        /// gives 0 when there is no such line or the line has no GL number.
        /// </summary>
        public long GLIDForTotal
        {
            get
            {
                foreach (FeeDisbursement detail in this.FeeDisbursements)
                {
                    // CompareValue is an extension method not shown here; the match rests on
                    // whatever it returns being equal to "total".
                    if (detail.VariableName.CompareValue() == "total")
                    {
                        return detail.GLNumberId.GetValueOrDefault();
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Reads the formula of the first "total" line, or an empty string when there is none.
        /// </summary>
        public string FormulaForTotal
        {
            get
            {
                foreach (FeeDisbursement detail in this.FeeDisbursements)
                {
                    if (detail.VariableName.CompareValue() == "total")
                    {
                        return detail.FormulaFunction;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Used to avoid data syncing issue for onetomany entity. Not mapped in entity framework.
        /// </summary>
        /// <returns></returns>
        public Fee CopyWithoutIDs()
        {
            //we have to clone that way as ID of onetomany child is different from target.
            var fee = this.Copy();
            fee.Id = 0;
            // This loops over the copy's own lines, so this fee's children keep their ids.
            foreach (var child in fee.FeeDisbursements)
            {
                child.Id = 0;
                child.FeeId = 0;// AddFee function will set the value there itself
            }
            return fee;
        }

        

        public string CodeAndDescription
        {
            get
            {
                return Code + " - " + Description;
            }
        }
        /// <summary>
        /// Selected is a UI flag. It raises PropertyChanged but does not mark the fee Dirty and is
        /// not a DataMember.
        /// </summary>
        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
            }
        }

        /// <summary>
        /// meant for when people want to generate file from these formulae
        /// becomes pointing to disk problem for func pdfexe("K:\Open APPS\AppSource\2007 Recording Website\AppSource\Deed_Transmittal_Rec.js.pdf")
        /// </summary>
        public string FileSafeDescription
        {
            // This is built from Code, not from Description, and throws when Code is null.
            get
            {
                string finalValue = this.Code;
                // Common reserved characters become underscores first, so names keep their length.
                // Any other character that is still invalid is then removed. Example: "A/B:1"
                // becomes "A_B_1".
                finalValue = finalValue.Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\"", "_");
                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                {
                    finalValue = finalValue.Replace(invalidFileNameChar.ToString(), "");
                }
                foreach (char invalidPathCharacter in Path.GetInvalidPathChars())
                {
                    finalValue = finalValue.Replace(invalidPathCharacter.ToString(), "");
                }
                return finalValue;
            }
        }

        /// <summary>
        /// Sets every string to empty and every amount to zero, so formulas and display never meet
        /// nulls. Active starts true; the other flags start false.
        /// </summary>
        public static Fee CreateNew()
        {
            Fee entity = new Fee();
            entity.CalcLog = "";
            entity.Code = "";
            entity.Description = "";
            entity.DisburseAmount = decimal.Zero;
            entity.FeeBasedOn = "";
            entity.ReceiptAmount = decimal.Zero;
            entity.RoundToNearest = 0;
            entity.TotalAmount = decimal.Zero;
            entity.ProgramControl = "";
            entity.Active = true;
            entity.AddWithNewCase = false;
            entity.Surplus = false;
            entity.PaidOutofDeposit = false;
            return entity;
        }


        /// <summary>
        /// Returns a snapshot list, so changes to FeeDisbursements afterwards do not show up in a
        /// result already taken.
        /// </summary>
        public IEnumerable<IFeeDetail> FeeDetailLines
        {
            get
            {
                return FeeDisbursements.ToList();
            }
        }




        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /* Global properties */
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Fee DBSynch { get; set; }
        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }

        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return string.Empty;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return string.Empty;

                object result = info.GetValue(this, null);
                if (result == null)
                {
                    return string.Empty;
                }
                return result.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return string.Empty;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return string.Empty;

                object result = info.GetValue(this, null);
                if (result == null)
                {
                    return string.Empty;
                }
                DateTime dt = (DateTime)result;
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return;

                info.SetValue(this, value);
            }
            catch
            {
            }
        }


        /// <summary>
        ///  A copy of this object, MUST be a deep copy that does Not contain any link to this entity in memory.
        ///  Self references must refer to the copy, not this. Deep copy MUST Not use reference counting. 
        /// </summary>
        /// <returns>A copy of this object, which is a separate object in memory.</returns>
        public Fee Copy()
        {
            //Deep copy this entity by using XML serialization.
            FeeDTO dto = FeeDTO.GetDTOFromDomainEntity(this);
            return FeeDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        ///  Constructor to load instanceid
        /// </summary>
        /// <returns>No return</returns>
        public Fee()
        {
            // The collection is created here so the "total" lookups and CopyWithoutIDs can loop
            // without a null check. A setter can still replace it with null.
            this.InstanceID = System.Guid.NewGuid();

            FeeDisbursements = new ObservableCollection<FeeDisbursement>();
        }
        #endregion

        #region EntityState Properties


        private long _id;

        [DataMember]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }


        private string _code;

        [DataMember]
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                this.OnPropertyChanged("Code");
            }
        }


        private string _description;

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.OnPropertyChanged("Description");
            }
        }


        private string _feeBasedOn;

        /// <summary>
        /// Other Fee Code on which formula refer
        /// </summary>
        [DataMember]
        public string FeeBasedOn
        {
            get { return _feeBasedOn; }
            set
            {
                _feeBasedOn = value;
                this.OnPropertyChanged("FeeBasedOn");
            }
        }


        /// <summary>
        /// Used when rounding calculated amounts. 0 is the value CreateNew gives.
        /// </summary>
        private int _roundToNearest;

        /// <summary>
        /// Round Amount based on this Value
        /// </summary>
        [DataMember]
        public int RoundToNearest
        {
            get { return _roundToNearest; }
            set
            {
                _roundToNearest = value;
                this.OnPropertyChanged("RoundToNearest");
            }
        }


        private long _createByUserId;

        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                this.OnPropertyChanged("CreateByUserId");
            }
        }


        private DateTime _createDate;

        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }


        private long? _modifyByUserId;

        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                this.OnPropertyChanged("ModifyByUserId");
            }
        }


        private DateTime? _modifyDate;

        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }


        private string _calcLog;

        /// <summary>
        /// Working log the fee calculator appends to before it copies the text into the property below.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public System.Text.StringBuilder CalcLogBuilder { get; set; } = new System.Text.StringBuilder();

        [DataMember]
        public string CalcLog
        {
            get { return _calcLog; }
            set
            {
                _calcLog = value;
                this.OnPropertyChanged("CalcLog");
            }
        }


        private decimal _totalAmount;

        [DataMember]
        public decimal TotalAmount
        {
            get { return _totalAmount; }
            set
            {
                _totalAmount = value;
                this.OnPropertyChanged("TotalAmount");
            }
        }


        private decimal _disburseAmount;

        [DataMember]
        public decimal DisburseAmount
        {
            get { return _disburseAmount; }
            set
            {
                _disburseAmount = value;
                this.OnPropertyChanged("DisburseAmount");
            }
        }


        private decimal _receiptAmount;

        [DataMember]
        public decimal ReceiptAmount
        {
            get { return _receiptAmount; }
            set
            {
                _receiptAmount = value;
                this.OnPropertyChanged("ReceiptAmount");
            }
        }


        private string _programControl;

        [DataMember]
        public string ProgramControl
        {
            get { return _programControl; }
            set
            {
                _programControl = value;
                this.OnPropertyChanged("ProgramControl");
            }
        }


        private decimal? _sequence;

        [DataMember]
        public decimal? Sequence
        {
            get { return _sequence; }
            set
            {
                _sequence = value;
                this.OnPropertyChanged("Sequence");
            }
        }


        private bool? _addWithNewCase;

        [DataMember]
        public bool? AddWithNewCase
        {
            get { return _addWithNewCase; }
            set
            {
                _addWithNewCase = value;
                this.OnPropertyChanged("AddWithNewCase");
            }
        }


        private bool? _active;

        [DataMember]
        public bool? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                this.OnPropertyChanged("Active");
            }
        }


        private bool? _surplus;

        [DataMember]
        public bool? Surplus
        {
            get { return _surplus; }
            set
            {
                _surplus = value;
                this.OnPropertyChanged("Surplus");
            }
        }


        private bool? _paidOutofDeposit;

        [DataMember]
        public bool? PaidOutofDeposit
        {
            get { return _paidOutofDeposit; }
            set
            {
                _paidOutofDeposit = value;
                this.OnPropertyChanged("PaidOutofDeposit");
            }
        }


        private decimal? _newCaseAmount;

        /// <summary>
        /// Add with Extra amount
        /// </summary>
        [DataMember]
        public decimal? NewCaseAmount
        {
            get { return _newCaseAmount; }
            set
            {
                _newCaseAmount = value;
                this.OnPropertyChanged("NewCaseAmount");
            }
        }


        private string _reportCategory;

        /// <summary>
        /// New Column for new fee category report.
        /// </summary>
        [DataMember]
        public string ReportCategory
        {
            get { return _reportCategory; }
            set
            {
                _reportCategory = value;
                this.OnPropertyChanged("ReportCategory");
            }
        }


        /// <summary>
        /// This has no DataMember attribute and raises no change notification; the Fee DTO used by
        /// Copy determines whether the lines are copied.
        /// </summary>
        public virtual ICollection<FeeDisbursement> FeeDisbursements { get; set; }



        #endregion

        /* ICoreLib */

        private bool _dirty;
        /// <summary>
        /// Dirty has a plain setter, so code can clear it after saving without raising an event.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Dirty is set before handlers run, so a handler already sees the fee as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            //Automatically track if the Entity has been changed.
            Dirty = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Serializes an entity class into an XML string.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Saves entity object to a file in XML format.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The XML is written to a temp file first and then moved, so the target path never
            // holds a half-written file.
            string tmpfilename = Path.GetTempFileName();
            File.WriteAllText(tmpfilename, xml);
            // File.Move throws if the target file already exists, so an earlier save is removed
            // first.
            try
            {
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(tmpfilename, file);
            }
            finally
            {
                // After a successful move the temp path no longer exists, and File.Delete does not
                // throw for a missing file.
                File.Delete(tmpfilename);
            }
        }

        /// <summary>
        /// Loads an XML string of an object into an entity class.
        /// </summary>
        public static Fee LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Fee>(xml);
        }

        /// <summary>
        /// Loads and XML file of an object into an entity class.
        /// </summary>
        public static Fee LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<Fee>(File.ReadAllText(file));
        }
    }
}

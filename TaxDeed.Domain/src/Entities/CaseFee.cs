/*
 * Holds one fee charged on a case, with settable fields and a collection of CaseFeeDisbursement
 * lines that most computed amounts and statuses are derived from. Every field setter raises
 * PropertyChanged and sets Dirty; computed properties never raise their own notifications, so
 * callers use OnTotalFeesChange or OnTotalFeesPaidDisbursed after lines change to refresh
 * bindings. Copies are made by a round trip through CaseFeeDTO, and UpdateDBCopy stores one in
 * DBSynch as a snapshot. Fields can also be read or written by property name through reflection.
 * The fee can be serialized to and from XML through Serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExpressMath;
using System.ComponentModel;

using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;
using TaxDeed.Domain;

namespace TaxDeed.Domain.Entities
{
    public class CaseFee : INotifyPropertyChanged, TaxDeed.Domain.Entities.ICoreLib, IFeeHeader
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Set to a fresh Guid in the constructor, so each constructed instance gets its own value
        /// unless the caller later assigns one.
        /// </summary>
        public System.Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; } = false;
        /// <summary>
        /// Holds the snapshot taken by UpdateDBCopy; it stays null until that method runs.
        /// </summary>
        public CaseFee DBSynch { get; set; } = null;
        
        /// <summary>
        /// Copy builds a separate instance through CaseFeeDTO, so later edits to this fee do not
        /// change the stored snapshot, as far as the DTO mapping copies them.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Returns the property's ToString() text, or an empty string when no public property has
        /// that name, the property is an indexer, the value is null, or any exception is thrown.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }
                var indexParameters = prop.GetIndexParameters();
                // An indexer needs arguments that GetValue(this, null) cannot supply, so such
                // properties are refused here instead of failing.
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return string.Empty;
                }
                var propValue = prop.GetValue(this, null);
                if (propValue == null)
                {
                    return string.Empty;
                }
                return propValue.ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

        }
        
        /// <summary>
        /// Formats as month/day/year with a 24-hour time and milliseconds. A nullable DateTime that
        /// has a value is boxed as a plain DateTime, so the cast below works for it. Any other type
        /// fails the cast, and the catch returns an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }
                var indexParameters = prop.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return string.Empty;
                }
                var propValue = prop.GetValue(this, null);
                if (propValue == null)
                {
                    return string.Empty;
                }

                DateTime tempValue = (DateTime)propValue;

                return tempValue.ToString("MM/dd/yyyy HH:mm:ss.fff");

            }
            catch (Exception ex)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Unknown names and indexers are ignored without notice. A value of the wrong type makes
        /// SetValue throw, and the empty catch drops that error, so the property keeps its old
        /// value. A successful set goes through the setter, which raises PropertyChanged and sets
        /// Dirty.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }
                var indexParameters = prop.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return;
                }
                prop.SetValue(this, value);
            }
            catch (Exception ex)
            {

            }

        }
        
        /// <summary>
        /// Serializes this fee to a CaseFeeDTO and builds a new CaseFee from it, so the result has
        /// only what the DTO mapping carries over.
        /// </summary>
        public CaseFee Copy()
        {
            TaxDeed.Domain.DTOs.CaseFeeDTO dto = TaxDeed.Domain.DTOs.CaseFeeDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CaseFeeDTO.GetDomainEntityFromDTO(dto);
        }
        /// <summary>
        /// CaseFeeDisbursements is assigned directly rather than through a notifying setter, so a
        /// newly constructed fee starts with Dirty false and an empty line collection.
        /// </summary>
        public CaseFee()
        {
            InstanceID = System.Guid.NewGuid();

            CaseFeeDisbursements = new System.Collections.ObjectModel.ObservableCollection<CaseFeeDisbursement>();

        }
        
        /// <summary>
        /// Each field setter below stores the value, raises PropertyChanged and sets Dirty with no
        /// equality check, so assigning the same value again still marks the fee dirty.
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
        public decimal? TotalFee
        {
            get { return _totalFee; }
            set
            {
                _totalFee = value;
                OnPropertyChanged("TotalFee");
            }
        }

        [DataMember]
        public decimal? AmountPaid
        {
            get { return _amountPaid; }
            set
            {
                _amountPaid = value;
                OnPropertyChanged("AmountPaid");
            }
        }

        [DataMember]
        public decimal? AmountOutstanding
        {
            get { return _amountOutstanding; }
            set
            {
                _amountOutstanding = value;
                OnPropertyChanged("AmountOutstanding");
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
        public System.DateTime CreateDate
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
        public System.DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Working log the fee calculator appends to before it copies the text into the property below.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public System.Text.StringBuilder CalcLogBuilder { get; set; } = new System.Text.StringBuilder();

        /// <summary>
        /// The text stored here is what gets serialized; CalcLogBuilder above is excluded from both
        /// XML and data-contract serialization.
        /// </summary>
        [DataMember]
        public string CalcLog
        {
            get { return _calcLog; }
            set
            {
                _calcLog = value;
                OnPropertyChanged("CalcLog");
            }
        }

        [DataMember]
        public decimal TotalAmount
        {
            get { return _totalAmount; }
            set
            {
                _totalAmount = value;
                OnPropertyChanged("TotalAmount");
            }
        }

        [DataMember]
        public decimal DisburseAmount
        {
            get { return _disburseAmount; }
            set
            {
                _disburseAmount = value;
                OnPropertyChanged("DisburseAmount");
            }
        }

        [DataMember]
        public decimal ReceiptAmount
        {
            get { return _receiptAmount; }
            set
            {
                _receiptAmount = value;
                OnPropertyChanged("ReceiptAmount");
            }
        }

        [DataMember]
        public string ProgramControl
        {
            get { return _programControl; }
            set
            {
                _programControl = value;
                OnPropertyChanged("ProgramControl");
            }
        }

        [DataMember]
        public decimal? Sequence
        {
            get { return _sequence; }
            set
            {
                _sequence = value;
                OnPropertyChanged("Sequence");
            }
        }

        [DataMember]
        public DateTime? FeeDate
        {
            get { return _feeDate; }
            set
            {
                _feeDate = value;
                OnPropertyChanged("FeeDate");
            }
        }

        [DataMember]
        public bool? Surplus
        {
            get { return _surplus; }
            set
            {
                _surplus = value;
                OnPropertyChanged("Surplus");
            }
        }

        [DataMember]
        public bool? PaidOutofDeposit
        {
            get { return _paidOutofDeposit; }
            set
            {
                _paidOutofDeposit = value;
                OnPropertyChanged("PaidOutofDeposit");
            }
        }

        public virtual Case Case { get; set; }
        public virtual ICollection<CaseFeeDisbursement> CaseFeeDisbursements { get; set; }
        /// <summary>
        /// Set to true by OnPropertyChanged; nothing in this class sets it back to false.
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
        /// Every notification sets Dirty first, including those raised through RaisePropertyChanged
        /// for computed names, so refreshing bindings also marks the fee dirty.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        private long _id;
        private Nullable<long> _caseId;
        private Nullable<long> _feeId;
        private Nullable<decimal> _totalFee;
        private Nullable<decimal> _amountPaid;
        private Nullable<decimal> _amountOutstanding;
        private long _createByUserId;
        private System.DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<System.DateTime> _modifyDate;
        private string _description;
        private string _calcLog;
        private decimal _totalAmount;
        private decimal _disburseAmount;
        private decimal _receiptAmount;
        private string _programControl;
        private Nullable<decimal> _sequence;
        private Nullable<DateTime> _feeDate;
        private Nullable<bool> _surplus;
        private Nullable<bool> _paidOutofDeposit;

        /// <summary>
        /// Serializes using the runtime type, so a subclass instance is written with its own
        /// members.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The target file is only touched by the copy with overwrite, after the complete XML has
        /// been written to the temporary file.
        /// </summary>
        public void SaveToXML(string file)
        {


            string xml = this.ToXML();
            // The XML is first written to a new temporary file, and that file is then copied to the
            // target path, replacing any existing file.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            File.Copy(tempFile, file, true);
            File.Delete(tempFile);


        }

        /// <summary>
        /// Takes the XML text itself, not a path; LoadXMLFromFile reads a file and then does the
        /// same deserialization.
        /// </summary>
        public static CaseFee LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CaseFee>(xml); ;
        }
        public static CaseFee LoadXMLFromFile(string file)
        {
            string xml = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<CaseFee>(xml);
        }

        /// <summary>
        /// The amount uses the "c" currency format, so the symbol and separators follow the current
        /// culture, as in "CaseFee Fee(12) : Filing  $25.00".
        /// </summary>
        public override string ToString()
        {
            return "CaseFee Fee" +
                "(" + Id + ") : " + Description + "  " + TotalAmount.ToString("c");
        }

        /// <summary>
        /// True when any line's trimmed, lowercased VariableName starts with one of these prefixes.
        /// A null VariableName goes through NullSafeTrimToLower before StartsWith is called.
        /// </summary>
        public bool HasFormulaThatRequiresFeeToBeSaved()
        {

            if (CaseFeeDisbursements.Any(t => t.VariableName.NullSafeTrimToLower().StartsWith("feeabl") ||
                    t.VariableName.NullSafeTrimToLower().StartsWith("feel") ||
                    t.VariableName.NullSafeTrimToLower().StartsWith("feei") ||
                    t.VariableName.NullSafeTrimToLower().StartsWith("feeri") ||
                    t.VariableName.NullSafeTrimToLower().StartsWith("feeriabl") ||
                    t.VariableName.NullSafeTrimToLower().StartsWith("feeril")))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Two passes: first the earliest line with Disburse set and a positive OverridenAmount,
        /// and only if none is found, the earliest line with Disburse set. For lines A (Disburse,
        /// 0) and B (Disburse, 15), B is returned; if B had 0, A would be returned. Returns null
        /// when no line has Disburse set.
        /// </summary>
        public CaseFeeDisbursement GetFirstDisbursement()
        {
            foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
            {
                if (disb.Disburse && disb.OverridenAmount > 0)
                {
                    return disb;
                }
            }
            foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
            {
                if (disb.Disburse)
                {
                    return disb;
                }
            }
            return null;

        }

        /// <summary>
        /// Both "remaining" properties sum the per-line amounts with positive values only; the
        /// empty setters discard assignments.
        /// </summary>
        public decimal AmountRemainingToBePaid
        {
            get { return this.AmountLeftToDisburse(true); }
            set { }
        }
        public decimal AmountRemainingToBePaidToCR
        {
            get { return this.AmountLeftToDisburseToCheckRequest(true); }
            set { }
        }
        /// <summary>
        /// Adds only positive AmountPaid values, so lines paying 50, -10 and 20 give 70; with no
        /// lines the result is 0.
        /// </summary>
        public decimal AmountThatHasBeenPaid
        {
            get
            {

                decimal amt = 0;
                foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
                {
                    if (disb.AmountPaid > 0)
                    {
                        amt = amt + disb.AmountPaid;
                    }

                }
                return amt;
            }
        }
        /// <summary>
        /// Same rule as AmountThatHasBeenPaid, applied to AmountPaidCR: lines at zero or below do
        /// not count.
        /// </summary>
        public decimal AmountThatHasBeenDisbursedToCheckRequests
        {
            get
            {

                decimal amt = 0;
                foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
                {
                    if (disb.AmountPaidCR > 0)
                    {
                        amt = amt + disb.AmountPaidCR;
                    }

                }
                return amt;
            }
        }

        public bool HasBeenPaidOrDisbursed
        {
            get { return HasBeenPaid || HasBeenDisbursed; }
            set { }
        }
        /// <summary>
        /// True as soon as one line has a positive AmountPaid; an empty collection gives false.
        /// </summary>
        public bool HasBeenPaid
        {
            get
            {
                foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
                {
                    if (disb.AmountPaid > 0)
                    {
                        return true;
                    }

                }
                return false;
            }
            set { }
        }
        public bool HasBeenDisbursed
        {
            get
            {
                foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
                {
                    if (disb.AmountPaidCR > 0)
                    {
                        return true;
                    }

                }
                return false;
            }
            set { }
        }

        /// <summary>
        /// Needs at least one line with a positive AmountPaidCR. Only those lines are then checked,
        /// and each must have nothing left to disburse to check requests. Lines with no
        /// check-request payment are not checked at all, so they cannot make this false.
        /// </summary>
        public bool HasBeenFullyDisbursed
        {
            get
            {

                if (!HasBeenDisbursed)
                {
                    return false;
                }
                foreach (CaseFeeDisbursement disb in this.CaseFeeDisbursements)
                {
                    if (disb.AmountPaidCR > 0)
                    {
                        if (disb.AmountLeftToDisburseToCheckRequest(true) != 0)
                        {
                            return false;
                        }
                    }

                }
                return true;
            }
            set { }
        }



        public bool HasNotBeenPaid
        {
            get { return !HasBeenPaid; }
            set { }
        }
        public bool HasNotBeenDisbursed
        {
            get { return !HasBeenDisbursed; }
            set { }
        }
        public bool HasNotBeenPaidOrDisbursed
        {
            get { return !HasBeenPaidOrDisbursed; }
            set { }
        }
        /// <summary>
        /// Checked in order, so a fee that is both paid and fully disbursed gets the first text. A
        /// fee that is neither paid nor disbursed gets an empty string.
        /// </summary>
        public string PaidDisbursedInfo
        {
            get
            {
                string retValue = "";
                if (HasBeenPaid && HasBeenFullyDisbursed)
                {
                    retValue = "Paid and Disbursed";
                }
                else if (HasBeenPaid && HasBeenDisbursed)
                {
                    retValue = "Paid and Partially Disbursed";
                }
                else if (HasBeenPaid)
                {
                    retValue = "Paid";
                }
                else if (HasBeenFullyDisbursed)
                {
                    retValue = "Disbursed";
                }
                else if (HasBeenDisbursed)
                {
                    retValue = " Partially Disbursed";
                }

                return retValue;
            }

        }

        /// <summary>
        /// Sums each line's own AmountLeftToDisburse with the same flag, so how negative values are
        /// treated is decided by CaseFeeDisbursement.
        /// </summary>
        public decimal AmountLeftToDisburse(bool positiveValuesOnly = true)
        {
            decimal amount = 0;
            foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
            {
                amount += line.AmountLeftToDisburse(positiveValuesOnly);
            }
            return amount;
        }


        public decimal AmountLeftToDisburseToCheckRequest(bool positiveValuesOnly = true)
        {
            decimal amount = 0;
            foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
            {
                amount += line.AmountLeftToDisburseToCheckRequest(positiveValuesOnly);
            }
            return amount;
        }

        /// <summary>
        /// Pads the currency text to a width that shrinks by one for each extra digit, from 16
        /// characters below 10 down to 11 below 1,000,000. Amounts of 1,000,000 or more are not
        /// padded. Negative amounts are below 10 and take width 16. PadLeft leaves text that is
        /// already wider unchanged.
        /// </summary>
        public string DisburseAmountFormated
        {
            get
            {

                string amountText = this.DisburseAmount.ToString("c");
                if (this.DisburseAmount < 10m)
                {
                    amountText = amountText.PadLeft(16);
                }
                else if (this.DisburseAmount < 100m)
                {
                    amountText = amountText.PadLeft(15);
                }
                else if (this.DisburseAmount < 1000m)
                {
                    amountText = amountText.PadLeft(14);
                }
                else if (this.DisburseAmount < 10000m)
                {
                    amountText = amountText.PadLeft(13);
                }
                else if (this.DisburseAmount < 100000m)
                {
                    amountText = amountText.PadLeft(12);
                }
                else if (this.DisburseAmount < 1000000m)
                {
                    amountText = amountText.PadLeft(11);
                }
                return amountText;
            }
            set { }
        }
        public string DescriptionAmount
        {
            get
            {
                return this.Description + "   " + this.DisburseAmount.ToString("c");
            }
        }


        /// <summary>
        /// Adds OverridenAmount for lines with Disburse set, whatever the sign; other lines are
        /// skipped.
        /// </summary>
        public decimal GetDetailDisburseAmount()
        {
            decimal amount = 0;
            foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
            {
                if (line.Disburse)
                {
                    amount = amount + line.OverridenAmount;
                }
            }

            return amount;
        }

        /// <summary>
        /// Works on a copy, so this fee keeps its ids. CaseId is kept, and only the fee id and each
        /// line's Id and CaseFeeId are set to 0.
        /// </summary>
        public CaseFee CopyWithoutIDs()
        {
            var retValue = this.Copy();
            retValue.Id = 0;
            foreach (CaseFeeDisbursement caseFeeDisburse in retValue.CaseFeeDisbursements)
            {

                caseFeeDisburse.Id = 0;
                caseFeeDisburse.CaseFeeId = 0;
            }
            return retValue;
        }

        public CaseFee Clone(bool clearIDs)
        {
            if (clearIDs)
            {
                return this.CopyWithoutIDs();
            }

            return this.Copy();
        }


        /// <summary>
        /// Changes this instance in place and, unlike CopyWithoutIDs, also sets CaseId to 0 rather
        /// than null.
        /// </summary>
        public void WipeClonesIds()
        {
            this.Id = 0;
            this.CaseId = 0;
            foreach (CaseFeeDisbursement caseFeeDisburse in this.CaseFeeDisbursements)
            {

                caseFeeDisburse.Id = 0;
                caseFeeDisburse.CaseFeeId = 0;

            }
        }


        /// <summary>
        /// Copies only the fields assigned below. Id, the TotalAmount, DisburseAmount and
        /// ReceiptAmount totals, Sequence, CalcLog and the disbursement lines are not copied, so
        /// the result keeps the defaults from CreateNew, including an empty line collection and
        /// false for Surplus and PaidOutofDeposit.
        /// </summary>
        public static CaseFee CreateACopyOfSource(CaseFee source)
        {
            CaseFee retValue = CreateNew();
            retValue.CaseId = source.CaseId;
            retValue.FeeId = source.FeeId;
            retValue.TotalFee = source.TotalFee;
            retValue.AmountPaid = source.AmountPaid;

            retValue.AmountOutstanding = source.AmountOutstanding;
            retValue.Description = source.Description;
            retValue.ProgramControl = source.ProgramControl;
            retValue.FeeDate = source.FeeDate;
            return retValue;
        }

        /// <summary>
        /// Every assignment goes through a notifying setter, so the new fee comes back with Dirty
        /// true. FeeDate is the local time at creation.
        /// </summary>
        public static CaseFee CreateNew()
        {
            CaseFee retValue = new CaseFee();
            retValue.AmountOutstanding = 0;
            retValue.AmountPaid = 0;
            retValue.CalcLog = "";
            retValue.Description = "";

            retValue.DisburseAmount = 0;


            retValue.ReceiptAmount = 0;


            retValue.TotalAmount = 0;



            retValue.TotalFee = 0;
            retValue.FeeDate = DateTime.Now;
            retValue.Surplus = false;
            retValue.PaidOutofDeposit = false;

            return retValue;
        }


        /// <summary>
        /// Uses the first line whose VariableName gives "total" from CompareValue(). Returns 0 when
        /// there is no such line or its GLNumberId is null.
        /// </summary>
        public long GLIDForTotal
        {
            get
            {


                foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
                {
                    if (line.VariableName.CompareValue() == "total")
                    {
                        return line.GLNumberId.GetValueOrDefault();

                    }
                }


                return 0;

            }
        }

        /// <summary>
        /// Uses the same first "total" line match as GLIDForTotal and returns its FormulaFunction,
        /// or an empty string when no line matches.
        /// </summary>
        public string FormulaForTotal
        {
            get
            {


                foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
                {
                    if (line.VariableName.CompareValue() == "total")
                    {
                        return line.FormulaFunction;

                    }
                }


                return "";
            }
        }


        /// <summary>
        /// A line must be both overridden and match "total"; an overridden line under another
        /// variable name does not count.
        /// </summary>
        public bool IsTotalDetailLineOverriden
        {
            get
            {


                foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
                {
                    if (line.Overriden && line.VariableName.CompareValue() == "total")
                    {
                        return true;
                    }
                }


                return false;
            }
        }

        public bool IsFeeOverriden()
        {
            foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
            {
                if (line.Overriden)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears Overriden on every line, then raises "IsOverriden" so bound views re-read it;
        /// this also sets Dirty.
        /// </summary>
        public void MarkFeeUnOverriden()
        {
            foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement line in this.CaseFeeDisbursements)
            {
                line.Overriden = false;
            }
            this.RaisePropertyChanged("IsOverriden");
        }

        /// <summary>
        /// Call after line amounts or overrides change. It raises the names of the computed
        /// quantity and formatting properties, whose getters cannot raise notifications themselves.
        /// </summary>
        public void OnTotalFeesChange()
        {
            RaisePropertyChanged("Quantity");
            RaisePropertyChanged("QuantityTotal");
            RaisePropertyChanged("SingleVariableName");
            RaisePropertyChanged("IsOverriden");
            RaisePropertyChanged("DisburseAmountFormated");


        }




        /// <summary>
        /// Call after payments or check-request disbursements on the lines change, so every paid,
        /// disbursed and remaining-amount property bound to a view is read again.
        /// </summary>
        public void OnTotalFeesPaidDisbursed()
        {


            RaisePropertyChanged("HasBeenPaid");
            RaisePropertyChanged("HasBeenDisbursed");
            RaisePropertyChanged("HasBeenPaidOrDisbursed");

            RaisePropertyChanged("HasNotBeenPaid");
            RaisePropertyChanged("HasNotBeenDisbursed");
            RaisePropertyChanged("HasNotBeenPaidOrDisbursed");

            RaisePropertyChanged("PaidDisbursedInfo");

            RaisePropertyChanged("HasBeenFullyDisbursed");
            RaisePropertyChanged("AmountRemainingToBePaid");
            RaisePropertyChanged("AmountRemainingToBePaidToCR");
            RaisePropertyChanged("AmountThatHasBeenPaid");
            RaisePropertyChanged("AmountThatHasBeenDisbursedToCheckRequests");

        }


        /// <summary>
        /// Returns the single variable's name only when the fee has exactly one variable and more
        /// than one line, and that name is not empty. Otherwise it falls back to "Quantity ". Both
        /// results end with a space.
        /// </summary>
        public string SingleVariableName
        {
            get
            {
                if (this.FeeHasOneVariableAndMoreThanOneDetail)
                {
                    if (!IFeeHeaderExtensionMethods.SingleVariableName(this).IsEmpty())
                    {
                        return IFeeHeaderExtensionMethods.SingleVariableName(this) + " ";
                    }
                    else
                    {
                        return "Quantity ";
                    }
                }
                else
                {
                    return "Quantity ";
                }
            }
            set
            {

            }
        }


        /// <summary>
        /// Reads the single variable's amount. An assigned value is passed to ChangeFee only when
        /// there is exactly one variable; the three notifications are raised in every case, so a
        /// refused value still refreshes the view back to the current amount.
        /// </summary>
        public decimal Quantity
        {
            get
            {
                return this.SingleVariableAmount();
            }
            set
            {
                if (this.VariableCount() == 1)
                {
                    this.ChangeFee(value, true);
                }
                RaisePropertyChanged("Quantity");
                RaisePropertyChanged("QuantityTotal");
                RaisePropertyChanged("IsOverriden");

            }
        }
        /// <summary>
        /// Unlike Quantity, every assignment is passed to ChangeFeeTotal without checking the
        /// variable count.
        /// </summary>
        public decimal QuantityTotal
        {
            get
            {
                return this.TotalAllNamedVariableAmount();
            }
            set
            {
                this.ChangeFeeTotal(value, true);
                RaisePropertyChanged("Quantity");
                RaisePropertyChanged("QuantityTotal");
                RaisePropertyChanged("IsOverriden");
            }
        }

        /// <summary>
        /// With one variable and only one line, this is false, and SingleVariableName falls back to
        /// "Quantity ".
        /// </summary>
        public bool FeeHasOneVariableAndMoreThanOneDetail
        {
            get
            {
                return this.VariableCount() == 1 && this.CaseFeeDisbursements.Count > 1;
            }
            set
            {

            }
        }

        public bool FeeHasOneVariable
        {
            get
            {
                return this.VariableCount() == 1;
            }
            set
            {

            }
        }

        public bool FeeDoesNotHaveOneVariable
        {
            get
            {
                return !this.FeeHasOneVariable;
            }
            set
            {

            }
        }

        /// <summary>
        /// The empty setters on this and the two properties above discard assigned values; the
        /// result always comes from the lines.
        /// </summary>
        public bool HasTotalVariable
        {
            get
            {
                return IFeeHeaderExtensionMethods.HasTotalVariable(this);
            }
            set
            {

            }
        }

        /// <summary>
        /// Public entry point for notifications, used by this class's own methods and by others,
        /// and it goes through OnPropertyChanged, so it also sets Dirty.
        /// </summary>
        public void RaisePropertyChanged(string propName)
        {
            OnPropertyChanged(propName);
        }


        /// <summary>
        /// Returns a new list on each read, so adding or removing items in the result does not
        /// change CaseFeeDisbursements, though the line objects themselves are shared.
        /// </summary>
        public IEnumerable<ExpressMath.IFeeDetail> FeeDetailLines
        {
            get
            {
                return this.CaseFeeDisbursements.ToList();
            }
        }


    }
}

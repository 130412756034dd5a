/*
 * Holds one receipt-to-case link with its ids, party and audit fields, and shows it as a ledger
 * line for the case. Every stored field goes through a setter that marks the instance Dirty and
 * raises PropertyChanged. The ledger members are computed on each read from the plain Receipt and
 * CaseObject properties. Nothing in this class fills Receipt from ReceiptId or CaseObject from the
 * Case navigation property, so those must be assigned before the ledger members are read. Copy and
 * UpdateDBCopy make detached copies through CaseReceiptDTO, and the XML methods pass the runtime
 * type to the shared Serializer.
 */
namespace TaxDeed.Domain.Entities
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.IO;
    using System.Reflection;
    using System.Collections;
    using ExpressMath;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    /// <summary>
    /// Links a receipt to a case and presents it as a ledger line. Most of the computed members
    /// read Receipt, so they throw if Receipt is null. Posted is the only one that checks for null.
    /// </summary>
    public class CaseReceipt : INotifyPropertyChanged, ICoreLib, ILedger
    {
        #region Primitive Properties
        /// <summary>
        /// Like every stored field below, the setter calls OnPropertyChanged, so even assigning the
        /// current value marks the instance Dirty.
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

        /// <summary>
        /// GLs compares each GL line's CaseId with this value, so changing it changes which lines
        /// GLs returns.
        /// </summary>
        [DataMember]
        public Nullable<long> CaseId
        {
            get { return _caseId; }
            set
            {
                _caseId = value;
                OnPropertyChanged("CaseId");
            }
        }
        private Nullable<long> _caseId;

        /// <summary>
        /// Only the key is stored here; the Receipt property that the ledger members read is set
        /// separately and is not kept in step with this id.
        /// </summary>
        [DataMember]
        public Nullable<long> ReceiptId
        {
            get { return _receiptId; }
            set
            {
                _receiptId = value;
                OnPropertyChanged("ReceiptId");
            }
        }
        private Nullable<long> _receiptId;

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

        [DataMember]
        public Nullable<long> PartyId
        {
            get { return _partyId; }
            set
            {
                _partyId = value;
                OnPropertyChanged("PartyId");
            }
        }
        private Nullable<long> _partyId;
        #endregion Primitive Properties

        #region Navigation Properties
        /// <summary>
        /// The computed totals below do not use this navigation property; they call CaseObject
        /// instead.
        /// </summary>
        public virtual Case Case { get; set; }
        /// <summary>
        /// The constructor fills this with an empty ObservableCollection, but the public setter can
        /// replace it, including with null.
        /// </summary>
        public virtual ICollection<CaseReceiptFee> CaseReceiptFees { get; set; }

        #endregion Navigation Properties

        #region Member Variables
        /// <summary>
        /// Any stored-field setter sets this flag; only the Dirty setter clears it.
        /// </summary>
        private bool _dirty = false;

        #endregion

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A fresh Guid from the constructor, separate from Id, so two instances can be told apart
        /// even when their Id values are equal.
        /// </summary>
        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Holds the snapshot made by UpdateDBCopy; it stays null until that method is called.
        /// </summary>
        public CaseReceipt DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a new detached copy, so edits made after this call can be compared
        /// against it.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Returns the value's ToString, so decimals and dates follow the current culture. A
        /// missing name, an indexer, a null value or any exception all give an empty string.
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
                ParameterInfo[] indexParams = pInfo.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return string.Empty;
                }
                // Reading a computed property such as TotalFees or LedgerNote with Receipt null
                // throws here, and the catch turns that into an empty string.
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
        /// The cast accepts a boxed DateTime or DateTime?; any other property type throws inside
        /// the try and gives an empty string. The slash in the format is the culture's date
        /// separator.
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
                var date = (DateTime?)value;
                return date.Value.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A successful set runs the property's own setter, so stored fields become Dirty. Setting
        /// Posted this way has no effect because its setter is empty, and computed properties with
        /// no setter fail silently.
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
                pInfo.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a new instance built from the DTO rather than this object, so its state is only
        /// what the DTO round trip carries.
        /// </summary>
        public CaseReceipt Copy()
        {
            var dto = TaxDeed.Domain.DTOs.CaseReceiptDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CaseReceiptDTO.GetDomainEntityFromDTO(dto);
        }

        public CaseReceipt()
        {
            // The new instance starts clean, because InstanceID is an auto-property and does not
            // call OnPropertyChanged.
            InstanceID = Guid.NewGuid();
            // Starts with an empty collection so callers can add fees without checking for null.
            this.CaseReceiptFees = new ObservableCollection<CaseReceiptFee>();
        }
        #endregion

        #region Properties
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        #endregion

        /// <summary>
        /// Dirty is set before the event is raised, so handlers already see the instance as Dirty.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region toString()
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The temp file is copied over the target, replacing any existing file, and then deleted.
        /// If the copy throws, the exception reaches the caller and the delete does not run.
        /// </summary>
        public void SaveToXML(String file)
        {
            var xml = ToXML();

            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xml);
            File.Copy(tempPath, file, true);
            File.Delete(tempPath);
        }

        public static CaseReceipt LoadXML(String xml)
        {
            return Serializer.DeserializeResponse<CaseReceipt>(xml);
        }

        public static CaseReceipt LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CaseReceipt>(File.ReadAllText(file));
        }

        public override string ToString()
        {
            return "CaseReceipt id=" + Id;
        }
        #endregion

        #region Custom Properties

        public string ProcessMessage { get; set; }

        /// <summary>
        /// Not a DataMember and its setter raises no notification, so assigning a receipt neither
        /// marks the instance Dirty nor notifies listeners.
        /// </summary>
        public Receipt Receipt { get; set; }
        public Case CaseObject { get; set; }

        public bool PreSaveDirty { get; set; }

        /// <summary>
        /// A missing Receipt counts as posted. The setter ignores any value assigned, so the state
        /// always comes from the Receipt.
        /// </summary>
        public bool Posted
        {
            get
            {
                if (this.Receipt == null)
                {
                    return true;
                }
                // A voided receipt also counts as posted, so Posted is false only for a receipt
                // that is neither posted nor voided.
                return this.Receipt.IsPosted() || this.Receipt.IsVoided();
            }
            set
            {
            }
        }

        /// <summary>
        /// Raises change notification without setting Dirty. This suits computed values that are
        /// not stored.
        /// </summary>
        public void RaiseMemoryPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// TotalPaidForItems has no setter, so this is the only way in this class to tell listeners
        /// that its value changed.
        /// </summary>
        public void OnTotalPaidForItemsChanged()
        {
            this.RaiseMemoryPropertyChanged("TotalPaidForItems");
        }

        /// <summary>
        /// Needs CaseObject to be set. The total is computed by the case for this receipt.
        /// </summary>
        public decimal TotalPaidForItems
        {
            get
            {
                // Throws NullReferenceException when CaseObject is not set.
                return this.CaseObject.TotalPaidForItems(this);
            }
        }

        /// <summary>
        /// A receipt spread over several cases counts only this case's share. A receipt for a
        /// single case counts its whole amount.
        /// </summary>
        public decimal TotalFees
        {
            get
            {
                // Throws NullReferenceException when Receipt is null. A multi-case receipt also
                // needs CaseObject.
                if (this.Receipt.IsMultiCase)
                {
                    return this.CaseObject.TotalPaidForItems(this);
                }
                return this.Receipt.ReceiptAmount;
            }
        }

        public DateTime LedgerDate
        {
            get
            {
                // A missing cashier date becomes DateTime.MinValue. The time of day is dropped.
                return this.Receipt.CashierDate.GetValueOrDefault().Date;
            }
        }

        public string LedgerParty
        {
            get
            {
                return this.Receipt.ReceiptName.NullSafeTrim();
            }
        }

        /// <summary>
        /// Voided and revised receipts add nothing to the ledger total, but they still show as
        /// lines with a note.
        /// </summary>
        public decimal LedgerCredit
        {
            get
            {
                if (this.Receipt.IsVoided())
                {
                    return 0;
                }

                if (this.Receipt.IsRevised())
                {
                    return 0;
                }

                // For example, a single-case receipt with ReceiptAmount 200.00 that is neither
                // voided nor revised credits 200.00.
                return this.TotalFees;
            }
        }

        public decimal LedgerDebit
        {
            get
            {
                // Receipts only ever credit the ledger, so the debit side is always zero.
                return 0;
            }
        }

        public int LedgerType
        {
            get
            {
                return (int)TaxDeed.Domain.Entities.LedgerType.Receipt;
            }
        }

        public string LedgerNote
        {
            get
            {
                // Voided is checked before revised, so a receipt that is both gets the "VOIDED: "
                // prefix.
                if (this.Receipt.IsVoided())
                {
                    return "VOIDED: " + this.Receipt.Note.NullSafeTrim();
                }
                if (this.Receipt.IsRevised())
                {
                    return "REVISED: " + this.Receipt.Note.NullSafeTrim();
                }

                return this.Receipt.Note.NullSafeTrim();
            }
        }

        /// <summary>
        /// Builds a new collection on every read, holding only the GL lines for this case. Changes
        /// to the collection are not stored back on the receipt.
        /// </summary>
        public ObservableCollection<ReceiptGL> GLs
        {
            get
            {
                // Each read gives a new collection, so two reads never return the same instance,
                // and adding to or removing from it does not change Receipt.ReceiptGLs.
                return new ObservableCollection<ReceiptGL>(this.Receipt.ReceiptGLs.Where(t => t.CaseId == this.CaseId).ToList());
            }
        }

        public string LedgerDescription
        {
            get
            {
                // Reads Receipt, so it throws when Receipt is null, the same as the other ledger
                // members.
                return "Receipt # " + this.Receipt.ReceiptNumber;
            }
        }

        #endregion
    }
}

/*
 * Records one fee amount paid by a case receipt and keeps keys to the receipt link and to the case
 * fee. Every stored field goes through a setter that marks the instance Dirty and raises
 * PropertyChanged, while the reflection helpers read and write fields by name and turn any failure
 * into an empty string or a silent no-op. Copy and UpdateDBCopy make detached copies through
 * CaseReceiptFeeDTO for later comparison. The XML methods use the shared Serializer with the
 * runtime type.
 */
namespace TaxDeed.Domain.Entities
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.IO;
    using System.Reflection;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    /// <summary>
    /// A single fee amount paid by a case receipt. Amount can be null, so callers must decide how
    /// to treat a missing amount.
    /// </summary>
    public class CaseReceiptFee : INotifyPropertyChanged, ICoreLib
    {
        #region Primitive Properties
        /// <summary>
        /// The setter calls OnPropertyChanged, which sets Dirty even when the value does not
        /// change; each stored field below behaves the same way.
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
        /// Stored apart from the CaseReceipt navigation property, and nothing here keeps the two in
        /// step.
        /// </summary>
        [DataMember]
        public Nullable<long> CaseReceiptId
        {
            get { return _caseReceiptId; }
            set
            {
                _caseReceiptId = value;
                OnPropertyChanged("CaseReceiptId");
            }
        }
        private Nullable<long> _caseReceiptId;

        /// <summary>
        /// Key of the case fee this amount is paid against; it may be null.
        /// </summary>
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

        /// <summary>
        /// A null amount is stored as is, and GetPropByName returns an empty string for it, just as
        /// it does for an unknown name.
        /// </summary>
        [DataMember]
        public Nullable<decimal> Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                OnPropertyChanged("Amount");
            }
        }
        private Nullable<decimal> _amount;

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

        /// <summary>
        /// Not nullable, so until it is assigned it holds DateTime.MinValue instead of null.
        /// </summary>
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

        /// <summary>
        /// Stays null until a modification is recorded; the setter does not fill ModifyDate.
        /// </summary>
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
        #endregion Primitive Properties

        #region Navigation Properties
        /// <summary>
        /// Not a DataMember, and assigning it does not mark the instance Dirty.
        /// </summary>
        public virtual CaseReceipt CaseReceipt { get; set; }

        #endregion Navigation Properties

        #region Member Variables
        /// <summary>
        /// Set by any stored-field setter and cleared only through the Dirty setter.
        /// </summary>
        private bool _dirty = false;

        #endregion

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor assigns a new Guid, so each instance has its own InstanceID apart from
        /// Id.
        /// </summary>
        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Null until UpdateDBCopy runs.
        /// </summary>
        public CaseReceiptFee DBSynch { get; set; }

        /// <summary>
        /// Stores a separate copy made through the DTO round trip. This copy serves as the baseline
        /// for later comparison.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Every failure path returns an empty string, the same as a null value.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // GetType gives the runtime type, so properties declared on a derived class are
                // found as well.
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
                return value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Works only on date properties. A value of any other type is caught and gives an empty
        /// string.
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
        /// Does nothing when the name is unknown, the property is an indexer, or the value cannot
        /// be assigned. No error reaches the caller.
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
                // Assigns through the property's setter, so a stored field also becomes Dirty and
                // raises PropertyChanged.
                pInfo.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The copy is made from the DTO, not by cloning fields directly, so it holds only what the
        /// DTO round trip carries.
        /// </summary>
        public CaseReceiptFee Copy()
        {
            var dto = TaxDeed.Domain.DTOs.CaseReceiptFeeDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.CaseReceiptFeeDTO.GetDomainEntityFromDTO(dto);
        }

        public CaseReceiptFee()
        {
            // No setter runs here, so a new instance starts with Dirty false.
            InstanceID = Guid.NewGuid();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Assigning Dirty raises no PropertyChanged event, so listeners are not told when the flag
        /// is cleared.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        #endregion

        /// <summary>
        /// Any setter call sets Dirty, even when the value is the same as before.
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
            // Passes the runtime type, so a derived instance is serialized as that type.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The temp file is copied onto the target, replacing any existing file, and then deleted.
        /// </summary>
        public void SaveToXML(String file)
        {
            var xml = ToXML();

            // GetTempFileName creates an empty file, which WriteAllText then overwrites with the
            // XML.
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xml);
            // The overwrite flag lets an earlier save at the target be replaced. If the copy
            // throws, the temp file is left in place.
            File.Copy(tempPath, file, true);
            File.Delete(tempPath);
        }

        /// <summary>
        /// Parses XML text already in memory; LoadXMLFromFile below reads the file first and then
        /// parses it the same way.
        /// </summary>
        public static CaseReceiptFee LoadXML(String xml)
        {
            return Serializer.DeserializeResponse<CaseReceiptFee>(xml);
        }

        /// <summary>
        /// Reads the whole file as text before parsing, so a missing file throws from
        /// File.ReadAllText.
        /// </summary>
        public static CaseReceiptFee LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CaseReceiptFee>(File.ReadAllText(file));
        }
        #endregion

        #region Custom Properties
        /// <summary>
        /// Not marked as a DataMember, so serialization may leave it out.
        /// </summary>
        public decimal AmountBeforeRevising { get; set; }
        #endregion
    }
}

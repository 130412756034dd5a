/*
 * Party models a participant in a case: a name, contact and tax fields, flags, and a collection of
 * PartyAddress records. Every persisted property's setter goes through OnPropertyChanged, which
 * marks the party Dirty and raises PropertyChanged. Read-only properties derive summaries from
 * PartyAddresses: first-address fields, a mailing flag and line-joined address lists. These
 * summaries raise no events of their own, so code that edits addresses must call OnAddressChange
 * to refresh bindings. Copy round-trips the party through PartyDTO, and UpdateDBCopy keeps such a
 * copy in DBSynch. Reflection helpers read and write properties by name and swallow failures,
 * while the Serializer helper handles XML text and files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.Common;
using System.Reflection;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.Entities
{
    public class Party : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Backing field for AgentEscrowBalanceFromMemory; it has no DataMember attribute and is
        /// changed only through that property's setter, so both of its change notifications fire.
        /// </summary>
        private decimal _agentEscrowBalanceFromMemory;

        /// <summary>
        /// A null PartyName contributes nothing after "Name=", because string concatenation treats
        /// null as empty.
        /// </summary>
        public override string ToString()
        {
            return "Party Id=" + Id.ToString() + " Name=" + PartyName;
        }

        /// <summary>
        /// PartyName and BadCheck are assigned through their setters, so a party from here already
        /// has Dirty set to true, unlike one built with the bare constructor.
        /// </summary>
        public static Party CreateNew()
        {
            Party party = new Party();
            party.PartyName = "";
            party.BadCheck = false;
            return party;
        }

        /// <summary>
        /// Plain auto-property: setting it raises no PropertyChanged event and leaves Dirty
        /// unchanged.
        /// </summary>
        public bool AgentEscrowBalanceLoaded { get; set; }

        /// <summary>
        /// The setter bypasses OnPropertyChanged, so changing the balance never sets Dirty. It also
        /// raises the Formatted name, because that property has no setter of its own to notify
        /// listeners.
        /// </summary>
        public decimal AgentEscrowBalanceFromMemory
        {
            get
            {
                return _agentEscrowBalanceFromMemory;
            }
            set
            {
                _agentEscrowBalanceFromMemory = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AgentEscrowBalanceFromMemory"));
                    PropertyChanged(this, new PropertyChangedEventArgs("AgentEscrowBalanceFromMemoryFormatted"));
                }
            }
        }

        /// <summary>
        /// A zero balance shows as an empty string rather than a currency amount. Any other value
        /// uses the current culture's currency format; for example, 1234.5 becomes "$1,234.50"
        /// under en-US.
        /// </summary>
        public string AgentEscrowBalanceFromMemoryFormatted
        {
            get
            {
                if (AgentEscrowBalanceFromMemory == 0)
                {
                    return "";
                }
                return AgentEscrowBalanceFromMemory.ToString("c");
            }
        }

        /// <summary>
        /// Returns true when any address has RegularMail, CertifiedMail or ForeignAddress equal to
        /// true; null flags count as not set. An empty collection yields false, and a null
        /// PartyAddresses throws on enumeration.
        /// </summary>
        public bool HasMailing
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    if (address.RegularMail == true || address.CertifiedMail == true ||
                        address.ForeignAddress == true)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads only the first address in enumeration order. A null ForeignAddress gives false,
        /// and so does an empty collection.
        /// </summary>
        public bool FirstForeign
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.ForeignAddress.GetValueOrDefault();
                }
                return false;
            }
        }

        /// <summary>
        /// Each First* property returns the field of the first enumerated address, which can itself
        /// be null; an empty collection gives an empty string.
        /// </summary>
        public string FirstAddress1
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.Address1;
                }
                return "";
            }
        }

        public string FirstAddress2
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.Address2;
                }
                return "";
            }
        }

        public string FirstCity
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.City;
                }
                return "";
            }
        }

        public string FirstState
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.State;
                }
                return "";
            }
        }

        /// <summary>
        /// Follows the same first-address rule as FirstAddress1.
        /// </summary>
        public string FirstZip
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.Zip;
                }
                return "";
            }
        }

        public string FirstCountry
        {
            get
            {
                foreach (PartyAddress address in PartyAddresses)
                {
                    return address.Country;
                }
                return "";
            }
        }

        /// <summary>
        /// Joins each address's FullAddress with CRLF. A separator is added only once result is
        /// non-empty, so leading empty addresses vanish: ["", "X", "Y"] gives "X\r\nY", but ["X",
        /// "", "Y"] gives "X\r\n\r\nY".
        /// </summary>
        public string Addresses
        {
            get
            {
                string result = "";
                string line = "";
                foreach (PartyAddress address in PartyAddresses)
                {
                    line = address.FullAddress;
                    result += (result != "" ? "\r\n" : "") + line;
                }
                return result;
            }
        }

        /// <summary>
        /// Works like Addresses but joins FullAddressWithSequence, so each line carries its "n: "
        /// prefix when its Sequence is non-zero.
        /// </summary>
        public string AddressesWithSequence
        {
            get
            {
                string result = "";
                string line = "";
                foreach (PartyAddress address in PartyAddresses)
                {
                    line = address.FullAddressWithSequence;
                    result += (result != "" ? "\r\n" : "") + line;
                }
                return result;
            }
        }

        /// <summary>
        /// Raises change events for the two joined-address properties only. HasMailing and the
        /// First* properties get no notification from here.
        /// </summary>
        public void OnAddressChange()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Addresses"));
                PropertyChanged(this, new PropertyChangedEventArgs("AddressesWithSequence"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor assigns a fresh Guid, so each instance has its own InstanceID.
        /// </summary>
        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        /// <summary>
        /// Holds the snapshot produced by UpdateDBCopy.
        /// </summary>
        public Party DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a new Party built by Copy. Calling it again discards the previous
        /// snapshot.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }

        /// <summary>
        /// Finds a public property by its exact, case-sensitive name and returns its ToString text.
        /// An empty string is returned for an unknown name, an indexer, a null value or any
        /// exception, so callers cannot tell these cases from a genuinely empty value.
        /// </summary>
        public String GetPropByName(String name)
        {
            try
            {
                PropertyInfo property = this.GetType().GetProperty(name);
                if (property == null)
                {
                    return String.Empty;
                }

                // Indexers need arguments that GetValue(this, null) cannot supply, so they are
                // rejected before the read.
                ParameterInfo[] indexParameters = property.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return String.Empty;
                }

                object propertyValue = property.GetValue(this, null);
                if (propertyValue == null)
                {
                    return String.Empty;
                }
                else
                {
                    return propertyValue.ToString();
                }
            }
            catch
            {
                // Catches, for example, an AmbiguousMatchException from GetProperty or a getter's
                // exception wrapped by reflection.
                return String.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetPropByName, but the value is unboxed as DateTime. A nullable DateTime
        /// with a value unboxes fine, while any non-date property throws InvalidCastException and
        /// yields an empty string.
        /// </summary>
        public String GetDatePropByName(String name)
        {
            try
            {
                PropertyInfo property = this.GetType().GetProperty(name);
                if (property == null)
                {
                    return String.Empty;
                }

                ParameterInfo[] indexParameters = property.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return String.Empty;
                }

                object propertyValue = property.GetValue(this, null);
                if (propertyValue == null)
                {
                    return String.Empty;
                }
                else
                {
                    // Month, day and four-digit year, then a 24-hour time with milliseconds. The
                    // '/' and ':' in a custom format take the current culture's separators.
                    return ((DateTime)propertyValue).ToString("MM/dd/yyyy HH:mm:ss.fff");
                }
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Assigns through the property's setter, so the change reaches OnPropertyChanged and sets
        /// Dirty. No type conversion is attempted; a mismatched value or a read-only property
        /// throws inside the try, and the call is silently ignored.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo property = this.GetType().GetProperty(name);
                if (property == null)
                {
                    return;
                }

                ParameterInfo[] indexParameters = property.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return;
                }

                property.SetValue(this, value);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds a PartyDTO from this party, then a new Party from that DTO. What carries over is
        /// decided by the two PartyDTO methods.
        /// </summary>
        public Party Copy()
        {
            TaxDeed.Domain.DTOs.PartyDTO dto = TaxDeed.Domain.DTOs.PartyDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.PartyDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// PartyAddresses starts as an empty ObservableCollection, so the address-derived
        /// properties work on a new party. Assigning it here does not go through OnPropertyChanged,
        /// so Dirty stays false.
        /// </summary>
        public Party()
        {
            InstanceID = Guid.NewGuid();
            PartyAddresses = new ObservableCollection<PartyAddress>();
        }

        #region Properties

        /// <summary>
        /// Every DataMember property below follows one pattern: store the value, then call
        /// OnPropertyChanged with its own name. Assigning an equal value still marks the party
        /// Dirty.
        /// </summary>
        [DataMember]
        public long Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }
        long _id;
        [DataMember]
		public long? CaseId { get { return _caseId; } set { _caseId = value; OnPropertyChanged("CaseId"); } }
        long? _caseId;
        [DataMember]
		public string PartyName { get { return _partyName; } set { _partyName = value; OnPropertyChanged("PartyName"); } }
        string _partyName;
        [DataMember]
		public string Address1 { get { return _address1; } set { _address1 = value; OnPropertyChanged("Address1"); } }
        string _address1;
        [DataMember]
		public string Address2 { get { return _address2; } set { _address2 = value; OnPropertyChanged("Address2"); } }
        string _address2;
        [DataMember]
		public string City { get { return _city; } set { _city = value; OnPropertyChanged("City"); } }
        string _city;
        [DataMember]
		public string State { get { return _state; } set { _state = value; OnPropertyChanged("State"); } }
        string _state;
        [DataMember]
		public string Zip { get { return _zip; } set { _zip = value; OnPropertyChanged("Zip"); } }
        string _zip;
        [DataMember]
		public long CreateByUserId { get { return _createByUserId; } set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); } }
        long _createByUserId;
        [DataMember]
		public DateTime CreateDate { get { return _createDate; } set { _createDate = value; OnPropertyChanged("CreateDate"); } }
        DateTime _createDate;
        [DataMember]
		public long? ModifyByUserId { get { return _modifyByUserId; } set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); } }
        long? _modifyByUserId;
        [DataMember]
		public DateTime? ModifyDate { get { return _modifyDate; } set { _modifyDate = value; OnPropertyChanged("ModifyDate"); } }
        DateTime? _modifyDate;
        [DataMember]
		public long? PartyTypeId { get { return _partyTypeId; } set { _partyTypeId = value; OnPropertyChanged("PartyTypeId"); } }
        long? _partyTypeId;
        [DataMember]
		public string CareOf { get { return _careOf; } set { _careOf = value; OnPropertyChanged("CareOf"); } }
        string _careOf;
        [DataMember]
		public string Phone { get { return _phone; } set { _phone = value; OnPropertyChanged("Phone"); } }
        string _phone;
        [DataMember]
		public string Fax { get { return _fax; } set { _fax = value; OnPropertyChanged("Fax"); } }
        string _fax;
        [DataMember]
		public string Email { get { return _email; } set { _email = value; OnPropertyChanged("Email"); } }
        string _email;
        [DataMember]
		public string TaxNumber { get { return _taxNumber; } set { _taxNumber = value; OnPropertyChanged("TaxNumber"); } }
        string _taxNumber;
        [DataMember]
		public bool? Business { get { return _business; } set { _business = value; OnPropertyChanged("Business"); } }
        bool? _business;
        [DataMember]
		public long? PartyLookupId { get { return _partyLookupId; } set { _partyLookupId = value; OnPropertyChanged("PartyLookupId"); } }
        long? _partyLookupId;
        [DataMember]
		public long? SheriffId { get { return _sheriffId; } set { _sheriffId = value; OnPropertyChanged("SheriffId"); } }
        long? _sheriffId;
        [DataMember]
		public string OnLineAuctionNumber { get { return _onLineAuctionNumber; } set { _onLineAuctionNumber = value; OnPropertyChanged("OnLineAuctionNumber"); } }
        string _onLineAuctionNumber;
        [DataMember]
		public bool? BadCheck { get { return _badCheck; } set { _badCheck = value; OnPropertyChanged("BadCheck"); } }
        bool? _badCheck;
        /// <summary>
        /// The navigation properties are plain auto-properties; replacing them raises no event and
        /// does not touch Dirty.
        /// </summary>
        public virtual Case Case { get; set; }
        public virtual ICollection<PartyAddress> PartyAddresses { get; set; }
		
		private bool _dirty;
        /// <summary>
        /// Within this class Dirty is only ever set to true, by OnPropertyChanged. Clearing it is
        /// left to callers through the public setter.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
            }
        }
        /// <summary>
        /// Dirty is set before the event is raised, so handlers already see the party as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
		
        #region Serialization

        /// <summary>
        /// Serializes using the runtime type, so a derived instance is written as its own type.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Replaces the target file if it already exists.
        /// The text is written to a temp file first, so the target only appears once it is fully
        /// written.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // Path.GetTempFileName creates an empty, uniquely named file in the user's temp folder
            // and returns its path.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // File.Move throws when the destination exists, so any old file is removed first.
            // File.Delete does nothing when the file is absent.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Parses XML text produced by ToXML back into a new Party.
        /// </summary>
        public static Party LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Party>(xml);
        }

        /// <summary>
        /// Reads the whole file into memory before deserializing; a missing file throws.
        /// </summary>
        public static Party LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<Party>(File.ReadAllText(file));
        }

        #endregion
    }

}

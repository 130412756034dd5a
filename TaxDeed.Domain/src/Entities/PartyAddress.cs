/*
 * PartyAddress models one mailing address of a party: street lines, city, state, zip, country,
 * mail flags, fees and a Sequence number. Each persisted setter marks the address Dirty and raises
 * PropertyChanged. CreateNew(Case) numbers a new address one above the highest Sequence found
 * across the case's parties. FullAddress and FullAddressWithSequence render the fields as one
 * line, and Party joins those lines for its own summaries. Copying through PartyAddressDTO, the
 * DBSynch snapshot, by-name reflection access and XML persistence follow the same pattern as in
 * Party.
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
    public class PartyAddress : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Left null by the constructor and set to an empty collection only by CreateNew.
        /// </summary>
        public ObservableCollection<MailNumber> MailNumbers { get; set; }

        /// <summary>
        /// CaseID and PartyTypeID are plain auto-properties with no DataMember attribute; setting
        /// them raises no event and leaves Dirty alone.
        /// </summary>
        public long CaseID { get; set; }
        public long PartyTypeID { get; set; }

        /// <summary>
        /// Sets all three mail flags to false through their setters, so the new address is already
        /// Dirty and none of its flags are null.
        /// </summary>
        static PartyAddress CreateNew()
        {
            PartyAddress address = new PartyAddress();
            address.MailNumbers = new ObservableCollection<MailNumber>();
            address.ForeignAddress = false;
            address.RegularMail = false;
            address.CertifiedMail = false;
            return address;
        }
        /// <summary>
        /// Scans every address of every party on the case and assigns one above the highest
        /// Sequence. A null case gives Sequence 1. Addresses not yet added to a party in
        /// caseItem.Parties are not counted, so two made back to back before either is added get
        /// the same number.
        /// </summary>
        public static PartyAddress CreateNew(Case caseItem)
        {
            PartyAddress address = CreateNew();
            int maxSequence = 0;
            if (caseItem != null)
            {
                foreach (Party party in caseItem.Parties)
                {
                    foreach (PartyAddress partyAddress in party.PartyAddresses)
                    {
                        // A null Sequence counts as 0, so it never raises the maximum.
                        if (partyAddress.Sequence.GetValueOrDefault() > maxSequence)
                        {
                            maxSequence = partyAddress.Sequence.GetValueOrDefault();
                        }
                    }
                }
            }
            // Example: existing sequences 2, null and 5 leave maxSequence at 5, and the new
            // address gets 6.
            maxSequence++;
            address.Sequence = maxSequence;
            return address;
        }

        /// <summary>
        /// With Address1 "A1", Address2 "A2", City "C", State "S" and Zip "Z", the result is "A1
        /// A2, C, S Z". The comma after the street appears only when either street line is
        /// non-empty, and the comma after City only when City is non-empty. The country is appended
        /// after the outer trim, only when ForeignAddress is true.
        /// </summary>
        public string FullAddress
        {
            get
            {
                return StringExtensions.NullSafeTrim(StringExtensions.NullSafeTrim(Address1) + " " + StringExtensions.NullSafeTrim(Address2) + (StringExtensions.NullSafeTrim(Address1) + StringExtensions.NullSafeTrim(Address2) != "" ? ", " : "") + StringExtensions.NullSafeTrim(City) + (StringExtensions.NullSafeTrim(City) != "" ? ", " : "") + StringExtensions.NullSafeTrim(State) + " " + StringExtensions.NullSafeTrim(Zip)) + (ForeignAddress != null && ForeignAddress == true ? " " + StringExtensions.NullSafeTrim(Country) : "");
            }
        }

        /// <summary>
        /// Shares the formatting of FullAddress but repeats its expression, so the two must be
        /// edited together to keep the same layout.
        /// </summary>
        public string FullAddressWithSequence
        {
            get
            {
                // A null or zero Sequence falls back to the plain address, so no "0: " prefix is
                // ever shown. For example, Sequence 3 gives "3: A1 A2, C, S Z".
                if (Sequence == null || Sequence == 0)
                {
                    return FullAddress;
                }
                return Sequence + ": " + StringExtensions.NullSafeTrim(StringExtensions.NullSafeTrim(Address1) + " " + StringExtensions.NullSafeTrim(Address2) + (StringExtensions.NullSafeTrim(Address1) + StringExtensions.NullSafeTrim(Address2) != "" ? ", " : "") + StringExtensions.NullSafeTrim(City) + (StringExtensions.NullSafeTrim(City) != "" ? ", " : "") + StringExtensions.NullSafeTrim(State) + " " + StringExtensions.NullSafeTrim(Zip)) + (ForeignAddress != null && ForeignAddress == true ? " " + StringExtensions.NullSafeTrim(Country) : "");
            }
        }

        /// <summary>
        /// The field setters raise only their own names, so code that edits address fields calls
        /// this to refresh the two computed address lines.
        /// </summary>
        public void OnAddressChange()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("FullAddress"));
                PropertyChanged(this, new PropertyChangedEventArgs("FullAddressWithSequence"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A fresh Guid for each constructed instance.
        /// </summary>
        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public PartyAddress DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a new PartyAddress from Copy, discarding any earlier snapshot.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }

        /// <summary>
        /// Reads a public property by exact name and returns its ToString text. An unknown name, an
        /// indexer, a null value or any exception all give an empty string.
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
                return String.Empty;
            }
        }

        /// <summary>
        /// Unboxes the value as DateTime, which works for both DateTime and non-null DateTime?
        /// properties such as ModifyDate. Any other type throws, and the method returns an empty
        /// string.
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
                    // Uses the same 24-hour, millisecond format as Party, with culture-supplied
                    // '/' and ':' separators.
                    return ((DateTime)propertyValue).ToString("MM/dd/yyyy HH:mm:ss.fff");
                }
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Writes through the setter, so a successful set marks the address Dirty. A missing
        /// property, an indexer, a read-only property or a mismatched value type leaves the address
        /// unchanged without any error.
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
        /// Round-trips through PartyAddressDTO; the fields that survive are decided by that DTO's
        /// mapping.
        /// </summary>
        public PartyAddress Copy()
        {
            TaxDeed.Domain.DTOs.PartyAddressDTO dto = TaxDeed.Domain.DTOs.PartyAddressDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.PartyAddressDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Sets InstanceID only: MailNumbers stays null and the flags stay null, unlike with
        /// CreateNew.
        /// </summary>
        public PartyAddress()
        {
            InstanceID = Guid.NewGuid();
        }

        #region Properties

        /// <summary>
        /// Each DataMember property stores its value and then calls OnPropertyChanged with its own
        /// name, even when the value is unchanged.
        /// </summary>
        [DataMember]
        public long Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }
        long _id;
        [DataMember]
		public long? PartyId { get { return _partyId; } set { _partyId = value; OnPropertyChanged("PartyId"); } }
        long? _partyId;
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
		public long? SheriffId { get { return _sheriffId; } set { _sheriffId = value; OnPropertyChanged("SheriffId"); } }
        long? _sheriffId;
        [DataMember]
		public bool? RegularMail { get { return _regularMail; } set { _regularMail = value; OnPropertyChanged("RegularMail"); } }
        bool? _regularMail;
        [DataMember]
		public bool? CertifiedMail { get { return _certifiedMail; } set { _certifiedMail = value; OnPropertyChanged("CertifiedMail"); } }
        bool? _certifiedMail;
        [DataMember]
		public bool? ForeignAddress { get { return _foreignAddress; } set { _foreignAddress = value; OnPropertyChanged("ForeignAddress"); } }
        bool? _foreignAddress;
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
		public bool? LocalSheriff { get { return _localSheriff; } set { _localSheriff = value; OnPropertyChanged("LocalSheriff"); } }
        bool? _localSheriff;
        [DataMember]
		public decimal? ForeignMailFee { get { return _foreignMailFee; } set { _foreignMailFee = value; OnPropertyChanged("ForeignMailFee"); } }
        decimal? _foreignMailFee;
        [DataMember]
		public decimal? SheriffFee { get { return _sheriffFee; } set { _sheriffFee = value; OnPropertyChanged("SheriffFee"); } }
        decimal? _sheriffFee;
        [DataMember]
		public string Country { get { return _country; } set { _country = value; OnPropertyChanged("Country"); } }
        string _country;
        /// <summary>
        /// Numbers the address within its case; null and 0 both mean unnumbered for
        /// FullAddressWithSequence.
        /// </summary>
        [DataMember]
		public int? Sequence { get { return _sequence; } set { _sequence = value; OnPropertyChanged("Sequence"); } }
        int? _sequence;
        /// <summary>
        /// Back-reference to the owning party; setting it raises no event.
        /// </summary>
        public virtual Party Party { get; set; }
		
		private bool _dirty;
        /// <summary>
        /// Only OnPropertyChanged sets this inside the class, and always to true.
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
        /// Marks the address Dirty before notifying, so handlers observe the changed state.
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
        /// Serializes with the runtime type through the shared Serializer helper.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Replaces the target file if it already exists.
        /// The full text is written to a temp file before it is moved into place.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The XML is written to a new temp file first, so the target is replaced only by a
            // fully written file.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // File.Move throws when the destination exists, so the old file is deleted first;
            // deleting a missing file is not an error.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Parses XML text into a new PartyAddress.
        /// </summary>
        public static PartyAddress LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<PartyAddress>(xml);
        }

        /// <summary>
        /// Reads the entire file before deserializing; a missing file throws.
        /// </summary>
        public static PartyAddress LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<PartyAddress>(File.ReadAllText(file));
        }

        #endregion
    }

}

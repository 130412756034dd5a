/*
 * Holds one record with collector and certificate numbers, a parcel, three dates, seven numbered
 * amounts, assessment and tax figures, flags and a property address. Each setter sets Dirty and
 * raises PropertyChanged with its property's name. Copy goes through TaxCollectorDTO and back, and
 * UpdateDBCopy keeps that result in DBSynch. The by-name reflection helpers read and write
 * properties and swallow failures. The XML members serialize the whole object through a shared
 * serializer, or write it to a file by way of a temporary file.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    public class TaxCollector : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Shows the certificate number rather than Id, so it returns null while
        /// TaxCertificateNumber is unset.
        /// </summary>
        public override string ToString()
        {
            return TaxCertificateNumber;
        }

        #region NOTIFY
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set to a fresh Guid in the constructor, so each in-memory instance has its own value
        /// apart from Id.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public TaxCollector DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with the result of Copy. Nothing in this class reads DBSynch or
        /// DontResetDBSynch afterwards.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }
        /// <summary>
        /// For example, "Line1" returns the decimal's text or "" when it is null, and "Homestead"
        /// returns "True", "False" or "". An unknown or indexed property, or any exception, also
        /// gives "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return string.Empty;

                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;

                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// "IssuedDate" returns a formatted date, or "" when it is null. "Line1" fails the DateTime
        /// cast, which is caught and turned into "". Without a format provider the separators
        /// follow the current culture.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return string.Empty;

                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;

                return ((DateTime)val).ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The value is not converted: passing the string "5" for Line1 makes SetValue throw, and
        /// that is swallowed silently. A successful set goes through the setter, so Dirty becomes
        /// true.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return;


                prop.SetValue(this, value);
            }
            catch
            {

            }
        }
        #endregion NOTIFY

        #region Methods
        /// <summary>
        /// The copy holds whatever the two TaxCollectorDTO conversions carry across; no field is
        /// copied directly here.
        /// </summary>
        public TaxCollector Copy()
        {
            TaxCollectorDTO dto = TaxCollectorDTO.GetDTOFromDomainEntity(this);
            return TaxCollectorDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion Methods

        #region Virtual Function for Derived Classes - TaxCollectorRules
        public TaxCollector()
        {
            this.InstanceID = System.Guid.NewGuid();
        }
        #endregion Virtual Function for Derived Classes - TaxCollectorRules

        #region Properties
        /// <summary>
        /// Every setter below stores the value and then passes a literal name to OnPropertyChanged.
        /// Listeners receive that literal, so renaming a property means changing its string too.
        /// </summary>
        [DataMember]
        public Int64 Id
        {
            get { return this._id; }
            set { this._id = value; OnPropertyChanged("Id"); }
        }
        private Int64 _id;

        [DataMember]
        public String TaxCollectorNumber
        {
            get { return this._taxCollectorNumber; }
            set { this._taxCollectorNumber = value; OnPropertyChanged("TaxCollectorNumber"); }
        }
        private String _taxCollectorNumber;

        [DataMember]
        public String TaxCertificateNumber
        {
            get { return this._taxCertificateNumber; }
            set { this._taxCertificateNumber = value; OnPropertyChanged("TaxCertificateNumber"); }
        }
        private String _taxCertificateNumber;

        [DataMember]
        public String ParcelID
        {
            get { return this._parcelID; }
            set { this._parcelID = value; OnPropertyChanged("ParcelID"); }
        }
        private String _parcelID;

        /// <summary>
        /// These three dates are nullable, so unset dates read as "" through the by-name helpers
        /// instead of a default date.
        /// </summary>
        [DataMember]
        public DateTime? IssuedDate
        {
            get { return this._issuedDate; }
            set { this._issuedDate = value; OnPropertyChanged("IssuedDate"); }
        }
        private DateTime? _issuedDate;

        [DataMember]
        public DateTime? ApplicationDate
        {
            get { return this._applicationDate; }
            set { this._applicationDate = value; OnPropertyChanged("ApplicationDate"); }
        }
        private DateTime? _applicationDate;

        [DataMember]
        public DateTime? CertificationDate
        {
            get { return this._certificationDate; }
            set { this._certificationDate = value; OnPropertyChanged("CertificationDate"); }
        }
        private DateTime? _certificationDate;

        /// <summary>
        /// Line1 to Line7 are nullable decimals. An unset line reads as "" through GetPropByName,
        /// not "0".
        /// </summary>
        [DataMember]
        public Decimal? Line1
        {
            get { return this._line1; }
            set { this._line1 = value; OnPropertyChanged("Line1"); }
        }
        private Decimal? _line1;

        [DataMember]
        public Decimal? Line2
        {
            get { return this._line2; }
            set { this._line2 = value; OnPropertyChanged("Line2"); }
        }
        private Decimal? _line2;

        [DataMember]
        public Decimal? Line3
        {
            get { return this._line3; }
            set { this._line3 = value; OnPropertyChanged("Line3"); }
        }
        private Decimal? _line3;

        [DataMember]
        public Decimal? Line4
        {
            get { return this._line4; }
            set { this._line4 = value; OnPropertyChanged("Line4"); }
        }
        private Decimal? _line4;

        [DataMember]
        public Decimal? Line5
        {
            get { return this._line5; }
            set { this._line5 = value; OnPropertyChanged("Line5"); }
        }
        private Decimal? _line5;

        [DataMember]
        public Decimal? Line6
        {
            get { return this._line6; }
            set { this._line6 = value; OnPropertyChanged("Line6"); }
        }
        private Decimal? _line6;

        [DataMember]
        public Decimal? Line7
        {
            get { return this._line7; }
            set { this._line7 = value; OnPropertyChanged("Line7"); }
        }
        private Decimal? _line7;

        [DataMember]
        public Decimal? AssessedValue
        {
            get { return this._assessedValue; }
            set { this._assessedValue = value; OnPropertyChanged("AssessedValue"); }
        }
        private Decimal? _assessedValue;

        /// <summary>
        /// These flags have three states; GetPropByName returns "True", "False" or "" when unset.
        /// </summary>
        [DataMember]
        public Boolean? Homestead
        {
            get { return this._homestead; }
            set { this._homestead = value; OnPropertyChanged("Homestead"); }
        }
        private Boolean? _homestead;

        [DataMember]
        public Boolean? CountyHeld
        {
            get { return this._countyHeld; }
            set { this._countyHeld = value; OnPropertyChanged("CountyHeld"); }
        }
        private Boolean? _countyHeld;

        [DataMember]
        public Boolean? VacantProperty
        {
            get { return this._vacantProperty; }
            set { this._vacantProperty = value; OnPropertyChanged("VacantProperty"); }
        }
        private Boolean? _vacantProperty;

        /// <summary>
        /// The address parts are separate strings, and none of them is combined or checked here.
        /// </summary>
        [DataMember]
        public String PropertyAddress1
        {
            get { return this._propertyAddress1; }
            set { this._propertyAddress1 = value; OnPropertyChanged("PropertyAddress1"); }
        }
        private String _propertyAddress1;

        [DataMember]
        public String PropertyAddress2
        {
            get { return this._propertyAddress2; }
            set { this._propertyAddress2 = value; OnPropertyChanged("PropertyAddress2"); }
        }
        private String _propertyAddress2;

        [DataMember]
        public String PropertyCity
        {
            get { return this._propertyCity; }
            set { this._propertyCity = value; OnPropertyChanged("PropertyCity"); }
        }
        private String _propertyCity;

        [DataMember]
        public String PropertyState
        {
            get { return this._propertyState; }
            set { this._propertyState = value; OnPropertyChanged("PropertyState"); }
        }
        private String _propertyState;

        [DataMember]
        public String PropertyZip
        {
            get { return this._propertyZip; }
            set { this._propertyZip = value; OnPropertyChanged("PropertyZip"); }
        }
        private String _propertyZip;

        [DataMember]
        public String FullLegal
        {
            get { return this._fullLegal; }
            set { this._fullLegal = value; OnPropertyChanged("FullLegal"); }
        }
        private String _fullLegal;

        [DataMember]
        public Int64 CreateByUserId
        {
            get { return this._createByUserId; }
            set { this._createByUserId = value; OnPropertyChanged("CreateByUserId"); }
        }
        private Int64 _createByUserId;

        /// <summary>
        /// CreateDate is not nullable, so until it is set it holds DateTime.MinValue.
        /// GetDatePropByName therefore always formats a date for it, never "".
        /// </summary>
        [DataMember]
        public DateTime CreateDate
        {
            get { return this._createDate; }
            set { this._createDate = value; OnPropertyChanged("CreateDate"); }
        }
        private DateTime _createDate;

        /// <summary>
        /// Unlike the create fields, the modify fields are nullable, so a record that was never
        /// modified can leave both null.
        /// </summary>
        [DataMember]
        public Int64? ModifyByUserId
        {
            get { return this._modifyByUserId; }
            set { this._modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
        }
        private Int64? _modifyByUserId;

        [DataMember]
        public DateTime? ModifyDate
        {
            get { return this._modifyDate; }
            set { this._modifyDate = value; OnPropertyChanged("ModifyDate"); }
        }
        private DateTime? _modifyDate;

        /// <summary>
        /// OutstandingTaxes and RedemptionFee are nullable and are not derived from the numbered
        /// lines or any other member here.
        /// </summary>
        [DataMember]
        public Decimal? OutstandingTaxes
        {
            get { return this._outstandingTaxes; }
            set { this._outstandingTaxes = value; OnPropertyChanged("OutstandingTaxes"); }
        }
        private Decimal? _outstandingTaxes;

        [DataMember]
        public Decimal? RedemptionFee
        {
            get { return this._redemptionFee; }
            set { this._redemptionFee = value; OnPropertyChanged("RedemptionFee"); }
        }
        private Decimal? _redemptionFee;
        /// <summary>
        /// Setting Dirty directly raises no PropertyChanged, so it can be cleared without sending a
        /// notification or setting itself again.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        private bool _dirty;

        #endregion Properties

        /// <summary>
        /// Runs for every setter, even when the value is unchanged. The local copy of the handler
        /// keeps the call from hitting null if the last subscriber detaches after the check.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));

            }
        }
        #region ToXML

        /// <summary>
        /// Serializes using the runtime type, so a derived instance keeps its own type in the XML.
        /// </summary>
        public string ToXML()
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty file. The XML is written there first and then copied
            // to the target, replacing any existing file.
            string swapfile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(swapfile, xml);
            System.IO.File.Copy(swapfile, file, true);
            System.IO.File.Delete(swapfile);
        }
        /// <summary>
        /// Parses XML text such as ToXML produces into a new TaxCollector.
        /// </summary>
        public static TaxCollector LoadXML(string xml)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<TaxCollector>(xml);
        }
        /// <summary>
        /// Reads the whole file as text before parsing, and a missing file throws from ReadAllText.
        /// </summary>
        public static TaxCollector LoadXMLFromFile(string file)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<TaxCollector>(System.IO.File.ReadAllText(file));
        }
        #endregion ToXML
    }
}

/*
 * Holds one general-ledger account record: its code, description, account, fund and cost-center
 * numbers, four reference fields, active flag and audit data. Each public setter stores the value,
 * sets Dirty and raises PropertyChanged, so a change made directly or through SetPropByName marks
 * the record changed. Copy converts to GLNumberDTO and back, and UpdateDBCopy keeps such a copy in
 * DBSynch as a snapshot of the state at that moment. The name-based helpers use reflection and
 * hide every failure behind an empty string or a silent return, while the XML helpers go through
 * the shared Serializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class GLNumber : INotifyPropertyChanged, ICoreLib
    {
        #region Private Fields

        private long _id;
        private string _code;
        private string _description;
        private string _gLNumber1;
        /// <summary>
        /// Active is nullable, so a record can be active, inactive or unset. GetPropByName renders
        /// an unset value as an empty string and false as "False".
        /// </summary>
        private Nullable<bool> _active;
        private long _createByUserId;
        private DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<DateTime> _modifyDate;
        private string _reportCategory;
        private string _accountNumber;
        private string _fundNumber;
        private string _costCenter;
        private string _bars;
        private string _location;
        private string _refNumber1;
        private string _refNumber2;
        private string _refNumber3;
        private string _refNumber4;
        /// <summary>
        /// Every property setter sets this flag through OnPropertyChanged, and nothing in this
        /// class clears it. Only the public Dirty setter can set it back to false.
        /// </summary>
        private bool _dirty;

        #endregion Private Fields

        /// <summary>
        /// Only InstanceID, an auto-property with no notification, is assigned here, so a freshly
        /// built record starts with Dirty false.
        /// </summary>
        public GLNumber()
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
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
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
        [DataMember]
        public string GLNumber1
        {
            get { return _gLNumber1; }
            set
            {
                _gLNumber1 = value;
                OnPropertyChanged("GLNumber1");
            }
        }
        [DataMember]
        public Nullable<bool> Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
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
        public string ReportCategory
        {
            get { return _reportCategory; }
            set
            {
                _reportCategory = value;
                OnPropertyChanged("ReportCategory");
            }
        }
        [DataMember]
        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                _accountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }
        [DataMember]
        public string FundNumber
        {
            get { return _fundNumber; }
            set
            {
                _fundNumber = value;
                OnPropertyChanged("FundNumber");
            }
        }
        [DataMember]
        public string CostCenter
        {
            get { return _costCenter; }
            set
            {
                _costCenter = value;
                OnPropertyChanged("CostCenter");
            }
        }
        [DataMember]
        public string Bars
        {
            get { return _bars; }
            set
            {
                _bars = value;
                OnPropertyChanged("Bars");
            }
        }
        [DataMember]
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }
        [DataMember]
        public string RefNumber1
        {
            get { return _refNumber1; }
            set
            {
                _refNumber1 = value;
                OnPropertyChanged("RefNumber1");
            }
        }
        [DataMember]
        public string RefNumber2
        {
            get { return _refNumber2; }
            set
            {
                _refNumber2 = value;
                OnPropertyChanged("RefNumber2");
            }
        }
        [DataMember]
        public string RefNumber3
        {
            get { return _refNumber3; }
            set
            {
                _refNumber3 = value;
                OnPropertyChanged("RefNumber3");
            }
        }
        [DataMember]
        public string RefNumber4
        {
            get { return _refNumber4; }
            set
            {
                _refNumber4 = value;
                OnPropertyChanged("RefNumber4");
            }
        }

        #endregion Public Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Sets Dirty before raising the event, so the flag changes even with no listener. It fires
        /// on every assignment, including one that repeats the current value.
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

        public GLNumber DBSynch { get; set; }

        /// <summary>
        /// Overwrites DBSynch with a Copy of the record as it stands at the moment of the call.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Finds a public property by exact, case-sensitive name and returns its ToString in the
        /// current culture. For example, Id 3 gives "3". An unknown name, an indexer, a null value
        /// such as an unset Description, or any exception all return string.Empty, so the caller
        /// cannot tell these cases apart.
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
        /// Uses the same lookup, then casts the value to DateTime and formats it as month/day/year
        /// with time and milliseconds. CreateDate works this way, and a null ModifyDate gives
        /// empty. A string property such as Code fails the cast and also returns empty.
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
        /// Sets the value through the regular setter, so success marks Dirty and raises
        /// PropertyChanged. The value must fit the property's type; for example, Active takes a
        /// bool or null, not the text "true". A failed set, an unknown name or an indexer leaves
        /// the record unchanged and raises no error.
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
        /// Creates the copy by converting to GLNumberDTO and back, so it holds whatever that
        /// conversion carries over.
        /// </summary>
        public GLNumber Copy()
        {
            var dto = GLNumberDTO.GetDTOFromDomainEntity(this);
            return GLNumberDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Resets only Id to 0, leaving every code and reference field as it was. The reset goes
        /// through the setter, so the copy is dirty.
        /// </summary>
        public GLNumber CopyWithoutIDs()
        {
            var newT = Copy();
            newT.Id = 0;
            return newT;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes using the runtime type of the instance.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Moving the temp file onto the target replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();

            var tmpfile = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tmpfile, xml);

            // A missing target is not an error here. After this line the Move puts the temp file
            // in place, and the last Delete then finds the temp path already gone, which does not
            // throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmpfile, file);
            System.IO.File.Delete(tmpfile);
        }

        /// <summary>
        /// Reads XML text back into a GLNumber through the shared Serializer. LoadXMLFromFile reads
        /// the whole file into a string and passes it here.
        /// </summary>
        public static GLNumber LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<GLNumber>(xml);
        }

        public static GLNumber LoadXMLFromFile(string file)
        {
            var txt = System.IO.File.ReadAllText(file);

            return LoadXML(txt);
        }

        #endregion Serialization

        #region ToString

        public override string ToString()
        {
            // A null GLNumber1 concatenates as nothing. For example, Id 3 with no number gives
            // "GLNumber: Id=3 GLNumber=".
            return "GLNumber: Id=" + Id + " GLNumber=" + GLNumber1;
        }

        #endregion
    }
}

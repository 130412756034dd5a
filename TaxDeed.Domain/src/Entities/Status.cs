/*
 * Holds one case status as a change-notifying entity. Each setter of its [DataMember] properties
 * marks the object Dirty and raises PropertyChanged. Copy and CopyWithoutIDs round-trip it through
 * StatusDTO, and UpdateDBCopy keeps such a copy in DBSynch. GetPropByName and SetPropByName reach
 * properties by name through reflection and quietly ignore names they cannot use.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// A case status; ProgramControl names the fixed kinds the program reacts to (see
    /// StatusProgramControl), OnlineAuctionCode the status sent to the online auction.
    /// </summary>
    public class Status : INotifyPropertyChanged, ICoreLib
    {
        public Status()
        {
            this.InstanceID = Guid.NewGuid();
        }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Zeroing Id goes through its setter, so the returned object always ends with Dirty true,
        /// whatever the copy carried.
        /// </summary>
        public Status CopyWithoutIDs()
        {
            Status retVal = Copy();
            retVal.Id = 0;
            return retVal;
        }

        #region NOTIFY
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Status DBSynch { get; set; }

        /// <summary>
        /// Replaces DBSynch with a new Copy of the current values; it does not reset Dirty.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Looks up a public property by exact, case-sensitive name and formats its value with
        /// ToString, so Active = true reads "True". Unknown names, indexers, null values and any
        /// exception all give "", so "" cannot tell a missing property from an empty one.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null || prop.GetIndexParameters().Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                return val == null ? string.Empty : val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Assigns through the property's own setter, so a successful set marks Dirty. Unknown
        /// names and indexers are ignored, and a failing set, such as a string passed for Active,
        /// is swallowed and leaves the old value.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null || prop.GetIndexParameters().Count() > 0)
                    return;
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dirty is set before handlers run, so they already see the change. Setters call this even
        /// when the value is unchanged, so re-assigning the same value still marks Dirty.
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
        #endregion NOTIFY

        /// <summary>
        /// Converts to a StatusDTO and back, so only what those two conversions carry reaches the
        /// new object.
        /// </summary>
        public Status Copy()
        {
            return StatusDTO.GetDomainEntityFromDTO(StatusDTO.GetDTOFromDomainEntity(this));
        }

        #region Properties
        private long _id;
        [DataMember]
        public long Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        private string _code;
        [DataMember]
        public string Code { get { return _code; } set { _code = value; OnPropertyChanged("Code"); } }

        private string _description;
        [DataMember]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged("Description"); } }

        private string _programControl;
        [DataMember]
        public string ProgramControl { get { return _programControl; } set { _programControl = value; OnPropertyChanged("ProgramControl"); } }

        private bool? _active;
        [DataMember]
        public bool? Active { get { return _active; } set { _active = value; OnPropertyChanged("Active"); } }

        private long _createByUserId;
        [DataMember]
        public long CreateByUserId { get { return _createByUserId; } set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); } }

        private DateTime _createDate;
        [DataMember]
        public DateTime CreateDate { get { return _createDate; } set { _createDate = value; OnPropertyChanged("CreateDate"); } }

        private long? _modifyByUserId;
        [DataMember]
        public long? ModifyByUserId { get { return _modifyByUserId; } set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); } }

        private DateTime? _modifyDate;
        [DataMember]
        public DateTime? ModifyDate { get { return _modifyDate; } set { _modifyDate = value; OnPropertyChanged("ModifyDate"); } }

        private bool? _hideFromWeb;
        [DataMember]
        public bool? HideFromWeb { get { return _hideFromWeb; } set { _hideFromWeb = value; OnPropertyChanged("HideFromWeb"); } }

        private string _onlineAuctionCode;
        [DataMember]
        public string OnlineAuctionCode { get { return _onlineAuctionCode; } set { _onlineAuctionCode = value; OnPropertyChanged("OnlineAuctionCode"); } }

        /// <summary>
        /// Nothing in this class sets it back to false, and changing it raises no notification.
        /// </summary>
        public bool Dirty { get; set; }
        #endregion Properties
    }
}

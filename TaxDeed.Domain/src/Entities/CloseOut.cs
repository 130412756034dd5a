/*
 * Holds one cashier drawer close-out as a change-tracked entity. Each property setter stores its
 * value and calls OnPropertyChanged, which marks the object Dirty and then notifies listeners.
 * CreateNew builds an instance with zeroed amounts and counts, and UpdateTotals derives TotalCash
 * and the two over/short figures from the stored amounts, so it needs to run again after those
 * amounts change. Copy makes a detached instance through the DTO mapping, and UpdateDBCopy keeps
 * one in DBSynch as a snapshot. The reflection accessors read and write properties by name, while
 * ToXML, SaveToXML and the LoadXML methods move the object to and from XML text or files.
 */
namespace TaxDeed.Domain.Entities {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using TaxDeed.Domain.DTOs;
    using System.Runtime.Serialization;
    using System.Linq;
    using System.Reflection;
    
    /// <summary>
    /// Cashier drawer close-out. It records counted and system cash and checks and the over/short
    /// differences, along with sign-off by the cashier and the supervisor.
    /// </summary>
    public class CloseOut : INotifyPropertyChanged, ICoreLib {
        private long _id;
        private long? _cashierUserId;
        private DateTime? _closeoutDate;
        private int? _closeoutSequence;
        /// <summary>
        /// Starting float in the drawer. UpdateTotals subtracts it from EndingCash to get
        /// TotalCash.
        /// </summary>
        private decimal? _startingCash;
        private decimal? _endingCash;
        /// <summary>
        /// TotalCash, CashOverShort and ChecksOverShort are normally derived by UpdateTotals, but
        /// their setters accept any value, so a direct assignment stands until UpdateTotals
        /// overwrites it.
        /// </summary>
        private decimal? _totalCash;
        private decimal? _systemCash;
        private decimal? _cashOverShort;
        private int? _checkCount;
        private decimal? _totalChecks;
        private decimal? _systemChecks;
        private decimal? _checksOverShort;
        /// <summary>
        /// Nullable flag with three states: null until set, false as CreateNew leaves it, and true
        /// once reconciled. The supervisor flag works the same way.
        /// </summary>
        private bool? _cashierReconciled;
        private DateTime? _cashierReconciledDate;
        private string _cashierComments;
        private long? _supervisorUserId;
        private bool? _supervisorReconciled;
        private DateTime? _supervisorReconciledDate;
        private string _supervisorComments;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _location;
        private string _depositID;
        /// <summary>
        /// Backing field for Dirty. Within this class it is only ever set to true, by
        /// OnPropertyChanged.
        /// </summary>
        private bool _dirty;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigned a new Guid in the constructor, so every constructed instance starts with its
        /// own value.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Stays null on a new instance until UpdateDBCopy assigns a snapshot.
        /// </summary>
        public CloseOut DBSynch { get; set; }
        public void UpdateDBCopy() {
            // Snapshot of the current values for later comparison, made through the DTO round
            // trip.
            this.DBSynch = this.Copy();
        }
        /// <summary>
        /// Unknown names, indexers, null values and exceptions all yield an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // The lookup is case-sensitive, so "closeoutdate" finds nothing and gives an empty
                // string. A null name makes GetProperty throw, and the catch below turns that into
                // an empty string as well.
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return string.Empty;
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return string.Empty;
                // Non-property members such as the PropertyChanged event are not found by
                // GetProperty. Asking for DBSynch returns that snapshot's ToString text.
                var value = pi.GetValue(this, null);
                if (value == null)
                    return string.Empty;
                // Uses the current culture's formatting, so decimals and dates can render
                // differently on different machines. A decimal keeps its scale, so 1050.50m comes
                // back as "1050.50".
                return value.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Non-DateTime or null properties yield an empty string. Dates are formatted with
        /// milliseconds.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return string.Empty;
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return string.Empty;
                var value = pi.GetValue(this, null);
                if (value == null)
                    return string.Empty;
                // A boxed non-null DateTime? is a plain boxed DateTime, so this unboxing works for
                // the nullable date properties. A decimal or string property throws
                // InvalidCastException here, which the catch turns into an empty string.
                var dateValue = (DateTime)value;
                // The format has a 24-hour clock and three fractional-second digits, so values
                // that differ by milliseconds still produce different strings.
                return dateValue.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Type mismatches and unknown names are ignored without any error.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var pi = GetType().GetProperty(name);
                if (pi == null)
                    return;
                var iParameters = pi.GetIndexParameters();
                if (iParameters != null && iParameters.Count() > 0)
                    return;
                // Reflection does not convert numeric types. SetPropByName("StartingCash", 200)
                // passes a boxed int to a decimal? property, throws ArgumentException and is
                // swallowed, leaving the value unchanged. Passing 200m works. A successful call
                // goes through the public setter and marks the entity Dirty.
                pi.SetValue(this, value);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns a copy of the object.
        /// </summary>
        /// <returns></returns>
        public CloseOut Copy() {
            // The copy comes from the DTO mapping. Members outside it, such as TotalRow and
            // CashierDisplay, are not copied.
            CloseOutDTO dto = CloseOutDTO.GetDTOFromDomainEntity(this);
            // The round trip produces a separate instance, so later edits to the copy do not touch
            // this object.
            return CloseOutDTO.GetDomainEntityFromDTO(dto);
        }
        /// <summary>
        /// constructor to building a child table object
        /// </summary>
        public CloseOut() {
            /// Initialize 
            this.InstanceID = Guid.NewGuid();
        }
        [DataMember]
        public long Id {
            get {
                return this._id;
            }
            set {
                this._id = value;
                // Every setter calls OnPropertyChanged without comparing old and new values, so
                // assigning the current value again still sets Dirty and raises the event.
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public long? CashierUserId {
            get {
                return this._cashierUserId;
            }
            set {
                this._cashierUserId = value;
                OnPropertyChanged("CashierUserId");
            }
        }
        [DataMember]
        public DateTime? CloseoutDate {
            get {
                return this._closeoutDate;
            }
            set {
                this._closeoutDate = value;
                OnPropertyChanged("CloseoutDate");
            }
        }
        [DataMember]
        public int? CloseoutSequence {
            get {
                return this._closeoutSequence;
            }
            set {
                this._closeoutSequence = value;
                OnPropertyChanged("CloseoutSequence");
            }
        }
        [DataMember]
        public decimal? StartingCash {
            get {
                return this._startingCash;
            }
            set {
                this._startingCash = value;
                OnPropertyChanged("StartingCash");
            }
        }
        [DataMember]
        public decimal? EndingCash {
            get {
                return this._endingCash;
            }
            set {
                this._endingCash = value;
                OnPropertyChanged("EndingCash");
            }
        }
        [DataMember]
        public decimal? TotalCash {
            get {
                return this._totalCash;
            }
            set {
                this._totalCash = value;
                OnPropertyChanged("TotalCash");
            }
        }
        [DataMember]
        public decimal? SystemCash {
            get {
                return this._systemCash;
            }
            set {
                this._systemCash = value;
                OnPropertyChanged("SystemCash");
            }
        }
        /// <summary>
        /// Positive means the drawer holds more cash than the system expects, negative means less.
        /// </summary>
        [DataMember]
        public decimal? CashOverShort {
            get {
                return this._cashOverShort;
            }
            set {
                this._cashOverShort = value;
                OnPropertyChanged("CashOverShort");
            }
        }
        [DataMember]
        public int? CheckCount {
            get {
                return this._checkCount;
            }
            set {
                this._checkCount = value;
                OnPropertyChanged("CheckCount");
            }
        }
        [DataMember]
        public decimal? TotalChecks {
            get {
                return this._totalChecks;
            }
            set {
                this._totalChecks = value;
                OnPropertyChanged("TotalChecks");
            }
        }
        [DataMember]
        public decimal? SystemChecks {
            get {
                return this._systemChecks;
            }
            set {
                this._systemChecks = value;
                OnPropertyChanged("SystemChecks");
            }
        }
        [DataMember]
        public decimal? ChecksOverShort {
            get {
                return this._checksOverShort;
            }
            set {
                this._checksOverShort = value;
                OnPropertyChanged("ChecksOverShort");
            }
        }
        [DataMember]
        public bool? CashierReconciled {
            get {
                return this._cashierReconciled;
            }
            set {
                this._cashierReconciled = value;
                OnPropertyChanged("CashierReconciled");
            }
        }
        [DataMember]
        public DateTime? CashierReconciledDate {
            get {
                return this._cashierReconciledDate;
            }
            set {
                this._cashierReconciledDate = value;
                OnPropertyChanged("CashierReconciledDate");
            }
        }
        [DataMember]
        public string CashierComments {
            get {
                return this._cashierComments;
            }
            set {
                this._cashierComments = value;
                OnPropertyChanged("CashierComments");
            }
        }
        [DataMember]
        public long? SupervisorUserId {
            get {
                return this._supervisorUserId;
            }
            set {
                this._supervisorUserId = value;
                OnPropertyChanged("SupervisorUserId");
            }
        }
        [DataMember]
        public bool? SupervisorReconciled {
            get {
                return this._supervisorReconciled;
            }
            set {
                this._supervisorReconciled = value;
                OnPropertyChanged("SupervisorReconciled");
            }
        }
        [DataMember]
        public DateTime? SupervisorReconciledDate {
            get {
                return this._supervisorReconciledDate;
            }
            set {
                this._supervisorReconciledDate = value;
                OnPropertyChanged("SupervisorReconciledDate");
            }
        }
        [DataMember]
        public string SupervisorComments {
            get {
                return this._supervisorComments;
            }
            set {
                this._supervisorComments = value;
                OnPropertyChanged("SupervisorComments");
            }
        }
        [DataMember]
        public long CreateByUserId {
            get {
                return this._createByUserId;
            }
            set {
                this._createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
        [DataMember]
        public DateTime CreateDate {
            get {
                return this._createDate;
            }
            set {
                this._createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        [DataMember]
        public long? ModifyByUserId {
            get {
                return this._modifyByUserId;
            }
            set {
                this._modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        [DataMember]
        public DateTime? ModifyDate {
            get {
                return this._modifyDate;
            }
            set {
                this._modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        [DataMember]
        public string Location {
            get {
                return this._location;
            }
            set {
                this._location = value;
                OnPropertyChanged("Location");
            }
        }
        [DataMember]
        public string DepositID {
            get {
                return this._depositID;
            }
            set {
                this._depositID = value;
                OnPropertyChanged("DepositID");
            }
        }
        /// <summary>
        /// Assigning this property directly raises no PropertyChanged, so listeners do not learn
        /// when the flag is cleared.
        /// </summary>
        public bool Dirty {
            get {
                return this._dirty;
            }
            set {
                this._dirty = value;
            }
        }
        /// <summary>
        /// Dirty is set on every setter call, including the ones made in CreateNew and
        /// UpdateTotals.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            this.Dirty = true;
            // With no subscribers the event field is null, and this check keeps the call from
            // throwing.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Returns a serialized XML string for this object
        /// </summary>
        /// <returns>XML Representation of this object</returns>
        public string ToXML() {
            // Passes the runtime type, so a derived class is serialized with its own members
            // rather than only those of CloseOut.
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Serializes the object and saves the XML to a file
        /// </summary>
        /// <param name="file">The XML file to save to</param>
        public void SaveToXML(string file) {
            string result = this.ToXML();
            // Replaces the target if it already exists.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, result);
            // File.Move throws when the destination exists, so any existing target is deleted
            // first. Deleting a file that is not there does not throw.
            File.Delete(file);
            File.Move(tempFile, file);
            // After a successful move the temp path no longer exists, so this delete does nothing
            // and does not throw.
            File.Delete(tempFile);
        }
        /// <summary>
        /// Reconstitutes a CloseOut from an XML string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>CloseOut object</returns>
        public static CloseOut LoadXML(string xml) {
            return Serializer.DeserializeResponse<CloseOut>(xml);
        }
        /// <summary>
        /// Reconstitutes a CloseOut from an XML file
        /// </summary>
        /// <param name="file"></param>
        /// <returns>CloseOut object</returns>
        public static CloseOut LoadXMLFromFile(string file) {
            // ReadAllText detects a byte-order mark and otherwise reads the file as UTF-8 before
            // handing the text to the same deserializer LoadXML uses.
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<CloseOut>(xml);
        }
        /// <summary>
        /// A null CashierUserId prints nothing after "CashierByID=", because string interpolation
        /// renders null as an empty string.
        /// </summary>
        public override string ToString() {
            // A missing CloseoutDate prints as 01/01/2000 instead of failing.
            return $"CloseOut: Id={Id} CloseOutDate={CloseoutDate.GetValueOrDefault(new DateTime(2000, 1, 1)).ToString("MM/dd/yyyy")} CashierByID={CashierUserId}";
        }
        /// <summary>
        /// Creates a new CloseOut with all of the properties initialized
        /// </summary>
        /// <returns></returns>
        public static CloseOut CreateNew() {
            // Every assignment below goes through a setter, so the new object comes back already
            // Dirty. No handler can be attached yet, so no listener sees these changes.
            var co = new CloseOut();
            // Zero rather than null, so code that reads the value without a null check gets 0 on a
            // new close-out.
            co.CashierUserId = 0;
            co.CloseoutSequence = 0;
            co.StartingCash = 0;
            co.EndingCash = 0;
            co.TotalCash = 0;
            co.SystemCash = 0;
            co.CashOverShort = 0;
            co.CheckCount = 0;
            co.TotalChecks = 0;
            // SystemChecks and SystemCash are set differently here: SystemCash becomes 0, but
            // SystemChecks stays null. Until SystemChecks is assigned, UpdateTotals yields a null
            // ChecksOverShort. The date fields, SupervisorUserId, Location and DepositID also stay
            // null.
            co.ChecksOverShort = 0;
            co.CashierReconciled = false;
            co.CashierComments = "";
            co.SupervisorReconciled = false;
            co.SupervisorComments = "";
            return co;
        }
        /// <summary>
        /// Updates the following calculated fields:  TotalCash, CashOverShort, ChecksOverShort
        /// </summary>
        public void UpdateTotals()
        {
            // Counted cash minus the float. For example, ending 1,250.00 minus starting 200.00
            // gives 1,050.00.
            TotalCash = EndingCash - StartingCash;
            // Positive means over, negative means short. For example, 1,050.00 - 1,060.00 =
            // -10.00. A null operand makes the result null.
            CashOverShort = TotalCash - SystemCash;
            // For example, checks of 500.00 against a system total of 500.00 give 0. A null
            // operand makes the result null.
            ChecksOverShort = TotalChecks - SystemChecks;
        }

        /// <summary>
        /// Display-only members. They carry no DataMember attribute and raise no change
        /// notification.
        /// </summary>
        public bool TotalRow { get; set; }
        public string CashierDisplay { get; set; }
    }
}

/*
 * Holds one redaction record: where the source image is and where the redacted image is, when it
 * was sent and returned, the last check, status, error details and audit fields. Every model
 * property setter goes through OnPropertyChanged, which sets Dirty before raising PropertyChanged,
 * so listeners and save logic both see the edit. Copy round-trips the entity through RedactDTO,
 * and UpdateDBCopy keeps such a copy in DBSynch as a snapshot. The by-name helpers read and write
 * properties through reflection and turn every failure into an empty string or a silent no-op. The
 * XML methods serialize through the shared Serializer to a string or a file, and deserialize from
 * one.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    #region Entity

	/// <summary>
	/// Implements INotifyPropertyChanged for binding, and ICoreLib for the members shared with
	/// other entities (copying, snapshots, by-name access, XML).
	/// </summary>
	public class Redact : INotifyPropertyChanged, ICoreLib
	{
        private long _id;
        private string _sourceImagePath;
        private DateTime? _dateSent;
        private int? _redactionStatus;
        private string _redactedImagePath;
        private DateTime? _dateReturned;
        private DateTime? _lastImageCheck;
        private string _lastCheckInformation;
        private bool? _hasRedactions;
        private int? _errorCode;
        private string _errorInformation;
        private string _redactKey;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        /// <summary>
        /// Raised by every model setter and never cleared here; whoever saves the entity has to
        /// reset it.
        /// </summary>
        private bool _dirty;

        public override string ToString()
        {
            // The result is the fixed prefix plus the numeric key, for example "Redact 42"; an
            // unsaved entity shows "Redact 0".
            return "Redact " + this.Id;
        }
        public Redact CopyWithoutIDs()
        {
            // Only Id is reset. Because the Id setter goes through OnPropertyChanged, the copy
            // comes back with Dirty set.
            var tmp = this.Copy();
            tmp.Id = 0;

            return tmp;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The constructor assigns a fresh Guid, so two objects with the same Id can still be told
        /// apart in memory.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Redact DBSynch { get; set; }
        public void UpdateDBCopy()
        {
            // Replaces the snapshot with a new Copy. Later edits to this object do not reach
            // DBSynch until this is called again.
            DBSynch = Copy();
        }
        public string GetPropByName(string name)
        {
            try
            {
                // Looks up a public instance property on the runtime type. An unknown name gives
                // null, and an ambiguous name throws and is caught below.
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                // Indexers need arguments that this helper cannot supply, so they are treated as
                // absent.
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;
                // Uses the value's default ToString. For dates that follows the current culture,
                // unlike GetDatePropByName.
                return val.ToString();
            }
            catch
            {
                // Any reflection or getter exception collapses to an empty string, so callers
                // cannot tell a failure from a null value.
                return string.Empty;
            }
        }
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;
                // A boxed DateTime? that holds a value unboxes as DateTime. A property of another
                // type throws InvalidCastException and ends in the catch, giving an empty string.
                var date = (DateTime)val;
                // Uses a 24-hour clock with milliseconds, for example 03/05/2024 14:07:09.125.
                return date.ToString("MM/dd/yyyy HH:mm:ss.fff");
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
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return;
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return;
                // The value must already be of the property's type; SetValue does no conversion,
                // and a mismatch throws and is swallowed. A successful set on a model property
                // runs its setter, which marks the entity Dirty.
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }
		public Redact Copy()
		{
            // Copies through the DTO mapping pair, so the copy carries whatever fields that
            // mapping carries, and it is a separate object from this one.
            var dto = RedactDTO.GetDTOFromDomainEntity(this);
            return RedactDTO.GetDomainEntityFromDTO(dto);
		}
        public Redact()
        {
            this.InstanceID = Guid.NewGuid();
        }

		#region Model Properties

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
		public string SourceImagePath
		{
			get { return _sourceImagePath; }
			set
			{
				_sourceImagePath = value;
				OnPropertyChanged("SourceImagePath");
			}
		}

        [DataMember]
        public DateTime? DateSent
		{
			get { return _dateSent; }
			set
			{
				_dateSent = value;
				OnPropertyChanged("DateSent");
			}
		}

        [DataMember]
        public int? RedactionStatus
		{
			get { return _redactionStatus; }
			set
			{
				_redactionStatus = value;
				OnPropertyChanged("RedactionStatus");
			}
		}

		[DataMember]
		public string RedactedImagePath
		{
			get { return _redactedImagePath; }
			set
			{
				_redactedImagePath = value;
				OnPropertyChanged("RedactedImagePath");
			}
		}

        [DataMember]
        public DateTime? DateReturned
		{
			get { return _dateReturned; }
			set
			{
				_dateReturned = value;
				OnPropertyChanged("DateReturned");
			}
		}

        [DataMember]
        public DateTime? LastImageCheck
        {
            get { return _lastImageCheck; }
            set
            {
                _lastImageCheck = value;
                OnPropertyChanged("LastImageCheck");
            }
        }

        [DataMember]
        public string LastCheckInformation
        {
            get { return _lastCheckInformation; }
            set
            {
                _lastCheckInformation = value;
                OnPropertyChanged("LastCheckInformation");
            }
        }

        [DataMember]
        public bool? HasRedactions
        {
            get { return _hasRedactions; }
            set
            {
                _hasRedactions = value;
                OnPropertyChanged("HasRedactions");
            }
        }

        [DataMember]
        public int? ErrorCode
        {
            get { return _errorCode; }
            set
            {
                _errorCode = value;
                OnPropertyChanged("ErrorCode");
            }
        }

        [DataMember]
        public string ErrorInformation
        {
            get { return _errorInformation; }
            set
            {
                _errorInformation = value;
                OnPropertyChanged("ErrorInformation");
            }
        }

        [DataMember]
        public string RedactKey
        {
            get { return _redactKey; }
            set
            {
                _redactKey = value;
                OnPropertyChanged("RedactKey");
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
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        #endregion

        #region Non-Model Properties
        
        /// <summary>
        /// Setting Dirty directly raises no PropertyChanged event.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        #endregion

		// Notify method
		private void OnPropertyChanged(string propertyName)
		{
            // Dirty is set before the event fires, so a handler already sees the entity marked as
            // changed.
            this.Dirty = true;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
        public string ToXML()
        {
            // Passes the runtime type, so a derived type is serialized as itself.
            return Serializer.SerializeResponse(this, GetType());
        }
        /// <summary>
        /// Writes to a temp file first and then copies it onto the target path, overwriting any
        /// existing file.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();
            var tmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFile, xml);
            System.IO.File.Copy(tmpFile, file, true);
            System.IO.File.Delete(tmpFile);
        }

        public static Redact LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Redact>(xml);
        }

        public static Redact LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory, then deserializes it the same way as LoadXML.
            return Serializer.DeserializeResponse<Redact>(System.IO.File.ReadAllText(file));
        }
	}

	#endregion
}

/*
 * A document-type record whose persisted properties each raise PropertyChanged and set a dirty
 * flag when written, with reflection helpers that read and write properties by name as strings,
 * XML save and load through the shared Serializer, and a database-sync snapshot. Copy and
 * CopyWithoutIDs, and through them UpdateDBCopy, depend on DocumentTypeDTO converting the entity
 * out and back. The by-name helpers swallow every exception and answer with an empty string or
 * leave the object unchanged. The XML methods let file and serializer errors propagate.
 */
using System;
using System.Linq;
using System.Reflection;

using System.ComponentModel;
using System.Runtime.Serialization;

using TaxDeed.Domain.DTOs;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities{

    public class DocumentType : INotifyPropertyChanged, ICoreLib
    {

		public override string ToString()
		{
			return "DocumentType: Id=" + Id + " Code=" + Code + " Description=" + Description;
		}

		/// <summary>
		/// The Id is reset through the copy's own setter, so the copy comes back with Dirty set
		/// while this instance is left untouched.
		/// </summary>
		public DocumentType CopyWithoutIDs()
		{
			DocumentType copy = Copy();
			copy.Id = 0;
			return copy;
		}


		#region Save/Load Stuff


		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Looks up a public property of the runtime type by exact, case-sensitive name and returns
		/// its value's ToString(). An unknown name, an indexed property, a null value or any
		/// exception all yield an empty string, so an empty result does not prove the property
		/// exists.
		/// </summary>
		public string GetPropByName(string name)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return string.Empty;

				// Indexers need arguments that GetValue(this, null) cannot supply, so they are
				// turned away here instead of being left to throw.
				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return string.Empty;
				var val = prop.GetValue(this, null);
				if (val == null) return string.Empty;
				return val.ToString();
			}
			catch
			{ }

			return string.Empty;
		}

		/// <summary>
		/// Uses the same lookup as GetPropByName, but the value must unbox to DateTime. A non-null
		/// DateTime? unboxes and works, while a property of any other type fails the cast, and the
		/// caught exception returns an empty string.
		/// </summary>
		public string GetDatePropByName(string name)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return string.Empty;

				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return string.Empty;
				var val = prop.GetValue(this, null);
				if (val == null) return string.Empty;

				var dt = (DateTime)val;
				// A fixed month-first pattern with a 24-hour clock and three-digit milliseconds;
				// the '/' and ':' placeholders take the current culture's separators.
				return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{ }

			return string.Empty;
		}

		

		/// <summary>
		/// Writes through the property's own setter, so a successful call raises PropertyChanged
		/// and sets Dirty. An unknown name, a read-only property or a value of an unsuitable type
		/// ends with nothing changed and no error reported.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return;

				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return;

				prop.SetValue(this, value);
			}
			catch
			{ }

		}


		/// <summary>
		/// Builds a second instance by converting to DocumentTypeDTO and back, so which fields
		/// survive depends on that conversion rather than on this class.
		/// </summary>
		public DocumentType Copy()
		{
			var dto = TaxDeed.Domain.DTOs.DocumentTypeDTO.GetDTOFromDomainEntity(this);
			return TaxDeed.Domain.DTOs.DocumentTypeDTO.GetDomainEntityFromDTO(dto);
		}

				
		#endregion



				
		///Empty constructor
		public DocumentType()
		{
			// Gives each constructed instance its own identity, separate from Id, which stays 0
			// until a key is assigned.
			InstanceID = System.Guid.NewGuid();
		}
				
		
		private long _id;
		[DataMember]public long Id
		{
			get
			{
				return _id;
			}

			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}

		private string _code;
		[DataMember]public string Code
		{
			get
			{
				return _code;
			}

			set
			{
				_code = value;
				OnPropertyChanged("Code");
			}
		}

		private string _description;
		[DataMember]public string Description
		{
			get
			{
				return _description;
			}

			set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}

		private bool? _addWithNewCase;
		[DataMember]public bool? AddWithNewCase
		{
			get
			{
				return _addWithNewCase;
			}

			set
			{
				_addWithNewCase = value;
				OnPropertyChanged("AddWithNewCase");
			}
		}

		private int? _defaultPageCount;
		[DataMember]public int? DefaultPageCount
		{
			get
			{
				return _defaultPageCount;
			}

			set
			{
				_defaultPageCount = value;
				OnPropertyChanged("DefaultPageCount");
			}
		}

		private int? _sequence;
		[DataMember]public int? Sequence
		{
			get
			{
				return _sequence;
			}

			set
			{
				_sequence = value;
				OnPropertyChanged("Sequence");
			}
		}

		private string _programControl;
		[DataMember]public string ProgramControl
		{
			get
			{
				return _programControl;
			}

			set
			{
				_programControl = value;
				OnPropertyChanged("ProgramControl");
			}
		}

		private bool? _hideFromWeb;
		[DataMember]public bool? HideFromWeb
		{
			get
			{
				return _hideFromWeb;
			}

			set
			{
				_hideFromWeb = value;
				OnPropertyChanged("HideFromWeb");
			}
		}

		private bool? _active;
		[DataMember]public bool? Active
		{
			get
			{
				return _active;
			}

			set
			{
				_active = value;
				OnPropertyChanged("Active");
			}
		}

		private long _createByUserId;
		[DataMember]public long CreateByUserId
		{
			get
			{
				return _createByUserId;
			}

			set
			{
				_createByUserId = value;
				OnPropertyChanged("CreateByUserId");
			}
		}

		private DateTime _createDate;
		[DataMember]public DateTime CreateDate
		{
			get
			{
				return _createDate;
			}

			set
			{
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}

		private long? _modifyByUserId;
		[DataMember]public long? ModifyByUserId
		{
			get
			{
				return _modifyByUserId;
			}

			set
			{
				_modifyByUserId = value;
				OnPropertyChanged("ModifyByUserId");
			}
		}

		private DateTime? _modifyDate;
		[DataMember]public DateTime? ModifyDate
		{
			get
			{
				return _modifyDate;
			}

			set
			{
				_modifyDate = value;
				OnPropertyChanged("ModifyDate");
			}
		}

		private bool? _canERecord;
		[DataMember]public bool? CanERecord
		{
			get
			{
				return _canERecord;
			}

			set
			{
				_canERecord = value;
				OnPropertyChanged("CanERecord");
			}
		}

		private string _eRecordDirectNames;
		[DataMember]public string ERecordDirectNames
		{
			get
			{
				return _eRecordDirectNames;
			}

			set
			{
				_eRecordDirectNames = value;
				OnPropertyChanged("ERecordDirectNames");
			}
		}

		private string _eRecordReverseNames;
		[DataMember]public string ERecordReverseNames
		{
			get
			{
				return _eRecordReverseNames;
			}

			set
			{
				_eRecordReverseNames = value;
				OnPropertyChanged("ERecordReverseNames");
			}
		}

		private bool? _redaction;
		[DataMember]public bool? Redaction
		{
			get
			{
				return _redaction;
			}

			set
			{
				_redaction = value;
				OnPropertyChanged("Redaction");
			}
		}

		private string _erecordAgent;
		[DataMember]public string ErecordAgent
		{
			get
			{
				return _erecordAgent;
			}

			set
			{
				_erecordAgent = value;
				OnPropertyChanged("ErecordAgent");
			}
		}

		private string _erecordAgentPassword;
		[DataMember]public string ErecordAgentPassword
		{
			get
			{
				return _erecordAgentPassword;
			}

			set
			{
				_erecordAgentPassword = value;
				OnPropertyChanged("ErecordAgentPassword");
			}
		}

		private string _erecordPaymentType;
		[DataMember]public string ErecordPaymentType
		{
			get
			{
				return _erecordPaymentType;
			}

			set
			{
				_erecordPaymentType = value;
				OnPropertyChanged("ErecordPaymentType");
			}
		}

		private string _erecordConsideration;
		[DataMember]public string ErecordConsideration
		{
			get
			{
				return _erecordConsideration;
			}

			set
			{
				_erecordConsideration = value;
				OnPropertyChanged("ErecordConsideration");
			}
		}

		private bool? _stampImage;
		[DataMember]public bool? StampImage
		{
			get
			{
				return _stampImage;
			}

			set
			{
				_stampImage = value;
				OnPropertyChanged("StampImage");
			}
		}

		private bool _dirty;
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
		/// Every persisted setter funnels through here. Dirty is marked before listeners run, and
		/// this class only ever sets it to true, so clearing it is left to callers.
		/// </summary>
		private void OnPropertyChanged(string propertyName) //Needed for dataBinding...
		{
			Dirty = true;
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Passing GetType() serializes by the runtime type. Dirty, InstanceID, DontResetDBSynch
		/// and DBSynch carry no [DataMember] attribute, unlike the persisted fields.
		/// </summary>
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, GetType());
		}

		public void SaveToXML(string file)
		{
			// Serializing before any file is touched means a serializer failure leaves the target
			// as it was.
			var xml = ToXML();

			// GetTempFileName creates an empty file, which is then filled and moved to the target.
			// An existing target file is deleted first. After the move the temp path no longer
			// exists, and Delete on a missing file does nothing.
			var temp = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(temp, xml);
			// File.Move throws when the destination exists, which is why the target has to go
			// first.
			System.IO.File.Delete(file);
			System.IO.File.Move(temp, file);
			System.IO.File.Delete(temp);
		}

		public static DocumentType LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<DocumentType>(xml);
		}

		public static DocumentType LoadXMLFromFile(string file)
		{
			// A missing or unreadable file throws from ReadAllText; unlike the by-name helpers,
			// nothing here is caught.
			return Serializer.DeserializeResponse<DocumentType>(System.IO.File.ReadAllText(file));
		}

		#region DB Concurrency Helpers

		/// <summary>
		/// Stores a Copy of the current state in DBSynch as the reference for concurrency checks;
		/// the snapshot changes only when this is called again.
		/// </summary>
		public void UpdateDBCopy()
		{
			DBSynch = Copy();
		}

		public System.Guid InstanceID { get; set; }
				
		public bool DontResetDBSynch { get; set; }
		public DocumentType DBSynch { get; set; }
		#endregion
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
namespace TaxDeed.Domain.Entities
{
	// CaseCheckRequestFee	
	public class CaseCheckRequestFee : INotifyPropertyChanged, ICoreLib
	{
		private long _id;
		private long? _caseCheckRequestId;
		private long? _caseFeeId;
		private decimal? _amount;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		public event PropertyChangedEventHandler PropertyChanged;
		public Guid InstanceID { get; set; }
		public bool DontResetDBSynch { get; set; }
		public CaseCheckRequestFee DBSynch { get; set; }
		public void UpdateDBCopy()
		{
			// This is a snapshot taken by round-tripping through the DTO. It is a separate object,
			// so later edits to this fee do not reach it.
			DBSynch = Copy();
		}
		public string GetPropByName(string name)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return string.Empty; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				// Indexed properties cannot be read without arguments, so they are reported as
				// empty.
				if (indexParamets != null && indexParamets.Count() > 0) { return string.Empty; }
				object objValue = pi.GetValue(this, null);
				if (objValue == null) { return string.Empty; }
				return objValue.ToString();
			}
			catch { return string.Empty; }
		}
		public string GetDatePropByName(string name)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return string.Empty; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				if (indexParamets != null && indexParamets.Count() > 0) { return string.Empty; }
				object objValue = pi.GetValue(this, null);
				if (objValue == null) { return string.Empty; }
				// Example: 1 July 2023 at 08:00:00 becomes "07/01/2023 08:00:00.000". A null date,
				// or a property that is not a DateTime, gives an empty string.
				return ((DateTime)objValue).ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch { return string.Empty; }
		}
		public void SetPropByName(string name, object value)
		{
			try
			{
				PropertyInfo pi = this.GetType().GetProperty(name);
				if (pi == null) { return; }
				ParameterInfo[] indexParamets = pi.GetIndexParameters();
				if (indexParamets != null && indexParamets.Count() > 0) { return; }
				// A value of the wrong type, or an unknown name, is silently ignored and leaves
				// the fee unchanged.
				pi.SetValue(this, value);
			}
			catch { }
		}
		public CaseCheckRequestFee Copy()
		{
			var _dto = DTOs.CaseCheckRequestFeeDTO.GetDTOFromDomainEntity(this);
			return DTOs.CaseCheckRequestFeeDTO.GetDomainEntityFromDTO(_dto);
		}
		/// <summary>
		/// Only InstanceID is set here. Every other field keeps its default until it is assigned or
		/// loaded.
		/// </summary>
		public CaseCheckRequestFee()
		{
			this.InstanceID = Guid.NewGuid();
		}
		#region Primitive Properties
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
		public long? CaseCheckRequestId
		{
			get { return _caseCheckRequestId; }
			set
			{
				_caseCheckRequestId = value;
				OnPropertyChanged("CaseCheckRequestId");
			}
		}
		[DataMember]
		public long? CaseFeeId
		{
			get { return _caseFeeId; }
			set
			{
				_caseFeeId = value;
				OnPropertyChanged("CaseFeeId");
			}
		}
		[DataMember]
		public decimal? Amount
		{
			get { return _amount; }
			set
			{
				_amount = value;
				OnPropertyChanged("Amount");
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
		#region Navigation Properties
		public virtual CaseCheckRequest CaseCheckRequest { get; set; }
		#endregion
		#region Object State
		private bool _dirty;
		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}
		/// <summary>
		/// Any setter call marks the fee Dirty, even when it assigns the same value, and raises
		/// PropertyChanged with the property's name.
		/// </summary>
		private void OnPropertyChanged(String propertyName)
		{
			Dirty = true;
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
		#region XML Serializations
		/// <summary>
		/// Converts this entity object into an XML serialized string
		/// </summary>
		/// <returns>XML Serialized string of this object</returns>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// Saves this object to the given file in XML format
		/// </summary>
		/// <param name="file">The file to save this object to</param>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// The XML goes to a temp file and is then moved into place. An existing target file is
			// deleted first.
			string tempfile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempfile, xml);
			System.IO.File.Delete(file);
			System.IO.File.Move(tempfile, file);
			System.IO.File.Delete(tempfile);
		}
		/// <summary>
		/// Loads a previously serialized CaseCheckRequestFee object from an XML string.
		/// Returns a new CaseCheckRequestFee object deserialized from the XML string.
		/// </summary>
		/// <param name="xml">String of XML that was previously serialized from a CaseCheckRequestFee using the 
		/// Utilities.Serializer.Serializer static method of SerializeResponse</param>
		/// <returns>New CaseCheckRequestFee instance of object deserialized from the given XML string</returns>
		public static CaseCheckRequestFee LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CaseCheckRequestFee>(xml);
		}
		/// <summary>
		/// Loads a previously serialized CaseCheckRequestFee object from an XML string stored in the given file.
		/// Returns a new CaseCheckRequestFee object deserialized from the XML string.
		/// </summary>
		/// <param name="file">Filename and path of the file containing the serialized XML string to convert
		/// to an object reference</param>
		/// <returns>New CaseCheckRequestFee instance of object deserialized from the given XML string</returns>
		public static CaseCheckRequestFee LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CaseCheckRequestFee>(System.IO.File.ReadAllText(file));
		}
		#endregion
	}
}

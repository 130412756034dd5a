/*
 * Holds a database version record that tracks its own changes. Each property setter stores the
 * value, sets Dirty and raises PropertyChanged. Callers can read or write properties by name
 * through reflection, take a detached snapshot into DBSynch, or convert to and from XML through
 * the shared Serializer.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.Entities
{
	public class VersionInfo : INotifyPropertyChanged, ICoreLib
	{
		private Int64 _id;
		private string _dBVersion;
		private Int64 _createByUserId;
		private DateTime _createDate;
		private Int64? _modifyByUserId;
		private DateTime? _modifyDate;
		private string _windowsVersion;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// A new value is assigned on each construction. It carries no DataMember attribute, unlike
		/// the persisted fields.
		/// </summary>
		public Guid InstanceID { get; set; }
		public bool DontResetDBSynch { get; set; }

		public VersionInfo DBSynch { get; set; }

		/// <summary>
		/// Stores a snapshot of the current values in DBSynch.
		/// </summary>
		public void UpdateDBCopy()
		{
			this.DBSynch = this.Copy();
		}

		/// <summary>
		/// Returns the property's ToString text. A missing name, an indexed property, a null value
		/// or any exception all give an empty string.
		/// </summary>
		public string GetPropByName(string name)
		{
			try
			{
				var pi = this.GetType().GetProperty(name);
				if (pi == null) return string.Empty;
				var pii = pi.GetIndexParameters();
				if (pii != null && pii.Count() > 0) return string.Empty; // Don't try passing the indexes

				var obj = pi.GetValue(this, null);
				if (obj == null) return string.Empty;
				return obj.ToString();
			}
			catch { return string.Empty; }
		}

		/// <summary>
		/// The cast works for DateTime and for a DateTime? with a value. A property of any other
		/// type throws, and the catch turns that into an empty string.
		/// </summary>
		public string GetDatePropByName(string name)
		{
			try
			{
				var pi = this.GetType().GetProperty(name);
				if (pi == null) return string.Empty;
				var pii = pi.GetIndexParameters();
				if (pii != null && pii.Count() > 0) return string.Empty; // Don't try passing the indexes

				var obj = pi.GetValue(this, null);
				if (obj == null) return string.Empty;
				var dt = (DateTime)obj;
				// Output is two-digit month and day, a four-digit year, then 24-hour time with
				// milliseconds.
				return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");

			}
			catch { return string.Empty; }
		}

		/// <summary>
		/// Fails silently on an unknown name, an indexed property or a value of the wrong type.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
			try
			{
				var pi = this.GetType().GetProperty(name);
				if (pi == null) return;
				var pii = pi.GetIndexParameters();
				if (pii != null && pii.Count() > 0) return; // Don't try passing the indexes

				// This runs the normal setter, so a successful set also marks the record Dirty and
				// raises PropertyChanged.
				pi.SetValue(this, value);
			}
			catch { }
		}

		/// <summary>
		/// The copy is made by converting to a DTO and back, so the result is a separate
		/// VersionInfo instance.
		/// </summary>
		public VersionInfo Copy()
		{
			var dto = VersionInfoDTO.GetDTOFromDomainEntity(this);
			return VersionInfoDTO.GetDomainEntityFromDTO(dto);
		}

		public VersionInfo() 
		{
			this.InstanceID =System.Guid.NewGuid();
		}

		[DataMember]
		public Int64 Id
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

		[DataMember]
		public string DBVersion
		{
			get
			{
				return _dBVersion;
			}
			set
			{
				_dBVersion = value;
				OnPropertyChanged("DBVersion");
			}
		}

		[DataMember]
		public Int64 CreateByUserId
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

		[DataMember]
		public DateTime CreateDate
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

		[DataMember]
		public Int64? ModifyByUserId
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

		[DataMember]
		public DateTime? ModifyDate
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

		[DataMember]
		public string WindowsVersion
		{
			get
			{
				return _windowsVersion;
			}
			set
			{
				_windowsVersion = value;
				OnPropertyChanged("WindowsVersion");
			}
		}

		private bool _dirty;
		/// <summary>
		/// Set by any property setter, even when the new value equals the old one. Assigning Dirty
		/// directly raises no event.
		/// </summary>
		public bool Dirty
		{
			get { return _dirty; }
			set { _dirty = value; }
		}

		private void OnPropertyChanged(string propertyName)
		{
			// Dirty is set before listeners run, so a handler already sees the record as changed.
			this.Dirty = true;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}	

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
	
		/// <summary>
		/// Writes to a temp file and then moves it into place. Replaces the target if it
		/// already exists.
		/// </summary>
		public void SaveToXML(string file)
		{
			// The XML goes to a temp file first and then replaces the target. File.Delete does not
			// throw when the target is absent.
			var xml = this.ToXML();
			var tfile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tfile, xml);
			System.IO.File.Delete(file);
			System.IO.File.Move(tfile, file);
			System.IO.File.Delete(tfile);
		}

		public static VersionInfo LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<VersionInfo>(xml);
		}

		public static VersionInfo LoadXMLFromFile(string file)
		{
			var xml = System.IO.File.ReadAllText(file);
			return Serializer.DeserializeResponse<VersionInfo>(xml);

		}
	}
}

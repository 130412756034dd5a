/*
 * Holds one sheriff office's contact details, default cost, active flag, audit fields and ledger
 * and cross-reference numbers as a change-tracking entity. Each mapped property setter stores its
 * value, then goes through OnPropertyChanged, which sets Dirty and raises PropertyChanged. Copies
 * are made by a round trip through SheriffDTO, and UpdateDBCopy keeps such a copy in DBSynch.
 * String-keyed reflection helpers read and write properties by name and hide every failure. The
 * whole entity can be written to XML, as a string or a file, and loaded back.
 */
using System;
using System.Linq;
using System.Reflection;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
	public class Sheriff : INotifyPropertyChanged, ICoreLib
	{
        public override string ToString()
        {
						// Produces text such as "Sheriff: Id=5 SheriffName=..."; a null
						// SheriffName simply adds nothing after the equals sign.
						return "Sheriff: Id=" + this.Id + " SheriffName=" + this.SheriffName ;
        }
        public Sheriff CopyWithoutIDs()
        {
            // Makes a full copy and then clears only Id, so the copy can be stored as a new
            // record. CreateByUserId, GLNumberId and the other foreign ids are kept.
            var newSheriff = this.Copy();
            newSheriff.Id = 0;
        
            return newSheriff;
        }
        #region Properties
		/// <summary>
		/// Backing fields for the mapped properties below; each is written only through its
		/// property setter.
		/// </summary>
		private Int64 _id;
		private string _code;
		private string _sheriffName;
		private string _address1;
		private string _address2;
		private string _city;
		private string _state;
		private string _zip;
		private string _attentionTo;
		private string _county;
		private string _phone;
		private string _fax;
		private string _email;
		private decimal? _defaultCost;
		private bool? _active;
		private Int64 _createByUserId;
		private DateTime _createDate;
		private Int64? _modifyByUserId;
		private DateTime? _modifyDate;
		private Int64? _glNumberId;
		private string _crossRefNum;

        #region not mapped

        /// <summary>
        /// Trims and uppercases the name, then removes the fixed sheriff-department suffix. For
        /// example, "Polk County Sheriff Department" becomes "POLK COUNTY SHERIFF DEPARTMENT" and
        /// then "POLK". It has no DataMember attribute and no change notification.
        /// </summary>
        public string ShortName { get { return SheriffName.NullSafeTrimToUpper().Replace(" COUNTY SHERIFF DEPARTMENT", ""); } }

        #endregion

		[DataMember]
		public Int64 Id
		{ 
			get  
			{ 
				return this._id; 
			} 
			set
			{
				this._id = value;
				// The notification runs even when the new value equals the old one, so assigning
				// an unchanged value still marks the entity Dirty. The same holds for every setter
				// below.
				OnPropertyChanged("Id");
			}
		}
	
		[DataMember]
		public string Code
		{ 
			get  
			{ 
				return this._code; 
			} 
			set
			{
				this._code = value;
				OnPropertyChanged("Code");
			}
		}
	
		[DataMember]
		public string SheriffName
		{ 
			get  
			{ 
				return this._sheriffName; 
			} 
			set
			{
				this._sheriffName = value;
				OnPropertyChanged("SheriffName");
			}
		}
	
		[DataMember]
		public string Address1
		{ 
			get  
			{ 
				return this._address1; 
			} 
			set
			{
				this._address1 = value;
				OnPropertyChanged("Address1");
			}
		}
	
		[DataMember]
		public string Address2
		{ 
			get  
			{ 
				return this._address2; 
			} 
			set
			{
				this._address2 = value;
				OnPropertyChanged("Address2");
			}
		}
	
		[DataMember]
		public string City
		{ 
			get  
			{ 
				return this._city; 
			} 
			set
			{
				this._city = value;
				OnPropertyChanged("City");
			}
		}
	
		[DataMember]
		public string State
		{ 
			get  
			{ 
				return this._state; 
			} 
			set
			{
				this._state = value;
				OnPropertyChanged("State");
			}
		}
	
		[DataMember]
		public string Zip
		{ 
			get  
			{ 
				return this._zip; 
			} 
			set
			{
				this._zip = value;
				OnPropertyChanged("Zip");
			}
		}
	
		[DataMember]
		public string AttentionTo
		{ 
			get  
			{ 
				return this._attentionTo; 
			} 
			set
			{
				this._attentionTo = value;
				OnPropertyChanged("AttentionTo");
			}
		}
	
		[DataMember]
		public string County
		{ 
			get  
			{ 
				return this._county; 
			} 
			set
			{
				this._county = value;
				OnPropertyChanged("County");
			}
		}
	
		[DataMember]
		public string Phone
		{ 
			get  
			{ 
				return this._phone; 
			} 
			set
			{
				this._phone = value;
				OnPropertyChanged("Phone");
			}
		}
	
		[DataMember]
		public string Fax
		{ 
			get  
			{ 
				return this._fax; 
			} 
			set
			{
				this._fax = value;
				OnPropertyChanged("Fax");
			}
		}
	
		[DataMember]
		public string Email
		{ 
			get  
			{ 
				return this._email; 
			} 
			set
			{
				this._email = value;
				OnPropertyChanged("Email");
			}
		}
	
		[DataMember]
		public decimal? DefaultCost
		{ 
			get  
			{ 
				return this._defaultCost; 
			} 
			set
			{
				this._defaultCost = value;
				OnPropertyChanged("DefaultCost");
			}
		}
	
		[DataMember]
		public bool? Active
		{ 
			get  
			{ 
				return this._active; 
			} 
			set
			{
				this._active = value;
				OnPropertyChanged("Active");
			}
		}
	
		[DataMember]
		public Int64 CreateByUserId
		{ 
			get  
			{ 
				return this._createByUserId; 
			} 
			set
			{
				this._createByUserId = value;
				OnPropertyChanged("CreateByUserId");
			}
		}
	
		[DataMember]
		public DateTime CreateDate
		{ 
			get  
			{ 
				return this._createDate; 
			} 
			set
			{
				this._createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
	
		[DataMember]
		public Int64? ModifyByUserId
		{ 
			get  
			{ 
				return this._modifyByUserId; 
			} 
			set
			{
				this._modifyByUserId = value;
				OnPropertyChanged("ModifyByUserId");
			}
		}
	
		[DataMember]
		public DateTime? ModifyDate
		{ 
			get  
			{ 
				return this._modifyDate; 
			} 
			set
			{
				this._modifyDate = value;
				OnPropertyChanged("ModifyDate");
			}
		}
	
		[DataMember]
		public Int64? GLNumberId
		{ 
			get  
			{ 
				return this._glNumberId; 
			} 
			set
			{
				this._glNumberId = value;
				OnPropertyChanged("GLNumberId");
			}
		}
	
		[DataMember]
		public string CrossRefNum
		{ 
			get  
			{ 
				return this._crossRefNum; 
			} 
			set
			{
				this._crossRefNum = value;
				OnPropertyChanged("CrossRefNum");
			}
		}
		/// <summary>
		/// Set to true by every mapped setter through OnPropertyChanged. Inside this class it goes
		/// back to false only when something assigns false to it, and that assignment raises no
		/// event.
		/// </summary>
		private bool _dirty = false;
		public bool Dirty { 
			get
			{
				return _dirty;
			}
			
			set
			{
				_dirty = value;
			}
		}
		#endregion
		#region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// Dirty is set before handlers run, so any PropertyChanged subscriber already sees the
			// entity as changed.
			this.Dirty = true;
			if(null != this.PropertyChanged)
				this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion

        /// <summary>
        /// Given a new Guid in the constructor, so two in-memory objects with the same Id can still
        /// be told apart.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch  { get; set; }
        public Sheriff DBSynch { get; set; }

		public void UpdateDBCopy()
        {
			// Replaces DBSynch with the result of Copy, so later edits made through this object's
			// setters do not touch the stored snapshot object.
			DBSynch = this.Copy();
        }

        public string GetPropByName(string name)
        {
            // Returns the property's ToString text. It returns an empty string when no public
            // property has that exact, case-sensitive name, when the property is an indexer, when
            // the value is null, or when anything throws. A decimal DefaultCost of 12.5 comes back
            // as "12.5", with the current culture's decimal separator.
            try
            {
                var propInfo = this.GetType().GetProperty(name);
                if (propInfo == null)
                    return string.Empty;

                var indexParameters = propInfo.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return string.Empty;
                }

                object value = propInfo.GetValue(this, null);

				if (value == null)
					return string.Empty;

				return value.ToString();
            }
            catch { }

            return string.Empty;
        }

        public string GetDatePropByName(string name)
        {
            try
            {
                var propInfo = this.GetType().GetProperty(name);
                if (propInfo == null)
                    return string.Empty;

                var indexParameters = propInfo.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return string.Empty;
                }

                object value = propInfo.GetValue(this, null);

				if (value == null)
					return string.Empty;

				// A DateTime? value boxes as a plain DateTime, so ModifyDate casts fine. A
				// non-date property throws here and the catch below turns that into an empty
				// string.
				DateTime dateValue = (DateTime)value;
                // Two-digit month and day, four-digit year, and 24-hour time with milliseconds.
                return dateValue.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch { }

            return string.Empty;
        }

        public void SetPropByName(string name, object value)
        {
            try
            {
                var propInfo = this.GetType().GetProperty(name);
                if (propInfo == null)
                    return;

                var indexParameters = propInfo.GetIndexParameters();
                if (indexParameters != null && indexParameters.Count() > 0)
                {
                    return;
                }

                // SetValue does not convert types, so the value must already match the property
                // type. A mismatch throws and is silently swallowed. A successful set runs the
                // normal setter, which marks Dirty and raises PropertyChanged.
                propInfo.SetValue(this, value);
            }
            catch { }
        }

        /// <summary>
        /// Creates a copy (DeepClone) of an entity
        /// </summary>        
        public Sheriff Copy()
        {
            // Deep copy done as a round trip through SheriffDTO. Which members reach the copy
            // depends on that DTO's mapping.
            var newDTO = SheriffDTO.GetDTOFromDomainEntity(this);
            return SheriffDTO.GetDomainEntityFromDTO(newDTO);
        }
        public Sheriff()
        {
                // Each new instance, including any created during a copy or deserialization, gets
                // its own InstanceID.
                InstanceID = Guid.NewGuid();

			
        }

        public string ToXML()
        {
            // Serializes using the runtime type, so a subclass instance is written as that
            // subclass.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes the XML to a temp file first and then copies it into place, overwriting any
        /// existing file at the target path. The temp file is deleted afterwards.
        /// </summary>
        public void SaveToXML(string file)
        {
            // The XML is built before any file is touched, so a serialization exception leaves the
            // target file unchanged.
            string xml = this.ToXML();

            string tempname = Path.GetTempFileName();
            File.WriteAllText(tempname, xml);
            // The third argument, true, allows an existing target file to be overwritten.
            File.Copy(tempname, file, true);
            File.Delete(tempname);
        }
        public static Sheriff LoadXML(string xml)
        {
            // Reverse of ToXML: the XML string is deserialized and then cast to Sheriff.
            return (Sheriff)Serializer.DeserializeResponse<Sheriff>(xml);
        }

        public static Sheriff LoadXMLFromFile(string file)
        {
            // Reads the whole file as text before deserializing it.
            return (Sheriff)Serializer.DeserializeResponse<Sheriff>(File.ReadAllText(file));
        }


	}
}

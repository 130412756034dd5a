/*
 * Declares the stored fields of a note type and tracks whether any of them has been assigned. Each
 * of the ten data property setters stores its value and calls OnPropertyChanged, which sets Dirty
 * to true and raises PropertyChanged. Dirty is not cleared here, so callers reset it through its
 * setter. The XML helpers pass the whole object through Serializer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace TaxDeed.Domain.Entities
{
    public partial class NoteType
    {
		
		[DataMember()]
		public long Id
		{
			get { return _id;}
			set 
			{ 
				_id = value;
				// The event is raised even when the new value equals the old one, so assigning the
				// same Id again still marks the object Dirty.
				OnPropertyChanged("Id");
			}
		}
		
		[DataMember()]
		public string Code
		{
			get { return _code;}
			set 
			{ 
				_code = value;
				OnPropertyChanged("Code");
			}
		}
		
		[DataMember()]
		public string Description
		{
			get { return _description;}
			set 
			{ 
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		
		[DataMember()]
		public long CreateByUserId
		{
			get { return _createByUserId;}
			set 
			{ 
				_createByUserId = value;
				OnPropertyChanged("CreateByUserId");
			}
		}
		
		[DataMember()]
		public System.DateTime CreateDate
		{
			get { return _createDate;}
			set 
			{ 
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
		
		[DataMember()]
		public System.Nullable<long> ModifyByUserId
		{
			get { return _modifyByUserId;}
			set 
			{ 
				_modifyByUserId = value;
				OnPropertyChanged("ModifyByUserId");
			}
		}
		
		[DataMember()]
		public System.Nullable<System.DateTime> ModifyDate
		{
			get { return _modifyDate;}
			set 
			{ 
				_modifyDate = value;
				OnPropertyChanged("ModifyDate");
			}
		}
		
		[DataMember()]
		public System.Nullable<int> Sequence
		{
			get { return _sequence;}
			set 
			{ 
				_sequence = value;
				OnPropertyChanged("Sequence");
			}
		}
		
		[DataMember()]
		public System.Nullable<bool> AddWithNewCase
		{
			get { return _addWithNewCase;}
			set 
			{ 
				_addWithNewCase = value;
				OnPropertyChanged("AddWithNewCase");
			}
		}
		
		[DataMember()]
		public System.Nullable<bool> AlertOnOpenCase
		{
			get { return _alertOnOpenCase;}
			set 
			{ 
				_alertOnOpenCase = value;
				OnPropertyChanged("AlertOnOpenCase");
			}
		}
		
		// defining private fields
        private long _id;
        private string _code;
        private string _description;
        private long _createByUserId;
        private System.DateTime _createDate;
        private System.Nullable<long> _modifyByUserId;
        private System.Nullable<System.DateTime> _modifyDate;
        private System.Nullable<int> _sequence;
        private System.Nullable<bool> _addWithNewCase;
        private System.Nullable<bool> _alertOnOpenCase;
        /// <summary>
        /// Dirty starts false and changes only through OnPropertyChanged or an explicit set.
        /// </summary>
        private bool _dirty = false;
		
		public bool Dirty
		{
			get { return _dirty;}
			set {
			  _dirty = value;
			}
		}
		
		/// <summary>
		/// Dirty is set before the event fires, so any PropertyChanged handler already sees it as
		/// true. With no subscribers, only the flag changes.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			this.Dirty = true;
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		 
		#region XML
		
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The temp file is copied over the target, replacing any existing file, and then deleted.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serialization finishes before any file is touched, so a failure there leaves the
            // target as it was. The target changes only in the File.Copy step.
            var temp = ToXML();
            var tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, temp);
            File.Copy(tempFile, file, true);
            File.Delete(tempFile);
        }

        /// <summary>
        /// LoadXMLFromFile does the same as LoadXML after reading the whole file as text.
        /// </summary>
        public static NoteType LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<NoteType>(xml);
        }
         
        public static NoteType LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<NoteType>(File.ReadAllText(file));
        }
		
		#endregion
    }
}

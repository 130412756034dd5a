/*
 * Note is a data entity whose settable data properties store a backing field and then call
 * OnPropertyChanged, which sets Dirty and raises PropertyChanged. Reflection helpers read and
 * write properties by name as strings and turn every failure into an empty result or no change.
 * Copy round-trips the note through NoteDTO, and UpdateDBCopy keeps that copy in DBSynch as a
 * snapshot of the current state. The XML members hand the object to the shared Serializer and read
 * it back.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Data.SqlClient;
using System.Data;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;
using TaxDeed.Domain.DTOs;
namespace TaxDeed.Domain.Entities 
{
    [Serializable]
    public class Note : INotifyPropertyChanged, ICoreLib
    {
        public event PropertyChangedEventHandler PropertyChanged;
        #region ICoreLib Members
        /// <summary>
        /// A fresh Guid is assigned in the constructor, so two notes with identical data still have
        /// different InstanceID values.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Note DBSynch { get; set; }
        /// <summary>
        /// The snapshot reflects the state at call time. DontResetDBSynch is not consulted here, so
        /// each call replaces DBSynch unconditionally.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Finds a public property by its exact name and returns its ToString text. An unknown
        /// name, an indexer, a null value or any exception all yield an empty string. For example,
        /// Sequence holding 3 returns "3", and DisplayOnWeb holding null returns "".
        /// </summary>
        public String GetPropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                ParameterInfo[] indexParams = prop.GetIndexParameters();
                // An indexer reports one or more index parameters, and GetValue with null
                // arguments could not read it, so it is treated like an unknown name.
                if (indexParams != null)
                {
                    if (indexParams.Count() > 0)
                        return string.Empty;
                }

                object value = prop.GetValue(this, null);
                if (value == null) return string.Empty;
                else return value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses the same lookup as GetPropByName, but casts the value to DateTime. A nullable date
        /// with a value boxes as a plain DateTime, so the cast works. A non-date property makes the
        /// cast throw, and the catch turns that into an empty string.
        /// </summary>
        public String GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return string.Empty;
                ParameterInfo[] indexParams = prop.GetIndexParameters();
                if (indexParams != null)
                {
                    if (indexParams.Count() > 0)
                        return string.Empty;
                }

                object value = prop.GetValue(this, null);
                if (value == null) return string.Empty;
                else
                {
                    DateTime date = (DateTime)value;
                    //Holds the date & milliseconds
                    return date.ToString("MM/dd/yyyy HH:mm:ss.fff");
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// The value must already be assignable to the property's type, because SetValue does no
        /// conversion. A mismatch throws, and the exception is swallowed, leaving the note
        /// unchanged and Dirty untouched. A successful set runs the property's setter, so notifying
        /// properties also mark the note dirty and raise PropertyChanged.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null) return;
                ParameterInfo[] indexParams = prop.GetIndexParameters();
                if (indexParams != null)
                {
                    if (indexParams.Count() > 0)
                        return;
                }
                prop.SetValue(this, value);
            }
            catch { }
        }
        /// <summary>
        /// Produces the new Note from a NoteDTO, so it carries only the values that NoteDTO maps in
        /// each direction.
        /// </summary>
        public Note Copy()
        {
            NoteDTO dto = NoteDTO.GetDTOFromDomainEntity(this);
            return NoteDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion
        public Note()
        {            
            this.InstanceID = Guid.NewGuid();           
        }

        /// <summary>
        /// Each data property setter notifies even when the new value equals the old one. Any
        /// assignment therefore marks the note dirty.
        /// </summary>
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [DataMember]
        public Nullable<long> CaseId
        {
            get { return _caseId; }
            set { _caseId = value; OnPropertyChanged("CaseId"); }
        }

        [DataMember]
        public Nullable<System.DateTime> NoteDate
        {
            get { return _noteDate; }
            set { _noteDate = value; OnPropertyChanged("NoteDate"); }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); }
        }

        [DataMember]
        public System.DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }

        [DataMember]
        public Nullable<long> ModifyByUserId
        {
            get { return _modifyByUserId; }
            set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
        }

        [DataMember]
        public Nullable<System.DateTime> ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value; OnPropertyChanged("ModifyDate"); }
        }

        [DataMember]
        public Nullable<bool> DisplayOnWeb
        {
            get { return _displayOnWeb; }
            set { _displayOnWeb = value; OnPropertyChanged("DisplayOnWeb"); }
        }

        [DataMember]
        public Nullable<int> Sequence
        {
            get { return _sequence; }
            set { _sequence = value; OnPropertyChanged("Sequence"); }
        }

        [DataMember]
        public Nullable<long> NoteTypeId
        {
            get { return _noteTypeId; }
            set { _noteTypeId = value; OnPropertyChanged("NoteTypeId"); }
        }

        [DataMember]
        public Nullable<long> PartyId
        {
            get { return _partyId; }
            set { _partyId = value; OnPropertyChanged("PartyId"); }
        }

        [DataMember]
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; OnPropertyChanged("Memo"); }
        }

        /// <summary>
        /// Case is not a DataMember, and setting it does not call OnPropertyChanged, so assigning
        /// it leaves Dirty as it was.
        /// </summary>
        public virtual Case Case { get; set; }

        /// <summary>
        /// Every notifying setter sets Dirty to true, and nothing in this class sets it back to
        /// false. Callers must clear it after saving.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        private long _id;
        private Nullable<long> _caseId;
        private Nullable<System.DateTime> _noteDate;
        private string _description;
        private long _createByUserId;
        private System.DateTime _createDate;
        private Nullable<long> _modifyByUserId;
        private Nullable<System.DateTime> _modifyDate;
        private Nullable<bool> _displayOnWeb;
        private Nullable<int> _sequence;
        private Nullable<long> _noteTypeId;
        private Nullable<long> _partyId;
        private String _memo;
        private bool _dirty;

        /// <summary>
        /// Dirty is set before the event is raised, so handlers already see the note as dirty. The
        /// null check lets the setters run when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region ToXML / Save XML / Load XML
        public String ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Writing to a temp file first means the target file is only touched after serialization
        /// and the temp write have both succeeded.
        /// </summary>
        public void SaveToXML(string file)
        {
            var ret_xml = ToXML();
            var tempfile = Path.GetTempFileName();
            File.WriteAllText(tempfile, ret_xml);

            // The copy overwrites any existing target. The temp file is then removed.
            File.Copy(tempfile, file, true);
            File.Delete(tempfile);
        }
        /// <summary>
        /// This and LoadXMLFromFile are the inverse of ToXML and create a Note from its XML text.
        /// </summary>
        public static Note LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Note>(xml);
        }
        public static Note LoadXMLFromFile(string file)
        {
            var xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<Note>(xml);
        }
        #endregion
    }    
}

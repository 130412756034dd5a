using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Tracks one recording package sent to the clerk and what came back. Every public setter marks
    /// the record Dirty and raises PropertyChanged, even when the value is unchanged.
    /// </summary>
    public class ERecord : INotifyPropertyChanged, ICoreLib
    {
        private long _id;
        private string _packageReturnedS;
        private string _packageSubmittedS;
        private DateTime? _submitDate;
        private DateTime? _returnDate;
        private string _status;
        private string _errors;
        private long? _crossRefID;
        private int? _numberOfPages;
        private DateTime? _recordDate;
        private string _clerkNumber;
        private string _bookType;
        private string _bookNumber;
        private string _pageNumber;
        private string _receiptNumber;
        private decimal? _recordingFees;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private long? _caseId;
        private string _directNames;
        private string _reverseNames;
        private long? _documentId;
        private string _crossRefNum;
        private long? _transactionId;
        private string _docType;
        private long? _documentTypeID;
        private bool _dirty;

        /// <summary>
        /// This helps in debugging to see a better string in the debugger.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // CaseId prints as 0 when it is null, so an unlinked record looks the same as case 0
            // here.
            return "ERecord Id=" + Id + " CaseID=" + CaseId.GetValueOrDefault();
        }





        /// <summary>
        /// EndPoint, Agent, Password, PaymentType and ConsiderationType have no change notification
        /// and carry no DataMember attribute, so setting them leaves Dirty untouched.
        /// </summary>
        string endpoint;
        public string EndPoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }
        string agent;
        public string Agent
        {
            get { return agent; }
            set { agent = value; }
        }
        string password;
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        string paymenttype;
        public string PaymentType
        {
            get { return paymenttype; }
            set { paymenttype = value; }
        }
        string considertype;
        public string ConsiderationType
        {
            get { return considertype; }
            set { considertype = value; }
        }
        /// <summary>
        /// A new record starts as PENDING; the plain constructor leaves Status null.
        /// </summary>
        public static ERecord CreateNew()
        {
            ERecord entity = new ERecord();
            entity.Status = "PENDING";
            return entity;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /* Global properties */
        public Guid InstanceID { get; set; }
        /// <summary>
        /// Whether DBSynch is kept or reset depends on callers; this class only reads and writes
        /// the flag.
        /// </summary>
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot of the last saved state, refreshed by UpdateDBCopy; it is a separate object
        /// from this instance.
        /// </summary>
        public ERecord DBSynch { get; set; }
        /// <summary>
        /// Replaces the snapshot with a fresh copy of the current state, taken through the DTO
        /// round trip in Copy.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = this.Copy();
        }

        /// <summary>
        /// Reads any public non-indexed property by name as text. A missing name, an indexer, a
        /// null value or any exception all give an empty string, so the caller cannot tell these
        /// cases apart.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return string.Empty;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return string.Empty;

                object result = info.GetValue(this, null);
                if (result == null)
                {
                    return string.Empty;
                }
                return result.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup as GetPropByName, but the value is cast to DateTime. A non-date property
        /// throws on the cast and is caught, so it gives an empty string too. Example: a date of 3
        /// Jan 2020 at 14:05 gives "01/03/2020 14:05:00.000".
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return string.Empty;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return string.Empty;

                object result = info.GetValue(this, null);
                if (result == null)
                {
                    return string.Empty;
                }
                // A DateTime? holding a value boxes to DateTime, so nullable dates pass this cast;
                // a null one was already returned as empty above.
                DateTime dt = (DateTime)result;
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes a property by reflection. A missing name, an indexer, a type mismatch or a setter
        /// exception are all swallowed, and the caller gets no signal. A successful write goes
        /// through the setter, so it marks the record Dirty.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo info = this.GetType().GetProperty(name);
                if (info == null)
                {
                    return;
                }

                ParameterInfo[] pars = info.GetIndexParameters();
                if (pars != null && pars.Count() > 0)
                    return;

                info.SetValue(this, value);
            }
            catch
            {
            }
        }


        /// <summary>
        ///  A copy of this object, MUST be a deep copy that does Not contain any link to this entity in memory.
        ///  Self references must refer to the copy, not this. Deep copy MUST Not use reference counting. 
        /// </summary>
        /// <returns>A copy of this object, which is a separate object in memory.</returns>
        public ERecord Copy()
        {
            //Deep copy this entity by using XML serialization.
            ERecordDTO dto = ERecordDTO.GetDTOFromDomainEntity(this);
            // The copy gets a new InstanceID from the constructor, and building it runs the
            // setters, so it may come back with Dirty already set.
            return ERecordDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        ///  Constructor to load instanceid
        /// </summary>
        /// <returns>No return</returns>
        public ERecord()
        {
            // Every instance, copies included, gets its own InstanceID; it is not a DataMember.
            this.InstanceID = System.Guid.NewGuid();
        }

        #endregion

        #region EntityState Properties

        /* Entity State Properties */

        [DataMember]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Original Package Response String used to determine status of package through web service.
        /// </summary>

        [DataMember]
        public string PackageReturnedS
        {
            get { return _packageReturnedS; }
            set
            {
                _packageReturnedS = value;
                this.OnPropertyChanged("PackageReturnedS");
            }
        }


        /// <summary>
        /// Orginal Package Submitted String used to determine status of package through web service.
        /// </summary>

        [DataMember]
        public string PackageSubmittedS
        {
            get { return _packageSubmittedS; }
            set
            {
                _packageSubmittedS = value;
                this.OnPropertyChanged("PackageSubmittedS");
            }
        }


        /// <summary>
        /// date and time that the package is recorded in the publicrecords.aspx
        /// </summary>

        [DataMember]
        public DateTime? SubmitDate
        {
            get { return _submitDate; }
            set
            {
                _submitDate = value;
                this.OnPropertyChanged("SubmitDate");
            }
        }


        /// <summary>
        /// Date and time that the clerk sent the ack.
        /// </summary>

        [DataMember]
        public DateTime? ReturnDate
        {
            get { return _returnDate; }
            set
            {
                _returnDate = value;
                this.OnPropertyChanged("ReturnDate");
            }
        }


        /// <summary>
        /// matches the status fields in the tables package.
        /// </summary>

        [DataMember]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.OnPropertyChanged("Status");
            }
        }


        /// <summary>
        /// errors  text should be long enough to record errors sent by the clerk.
        /// </summary>

        [DataMember]
        public string Errors
        {
            get { return _errors; }
            set
            {
                _errors = value;
                this.OnPropertyChanged("Errors");
            }
        }


        /// <summary>
        /// Clerks Cross Reference.
        /// </summary>

        [DataMember]
        public long? CrossRefID
        {
            get { return _crossRefID; }
            set
            {
                _crossRefID = value;
                this.OnPropertyChanged("CrossRefID");
            }
        }


        /// <summary>
        /// The Number of Pages.
        /// </summary>

        [DataMember]
        public int? NumberOfPages
        {
            get { return _numberOfPages; }
            set
            {
                _numberOfPages = value;
                this.OnPropertyChanged("NumberOfPages");
            }
        }


        [DataMember]
        public DateTime? RecordDate
        {
            get { return _recordDate; }
            set
            {
                _recordDate = value;
                this.OnPropertyChanged("RecordDate");
            }
        }


        /// <summary>
        /// Clerk assigned Instrument number.
        /// </summary>

        [DataMember]
        public string ClerkNumber
        {
            get { return _clerkNumber; }
            set
            {
                _clerkNumber = value;
                this.OnPropertyChanged("ClerkNumber");
            }
        }


        [DataMember]
        public string BookType
        {
            get { return _bookType; }
            set
            {
                _bookType = value;
                this.OnPropertyChanged("BookType");
            }
        }


        /// <summary>
        /// Max is 8 characters, examples OR,ALIEN BOOK , DEEDSS
        /// </summary>

        [DataMember]
        public string BookNumber
        {
            get { return _bookNumber; }
            set
            {
                _bookNumber = value;
                this.OnPropertyChanged("BookNumber");
            }
        }


        /// <summary>
        /// Page Number.
        /// </summary>

        [DataMember]
        public string PageNumber
        {
            get { return _pageNumber; }
            set
            {
                _pageNumber = value;
                this.OnPropertyChanged("PageNumber");
            }
        }


        /// <summary>
        /// Clerk Receipt number for eRecord fees.
        /// </summary>

        [DataMember]
        public string ReceiptNumber
        {
            get { return _receiptNumber; }
            set
            {
                _receiptNumber = value;
                this.OnPropertyChanged("ReceiptNumber");
            }
        }


        /// <summary>
        /// Recording Fee.
        /// </summary>

        [DataMember]
        public decimal? RecordingFees
        {
            get { return _recordingFees; }
            set
            {
                _recordingFees = value;
                this.OnPropertyChanged("RecordingFees");
            }
        }


        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                this.OnPropertyChanged("CreateByUserId");
            }
        }


        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }


        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                this.OnPropertyChanged("ModifyByUserId");
            }
        }


        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }


        [DataMember]
        public long? CaseId
        {
            get { return _caseId; }
            set
            {
                _caseId = value;
                this.OnPropertyChanged("CaseId");
            }
        }


        /// <summary>
        /// People in direct party, bankname bank, .. etc
        /// </summary>

        [DataMember]
        public string DirectNames
        {
            get { return _directNames; }
            set
            {
                _directNames = value;
                this.OnPropertyChanged("DirectNames");
            }
        }


        /// <summary>
        /// People in reverse party
        /// </summary>

        [DataMember]
        public string ReverseNames
        {
            get { return _reverseNames; }
            set
            {
                _reverseNames = value;
                this.OnPropertyChanged("ReverseNames");
            }
        }


        /// <summary>
        /// Id that preceded the Cross Reference id in the recording software.
        /// </summary>

        [DataMember]
        public long? DocumentId
        {
            get { return _documentId; }
            set
            {
                _documentId = value;
                this.OnPropertyChanged("DocumentId");
            }
        }


        [DataMember]
        public string CrossRefNum
        {
            get { return _crossRefNum; }
            set
            {
                _crossRefNum = value;
                this.OnPropertyChanged("CrossRefNum");
            }
        }


        [DataMember]
        public long? TransactionId
        {
            get { return _transactionId; }
            set
            {
                _transactionId = value;
                this.OnPropertyChanged("TransactionId");
            }
        }


        /// <summary>
        /// Document Type.
        /// </summary>

        [DataMember]
        public string DocType
        {
            get { return _docType; }
            set
            {
                _docType = value;
                this.OnPropertyChanged("DocType");
            }
        }


        [DataMember]
        public long? DocumentTypeID
        {
            get { return _documentTypeID; }
            set
            {
                _documentTypeID = value;
                this.OnPropertyChanged("DocumentTypeID");
            }
        }


        #endregion

        /* ICoreLib */

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        /// <summary>
        /// Dirty is set before handlers run, so a handler already sees the record as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            //Automatically track if the Entity has been changed.
            Dirty = true;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Serializes an entity class into an XML string.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Saves entity object to a file in XML format.
        /// </summary>
        public void SaveToXML(string file)
        {
            // The XML is written to a temp file first and then moved, so the target path never
            // holds a half-written file.
            string xml = ToXML();
            string tmpfilename = Path.GetTempFileName();
            File.WriteAllText(tmpfilename, xml);
            try
            {
                // File.Move throws if the target file already exists, so an existing file is
                // removed first.
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(tmpfilename, file);
            }
            finally
            {
                // After a successful move the temp path no longer exists, and File.Delete does not
                // throw for a missing file.
                File.Delete(tmpfilename);
            }
        }

        /// <summary>
        /// Loads an XML string of an object into an entity class.
        /// </summary>
        public static ERecord LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ERecord>(xml);
        }

        /// <summary>
        /// Loads and XML file of an object into an entity class.
        /// </summary>
        public static ERecord LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<ERecord>(File.ReadAllText(file));
        }
    }
}

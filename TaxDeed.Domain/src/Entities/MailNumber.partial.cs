/*
 * Holds the stored columns of a mail-number record as properties over private fields, together
 * with change tracking and XML persistence. Each setter writes its backing field and then calls
 * OnPropertyChanged, which marks the record Dirty and raises the PropertyChanged event. Callers
 * can watch that event or check Dirty to learn that something changed, and must reset Dirty
 * themselves after saving. ToXML and SaveToXML turn the instance into XML text or a file through
 * Serializer. LoadXML and LoadXMLFromFile build a new instance from XML text or from a file.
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
    public partial class MailNumber
    {
		
		/// <summary>
		/// Every setter raises PropertyChanged and marks the record Dirty, even when the value is
		/// unchanged.
		/// </summary>
		[DataMember()]
		public long Id
		{
			get { return _id;}
			set 
			{ 
				_id = value;
				// The field is assigned before the notification, so a handler that reads Id back
				// sees the new value.
				OnPropertyChanged("Id");
			}
		}
		
		[DataMember()]
		public System.Nullable<long> PartyAddressId
		{
			get { return _partyAddressId;}
			set 
			{ 
				_partyAddressId = value;
				OnPropertyChanged("PartyAddressId");
			}
		}
		
		[DataMember()]
		public System.Nullable<long> CaseAuctionDateId
		{
			get { return _caseAuctionDateId;}
			set 
			{ 
				_caseAuctionDateId = value;
				OnPropertyChanged("CaseAuctionDateId");
			}
		}
		
		[DataMember()]
		public System.Nullable<bool> SurplusMailing
		{
			get { return _surplusMailing;}
			set 
			{ 
				// CreateNew assigns false here, which goes through this setter. A freshly created
				// record therefore already reports Dirty as true.
				_surplusMailing = value;
				OnPropertyChanged("SurplusMailing");
			}
		}
		
		[DataMember()]
		public string CertifiedMailNumber
		{
			get { return _certifiedMailNumber;}
			set 
			{ 
				// TheMailNumber returns this value whenever it is non-empty. Setting it to empty
				// makes TheMailNumber fall back to RegisteredMailNumber.
				_certifiedMailNumber = value;
				OnPropertyChanged("CertifiedMailNumber");
			}
		}
		
		[DataMember()]
		public string RegisteredMailNumber
		{
			get { return _registeredMailNumber;}
			set 
			{ 
				// This value is shown by TheMailNumber only while CertifiedMailNumber is empty.
				_registeredMailNumber = value;
				OnPropertyChanged("RegisteredMailNumber");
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
		public System.Nullable<decimal> CertifiedMailSeq
		{
			get { return _certifiedMailSeq;}
			set 
			{ 
				_certifiedMailSeq = value;
				OnPropertyChanged("CertifiedMailSeq");
			}
		}
		
		[DataMember()]
		public System.Nullable<decimal> RegisteredMailSeq
		{
			get { return _registeredMailSeq;}
			set 
			{ 
				_registeredMailSeq = value;
				OnPropertyChanged("RegisteredMailSeq");
			}
		}
		
		/// <summary>
		/// Spelled AuctonDateId; this name is the serialized member and the name GetPropByName and
		/// SetPropByName look up, so a rename changes both.
		/// </summary>
		[DataMember()]
		public System.Nullable<long> AuctonDateId
		{
			get { return _auctonDateId;}
			set 
			{ 
				// ToString reads this value with GetValueOrDefault, so a null id prints as 0.
				_auctonDateId = value;
				OnPropertyChanged("AuctonDateId");
			}
		}
		
		[DataMember()]
		public string CertifiedBarCodeNumber
		{
			get { return _certifiedBarCodeNumber;}
			set 
			{ 
				_certifiedBarCodeNumber = value;
				OnPropertyChanged("CertifiedBarCodeNumber");
			}
		}
		
		[DataMember()]
		public string RegisteredBarCodeNumber
		{
			get { return _registeredBarCodeNumber;}
			set 
			{ 
				_registeredBarCodeNumber = value;
				OnPropertyChanged("RegisteredBarCodeNumber");
			}
		}
		
		[DataMember()]
		public System.Nullable<long> ReportID
		{
			get { return _reportID;}
			set 
			{ 
				_reportID = value;
				OnPropertyChanged("ReportID");
			}
		}
		
		[DataMember()]
		public System.Nullable<bool> SentToMailIntegration
		{
			get { return _sentToMailIntegration;}
			set 
			{ 
				// Sent reads this value with GetValueOrDefault: true shows "X", while false and
				// null both show blank.
				_sentToMailIntegration = value;
				OnPropertyChanged("SentToMailIntegration");
			}
		}
		
		// defining private fields
        private long _id;
        private System.Nullable<long> _partyAddressId;
        private System.Nullable<long> _caseAuctionDateId;
        private System.Nullable<bool> _surplusMailing;
        private string _certifiedMailNumber;
        private string _registeredMailNumber;
        private long _createByUserId;
        private System.DateTime _createDate;
        private System.Nullable<long> _modifyByUserId;
        private System.Nullable<System.DateTime> _modifyDate;
        private System.Nullable<decimal> _certifiedMailSeq;
        private System.Nullable<decimal> _registeredMailSeq;
        private System.Nullable<long> _auctonDateId;
        private string _certifiedBarCodeNumber;
        private string _registeredBarCodeNumber;
        private System.Nullable<long> _reportID;
        private System.Nullable<bool> _sentToMailIntegration;
        /// <summary>
        /// Starts false, so a record is clean until its first setter call.
        /// </summary>
        private bool _dirty = false;
		
		/// <summary>
		/// Never cleared here; after a save the caller must reset it to false.
		/// </summary>
		public bool Dirty
		{
			get { return _dirty;}
			set {
			  _dirty = value;
			}
		}
		
		/// <summary>
		/// Dirty is set before the event fires, so handlers already see Dirty as true.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			this.Dirty = true;
			// With no subscribers the event is null and nothing is raised, but Dirty has already
			// been set to true.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		 
		#region XML
		
        public string ToXML()
        {
            // Passes the runtime type of the instance rather than a fixed type.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// An existing target file is deleted first, since File.Move throws if it exists. Once the
        /// move succeeds the temp path is gone, so the Delete call has nothing left to remove.
        /// </summary>
        public void SaveToXML(string file)
        {
            var temp = ToXML();
            // The XML is written completely to a temp file first, so the target path only ever
            // receives a fully written file through the move.
            var tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, temp);
            if (File.Exists(file))
                File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static MailNumber LoadXML(string xml)
        {
            // Takes XML text, not a path; LoadXMLFromFile is the counterpart that reads from a
            // file.
            return Serializer.DeserializeResponse<MailNumber>(xml);
        }
         
        /// <summary>
        /// Reads the whole file as text with File.ReadAllText before deserializing.
        /// </summary>
        public static MailNumber LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<MailNumber>(File.ReadAllText(file));
        }
		
		#endregion
    }
}

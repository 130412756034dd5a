/*
 * Models a check request that moves through pending, posted, revised and voided states and records
 * its general-ledger effect. Every data property setter raises PropertyChanged and marks the
 * object Dirty. Reflection helpers read and write properties by name, and the object can
 * round-trip through XML. PostGL splits the amount of each linked case check request across fee
 * disbursements as negative ReceiptGL lines. ReviseGL reverses the lines dated at the prior
 * cashier date, and VoidGL and UnVoidGL run ReviseGL and then PostGL. Posting ends in AddToQueue,
 * which reads the static ApprovalLevels, so ApprovalLevels and ReceiptGLs must be assigned before
 * any posting call.
 */
namespace TaxDeed.Domain.Entities {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.Serialization;
	using TaxDeed.Domain.DTOs;
	using TaxDeed.Infrastructure.CrossCutting.Utilities;
	using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
	
	
	/// <summary>
	/// Holds one check request's fields plus its ReceiptGL lines and approval-queue items; all GL
	/// and queue work mutates these collections and the linked Case objects in place.
	/// </summary>
	public class CheckRequest : INotifyPropertyChanged, ICoreLib
	{
	
		#region Member Variables
	
		private long _id;
		private decimal? _amount;
		private DateTime? _requestDate;
		private long? _partyId;
		private string _receiptName;
		private string _address1;
		private string _address2;
		private string _city;
		private string _state;
		private string _zip;
		private string _status;
		private string _category;
		private string _note;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private long? _cashierByUserId;
		private DateTime? _cashierDate;
		private long? _voidByUserId;
		private DateTime? _voidDate;
		private DateTime? _priorCashierDate;
		private string _location;
		private long? _checkRequestNumber;
		private string _checkRequestType;
		private string _checkNumber;
		private DateTime? _checkDate;
		private long? _sheriffId;
		private long? _checkRequestTypeId;
		private long? _autoDisburseReceiptID;
		private long? _batchId;
		private long? _partyLookupId;
		private decimal? _escrowBalanceBefore;
		private decimal? _escrowAmountApplied;
		private decimal? _escrowBalanceAfter;
		private string _checkNameLine2;
		private string _checkNameLine3;
		private string _checkNameLine4;
		private string _checkNameCareOf;
		private string _docLinks;
	
		#endregion
		
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Set to a fresh Guid by the constructor, so two in-memory objects that share the same Id
		/// still get distinct InstanceID values.
		/// </summary>
		public System.Guid InstanceID { get; set; }

		public bool DontResetDBSynch { get; set; }

		/// <summary>
		/// Snapshot filled by UpdateDBCopy, giving a separate object with the values held at that
		/// moment.
		/// </summary>
		public Domain.Entities.CheckRequest DBSynch { get; set; }

		public void UpdateDBCopy()
		{
			// Copy builds a new entity through the DTO mapping rather than storing a reference to
			// this instance, so later edits here do not change the snapshot.
			DBSynch = this.Copy();
		}

		/// <summary>
		/// Returns the named public property as text by reflection. An unknown name, an indexer, a
		/// null value or any exception all return an empty string, so callers cannot tell a missing
		/// property from an empty one. Values use their own ToString, so decimals and dates follow
		/// the current culture.
		/// </summary>
		public string GetPropByName(string name)
		{
		    try
		    {
		        Type type = this.GetType();
		        PropertyInfo propertyInfo = type.GetProperty(name);
		        if (propertyInfo == null)
		            return string.Empty;
		
		        ParameterInfo[] index = propertyInfo.GetIndexParameters();
		        if (index != null && index.Count() > 0)
		            return string.Empty;
		
		        Object Value = propertyInfo.GetValue(this, null);
		        if (Value == null)
		            return string.Empty;
		
		        return Value.ToString();
		    }
		    catch
		    {
		        return string.Empty;
		    }
		}

		/// <summary>
		/// Works like GetPropByName but unboxes the value as DateTime and formats it as
		/// month/day/year with 24-hour time and milliseconds; "/" becomes the current culture's
		/// date separator. A nullable date with a value unboxes fine, while a non-date property
		/// fails the cast and returns an empty string.
		/// </summary>
		public string GetDatePropByName(string name)
		{
		    try
		    {
		        Type type = this.GetType();
		        PropertyInfo propertyInfo = type.GetProperty(name);
		        if (propertyInfo == null)
		            return string.Empty;
		
		        ParameterInfo[] index = propertyInfo.GetIndexParameters();
		        if (index != null && index.Count() > 0)
		            return string.Empty;
		
		        Object Value = propertyInfo.GetValue(this, null);
		        if (Value == null)
		            return string.Empty;

		        // A boxed DateTime? with a value boxes as a plain DateTime, so this cast works for
		        // nullable date properties too.
		        DateTime dt = (DateTime)Value;		
		        return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
		    }
		    catch
		    {
		        return string.Empty;
		    }
		}
		
		/// <summary>
		/// Assigns by reflection without type conversion, so the value must already fit the
		/// property type, for example a long for PartyId. Unknown names, indexers and any exception
		/// are silently ignored. A successful set goes through the setter and so raises
		/// PropertyChanged and sets Dirty.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
		    try
		    {
		        Type type = this.GetType();
		        PropertyInfo propertyInfo = type.GetProperty(name);
		        if (propertyInfo == null)
		            return;
		
		        ParameterInfo[] index = propertyInfo.GetIndexParameters();
		        if (index != null && index.Count() > 0)
		            return;
		
		        propertyInfo.SetValue(this, value);
		    }
		    catch
		    {
		    }
		}

		public CheckRequest Copy()
		{
		    return CheckRequestDTO.GetDomainEntityFromDTO(CheckRequestDTO.GetDTOFromDomainEntity(this));
		}
		#endregion

		/// <summary>
		/// Only CheckRequestQueues is created here; ReceiptGLs stays null unless CreateNew or the
		/// caller assigns it.
		/// </summary>
		public CheckRequest()
		{
			this.InstanceID = Guid.NewGuid();
			this.CheckRequestQueues = new ObservableCollection<CheckRequestQueue>();
		}

		#region Public Properties
		
		/// <summary>
		/// Each data property below stores its field and then calls OnPropertyChanged with its own
		/// name, which also sets Dirty even when the value does not change.
		/// </summary>
		[DataMember()]
		public long Id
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

		[DataMember()]
		public decimal? Amount
		{
			get
			{
				return _amount;
			}
			set
			{
				_amount = value;
				OnPropertyChanged("Amount");
			} 
		}

		[DataMember()]
		public DateTime? RequestDate
		{
			get
			{
				return _requestDate;
			}
			set
			{
				_requestDate = value;
				OnPropertyChanged("RequestDate");
			} 
		}

		[DataMember()]
		public long? PartyId
		{
			get
			{
				return _partyId;
			}
			set
			{
				_partyId = value;
				OnPropertyChanged("PartyId");
			} 
		}

		[DataMember()]
		public string ReceiptName
		{
			get
			{
				return _receiptName;
			}
			set
			{
				_receiptName = value;
				OnPropertyChanged("ReceiptName");
			} 
		}

		[DataMember()]
		public string Address1
		{
			get
			{
				return _address1;
			}
			set
			{
				_address1 = value;
				OnPropertyChanged("Address1");
			} 
		}

		[DataMember()]
		public string Address2
		{
			get
			{
				return _address2;
			}
			set
			{
				_address2 = value;
				OnPropertyChanged("Address2");
			} 
		}

		[DataMember()]
		public string City
		{
			get
			{
				return _city;
			}
			set
			{
				_city = value;
				OnPropertyChanged("City");
			} 
		}

		[DataMember()]
		public string State
		{
			get
			{
				return _state;
			}
			set
			{
				_state = value;
				OnPropertyChanged("State");
			} 
		}

		[DataMember()]
		public string Zip
		{
			get
			{
				return _zip;
			}
			set
			{
				_zip = value;
				OnPropertyChanged("Zip");
			} 
		}

		[DataMember()]
		public string Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				OnPropertyChanged("Status");
			} 
		}

		[DataMember()]
		public string Category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
				OnPropertyChanged("Category");
			} 
		}

		[DataMember()]
		public string Note
		{
			get
			{
				return _note;
			}
			set
			{
				_note = value;
				OnPropertyChanged("Note");
			} 
		}

		[DataMember()]
		public long CreateByUserId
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

		[DataMember()]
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

		[DataMember()]
		public long? ModifyByUserId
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

		[DataMember()]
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

		[DataMember()]
		public long? CashierByUserId
		{
			get
			{
				return _cashierByUserId;
			}
			set
			{
				_cashierByUserId = value;
				OnPropertyChanged("CashierByUserId");
			} 
		}

		[DataMember()]
		public DateTime? CashierDate
		{
			get
			{
				return _cashierDate;
			}
			set
			{
				_cashierDate = value;
				OnPropertyChanged("CashierDate");
			} 
		}

		[DataMember()]
		public long? VoidByUserId
		{
			get
			{
				return _voidByUserId;
			}
			set
			{
				_voidByUserId = value;
				OnPropertyChanged("VoidByUserId");
			} 
		}

		[DataMember()]
		public DateTime? VoidDate
		{
			get
			{
				return _voidDate;
			}
			set
			{
				_voidDate = value;
				OnPropertyChanged("VoidDate");
			} 
		}

		[DataMember()]
		public DateTime? PriorCashierDate
		{
			get
			{
				return _priorCashierDate;
			}
			set
			{
				_priorCashierDate = value;
				OnPropertyChanged("PriorCashierDate");
			} 
		}

		[DataMember()]
		public string Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
				OnPropertyChanged("Location");
			} 
		}

		[DataMember()]
		public long? CheckRequestNumber
		{
			get
			{
				return _checkRequestNumber;
			}
			set
			{
				_checkRequestNumber = value;
				OnPropertyChanged("CheckRequestNumber");
			} 
		}

		[DataMember()]
		public string CheckRequestType
		{
			get
			{
				return _checkRequestType;
			}
			set
			{
				_checkRequestType = value;
				OnPropertyChanged("CheckRequestType");
			} 
		}

		[DataMember()]
		public string CheckNumber
		{
			get
			{
				return _checkNumber;
			}
			set
			{
				_checkNumber = value;
				OnPropertyChanged("CheckNumber");
			} 
		}

		[DataMember()]
		public DateTime? CheckDate
		{
			get
			{
				return _checkDate;
			}
			set
			{
				_checkDate = value;
				OnPropertyChanged("CheckDate");
			} 
		}

		[DataMember()]
		public long? SheriffId
		{
			get
			{
				return _sheriffId;
			}
			set
			{
				_sheriffId = value;
				OnPropertyChanged("SheriffId");
			} 
		}

		[DataMember()]
		public long? CheckRequestTypeId
		{
			get
			{
				return _checkRequestTypeId;
			}
			set
			{
				_checkRequestTypeId = value;
				OnPropertyChanged("CheckRequestTypeId");
			} 
		}

		[DataMember()]
		public long? AutoDisburseReceiptID
		{
			get
			{
				return _autoDisburseReceiptID;
			}
			set
			{
				_autoDisburseReceiptID = value;
				OnPropertyChanged("AutoDisburseReceiptID");
			} 
		}

		[DataMember()]
		public long? BatchId
		{
			get
			{
				return _batchId;
			}
			set
			{
				_batchId = value;
				OnPropertyChanged("BatchId");
			} 
		}

		[DataMember()]
		public long? PartyLookupId
		{
			get
			{
				return _partyLookupId;
			}
			set
			{
				_partyLookupId = value;
				OnPropertyChanged("PartyLookupId");
			} 
		}

		[DataMember()]
		public decimal? EscrowBalanceBefore
		{
			get
			{
				return _escrowBalanceBefore;
			}
			set
			{
				_escrowBalanceBefore = value;
				OnPropertyChanged("EscrowBalanceBefore");
			} 
		}

		[DataMember()]
		public decimal? EscrowAmountApplied
		{
			get
			{
				return _escrowAmountApplied;
			}
			set
			{
				_escrowAmountApplied = value;
				OnPropertyChanged("EscrowAmountApplied");
			} 
		}

		[DataMember()]
		public decimal? EscrowBalanceAfter
		{
			get
			{
				return _escrowBalanceAfter;
			}
			set
			{
				_escrowBalanceAfter = value;
				OnPropertyChanged("EscrowBalanceAfter");
			} 
		}

		[DataMember()]
		public string CheckNameLine2
		{
			get
			{
				return _checkNameLine2;
			}
			set
			{
				_checkNameLine2 = value;
				OnPropertyChanged("CheckNameLine2");
			} 
		}

		[DataMember()]
		public string CheckNameLine3
		{
			get
			{
				return _checkNameLine3;
			}
			set
			{
				_checkNameLine3 = value;
				OnPropertyChanged("CheckNameLine3");
			} 
		}

		[DataMember()]
		public string CheckNameLine4
		{
			get
			{
				return _checkNameLine4;
			}
			set
			{
				_checkNameLine4 = value;
				OnPropertyChanged("CheckNameLine4");
			} 
		}

		[DataMember()]
		public string CheckNameCareOf
		{
			get
			{
				return _checkNameCareOf;
			}
			set
			{
				_checkNameCareOf = value;
				OnPropertyChanged("CheckNameCareOf");
			} 
		}

		[DataMember()]
		public string DocLinks
		{
			get
			{
				return _docLinks;
			}
			set
			{
				_docLinks = value;
				OnPropertyChanged("DocLinks");
			} 
		}


		/// <summary>
		/// The queue methods treat the first element as the active queue item; AddToQueue adds one
		/// only when the collection is empty.
		/// </summary>
		public virtual ICollection<CheckRequestQueue> CheckRequestQueues { get; set; }


		/// <summary>
		/// Set to true by every property change and never cleared in this class; assigning Dirty
		/// itself raises no notification.
		/// </summary>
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
		/// Dirty is set before the null check, so changes are tracked even when nothing subscribes
		/// to PropertyChanged.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			this.Dirty = true;
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
		#region Public Methods

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// The target file is overwritten if it exists.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();

			// The XML goes to a temp file first, then the file is copied into place. An existing
			// target file is overwritten.
			string tmp = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tmp, xml);
			System.IO.File.Copy(tmp, file, true);
			System.IO.File.Delete(tmp);
		}

		public static Domain.Entities.CheckRequest LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<Domain.Entities.CheckRequest>(xml);
		}
	
		/// <summary>
		/// Reads the whole file as text and deserializes it the same way LoadXML does.
		/// </summary>
		public static Domain.Entities.CheckRequest LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<Domain.Entities.CheckRequest>(System.IO.File.ReadAllText(file));
		}

		public override string ToString()
		{
			// A null CheckRequestNumber prints as 0, the same as a stored 0.
			return "CheckRequest id=" + this.Id.ToString() + " CheckRequestNumber=" + CheckRequestNumber.GetValueOrDefault();
		}

		public bool IsMultiCase { get; set; }
		/// <summary>
		/// Must be non-null before UpdateEscrowBalances, PostGL or ReviseGL, which enumerate it or
		/// add to it.
		/// </summary>
		public ObservableCollection<Domain.Entities.ReceiptGL> ReceiptGLs { get; set; }
		public ObservableCollection<Domain.Entities.AccountingLink> AccountingLinks { get; set; }
		public string SearchCases { get; set; }
		#endregion

		/// <summary>
		/// Starting point for a new request: ReceiptGLs is created, Status is "PENDING",
		/// RequestDate is the local time now, and PartyId and CheckRequestNumber are 0 rather than
		/// null.
		/// </summary>
		public static CheckRequest CreateNew()
		{
			CheckRequest obj = new CheckRequest();
			obj.ReceiptGLs = new ObservableCollection<Entities.ReceiptGL>();
			obj.Status = "PENDING";
			obj.PartyId = 0;
			obj.Category = "";
			obj.Note = "";
			obj.RequestDate = DateTime.Now;
			obj.CheckRequestNumber = 0;
			
			return obj;
		}

		/// <summary>
		/// Status is trimmed and lower-cased first, so the upper-case "POSTED" set by PostGL
		/// matches, as does " Posted ".
		/// </summary>
		public bool IsPosted()
		{
			return Status.NullSafeTrim().ToLower() == "posted";
		}
		
		public bool IsRevised()
		{
			return Status.NullSafeTrim().ToLower() == "revised";
		}

		public bool IsVoided()
		{
			return Status.NullSafeTrim().ToLower() == "voided";
		}

		/// <summary>
		/// Returns the first case or null for an empty or null list; the result only serves as
		/// context for the log calls.
		/// </summary>
		private Case GetSingleCase(ObservableCollection<Case> Cases)
		{
			Domain.Entities.Case selectedCase = null;
			if(Cases != null && Cases.Count > 0)
				selectedCase = Cases[0];
			return selectedCase;
		}

		/// <summary>
		/// DocLinks is a comma-separated list whose entries have exactly three dot-separated parts,
		/// the first read as a case id. The first entry with a positive id wins, so "12.a.b,15.c.d"
		/// gives 12. Entries with two or four parts, or with an unparseable or non-positive first
		/// part, are skipped, and 0 means none was found.
		/// </summary>
		public long GetDocLinkCaseId()
		{
			if(DocLinks.IsEmpty()) return 0;
			string[] docLinkArray = this.DocLinks.Split(new char[] {','});
			if(docLinkArray != null && docLinkArray.Length > 0)
			{
				foreach(string d in docLinkArray)
				{
					// Split never returns null, so only the three-part check filters entries;
					// leading or trailing spaces around the id are accepted by long.TryParse.
					string[] link = d.Split(new char[] {'.'});
					if(link != null && link.Length == 3)
					{
						long id = 0;
						long.TryParse(link[0], out id);
						if(id > 0)
							return id;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Groups DocLinks entries by their leading case id, keeping first-seen order and the
		/// original entry text. For "12.a.b,15.c.d,12.e.f" it returns case 12 with "12.a.b,12.e.f"
		/// and case 15 with "15.c.d". The same parsing rules as GetDocLinkCaseId apply, and an
		/// empty DocLinks gives an empty list.
		/// </summary>
		public List<CaseDocLinks> GetCaseDocLinks()
		{
			List<CaseDocLinks> list = new List<CaseDocLinks>();
			
			if(!DocLinks.IsEmpty())
			{
				string[] docLinkArray = this.DocLinks.Split(new char[] {','});
				if(docLinkArray != null && docLinkArray.Length > 0)
				{
					foreach(string d in docLinkArray)
					{
						string[] link = d.Split(new char[] {'.'});
						if(link != null && link.Length == 3)
						{
							long id = 0;
							long.TryParse(link[0], out id);
							if(id > 0)
							{
								CaseDocLinks cl = null;
								cl = list.FirstOrDefault(t=>t.CaseID == id);
								if(cl != null && cl.CaseID == id)
								{
									// A later entry for an already-seen case is appended to that
									// group's text rather than starting a new group.
									cl.DocLinks += "," + d;
								}
								else
								{
									cl = new CaseDocLinks();
									cl.CaseID = id;
									cl.DocLinks = d;
									list.Add(cl);
								}
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Writes one line describing a GL entry. CaseId, FeeId, CaseFeeId, CaseFeeDisbursementId,
		/// Amount, ReceiptDate, ReceiptByUserId and ReverseEntry are read with .Value, so each must
		/// be set. logOnly switches the prefix from "GL Entry" to the indented "GL Info" used for
		/// ReviseGL's flagging trace.
		/// </summary>
		private void LogGLEntry(Domain.Entities.ReceiptGL gl, string extra = "", bool logOnly = false)
		{
			string s = "";
			s += extra;
			s += "CaseId = " + gl.CaseId.Value.ToString();
			s += " FeeId = " + gl.FeeId.Value.ToString();
			s += " CaseFeeId = " + gl.CaseFeeId.Value.ToString();
			s += " CaseFeeDisbId = " + gl.CaseFeeDisbursementId.Value.ToString();
			s += " ReceiptPaymentId = " + gl.ReceiptPaymentId.GetValueOrDefault().ToString();
			s += " Amount = " + gl.Amount.Value.ToString("c");
			s += " ReceiptDate = " + gl.ReceiptDate.Value.ToString("MM/dd/yyyy hh:mm:ss tt");
			s += " ReceiptByUserId = " + gl.ReceiptByUserId.Value.ToString();
			s += " ReverseEntry = " + gl.ReverseEntry.Value.ToString();
			s += " Id = " + gl.Id.ToString();
			
			if(logOnly)
				TraceLogging.LogInfo("  GL Info: " + s);
			else
				TraceLogging.LogInfo("GL Entry: " + s);
		}

		/// <summary>
		/// Stores the three escrow figures on the request and logs them. It copies them only to
		/// ReceiptGL lines whose Id is 0; lines with any other Id keep their own escrow values.
		/// </summary>
		public void UpdateEscrowBalances(ObservableCollection<Case> Cases, decimal amountBefore, decimal amountApplied, decimal amountAfter, long partyLookupId, string PartyName)
		{
			this.EscrowBalanceBefore = amountBefore;
			this.EscrowAmountApplied = amountApplied;
			this.EscrowBalanceAfter = amountAfter;

			TraceLogging.LogInfo("UpdateEscrowBalances - PartyLookup = " + PartyName + " ID = " + partyLookupId, GetSingleCase(Cases));
			TraceLogging.LogInfo("UpdateEscrowBalances - EscrowBalanceBefore = " + amountBefore.ToString("c"), GetSingleCase(Cases));
			TraceLogging.LogInfo("UpdateEscrowBalances - EscrowAmountApplied = " + amountApplied.ToString("c"), GetSingleCase(Cases));
			TraceLogging.LogInfo("UpdateEscrowBalances - EscrowBalanceAfter = " + amountAfter.ToString("c"), GetSingleCase(Cases));

			foreach(Domain.Entities.ReceiptGL gl in this.ReceiptGLs)
			{
				if(gl.Id == 0)
				{
					gl.EscrowBalanceBefore = this.EscrowBalanceBefore;
					gl.EscrowAmountApplied = this.EscrowAmountApplied;
					gl.EscrowBalanceAfter = this.EscrowBalanceAfter;
				}
			}
		}

		/// <summary>
		/// Marks the request POSTED and stamps the cashier date and user, taken from the override
		/// when Overriden is set. Unless voiding, it allocates each linked case check request's
		/// amount across its fees' disbursements as new negative GL lines and raises each
		/// disbursement's paid amount. It sets every linked case check request's status and then
		/// calls AddToQueue, which also runs when voiding.
		/// </summary>
		public void PostGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, PaymentType pt, bool voiding, PostDateOverride postDateOverride, Setting.Retriever settings, List<Domain.Entities.CheckRequestType> checkRequestTypes)
		{
			// GL lines for a check request are stored as negative amounts; ReviseGL uses the same
			// factor to flip them back.
			int polarity = -1;

			TraceLogging.LogInfo("CheckRequest.PostGL - Start", GetSingleCase(Cases));
			TraceLogging.LogInfo("- cashierDate=" + cashierDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- cashierById=" + cashierById.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- voiding=" + voiding.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
			
			this.Status = "POSTED";
			Domain.Entities.ReceiptGL gl = null;
			decimal crAmount = 0;
			
			if(postDateOverride.Overriden)
			{
				this.CashierDate = postDateOverride.PostDate;
				this.CashierByUserId = postDateOverride.CashierID;
			}
			else
			{
				this.CashierByUserId = cashierById;
				this.CashierDate = cashierDate;
			}
			
			foreach (Case cm in Cases)
			{
				foreach(Domain.Entities.CaseCheckRequest cr in cm.CaseCheckRequests.Where(t=>t.CheckRequestId == this.Id))
				{
					// The remaining amount restarts for each case check request, so one request's
					// leftover never spills into another.
					crAmount = (cr.Amount.HasValue ? cr.Amount.Value : 0);
					if(!voiding)
					{
						foreach(Domain.Entities.CaseCheckRequestFee crf in cr.CaseCheckRequestFees)
						{
							foreach(Domain.Entities.CaseFee fs in cm.CaseFees.Where(t=>t.Id == crf.CaseFeeId))
							{
								foreach(Domain.Entities.CaseFeeDisbursement fd in fs.CaseFeeDisbursements)
								{
									// This break leaves only the disbursement loop; the outer
									// loops go on, but each later disbursement loop stops at once
									// while crAmount is 0 or less.
									if(crAmount <= 0) break;
									if(fd.AmountLeftToDisburseToCheckRequest(true) > 0)
									{
										TraceLogging.LogInfo("Fee Amount: " + fd.AmountLeftToDisburseToCheckRequest(true).ToString("c") + " Id= " + fd.Id.ToString());
										
										gl = Domain.Entities.ReceiptGL.CreateNew();
										gl.CheckRequestId = this.Id;
										gl.Location = this.Location;

										gl.CaseId = cm.Id;
										gl.CaseFeeId = fs.Id;
										gl.CaseFeeDisbursementId = fd.Id;
										gl.FeeId = fs.FeeId;
										gl.FeeDisbursementId = fd.FeeDisbursementId;
										gl.FeeGLId = fd.GLNumberId;
										gl.ReceiptPaymentId = null;
										if(pt != null)
										{
											gl.PaymentTypeId = pt.Id;
											gl.PaymentRefNum = "";
											gl.PaymentGLId = pt.GLNumberId;
										}

										// Takes the smaller of what is left to allocate and what
										// the disbursement still needs. With crAmount 100 and
										// disbursements needing 60 and 70, the first line gets 60,
										// leaving 40, and the second gets 40, leaving 0.
										if(crAmount >= fd.AmountLeftToDisburseToCheckRequest(true))
										   gl.Amount = fd.AmountLeftToDisburseToCheckRequest(true);
										else
											gl.Amount = crAmount;
											
										crAmount -= gl.Amount.Value;
										fd.AmountPaidCR = fd.AmountPaidCR + gl.Amount.Value;
										
										// Outstanding is recomputed from the override amount less
										// everything paid, not reduced step by step.
										fd.AmountOutstandingCR = fd.OverridenAmount - fd.AmountPaidCR;
										
										// The sign is flipped only after the positive amount has
										// updated crAmount and AmountPaidCR, so a stored 60
										// becomes -60.
										gl.Amount = gl.Amount * polarity;
										// ReviseGL later finds these lines by matching ReceiptDate
										// against PriorCashierDate, so they must carry the same
										// CashierDate stamped on the request.
										gl.ReceiptDate = this.CashierDate;
										gl.ReceiptByUserId = this.CashierByUserId;
										
										gl.ReverseEntry = false;
										
										// Creator and modifier are the cashierById argument even
										// when the override supplies a different cashier for
										// ReceiptByUserId.
										gl.CreateByUserId = cashierById;
										gl.ModifyByUserId = cashierById;
										this.ReceiptGLs.Add(gl);
										LogGLEntry(gl);
									}
								}
							}
						}
					}
					// Runs even when voiding, so linked case check requests follow the request's
					// status whether or not lines were created.
					cr.Status = this.Status;
				}
			}
			// Passes the cases as a new List, so queue code that changes membership does not
			// change the caller's collection.
			this.AddToQueue(Cases.ToList(), settings, checkRequestTypes);
		}

		/// <summary>
		/// Marks the request REVISED and moves CashierDate into PriorCashierDate, then clears
		/// CashierDate. It flags the most recent posted GL lines dated at that prior date and adds
		/// an opposite-signed reversal line for each one. Each reversal also undoes the matching
		/// disbursement's paid amount.
		/// </summary>
		public void ReviseGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, PaymentType pt, PostDateOverride postDateOverride)
		{
			int polarity = -1;

			TraceLogging.LogInfo("CheckRequest.ReviseGL - Start", GetSingleCase(Cases));
			TraceLogging.LogInfo("- cashierDate=" + cashierDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- cashierById=" + cashierById.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));

			this.Status = "REVISED";
			Domain.Entities.ReceiptGL gl = null;
				
			//get original receipt date
			DateTime originalReceiptDate = cashierDate;
			// originalReceiptDate falls back to the cashierDate argument when RequestDate is null,
			// and is used only when no override applies and PostingRule is not 0.
			if(RequestDate != null)
				originalReceiptDate = RequestDate.Value;

			if(CashierDate != null)
			{
				if(CashierDate != null) this.PriorCashierDate = CashierDate;
			}
			// If CashierDate was already null, PriorCashierDate keeps its older value and that
			// older date drives the matching below.
			CashierDate = null;
				
			foreach (Case cm in Cases)
			{
				foreach(Domain.Entities.CaseCheckRequest cr in cm.CaseCheckRequests.Where(t=>t.CheckRequestId == this.Id))
				{
					foreach(CaseCheckRequestFee crf in cr.CaseCheckRequestFees)
					{
						foreach(Domain.Entities.CaseFee cf in cm.CaseFees.Where(t=>t.Id == crf.CaseFeeId))
						{
						}
					}
					cr.Status = this.Status;
				}
			}
			
			List<Domain.Entities.ReceiptGL> list = new List<Entities.ReceiptGL>();
			// Walks lines tied to a check request from the highest Id down and stops at the first
			// reversal line, so only lines after the last reversal are considered. With Ids 9, 8
			// and 7 where 8 is a reversal, only 9 is checked.
			foreach(Domain.Entities.ReceiptGL l in this.ReceiptGLs.Where(t=>t.CheckRequestId.HasValue && t.CheckRequestId.Value > 0).OrderByDescending(t=>t.Id))
			{
				if(l.ReverseEntry.HasValue)
				{
					if(l.ReverseEntry.Value)
					{
						this.LogGLEntry(l, " Reversal Flagging Stopped by: ", logOnly:true);
						break;
					}
				}
				// Nullable DateTime equality compares the full value including time, so a line
				// posted at another moment on the same day is skipped.
				if(l.ReceiptDate == this.PriorCashierDate)
				{
					list.Add(l);
					this.LogGLEntry(l, " Flagged For Reversal: ", logOnly:true);
				}
				else
				{
					this.LogGLEntry(l, " Reversal Flagging Skipped: ", logOnly:true);
				}
			}

			TraceLogging.LogInfo("Process GL Count=" + list.Count, GetSingleCase(Cases));
			// Each flagged line is copied with the same case, fee, disbursement and payment
			// fields, ReverseEntry true and the amount negated, so -60 becomes +60.
			foreach(Domain.Entities.ReceiptGL l in list)
			{
				gl = Domain.Entities.ReceiptGL.CreateNew();
				gl.CheckRequestId = this.Id;
				gl.Location = this.Location;

				gl.CaseId = l.CaseId;
				gl.CaseFeeId = l.CaseFeeId;
				gl.CaseFeeDisbursementId = l.CaseFeeDisbursementId;
				gl.FeeId = l.FeeId;
				gl.FeeDisbursementId = l.FeeDisbursementId;
				gl.FeeGLId = l.FeeGLId;
				gl.ReceiptPaymentId = l.ReceiptPaymentId;
				gl.PaymentTypeId = l.PaymentTypeId;
				gl.PaymentRefNum = l.PaymentRefNum;
				gl.PaymentGLId = l.PaymentGLId;
				
				gl.ReverseEntry = true;
				gl.Amount = l.Amount * polarity;
				// The date comes from the override when set. Otherwise PostingRule 0 uses today's
				// cashierDate, and any other value uses originalReceiptDate; the user is
				// cashierById in both of those cases.
				if(postDateOverride.Overriden)
				{
					gl.ReceiptDate = postDateOverride.PostDate;
					gl.ReceiptByUserId = postDateOverride.CashierID;
				}
				else
				{
					if(postDateOverride.PostingRule == 0)
					{
						gl.ReceiptDate = cashierDate;
						gl.ReceiptByUserId = cashierById;
					}
					else
					{
						gl.ReceiptDate = originalReceiptDate;
						gl.ReceiptByUserId = cashierById;
					}
				}
				gl.CreateByUserId = cashierById;
				gl.ModifyByUserId = cashierById;
				this.ReceiptGLs.Add(gl);
				// Must run after the amount is negated, since it subtracts the positive reversal
				// amount from AmountPaidCR.
				UpdateFeeDisbursementAmounts(gl, Cases);
				LogGLEntry(gl);
			}
		}

		/// <summary>
		/// Finds the disbursement named by the GL line through this request's case check request
		/// fees and adds the negated line amount to AmountPaidCR. For a reversal of +60,
		/// AmountPaidCR drops by 60 and outstanding rises by 60. Lines with no positive
		/// disbursement id are ignored.
		/// </summary>
		private void UpdateFeeDisbursementAmounts(Domain.Entities.ReceiptGL gl, ObservableCollection<Case> Cases)
		{
			if(gl.CaseFeeDisbursementId == null || gl.CaseFeeDisbursementId.Value <= 0) return;
			foreach (Case cm in Cases)
			{
				foreach(Domain.Entities.CaseCheckRequest cr in cm.CaseCheckRequests.Where(t=>t.CheckRequestId == this.Id))
				{
					foreach(Domain.Entities.CaseCheckRequestFee crf in cr.CaseCheckRequestFees)
					{
						foreach(Domain.Entities.CaseFee cf in cm.CaseFees.Where(t=>t.Id == crf.CaseFeeId))
						{
							foreach(Domain.Entities.CaseFeeDisbursement cfd in cf.CaseFeeDisbursements)
							{
								if(cfd.Id == gl.CaseFeeDisbursementId.Value)
								{
									cfd.AmountPaidCR += gl.Amount.Value * -1;
									cfd.AmountOutstandingCR = cfd.OverridenAmount - cfd.AmountPaidCR;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverses the current posting, then calls PostGL with voiding true, which adds no GL
		/// lines but restamps the cashier date and runs AddToQueue. It then overwrites the POSTED
		/// status with VOIDED on the request and its case check requests.
		/// </summary>
		public void VoidGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, PaymentType pt, PostDateOverride postDateOverride, Setting.Retriever settings, List<Domain.Entities.CheckRequestType> checkRequestTypes)
		{
			TraceLogging.LogInfo("CheckRequest.VoidGL - Start", GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
			
			this.ReviseGL(Cases, cashierDate, cashierById, pt, postDateOverride);
			this.PostGL(Cases, cashierDate, cashierById, pt, true, postDateOverride, settings, checkRequestTypes);
			this.Status = "VOIDED";
			foreach (Case cm in Cases)
			{
				foreach(Domain.Entities.CaseCheckRequest cr in cm.CaseCheckRequests.Where(t=>t.CheckRequestId == this.Id))
				{
					cr.Status = this.Status;
				}
			}
			// VoidDate takes the cashierDate argument even when an override date is used, while
			// VoidByUserId takes the cashier that PostGL just stamped.
			VoidDate = cashierDate;
			VoidByUserId = CashierByUserId;
		}
		
		/// <summary>
		/// Reverses the voided posting's lines and then posts again with allocation, so the request
		/// ends POSTED with fresh negative GL lines. VoidDate is cleared, but VoidByUserId is set
		/// to the new cashier rather than cleared.
		/// </summary>
		public void UnVoidGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, PaymentType pt, PostDateOverride postDateOverride, Setting.Retriever settings, List<Domain.Entities.CheckRequestType> checkRequestTypes)
		{
			TraceLogging.LogInfo("CheckRequest.UnVoidGL - Start", GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
			TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
			
			this.ReviseGL(Cases, cashierDate, cashierById, pt, postDateOverride);
			this.PostGL(Cases, cashierDate, cashierById, pt, false, postDateOverride, settings, checkRequestTypes);
			VoidDate = null;
			VoidByUserId = CashierByUserId;
		}

		/// <summary>
		/// Static, so one list is shared by every CheckRequest; AddToQueue reads its Count and so
		/// needs it assigned before any posting call.
		/// </summary>
		public static List<ApprovalLevel> ApprovalLevels {get;set;}
		
		/// <summary>
		/// Acts only on the first queue item. NextLevel returns at once, Void stamps the current
		/// local time and the given user, UnVoid calls ProcessUnVoid, and any other action does
		/// nothing.
		/// </summary>
		public void PerformActiveQueueAction(QItemAction action, long userId)
		{
			if(action == QItemAction.NextLevel) return;

			if(this.CheckRequestQueues.Count > 0)
			{
				CheckRequestQueue qi = this.CheckRequestQueues.ElementAt(0);
				if(action == QItemAction.Void)
				{
					qi.ProcessVoid(DateTime.Now, userId);
				}
				if(action == QItemAction.UnVoid)
				{
					qi.ProcessUnVoid();
				}
			}
		}
		
		/// <summary>
		/// Refreshes the first queue item from this request and the given cases; with no queue
		/// items it does nothing.
		/// </summary>
		public void UpdateActiveQueueItem(List<Case> Cases, Setting.Retriever settings, List<Domain.Entities.CheckRequestType> checkRequestTypes)
		{
			if(this.CheckRequestQueues.Count > 0)
			{
				CheckRequestQueue qi = this.CheckRequestQueues.ElementAt(0);
				qi.UpdateFields(this, Cases, settings);
			}
		}
		
		/// <summary>
		/// Adds at most one queue item. It returns when there are no approval levels, and refreshes
		/// the existing item when one is present. It also returns when no level matches this
		/// request's type, with a null type id treated as 0. A matching type whose minimum amount
		/// is not met also returns, while an unknown type still queues with no ValidDate and no
		/// automatic action.
		/// </summary>
		public void AddToQueue(List<Case> Cases, Setting.Retriever settings, List<Domain.Entities.CheckRequestType> checkRequestTypes)
		{
			if(ApprovalLevels.Count == 0) return;
			
			if(this.CheckRequestQueues.Count > 0)
			{
				this.UpdateActiveQueueItem(Cases, settings, checkRequestTypes);
				return;
			}
			else
			{
				if(!ApprovalLevels.Any(t=>t.CheckRequestTypeId.GetValueOrDefault() == this.CheckRequestTypeId.GetValueOrDefault()))
					return;
			}

			CheckRequestType crt = null;
			if(checkRequestTypes != null)
			{
				crt = checkRequestTypes.FirstOrDefault(t=>t.Id == this.CheckRequestTypeId.GetValueOrDefault());
				if(crt != null)
				{
					if(!crt.AmountQualifiesForMinAmountForApprovalQueue(this.Amount.GetValueOrDefault())) return;
				}
			}

			CheckRequestQueue q = CheckRequestQueue.CreateNew(this, Cases, settings);
			if(crt != null)
			{
				q.ValidDate = crt.GetValidDateForApprovalQueue();
			}
			this.CheckRequestQueues.Add(q);

			// Both flags are computed independently from the same amount and passed together;
			// ProcessAuto decides what happens when both are true.
			bool autoApp = crt != null && crt.AutoAppproveAmount(this.Amount.GetValueOrDefault());
			bool autoDeny = crt != null && crt.AutoDenyAmount(this.Amount.GetValueOrDefault());

			q.ProcessAuto(autoDeny: autoDeny, autoApprove: autoApp);
		}
		
		/// <summary>
		/// Joins each queue item's status text with ", "; with no items the result is an empty
		/// string.
		/// </summary>
		public string QueueStatus
		{
			get
			{
				string status = "";
				foreach(Domain.Entities.CheckRequestQueue qi in this.CheckRequestQueues)
				{
					if(!status.IsEmpty()) status += ", ";
					status += qi.StatusStringWithApprovals();
				}
				return status;
			}
		}
		
		/// <summary>
		/// Line breaks inside the joined status become " - " so the text fits on one line, and an
		/// empty status gets no header.
		/// </summary>
		public string QueueStatusWithHeader
		{
			get
			{
				string val = this.QueueStatus.NullSafeTrim();
				if(!val.IsEmpty())
				{
					val = val.Replace("\r\n", " - ");
					val = "Queue Status: " + val;
				}
				return val;
			}
		}
		
		/// <summary>
		/// Checks the trimmed lengths of the check name lines and mailing fields against fixed
		/// limits; a 41-character ReceiptName or a three-letter State fails. Address1 and Address2
		/// are not checked.
		/// </summary>
		public bool PassesPeopleSoftFieldLengths
		{
			get
			{
				if(this.ReceiptName.NullSafeTrim().Length > 40) return false;
				
				if(this.CheckNameLine2.NullSafeTrim().Length > 40) return false;
				if(this.CheckNameLine3.NullSafeTrim().Length > 55) return false;
				if(this.CheckNameLine4.NullSafeTrim().Length > 55) return false;
				if(this.CheckNameCareOf.NullSafeTrim().Length > 55) return false;

				if(this.City.NullSafeTrim().Length > 30) return false;
				if(this.State.NullSafeTrim().Length > 2) return false;
				if(this.Zip.NullSafeTrim().Length > 10) return false;
				
				return true;
			}
		}
		
		/// <summary>
		/// Computed on each read and has no setter, so changes to the underlying fields do not
		/// notify it; OnFieldSizeInfoChange raises that notification by hand.
		/// </summary>
		public string FieldSizeInfo
		{
			get
			{
				if(!this.PassesPeopleSoftFieldLengths) return "Invalid Field Sizes";
				return "";
			}
		}
		
		/// <summary>
		/// Raises PropertyChanged for FieldSizeInfo only and, unlike OnPropertyChanged, leaves
		/// Dirty unchanged.
		/// </summary>
		public void OnFieldSizeInfoChange()
		{
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs("FieldSizeInfo"));
			}
		}
		
	}
}

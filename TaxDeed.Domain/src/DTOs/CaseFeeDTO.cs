/*
 * Carries one case fee with its disbursement lines as a flat, serializable object, and maps it to
 * and from the CaseFee entity. Both mappers copy every scalar property one to one, then rebuild
 * the child list inline, field by field, instead of calling CaseFeeDisbursementDTO's converters. A
 * property added to a disbursement therefore has to be added here as well as in that class. ToXML,
 * SaveToXML and the two Load methods pass the whole object, children included, through the shared
 * Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseFeeDTO 
	{ 
		/// <summary>
		/// Starts with an empty disbursement list so the mappers can Add to it directly and a
		/// freshly built DTO never has a null list.
		/// </summary>
		public CaseFeeDTO()
		{
			CaseFeeDisbursements = new List<CaseFeeDisbursementDTO>();
		}
			
		public long Id { get; set; }
		public Nullable<long> CaseId { get; set; }
		public Nullable<long> FeeId { get; set; }
		/// <summary>
		/// The fee amounts here are nullable, while TotalAmount, DisburseAmount and ReceiptAmount
		/// below are plain decimals. The mappers copy each value as is and compute nothing, so this
		/// class enforces no relation between them.
		/// </summary>
		public Nullable<decimal> TotalFee { get; set; }
		public Nullable<decimal> AmountPaid { get; set; }
		public Nullable<decimal> AmountOutstanding { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }
		public string Description { get; set; }
		public string CalcLog { get; set; }
		public decimal TotalAmount { get; set; }
		public decimal DisburseAmount { get; set; }
		public decimal ReceiptAmount { get; set; }
		public string ProgramControl { get; set; }
		public Nullable<decimal> Sequence { get; set; }
		public Nullable<DateTime> FeeDate { get; set; }
		public Nullable<bool> Surplus { get; set; }
		public Nullable<bool> PaidOutofDeposit { get; set; }
		/// <summary>
		/// Child disbursements in the source collection's enumeration order; for example, an entity
		/// with two disbursements gives a list of two DTOs in that same order.
		/// </summary>
		public List<CaseFeeDisbursementDTO> CaseFeeDisbursements { get; set; }
		
		/// <summary>
		/// Copies the entity's scalar fields, then walks item.CaseFeeDisbursements and builds one
		/// new CaseFeeDisbursementDTO per element. A null item, or a null child collection on it,
		/// throws NullReferenceException at its first access.
		/// </summary>
		public static CaseFeeDTO GetDTOFromDomainEntity(CaseFee item)
		{
			 CaseFeeDTO dto = new CaseFeeDTO ();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.FeeId = item.FeeId;
			dto.TotalFee = item.TotalFee;
			dto.AmountPaid = item.AmountPaid;
			dto.AmountOutstanding = item.AmountOutstanding;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.Description = item.Description;
			dto.CalcLog = item.CalcLog;
			dto.TotalAmount = item.TotalAmount;
			dto.DisburseAmount = item.DisburseAmount;
			dto.ReceiptAmount = item.ReceiptAmount;
			dto.ProgramControl = item.ProgramControl;
			dto.Sequence = item.Sequence;
			dto.FeeDate = item.FeeDate;
			dto.Surplus = item.Surplus;
			dto.PaidOutofDeposit = item.PaidOutofDeposit;
			// This variable is reused on each loop pass, but every pass assigns a new instance
			// before filling it, so each list entry is a separate object.
			CaseFeeDisbursementDTO CaseFeeDisbursementItem = null;
			foreach(var _CaseFeeDisbursement in item.CaseFeeDisbursements)
			{
				CaseFeeDisbursementItem = new CaseFeeDisbursementDTO();
				CaseFeeDisbursementItem.Id = _CaseFeeDisbursement.Id;
				CaseFeeDisbursementItem.CaseFeeId = _CaseFeeDisbursement.CaseFeeId;
				CaseFeeDisbursementItem.FeeDisbursementId = _CaseFeeDisbursement.FeeDisbursementId;
				CaseFeeDisbursementItem.GLNumberId = _CaseFeeDisbursement.GLNumberId;
				CaseFeeDisbursementItem.TotalDisbursement = _CaseFeeDisbursement.TotalDisbursement;
				CaseFeeDisbursementItem.AmountPaid = _CaseFeeDisbursement.AmountPaid;
				CaseFeeDisbursementItem.AmountOutstanding = _CaseFeeDisbursement.AmountOutstanding;
				CaseFeeDisbursementItem.VariableName = _CaseFeeDisbursement.VariableName;
				CaseFeeDisbursementItem.BaseValue = _CaseFeeDisbursement.BaseValue;
				CaseFeeDisbursementItem.DateVariable = _CaseFeeDisbursement.DateVariable;
				CaseFeeDisbursementItem.FormulaFunction = _CaseFeeDisbursement.FormulaFunction;
				CaseFeeDisbursementItem.CalcBasedOn = _CaseFeeDisbursement.CalcBasedOn;
				CaseFeeDisbursementItem.VariableType = _CaseFeeDisbursement.VariableType;
				CaseFeeDisbursementItem.CalculatedAmount = _CaseFeeDisbursement.CalculatedAmount;
				CaseFeeDisbursementItem.OverridenAmount = _CaseFeeDisbursement.OverridenAmount;
				CaseFeeDisbursementItem.Overriden = _CaseFeeDisbursement.Overriden;
				CaseFeeDisbursementItem.MinAmount = _CaseFeeDisbursement.MinAmount;
				CaseFeeDisbursementItem.MaxAmount = _CaseFeeDisbursement.MaxAmount;
				CaseFeeDisbursementItem.AddToTotal = _CaseFeeDisbursement.AddToTotal;
				CaseFeeDisbursementItem.Disburse = _CaseFeeDisbursement.Disburse;
				CaseFeeDisbursementItem.ShowToUser = _CaseFeeDisbursement.ShowToUser;
				CaseFeeDisbursementItem.DisplayOrder = _CaseFeeDisbursement.DisplayOrder;
				CaseFeeDisbursementItem.CalculationDetail = _CaseFeeDisbursement.CalculationDetail;
				CaseFeeDisbursementItem.CreateByUserId = _CaseFeeDisbursement.CreateByUserId;
				CaseFeeDisbursementItem.CreateDate = _CaseFeeDisbursement.CreateDate;
				CaseFeeDisbursementItem.ModifyByUserId = _CaseFeeDisbursement.ModifyByUserId;
				CaseFeeDisbursementItem.ModifyDate = _CaseFeeDisbursement.ModifyDate;
				// The CR amounts are copied alongside AmountPaid and AmountOutstanding as
				// independent values; nothing here derives one pair from the other.
				CaseFeeDisbursementItem.AmountPaidCR = _CaseFeeDisbursement.AmountPaidCR;
				CaseFeeDisbursementItem.AmountOutstandingCR = _CaseFeeDisbursement.AmountOutstandingCR;
				dto.CaseFeeDisbursements.Add(CaseFeeDisbursementItem);
			}
			return dto;
		}
		
		/// <summary>
		/// Mirror of GetDTOFromDomainEntity: builds a new CaseFee, held in the local named dto, and
		/// fills its disbursement collection with fresh CaseFeeDisbursement objects. It calls Add
		/// without creating that collection, so it relies on a new CaseFee exposing a non-null
		/// CaseFeeDisbursements.
		/// </summary>
		public static CaseFee GetDomainEntityFromDTO(CaseFeeDTO item)
		{
			 CaseFee dto = new CaseFee ();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.FeeId = item.FeeId;
			dto.TotalFee = item.TotalFee;
			dto.AmountPaid = item.AmountPaid;
			dto.AmountOutstanding = item.AmountOutstanding;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.Description = item.Description;
			dto.CalcLog = item.CalcLog;
			dto.TotalAmount = item.TotalAmount;
			dto.DisburseAmount = item.DisburseAmount;
			dto.ReceiptAmount = item.ReceiptAmount;
			dto.ProgramControl = item.ProgramControl;
			dto.Sequence = item.Sequence;
			dto.FeeDate = item.FeeDate;
			dto.Surplus = item.Surplus;
			dto.PaidOutofDeposit = item.PaidOutofDeposit;
			// One new entity is made per DTO line, so the returned CaseFee shares no child objects
			// with the DTO.
			CaseFeeDisbursement CaseFeeDisbursementItem = null;
			foreach(var _CaseFeeDisbursement in item.CaseFeeDisbursements)
			{
				CaseFeeDisbursementItem = new CaseFeeDisbursement();
				CaseFeeDisbursementItem.Id = _CaseFeeDisbursement.Id;
				CaseFeeDisbursementItem.CaseFeeId = _CaseFeeDisbursement.CaseFeeId;
				CaseFeeDisbursementItem.FeeDisbursementId = _CaseFeeDisbursement.FeeDisbursementId;
				CaseFeeDisbursementItem.GLNumberId = _CaseFeeDisbursement.GLNumberId;
				CaseFeeDisbursementItem.TotalDisbursement = _CaseFeeDisbursement.TotalDisbursement;
				CaseFeeDisbursementItem.AmountPaid = _CaseFeeDisbursement.AmountPaid;
				CaseFeeDisbursementItem.AmountOutstanding = _CaseFeeDisbursement.AmountOutstanding;
				CaseFeeDisbursementItem.VariableName = _CaseFeeDisbursement.VariableName;
				CaseFeeDisbursementItem.BaseValue = _CaseFeeDisbursement.BaseValue;
				CaseFeeDisbursementItem.DateVariable = _CaseFeeDisbursement.DateVariable;
				CaseFeeDisbursementItem.FormulaFunction = _CaseFeeDisbursement.FormulaFunction;
				CaseFeeDisbursementItem.CalcBasedOn = _CaseFeeDisbursement.CalcBasedOn;
				CaseFeeDisbursementItem.VariableType = _CaseFeeDisbursement.VariableType;
				CaseFeeDisbursementItem.CalculatedAmount = _CaseFeeDisbursement.CalculatedAmount;
				CaseFeeDisbursementItem.OverridenAmount = _CaseFeeDisbursement.OverridenAmount;
				CaseFeeDisbursementItem.Overriden = _CaseFeeDisbursement.Overriden;
				CaseFeeDisbursementItem.MinAmount = _CaseFeeDisbursement.MinAmount;
				CaseFeeDisbursementItem.MaxAmount = _CaseFeeDisbursement.MaxAmount;
				CaseFeeDisbursementItem.AddToTotal = _CaseFeeDisbursement.AddToTotal;
				CaseFeeDisbursementItem.Disburse = _CaseFeeDisbursement.Disburse;
				CaseFeeDisbursementItem.ShowToUser = _CaseFeeDisbursement.ShowToUser;
				CaseFeeDisbursementItem.DisplayOrder = _CaseFeeDisbursement.DisplayOrder;
				CaseFeeDisbursementItem.CalculationDetail = _CaseFeeDisbursement.CalculationDetail;
				CaseFeeDisbursementItem.CreateByUserId = _CaseFeeDisbursement.CreateByUserId;
				CaseFeeDisbursementItem.CreateDate = _CaseFeeDisbursement.CreateDate;
				CaseFeeDisbursementItem.ModifyByUserId = _CaseFeeDisbursement.ModifyByUserId;
				CaseFeeDisbursementItem.ModifyDate = _CaseFeeDisbursement.ModifyDate;
				CaseFeeDisbursementItem.AmountPaidCR = _CaseFeeDisbursement.AmountPaidCR;
				CaseFeeDisbursementItem.AmountOutstandingCR = _CaseFeeDisbursement.AmountOutstandingCR;
				// Appends in DTO list order; a DTO with an empty list yields a CaseFee with no
				// disbursements.
				dto.CaseFeeDisbursements.Add(CaseFeeDisbursementItem);
			}
			return dto;
		}
		/// <summary>
		/// Passes the instance and its runtime type, not typeof(CaseFeeDTO), to the shared
		/// Serializer.
		/// </summary>
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Replaces the target if it exists.
		/// </summary>
		public void SaveToXML(string file)
		{
			// The XML is built in memory first, so a serialization failure happens before any file
			// is touched.
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // The target is deleted first because File.Move without an overwrite flag throws when
            // the destination exists; deleting a file that is not there is not an error.
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		/// <summary>
		/// Parses XML text of the kind ToXML produces back into a CaseFeeDTO, including its
		/// disbursement list; the parsing is done entirely by the shared Serializer.
		/// </summary>
		public static CaseFeeDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseFeeDTO>(xml);
		}
		
		public static CaseFeeDTO LoadXMLFromFile(string file)
		{
			// Reads the whole file into memory as text before parsing, so a missing or unreadable
			// file throws from File.ReadAllText.
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseFeeDTO>(xml);
		}
	} 
} 

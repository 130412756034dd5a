/*
 * Holds one fee disbursement line as a flat object with no child collections, and maps it field
 * for field to and from the CaseFeeDisbursement entity. The two mappers copy the same set of
 * properties in the same order and compute nothing, so a value such as CalculatedAmount or
 * OverridenAmount arrives exactly as stored. CaseFeeDTO repeats this same copy inline for its
 * child lines, so a new property has to be added in both places. The XML methods pass one line at
 * a time through the shared Serializer.
 */
using System;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseFeeDisbursementDTO 
	{ 
		public CaseFeeDisbursementDTO()
		{
		}
			
		public long Id { get; set; }
		public Nullable<long> CaseFeeId { get; set; }
		public Nullable<long> FeeDisbursementId { get; set; }
		public Nullable<long> GLNumberId { get; set; }
		public decimal TotalDisbursement { get; set; }
		public decimal AmountPaid { get; set; }
		public decimal AmountOutstanding { get; set; }
		public string VariableName { get; set; }
		/// <summary>
		/// BaseValue, DateVariable, FormulaFunction, CalcBasedOn and VariableType are carried as
		/// data only; nothing in this class evaluates them.
		/// </summary>
		public decimal BaseValue { get; set; }
		public DateTime DateVariable { get; set; }
		public string FormulaFunction { get; set; }
		public string CalcBasedOn { get; set; }
		public int VariableType { get; set; }
		/// <summary>
		/// The calculated amount, the overriden amount and the Overriden flag travel together.
		/// MinAmount and MaxAmount are not applied to either amount here, so a DTO can hold a value
		/// outside that range.
		/// </summary>
		public decimal CalculatedAmount { get; set; }
		public decimal OverridenAmount { get; set; }
		public bool Overriden { get; set; }
		public decimal MinAmount { get; set; }
		public decimal MaxAmount { get; set; }
		public bool AddToTotal { get; set; }
		public bool Disburse { get; set; }
		public bool ShowToUser { get; set; }
		public int DisplayOrder { get; set; }
		public string CalculationDetail { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }
		/// <summary>
		/// Copied independently of AmountPaid and AmountOutstanding; no sum or difference between
		/// the two pairs is kept.
		/// </summary>
		public decimal AmountPaidCR { get; set; }
		public decimal AmountOutstandingCR { get; set; }
		
		/// <summary>
		/// Builds a new DTO and assigns each entity property; a null item throws
		/// NullReferenceException on the first read.
		/// </summary>
		public static CaseFeeDisbursementDTO GetDTOFromDomainEntity(CaseFeeDisbursement item)
		{
			 CaseFeeDisbursementDTO dto = new CaseFeeDisbursementDTO ();
			dto.Id = item.Id;
			dto.CaseFeeId = item.CaseFeeId;
			dto.FeeDisbursementId = item.FeeDisbursementId;
			dto.GLNumberId = item.GLNumberId;
			dto.TotalDisbursement = item.TotalDisbursement;
			dto.AmountPaid = item.AmountPaid;
			dto.AmountOutstanding = item.AmountOutstanding;
			dto.VariableName = item.VariableName;
			dto.BaseValue = item.BaseValue;
			dto.DateVariable = item.DateVariable;
			dto.FormulaFunction = item.FormulaFunction;
			dto.CalcBasedOn = item.CalcBasedOn;
			dto.VariableType = item.VariableType;
			dto.CalculatedAmount = item.CalculatedAmount;
			dto.OverridenAmount = item.OverridenAmount;
			dto.Overriden = item.Overriden;
			dto.MinAmount = item.MinAmount;
			dto.MaxAmount = item.MaxAmount;
			dto.AddToTotal = item.AddToTotal;
			dto.Disburse = item.Disburse;
			dto.ShowToUser = item.ShowToUser;
			dto.DisplayOrder = item.DisplayOrder;
			dto.CalculationDetail = item.CalculationDetail;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.AmountPaidCR = item.AmountPaidCR;
			dto.AmountOutstandingCR = item.AmountOutstandingCR;
			return dto;
		}
		
		/// <summary>
		/// Builds a new CaseFeeDisbursement, held in a local named dto, with the same assignments
		/// in the reverse direction. A round trip from entity to DTO to entity therefore yields
		/// equal field values in a separate object.
		/// </summary>
		public static CaseFeeDisbursement GetDomainEntityFromDTO(CaseFeeDisbursementDTO item)
		{
			 CaseFeeDisbursement dto = new CaseFeeDisbursement ();
			dto.Id = item.Id;
			dto.CaseFeeId = item.CaseFeeId;
			dto.FeeDisbursementId = item.FeeDisbursementId;
			dto.GLNumberId = item.GLNumberId;
			dto.TotalDisbursement = item.TotalDisbursement;
			dto.AmountPaid = item.AmountPaid;
			dto.AmountOutstanding = item.AmountOutstanding;
			dto.VariableName = item.VariableName;
			dto.BaseValue = item.BaseValue;
			dto.DateVariable = item.DateVariable;
			dto.FormulaFunction = item.FormulaFunction;
			dto.CalcBasedOn = item.CalcBasedOn;
			dto.VariableType = item.VariableType;
			dto.CalculatedAmount = item.CalculatedAmount;
			dto.OverridenAmount = item.OverridenAmount;
			dto.Overriden = item.Overriden;
			dto.MinAmount = item.MinAmount;
			dto.MaxAmount = item.MaxAmount;
			dto.AddToTotal = item.AddToTotal;
			dto.Disburse = item.Disburse;
			dto.ShowToUser = item.ShowToUser;
			dto.DisplayOrder = item.DisplayOrder;
			dto.CalculationDetail = item.CalculationDetail;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.AmountPaidCR = item.AmountPaidCR;
			dto.AmountOutstandingCR = item.AmountOutstandingCR;
			return dto;
		}
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Writes to a temp file and then moves it onto the target path. An existing target is
		/// replaced.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // Needed because File.Move throws if the destination already exists.
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		public static CaseFeeDisbursementDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseFeeDisbursementDTO>(xml);
		}
		
		/// <summary>
		/// Reads the full file as text and passes it to the same Serializer call that LoadXML uses.
		/// </summary>
		public static CaseFeeDisbursementDTO LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseFeeDisbursementDTO>(xml);
		}
	} 
} 

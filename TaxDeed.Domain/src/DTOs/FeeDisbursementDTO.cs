/*
 * Carries one disbursement line of a fee between the FeeDisbursement domain entity and XML. A line
 * holds its fee and GL number ids, a start and end date, a calculation setup (variable name and
 * type, base value, date variable, formula function and calculation basis) and the calculated and
 * overridden amounts with min and max bounds. It also holds flags for totals, disbursement and
 * display, a display order, a calculation detail text and a report category. The two static
 * mappers copy every scalar field one for one, and neither touches the GL object, so only
 * GLNumberId crosses between DTO and entity here. FeeDTO builds these lines with its own inline
 * copies of the same field list.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class FeeDisbursementDTO
    {
        public FeeDisbursementDTO()
        {
        }

        public Int64 Id { get; set; }
        public Int64? FeeId { get; set; }
        public Int64? GLNumberId { get; set; }
        /// <summary>
        /// Neither mapper in this class reads or sets this; FeeDTO.GetDomainEntityFromDTOWithGL
        /// converts it when it is not null.
        /// </summary>
        public GLNumberDTO GL { get; set; }
        /// <summary>
        /// StartDate, EndDate and DateVariable are non-nullable, so an unset date is
        /// DateTime.MinValue rather than null; nothing here checks that StartDate comes before
        /// EndDate.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Int64 CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Int64? ModifyByUserId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string VariableName { get; set; }
        /// <summary>
        /// Amounts use decimal so values such as 0.10 are held exactly.
        /// </summary>
        public decimal BaseValue { get; set; }
        public DateTime DateVariable { get; set; }
        public string FormulaFunction { get; set; }
        public string CalcBasedOn { get; set; }
        public int VariableType { get; set; }
        /// <summary>
        /// CalculatedAmount, OverridenAmount and the Overriden flag are all kept. The mappers copy
        /// all three and do not choose between them or clamp either amount to MinAmount and
        /// MaxAmount.
        /// </summary>
        public decimal CalculatedAmount { get; set; }
        public decimal OverridenAmount { get; set; }
        public bool Overriden { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
        /// <summary>
        /// These flags are plain bool, so an unset flag reads false rather than null.
        /// </summary>
        public bool AddToTotal { get; set; }
        public bool Disburse { get; set; }
        public bool ShowToUser { get; set; }
        public int DisplayOrder { get; set; }
        public string CalculationDetail { get; set; }
        public string ReportCategory { get; set; }

        /// <summary>
        /// Copies every field except GL, which stays null on the new DTO; a null item throws
        /// NullReferenceException on its first read.
        /// </summary>
        public static FeeDisbursementDTO GetDTOFromDomainEntity(FeeDisbursement item)
        {
            FeeDisbursementDTO result = new FeeDisbursementDTO();
            result.Id = item.Id;
            result.FeeId = item.FeeId;
            result.GLNumberId = item.GLNumberId;
            result.StartDate = item.StartDate;
            result.EndDate = item.EndDate;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.VariableName = item.VariableName;
            result.BaseValue = item.BaseValue;
            result.DateVariable = item.DateVariable;
            result.FormulaFunction = item.FormulaFunction;
            result.CalcBasedOn = item.CalcBasedOn;
            result.VariableType = item.VariableType;
            result.CalculatedAmount = item.CalculatedAmount;
            result.OverridenAmount = item.OverridenAmount;
            result.Overriden = item.Overriden;
            result.MinAmount = item.MinAmount;
            result.MaxAmount = item.MaxAmount;
            result.AddToTotal = item.AddToTotal;
            result.Disburse = item.Disburse;
            result.ShowToUser = item.ShowToUser;
            result.DisplayOrder = item.DisplayOrder;
            result.CalculationDetail = item.CalculationDetail;
            result.ReportCategory = item.ReportCategory;
            return result;
        }

        /// <summary>
        /// Builds a new entity from the DTO's scalar fields; the DTO's GL is not converted, so only
        /// GLNumberId links the entity to a GL record.
        /// </summary>
        public static FeeDisbursement GetDomainEntityFromDTO(FeeDisbursementDTO item)
        {
            FeeDisbursement result = new FeeDisbursement();
            result.Id = item.Id;
            result.FeeId = item.FeeId;
            result.GLNumberId = item.GLNumberId;
            result.StartDate = item.StartDate;
            result.EndDate = item.EndDate;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.VariableName = item.VariableName;
            result.BaseValue = item.BaseValue;
            result.DateVariable = item.DateVariable;
            result.FormulaFunction = item.FormulaFunction;
            result.CalcBasedOn = item.CalcBasedOn;
            result.VariableType = item.VariableType;
            result.CalculatedAmount = item.CalculatedAmount;
            result.OverridenAmount = item.OverridenAmount;
            result.Overriden = item.Overriden;
            result.MinAmount = item.MinAmount;
            result.MaxAmount = item.MaxAmount;
            result.AddToTotal = item.AddToTotal;
            result.Disburse = item.Disburse;
            result.ShowToUser = item.ShowToUser;
            result.DisplayOrder = item.DisplayOrder;
            result.CalculationDetail = item.CalculationDetail;
            result.ReportCategory = item.ReportCategory;
            return result;
        }

        public string ToXML()
        {
            // The runtime type from GetType() is passed with the object, so any nested GL object
            // goes to the Serializer with it.
            string result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .SerializeResponse(this, this.GetType());
            return result;
        }

        /// <summary>
        /// The temp file is moved into place, replacing any existing target.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty, uniquely named file and returns its path, and
            // WriteAllText fills it with the XML.
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Removing the target first is needed because File.Move with two arguments throws if
            // the destination exists; File.Delete on a missing file does nothing.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static FeeDisbursementDTO LoadXML(string xml)
        {
            // Takes XML text, not a file path; the type argument tells the Serializer to build a
            // FeeDisbursementDTO.
            FeeDisbursementDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<FeeDisbursementDTO>(xml);
            return result;
        }

        public static FeeDisbursementDTO LoadXMLFromFile(string file)
        {
            // The whole file is read into a string first; a missing file throws
            // FileNotFoundException before the Serializer is called.
            string xml = File.ReadAllText(file);
            FeeDisbursementDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<FeeDisbursementDTO>(xml);
            return result;
        }
    }
}

/*
 * Describes a fee and its list of disbursement lines for transfer between the Fee domain entity
 * and XML. It raises change notification for its Selected flag through INotifyPropertyChanged.
 * Besides the stored fields it has two computed members: a file-name-safe form of Code and a "code
 * - description" label. Three static mappers copy the fee fields and rebuild each disbursement
 * line inline, field by field, instead of calling FeeDisbursementDTO's mappers. Only
 * GetDomainEntityFromDTOWithGL also converts each line's GL object. ToXML, LoadXML and the file
 * methods wrap the shared Serializer in the same way as the other DTOs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class FeeDTO: INotifyPropertyChanged
    {
        /// <summary>
        /// Selection exists only on the DTO; no mapper copies it to or from Fee, so a DTO built by
        /// GetDTOFromDomainEntity starts unselected.
        /// </summary>
        private bool _selected = false;
        /// <summary>
        /// Only the Selected setter raises this event; setting any other property notifies no one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Built from Code, not Description. Each backslash, slash, colon, asterisk, question mark,
        /// less-than, greater-than, pipe and double quote becomes an underscore, so "RF/2:A" yields
        /// "RF_2_A". A null Code throws NullReferenceException at the first Replace.
        /// </summary>
        public string FileSafeDescription
        {
            get
            {
                string result = this.Code;
                // Only these nine characters are replaced; every other character passes through
                // unchanged, and the result's length equals Code's length.
                result = result.Replace("\\", "_").Replace("/", "_").Replace(":", "_")
                    .Replace("*", "_").Replace("?", "_").Replace("<", "_").Replace(">", "_")
                    .Replace("|", "_").Replace("\"", "_");
                return result;
            }
        }

        /// <summary>
        /// String concatenation treats null as empty, so Code "F1" with a null Description gives
        /// "F1 - ".
        /// </summary>
        public string CodeAndDescription
        {
            get
            {
                return this.Code + " - " + this.Description;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged even when the new value equals the old one, so every
        /// assignment is reported, not only real changes.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                //notify any subscribers that the property changed
                if (PropertyChanged != null)
                {
                    // The name passed must match the property name exactly, or listeners that
                    // filter by property name will miss the change.
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        /// <summary>
        /// Does the same copy as GetDomainEntityFromDTO with one extra step. Each disbursement line
        /// whose GL is not null gets a GL entity built by GLNumberDTO.GetDomainEntityFromDTO. A
        /// line without a GL is left with GL unset by this method, but its GLNumberId is still
        /// copied. A null item, or an item with a null FeeDisbursements list, throws.
        /// </summary>
        public static Fee GetDomainEntityFromDTOWithGL(FeeDTO item)
        {
            Fee result = new Fee();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.FeeBasedOn = item.FeeBasedOn;
            result.RoundToNearest = item.RoundToNearest;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.CalcLog = item.CalcLog;
            result.TotalAmount = item.TotalAmount;
            result.DisburseAmount = item.DisburseAmount;
            result.ReceiptAmount = item.ReceiptAmount;
            result.ProgramControl = item.ProgramControl;
            result.Sequence = item.Sequence;
            result.AddWithNewCase = item.AddWithNewCase;
            result.Active = item.Active;
            result.Surplus = item.Surplus;
            result.PaidOutofDeposit = item.PaidOutofDeposit;
            result.NewCaseAmount = item.NewCaseAmount;
            result.ReportCategory = item.ReportCategory;
            // Each DTO line becomes a new FeeDisbursement in list order. This field list must stay
            // in step with the one in GetDomainEntityFromDTO, the one in GetDTOFromDomainEntity
            // and the ones in FeeDisbursementDTO when fields change.
            FeeDisbursement feeDisbursementEntity;
            foreach (FeeDisbursementDTO feeDisbursementDTO in item.FeeDisbursements)
            {
                feeDisbursementEntity = new FeeDisbursement();
                feeDisbursementEntity.Id = feeDisbursementDTO.Id;
                feeDisbursementEntity.FeeId = feeDisbursementDTO.FeeId;
                feeDisbursementEntity.GLNumberId = feeDisbursementDTO.GLNumberId;
                feeDisbursementEntity.StartDate = feeDisbursementDTO.StartDate;
                feeDisbursementEntity.EndDate = feeDisbursementDTO.EndDate;
                feeDisbursementEntity.CreateByUserId = feeDisbursementDTO.CreateByUserId;
                feeDisbursementEntity.CreateDate = feeDisbursementDTO.CreateDate;
                feeDisbursementEntity.ModifyByUserId = feeDisbursementDTO.ModifyByUserId;
                feeDisbursementEntity.ModifyDate = feeDisbursementDTO.ModifyDate;
                feeDisbursementEntity.VariableName = feeDisbursementDTO.VariableName;
                feeDisbursementEntity.BaseValue = feeDisbursementDTO.BaseValue;
                feeDisbursementEntity.DateVariable = feeDisbursementDTO.DateVariable;
                feeDisbursementEntity.FormulaFunction = feeDisbursementDTO.FormulaFunction;
                feeDisbursementEntity.CalcBasedOn = feeDisbursementDTO.CalcBasedOn;
                feeDisbursementEntity.VariableType = feeDisbursementDTO.VariableType;
                feeDisbursementEntity.CalculatedAmount = feeDisbursementDTO.CalculatedAmount;
                feeDisbursementEntity.OverridenAmount = feeDisbursementDTO.OverridenAmount;
                feeDisbursementEntity.Overriden = feeDisbursementDTO.Overriden;
                feeDisbursementEntity.MinAmount = feeDisbursementDTO.MinAmount;
                feeDisbursementEntity.MaxAmount = feeDisbursementDTO.MaxAmount;
                feeDisbursementEntity.AddToTotal = feeDisbursementDTO.AddToTotal;
                feeDisbursementEntity.Disburse = feeDisbursementDTO.Disburse;
                feeDisbursementEntity.ShowToUser = feeDisbursementDTO.ShowToUser;
                feeDisbursementEntity.DisplayOrder = feeDisbursementDTO.DisplayOrder;
                feeDisbursementEntity.CalculationDetail = feeDisbursementDTO.CalculationDetail;
                feeDisbursementEntity.ReportCategory = feeDisbursementDTO.ReportCategory;
                // Calls the GL mapper only for lines that carry a GL object.
                if (feeDisbursementDTO.GL != null)
                {
                    feeDisbursementEntity.GL = GLNumberDTO.GetDomainEntityFromDTO(feeDisbursementDTO.GL);
                }
                // Relies on the new Fee already having a non-null FeeDisbursements collection,
                // because nothing here creates one.
                result.FeeDisbursements.Add(feeDisbursementEntity);
            }
            return result;
        }
        public FeeDTO()
        {
            // Starting with an empty list lets the mappers add lines at once, and lets a fee with
            // no lines map to an empty list rather than fail in the foreach.
            FeeDisbursements = new List<FeeDisbursementDTO>();
        }

        public Int64 Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string FeeBasedOn { get; set; }
        public int RoundToNearest { get; set; }
        public Int64 CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Int64? ModifyByUserId { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string CalcLog { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal DisburseAmount { get; set; }
        public decimal ReceiptAmount { get; set; }
        public string ProgramControl { get; set; }
        public decimal? Sequence { get; set; }
        public bool? AddWithNewCase { get; set; }
        public bool? Active { get; set; }
        public bool? Surplus { get; set; }
        public bool? PaidOutofDeposit { get; set; }
        public decimal? NewCaseAmount { get; set; }
        public string ReportCategory { get; set; }
        /// <summary>
        /// The mappers translate these lines one for one and keep their order.
        /// </summary>
        public List<FeeDisbursementDTO> FeeDisbursements { get; set; }

        /// <summary>
        /// Copies the fee fields and each disbursement line, but sets only GLNumberId on the lines,
        /// never GL. A DTO built here and later passed to GetDomainEntityFromDTOWithGL therefore
        /// yields lines without GL objects. A null item throws on its first read.
        /// </summary>
        public static FeeDTO GetDTOFromDomainEntity(Fee item)
        {
            FeeDTO result = new FeeDTO();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.FeeBasedOn = item.FeeBasedOn;
            result.RoundToNearest = item.RoundToNearest;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.CalcLog = item.CalcLog;
            result.TotalAmount = item.TotalAmount;
            result.DisburseAmount = item.DisburseAmount;
            result.ReceiptAmount = item.ReceiptAmount;
            result.ProgramControl = item.ProgramControl;
            result.Sequence = item.Sequence;
            result.AddWithNewCase = item.AddWithNewCase;
            result.Active = item.Active;
            result.Surplus = item.Surplus;
            result.PaidOutofDeposit = item.PaidOutofDeposit;
            result.NewCaseAmount = item.NewCaseAmount;
            result.ReportCategory = item.ReportCategory;
            FeeDisbursementDTO feeDisbursementDTO;
            // item.FeeDisbursements must not be null; an empty collection gives a DTO with an
            // empty list.
            foreach (FeeDisbursement feeDisbursementEntity in item.FeeDisbursements)
            {
                feeDisbursementDTO = new FeeDisbursementDTO();
                feeDisbursementDTO.Id = feeDisbursementEntity.Id;
                feeDisbursementDTO.FeeId = feeDisbursementEntity.FeeId;
                feeDisbursementDTO.GLNumberId = feeDisbursementEntity.GLNumberId;
                feeDisbursementDTO.StartDate = feeDisbursementEntity.StartDate;
                feeDisbursementDTO.EndDate = feeDisbursementEntity.EndDate;
                feeDisbursementDTO.CreateByUserId = feeDisbursementEntity.CreateByUserId;
                feeDisbursementDTO.CreateDate = feeDisbursementEntity.CreateDate;
                feeDisbursementDTO.ModifyByUserId = feeDisbursementEntity.ModifyByUserId;
                feeDisbursementDTO.ModifyDate = feeDisbursementEntity.ModifyDate;
                feeDisbursementDTO.VariableName = feeDisbursementEntity.VariableName;
                feeDisbursementDTO.BaseValue = feeDisbursementEntity.BaseValue;
                feeDisbursementDTO.DateVariable = feeDisbursementEntity.DateVariable;
                feeDisbursementDTO.FormulaFunction = feeDisbursementEntity.FormulaFunction;
                feeDisbursementDTO.CalcBasedOn = feeDisbursementEntity.CalcBasedOn;
                feeDisbursementDTO.VariableType = feeDisbursementEntity.VariableType;
                feeDisbursementDTO.CalculatedAmount = feeDisbursementEntity.CalculatedAmount;
                feeDisbursementDTO.OverridenAmount = feeDisbursementEntity.OverridenAmount;
                feeDisbursementDTO.Overriden = feeDisbursementEntity.Overriden;
                feeDisbursementDTO.MinAmount = feeDisbursementEntity.MinAmount;
                feeDisbursementDTO.MaxAmount = feeDisbursementEntity.MaxAmount;
                feeDisbursementDTO.AddToTotal = feeDisbursementEntity.AddToTotal;
                feeDisbursementDTO.Disburse = feeDisbursementEntity.Disburse;
                feeDisbursementDTO.ShowToUser = feeDisbursementEntity.ShowToUser;
                feeDisbursementDTO.DisplayOrder = feeDisbursementEntity.DisplayOrder;
                feeDisbursementDTO.CalculationDetail = feeDisbursementEntity.CalculationDetail;
                feeDisbursementDTO.ReportCategory = feeDisbursementEntity.ReportCategory;
                result.FeeDisbursements.Add(feeDisbursementDTO);
            }
            return result;
        }

        /// <summary>
        /// Identical to GetDomainEntityFromDTOWithGL except that each line's GL object is ignored;
        /// only GLNumberId reaches the entity.
        /// </summary>
        public static Fee GetDomainEntityFromDTO(FeeDTO item)
        {
            Fee result = new Fee();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.FeeBasedOn = item.FeeBasedOn;
            result.RoundToNearest = item.RoundToNearest;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.CalcLog = item.CalcLog;
            result.TotalAmount = item.TotalAmount;
            result.DisburseAmount = item.DisburseAmount;
            result.ReceiptAmount = item.ReceiptAmount;
            result.ProgramControl = item.ProgramControl;
            result.Sequence = item.Sequence;
            result.AddWithNewCase = item.AddWithNewCase;
            result.Active = item.Active;
            result.Surplus = item.Surplus;
            result.PaidOutofDeposit = item.PaidOutofDeposit;
            result.NewCaseAmount = item.NewCaseAmount;
            result.ReportCategory = item.ReportCategory;
            FeeDisbursement feeDisbursementEntity;
            // Same inline field list as the other two mappers; a field added to FeeDisbursement
            // must be added here too, or it is dropped on this path.
            foreach (FeeDisbursementDTO feeDisbursementDTO in item.FeeDisbursements)
            {
                feeDisbursementEntity = new FeeDisbursement();
                feeDisbursementEntity.Id = feeDisbursementDTO.Id;
                feeDisbursementEntity.FeeId = feeDisbursementDTO.FeeId;
                feeDisbursementEntity.GLNumberId = feeDisbursementDTO.GLNumberId;
                feeDisbursementEntity.StartDate = feeDisbursementDTO.StartDate;
                feeDisbursementEntity.EndDate = feeDisbursementDTO.EndDate;
                feeDisbursementEntity.CreateByUserId = feeDisbursementDTO.CreateByUserId;
                feeDisbursementEntity.CreateDate = feeDisbursementDTO.CreateDate;
                feeDisbursementEntity.ModifyByUserId = feeDisbursementDTO.ModifyByUserId;
                feeDisbursementEntity.ModifyDate = feeDisbursementDTO.ModifyDate;
                feeDisbursementEntity.VariableName = feeDisbursementDTO.VariableName;
                feeDisbursementEntity.BaseValue = feeDisbursementDTO.BaseValue;
                feeDisbursementEntity.DateVariable = feeDisbursementDTO.DateVariable;
                feeDisbursementEntity.FormulaFunction = feeDisbursementDTO.FormulaFunction;
                feeDisbursementEntity.CalcBasedOn = feeDisbursementDTO.CalcBasedOn;
                feeDisbursementEntity.VariableType = feeDisbursementDTO.VariableType;
                feeDisbursementEntity.CalculatedAmount = feeDisbursementDTO.CalculatedAmount;
                feeDisbursementEntity.OverridenAmount = feeDisbursementDTO.OverridenAmount;
                feeDisbursementEntity.Overriden = feeDisbursementDTO.Overriden;
                feeDisbursementEntity.MinAmount = feeDisbursementDTO.MinAmount;
                feeDisbursementEntity.MaxAmount = feeDisbursementDTO.MaxAmount;
                feeDisbursementEntity.AddToTotal = feeDisbursementDTO.AddToTotal;
                feeDisbursementEntity.Disburse = feeDisbursementDTO.Disburse;
                feeDisbursementEntity.ShowToUser = feeDisbursementDTO.ShowToUser;
                feeDisbursementEntity.DisplayOrder = feeDisbursementDTO.DisplayOrder;
                feeDisbursementEntity.CalculationDetail = feeDisbursementDTO.CalculationDetail;
                feeDisbursementEntity.ReportCategory = feeDisbursementDTO.ReportCategory;
                result.FeeDisbursements.Add(feeDisbursementEntity);
            }
            return result;
        }

        public string ToXML()
        {
            // The runtime type from GetType() is what the Serializer receives, along with this
            // object and its FeeDisbursements list.
            string result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .SerializeResponse(this, this.GetType());
            return result;
        }

        /// <summary>
        /// The temp file is moved onto the target, replacing it if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty file with a unique name and returns its path, and
            // WriteAllText overwrites it with the XML.
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Deleting first is required because File.Move with two arguments throws when the
            // target exists; a missing target is not an error for File.Delete.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static FeeDTO LoadXML(string xml)
        {
            // Takes XML text rather than a path; LoadXMLFromFile reads a file and makes the same
            // call.
            FeeDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<FeeDTO>(xml);
            return result;
        }

        public static FeeDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory first; a missing file throws FileNotFoundException
            // before deserializing starts.
            string xml = File.ReadAllText(file);
            FeeDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<FeeDTO>(xml);
            return result;
        }
    }
}

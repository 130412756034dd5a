/*
 * Maps a check request type and its fee rows between domain entity and DTO form, and serializes it
 * to and from XML. The two mapping methods copy each scalar property directly and rebuild fee rows
 * as new objects, so changing one side's fees does not change the other. The nested loops copy fee
 * fields inline instead of calling CheckRequestTypeFeeDTO's mapping methods. A field added to the
 * fee types must therefore be added here as well. ToXML, SaveToXML and the load methods use the
 * shared Serializer with this type.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestTypeDTO
    {
        /// <summary>
        /// An empty, non-null fee list lets GetDTOFromDomainEntity append directly, and gives a
        /// type with no fees an empty list rather than null.
        /// </summary>
        public CheckRequestTypeDTO() { 
            this.CheckRequestTypeFees = new List<CheckRequestTypeFeeDTO>();   
        }
        public long Id { get; set; }
        public string Description { get; set; }
        public Nullable<int> Sequence { get; set; }
        public string ProgramControl { get; set; }
        public Nullable<bool> Active { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<System.DateTime> ModifyDate { get; set; }
        public Nullable<long> PartyTypeId { get; set; }
        public Nullable<bool> AutoDisburse { get; set; }
        public Nullable<bool> IncludePaidFeesOnly { get; set; }
        /// <summary>
        /// The amount thresholds, flags and ApprovalDays are copied with no check in either
        /// direction. For example, an AutoApproveMinAmount of 500 with an AutoApproveMaxAmount of
        /// 100 passes through unchanged.
        /// </summary>
        public Nullable<decimal> MinAmountForApprovalQueue { get; set; }
        public Nullable<bool> AutoDenyWhenAmountLessThanAutoApprove { get; set; }
        public Nullable<decimal> AutoApproveMinAmount { get; set; }
        public Nullable<decimal> AutoApproveMaxAmount { get; set; }
        public Nullable<int> ApprovalDays { get; set; }
        public List<CheckRequestTypeFeeDTO> CheckRequestTypeFees { get; set; }

        /// <summary>
        /// Throws NullReferenceException if item or item.CheckRequestTypeFees is null. Nullable
        /// values keep null when copied.
        /// </summary>
        public static CheckRequestTypeDTO GetDTOFromDomainEntity(Domain.Entities.CheckRequestType item)
        {
            var dto = new CheckRequestTypeDTO();
            dto.Id = item.Id;
            dto.Description = item.Description;
            dto.Sequence = item.Sequence;
            dto.ProgramControl = item.ProgramControl;
            dto.Active = item.Active;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.PartyTypeId = item.PartyTypeId;
            dto.AutoDisburse = item.AutoDisburse;
            dto.IncludePaidFeesOnly = item.IncludePaidFeesOnly;
            dto.MinAmountForApprovalQueue = item.MinAmountForApprovalQueue;
            dto.AutoDenyWhenAmountLessThanAutoApprove = item.AutoDenyWhenAmountLessThanAutoApprove;
            dto.AutoApproveMinAmount = item.AutoApproveMinAmount;
            dto.AutoApproveMaxAmount = item.AutoApproveMaxAmount;
            dto.ApprovalDays = item.ApprovalDays;

            CheckRequestTypeFeeDTO deta;
            // Creates one new fee DTO per entity fee, in enumeration order. Sequence is copied as
            // a value and is not used to sort the list.
            foreach (var det in item.CheckRequestTypeFees)
            {
                deta = new CheckRequestTypeFeeDTO();
                deta.Id = det.Id;
                deta.CheckRequestTypeId = det.CheckRequestTypeId;
                deta.FeeId = det.FeeId;
                deta.Sequence = det.Sequence;
                deta.PaymentAmountType = det.PaymentAmountType;
                deta.CreateByUserId = det.CreateByUserId;
                deta.CreateDate = det.CreateDate;
                deta.ModifyByUserId = det.ModifyByUserId;
                deta.ModifyDate = det.ModifyDate;

                dto.CheckRequestTypeFees.Add(deta);
            }

            return dto;
        }
        /// <summary>
        /// Builds a new entity from the DTO's Id and scalar values, then adds the fee rows.
        /// </summary>
        public static Domain.Entities.CheckRequestType GetDomainEntityFromDTO(CheckRequestTypeDTO item)
        {
            var entity = new Domain.Entities.CheckRequestType();
            entity.Id = item.Id;
            entity.Description = item.Description;
            entity.Sequence = item.Sequence;
            entity.ProgramControl = item.ProgramControl;
            entity.Active = item.Active;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.PartyTypeId = item.PartyTypeId;
            entity.AutoDisburse = item.AutoDisburse;
            entity.IncludePaidFeesOnly = item.IncludePaidFeesOnly;
            entity.MinAmountForApprovalQueue = item.MinAmountForApprovalQueue;
            entity.AutoDenyWhenAmountLessThanAutoApprove = item.AutoDenyWhenAmountLessThanAutoApprove;
            entity.AutoApproveMinAmount = item.AutoApproveMinAmount;
            entity.AutoApproveMaxAmount = item.AutoApproveMaxAmount;
            entity.ApprovalDays = item.ApprovalDays;

            Domain.Entities.CheckRequestTypeFee det;
            // Adds to the new entity's own fee collection, which must already exist. A null
            // CheckRequestTypeFees list on the DTO throws.
            foreach(var itm in item.CheckRequestTypeFees)
            {
                det = new Domain.Entities.CheckRequestTypeFee();
                det.Id = itm.Id;
                det.CheckRequestTypeId = itm.CheckRequestTypeId;
                det.FeeId = itm.FeeId;
                det.Sequence = itm.Sequence;
                det.PaymentAmountType = itm.PaymentAmountType;
                det.CreateByUserId = itm.CreateByUserId;
                det.CreateDate = itm.CreateDate;
                det.ModifyByUserId = itm.ModifyByUserId;
                det.ModifyDate = itm.ModifyDate;

                entity.CheckRequestTypeFees.Add(det);
            }

            return entity;
        }
        /// <summary>
        /// GetType passes the runtime type, so a derived instance is serialized with its own type.
        /// </summary>
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Saves through a temp file and a move. An existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing before any file work means a failure here leaves the target untouched.
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // File.Move refuses an existing destination, so the old target goes first. Deleting a
            // missing file does not throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static CheckRequestTypeDTO LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeDTO>(xml);
        }

        /// <summary>
        /// Reads the whole file and parses it as LoadXML does. A missing file throws
        /// FileNotFoundException.
        /// </summary>
        public static CheckRequestTypeDTO LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeDTO>(xml);
        }
    }
}

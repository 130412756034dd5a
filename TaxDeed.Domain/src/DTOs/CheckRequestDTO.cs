/*
 * Converts a check request entity, together with its queues and each queue's approvals, into a
 * three-level DTO graph and back, and reads and writes that graph as text through the shared
 * Serializer. Both mapping directions copy the same field lists and build every child object new,
 * so the result shares no queue or approval objects with its source. The nested loops store each
 * parent before walking its children. This works because each child is added to the same list
 * object the stored parent holds. CheckRequestDTOs wraps a list of these DTOs and sends each
 * element through the single-item methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// No setter checks its value or compares fields. For example, the three escrow amounts are
    /// stored as given and never computed from each other.
    /// </summary>
    public  class CheckRequestDTO
    {
        public CheckRequestDTO()
        {
            // The queue list is created here because GetDTOFromDomainEntity adds to it right after
            // construction, and that Add would throw on a null list.
            this.CheckRequestQueues = new List<CheckRequestQueueDTO>();
        }
        
        public long Id { get; set; }
	    public decimal? Amount { get; set; }
		public DateTime? RequestDate { get; set; }
		public long? PartyId { get; set; }
        public string ReceiptName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Status { get; set; }
        public string Category { get; set; }
        public string Note { get; set; }
	    /// <summary>
	    /// CreateByUserId and CreateDate are plain value types, so an unset DTO carries 0 and
	    /// DateTime.MinValue. Each later user and date pair below is nullable and stays null until
	    /// set.
	    /// </summary>
	    public long CreateByUserId { get; set; }
	    public DateTime CreateDate { get; set; }
	    public long? ModifyByUserId { get; set; }
	    public DateTime? ModifyDate { get; set; }
	    public long? CashierByUserId { get; set; }
	    public DateTime? CashierDate { get; set; }
	    public long? VoidByUserId { get; set; }
	    public DateTime? VoidDate { get; set; }
	    public DateTime? PriorCashierDate { get; set; }
        public string Location { get; set; }
        public long? CheckRequestNumber { get; set; }
        public string CheckRequestType { get; set; }
        public string CheckNumber { get; set; }
        public DateTime? CheckDate { get; set; }
        public long? SheriffId { get; set; }
        public long? CheckRequestTypeId { get; set; }
        public long? AutoDisburseReceiptID { get; set; }
        public long? BatchId { get; set; }
        public long? PartyLookupId { get; set; }
        public decimal? EscrowBalanceBefore { get; set; }
        public decimal? EscrowAmountApplied { get; set; }
        public decimal? EscrowBalanceAfter { get; set; }
        public string CheckNameLine2 { get; set; }
        public string CheckNameLine3 { get; set; }
        public string CheckNameLine4 { get; set; }
        public string CheckNameCareOf { get; set; }
        public string DocLinks { get; set; }
        /// <summary>
        /// When filled by GetDTOFromDomainEntity, this holds new DTO copies, never the entity's own
        /// queue objects.
        /// </summary>
        public List<CheckRequestQueueDTO> CheckRequestQueues { get; set; }

        /// <summary>
        /// Copies the forty scalar fields one to one, then rebuilds the queues and their approvals.
        /// Example: an entity with two queues, the first with three approvals and the second with
        /// none, yields two queue DTOs; the first holds three approval DTOs and the second an empty
        /// list. A null item, or a null queue or approval collection on it, throws
        /// NullReferenceException.
        /// </summary>
        public static CheckRequestDTO GetDTOFromDomainEntity(CheckRequest item)
        {
            CheckRequestDTO dto = new CheckRequestDTO();
            dto.Id = item.Id;
            dto.Amount = item.Amount;
            dto.RequestDate = item.RequestDate;
            dto.PartyId = item.PartyId;
            dto.ReceiptName = item.ReceiptName;
            dto.Address1 = item.Address1;
            dto.Address2 = item.Address2;
            dto.City = item.City;
            dto.State = item.State;
            dto.Zip = item.Zip;
            dto.Status = item.Status;
            dto.Category = item.Category;
            dto.Note = item.Note;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.CashierByUserId = item.CashierByUserId;
            dto.CashierDate = item.CashierDate;
            dto.VoidByUserId = item.VoidByUserId;
            dto.VoidDate = item.VoidDate;
            dto.PriorCashierDate = item.PriorCashierDate;
            dto.Location = item.Location;
            dto.CheckRequestNumber = item.CheckRequestNumber;
            dto.CheckRequestType = item.CheckRequestType;
            dto.CheckNumber = item.CheckNumber;
            dto.CheckDate = item.CheckDate;
            dto.SheriffId = item.SheriffId;
            dto.CheckRequestTypeId = item.CheckRequestTypeId;
            dto.AutoDisburseReceiptID = item.AutoDisburseReceiptID;
            dto.BatchId = item.BatchId;
            dto.PartyLookupId = item.PartyLookupId;
            dto.EscrowBalanceBefore = item.EscrowBalanceBefore;
            dto.EscrowAmountApplied = item.EscrowAmountApplied;
            dto.EscrowBalanceAfter = item.EscrowBalanceAfter;
            dto.CheckNameLine2 = item.CheckNameLine2;
            dto.CheckNameLine3 = item.CheckNameLine3;
            dto.CheckNameLine4 = item.CheckNameLine4;
            dto.CheckNameCareOf = item.CheckNameCareOf;
            dto.DocLinks = item.DocLinks;

            // Queues keep the entity's enumeration order. Each queue is copied inline here, so a
            // field added to the queue types has to be added to this block and to the matching one
            // in GetDomainEntityFromDTO.
            foreach (var queue in item.CheckRequestQueues)
            {
                CheckRequestQueueDTO queueDTO = new CheckRequestQueueDTO();
                queueDTO.Id = queue.Id;
                queueDTO.CheckRequestId = queue.CheckRequestId;
                queueDTO.VoidDate = queue.VoidDate;
                queueDTO.VoidByUserId = queue.VoidByUserId;
                queueDTO.CheckName = queue.CheckName;
                queueDTO.Address1 = queue.Address1;
                queueDTO.Address2 = queue.Address2;
                queueDTO.City = queue.City;
                queueDTO.State = queue.State;
                queueDTO.Zip = queue.Zip;
                queueDTO.PhoneNumber = queue.PhoneNumber;
                queueDTO.CheckNumber = queue.CheckNumber;
                queueDTO.Amount = queue.Amount;
                queueDTO.ExportDate = queue.ExportDate;
                queueDTO.ExportByUserId = queue.ExportByUserId;
                queueDTO.CombineToId = queue.CombineToId;
                queueDTO.Approved = queue.Approved;
                queueDTO.CreateDate = queue.CreateDate;
                queueDTO.CreateByUserId = queue.CreateByUserId;
                queueDTO.ModifyDate = queue.ModifyDate;
                queueDTO.ModifyByUserId = queue.ModifyByUserId;
                queueDTO.CheckRequestTypeId = queue.CheckRequestTypeId;
                queueDTO.PostDate = queue.PostDate;
                queueDTO.CheckRequestNumber = queue.CheckRequestNumber;
                queueDTO.Denied = queue.Denied;
                queueDTO.CaseNumber = queue.CaseNumber;
                queueDTO.CheckNameLine2 = queue.CheckNameLine2;
                queueDTO.CheckNameLine3 = queue.CheckNameLine3;
                queueDTO.CheckNameLine4 = queue.CheckNameLine4;
                queueDTO.CheckNameCareOf = queue.CheckNameCareOf;
                queueDTO.Note = queue.Note;
                queueDTO.CheckIssueDate = queue.CheckIssueDate;
                queueDTO.ValidDate = queue.ValidDate;
                queueDTO.ByPassValidDate = queue.ByPassValidDate;
                queueDTO.TaxCertificateNumber = queue.TaxCertificateNumber;
                queueDTO.Location = queue.Location;
                queueDTO.ApprovedDate = queue.ApprovedDate;
                queueDTO.DeniedDate = queue.DeniedDate;
                // The queue DTO is stored before its approvals are copied. The loop below adds
                // into the list that this stored queue already references, so the approvals still
                // show up in the result.
                dto.CheckRequestQueues.Add(queueDTO);

                // Writes out inline the same nine fields as
                // CheckRequestQueueApprovalDTO.GetDTOFromDomainEntity. It relies on a new
                // CheckRequestQueueDTO already having a CheckRequestQueueApprovals list to add to.
                foreach (var approval in queue.CheckRequestQueueApprovals)
                {
                    CheckRequestQueueApprovalDTO approvalDTO = new CheckRequestQueueApprovalDTO();
                    approvalDTO.Id = approval.Id;
                    approvalDTO.CheckRequestQueueId = approval.CheckRequestQueueId;
                    approvalDTO.Status = approval.Status;
                    approvalDTO.Comment = approval.Comment;
                    approvalDTO.ApprovalLevelId = approval.ApprovalLevelId;
                    approvalDTO.CreateDate = approval.CreateDate;
                    approvalDTO.CreateByUserId = approval.CreateByUserId;
                    approvalDTO.ModifyDate = approval.ModifyDate;
                    approvalDTO.ModifyByUserId = approval.ModifyByUserId;
                    queueDTO.CheckRequestQueueApprovals.Add(approvalDTO);
                }
            }

            return dto;
        }

        /// <summary>
        /// Mirror of GetDTOFromDomainEntity that builds a new CheckRequest graph; despite its name,
        /// the local dto is the entity being returned. The Add calls below depend on a new
        /// CheckRequest and a new CheckRequestQueue already holding collections to add to.
        /// </summary>
        public static CheckRequest GetDomainEntityFromDTO(CheckRequestDTO item)
        {
            CheckRequest dto = new CheckRequest();

            dto.Id = item.Id;
            dto.Amount = item.Amount;
            dto.RequestDate = item.RequestDate;
            dto.PartyId = item.PartyId;
            dto.ReceiptName = item.ReceiptName;
            dto.Address1 = item.Address1;
            dto.Address2 = item.Address2;
            dto.City = item.City;
            dto.State = item.State;
            dto.Zip = item.Zip;
            dto.Status = item.Status;
            dto.Category = item.Category;
            dto.Note = item.Note;
            // CreateByUserId and CreateDate are copied even when they still hold 0 and
            // DateTime.MinValue from an unset DTO.
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.CashierByUserId = item.CashierByUserId;
            dto.CashierDate = item.CashierDate;
            dto.VoidByUserId = item.VoidByUserId;
            dto.VoidDate = item.VoidDate;
            dto.PriorCashierDate = item.PriorCashierDate;
            dto.Location = item.Location;
            dto.CheckRequestNumber = item.CheckRequestNumber;
            dto.CheckRequestType = item.CheckRequestType;
            dto.CheckNumber = item.CheckNumber;
            dto.CheckDate = item.CheckDate;
            dto.SheriffId = item.SheriffId;
            dto.CheckRequestTypeId = item.CheckRequestTypeId;
            dto.AutoDisburseReceiptID = item.AutoDisburseReceiptID;
            dto.BatchId = item.BatchId;
            dto.PartyLookupId = item.PartyLookupId;
            dto.EscrowBalanceBefore = item.EscrowBalanceBefore;
            dto.EscrowAmountApplied = item.EscrowAmountApplied;
            dto.EscrowBalanceAfter = item.EscrowBalanceAfter;
            dto.CheckNameLine2 = item.CheckNameLine2;
            dto.CheckNameLine3 = item.CheckNameLine3;
            dto.CheckNameLine4 = item.CheckNameLine4;
            dto.CheckNameCareOf = item.CheckNameCareOf;
            dto.DocLinks = item.DocLinks;

            // Queues are added in the order the DTO lists them, and a null CheckRequestQueues list
            // throws here.
            foreach (var queueDTO in item.CheckRequestQueues)
            {
                CheckRequestQueue queue = new CheckRequestQueue();
                queue.Id = queueDTO.Id;
                queue.CheckRequestId = queueDTO.CheckRequestId;
                queue.VoidDate = queueDTO.VoidDate;
                queue.VoidByUserId = queueDTO.VoidByUserId;
                queue.CheckName = queueDTO.CheckName;
                queue.Address1 = queueDTO.Address1;
                queue.Address2 = queueDTO.Address2;
                queue.City = queueDTO.City;
                queue.State = queueDTO.State;
                queue.Zip = queueDTO.Zip;
                queue.PhoneNumber = queueDTO.PhoneNumber;
                queue.CheckNumber = queueDTO.CheckNumber;
                queue.Amount = queueDTO.Amount;
                queue.ExportDate = queueDTO.ExportDate;
                queue.ExportByUserId = queueDTO.ExportByUserId;
                queue.CombineToId = queueDTO.CombineToId;
                queue.Approved = queueDTO.Approved;
                queue.CreateDate = queueDTO.CreateDate;
                queue.CreateByUserId = queueDTO.CreateByUserId;
                queue.ModifyDate = queueDTO.ModifyDate;
                queue.ModifyByUserId = queueDTO.ModifyByUserId;
                queue.CheckRequestTypeId = queueDTO.CheckRequestTypeId;
                queue.PostDate = queueDTO.PostDate;
                queue.CheckRequestNumber = queueDTO.CheckRequestNumber;
                queue.Denied = queueDTO.Denied;
                queue.CaseNumber = queueDTO.CaseNumber;
                queue.CheckNameLine2 = queueDTO.CheckNameLine2;
                queue.CheckNameLine3 = queueDTO.CheckNameLine3;
                queue.CheckNameLine4 = queueDTO.CheckNameLine4;
                queue.CheckNameCareOf = queueDTO.CheckNameCareOf;
                queue.Note = queueDTO.Note;
                queue.CheckIssueDate = queueDTO.CheckIssueDate;
                queue.ValidDate = queueDTO.ValidDate;
                queue.ByPassValidDate = queueDTO.ByPassValidDate;
                queue.TaxCertificateNumber = queueDTO.TaxCertificateNumber;
                queue.Location = queueDTO.Location;
                queue.ApprovedDate = queueDTO.ApprovedDate;
                queue.DeniedDate = queueDTO.DeniedDate;
                // As in the other direction, the queue is attached before its approvals, which
                // land in the collection object this attached queue already holds.
                dto.CheckRequestQueues.Add(queue);

                // Rebuilds approvals inline with the same nine fields that
                // CheckRequestQueueApprovalDTO.GetDomainEntityFromDTO copies.
                foreach (var approvalDTO in queueDTO.CheckRequestQueueApprovals)
                {
                    CheckRequestQueueApproval approval = new CheckRequestQueueApproval();
                    approval.Id = approvalDTO.Id;
                    approval.CheckRequestQueueId = approvalDTO.CheckRequestQueueId;
                    approval.Status = approvalDTO.Status;
                    approval.Comment = approvalDTO.Comment;
                    approval.ApprovalLevelId = approvalDTO.ApprovalLevelId;
                    approval.CreateDate = approvalDTO.CreateDate;
                    approval.CreateByUserId = approvalDTO.CreateByUserId;
                    approval.ModifyDate = approvalDTO.ModifyDate;
                    approval.ModifyByUserId = approvalDTO.ModifyByUserId;
                    queue.CheckRequestQueueApprovals.Add(approval);
                }
            }

            return dto;
        }

        /// <summary>
        /// Hands the serializer the runtime type from GetType, so a derived class is serialized
        /// under its own type. LoadXML is the matching reader.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Same temp file then move sequence as the list classes. It replaces the target if it
        /// exists, and can leave an orphan temp file if the write fails.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();

            // GetTempFileName creates an empty, uniquely named file on disk, and the XML is
            // written there in full before the target is touched.
            string tmpFile = Path.GetTempFileName();
            File.WriteAllText(tmpFile, xml);

            // File.Delete does not throw for a missing file, so saving to a new path works.
            // Removing an existing target first lets File.Move succeed, since Move throws when the
            // destination exists.
            File.Delete(file);
            File.Move(tmpFile, file);
            // After a successful Move the temp path no longer exists, and File.Delete on a missing
            // path returns without error.
            File.Delete(tmpFile);
        }

        public static CheckRequestDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestDTO>(xml);
        }

        /// <summary>
        /// Reads the whole file into a string and reuses LoadXML, so both entry points deserialize
        /// the same way. A missing file throws from File.ReadAllText.
        /// </summary>
        public static CheckRequestDTO LoadXMLFromFile(string file)
        {
            string xml = File.ReadAllText(file);
            return LoadXML(xml);
        }
    }

    /// <summary>
    /// List wrapper whose only state is Items. Its mapping methods loop over elements and call the
    /// single-item methods of CheckRequestDTO, so every element gets the full queue and approval
    /// copy.
    /// </summary>
    public class CheckRequestDTOs
    {
        public CheckRequestDTOs()
        {
            // Items starts empty, so mapping a wrapper with no requests returns an empty list
            // rather than failing on null.
            this.Items = new List<CheckRequestDTO>();
        }

        public List<CheckRequestDTO> Items { get; set; }

        /// <summary>
        /// Keeps input order, one DTO per request. An empty sequence gives an empty Items list, and
        /// a null sequence throws once the loop starts.
        /// </summary>
        public static CheckRequestDTOs GetDTOsFromDomainEntities(IEnumerable<CheckRequest> CheckRequests)
        {
            CheckRequestDTOs dtos = new CheckRequestDTOs();
            CheckRequestDTO dto = null;
            foreach (CheckRequest item in CheckRequests)
            {
                dto = CheckRequestDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }

        /// <summary>
        /// Reads only the dtos argument, never this instance's Items, so the wrapper it is called
        /// on has no effect on the result. Each entity is built by
        /// CheckRequestDTO.GetDomainEntityFromDTO.
        /// </summary>
        public List<CheckRequest> GetDomainEntitiesFromDTOs(CheckRequestDTOs dtos)
        {
            List<CheckRequest> entidades = new List<CheckRequest>();
            CheckRequest entity = null;
            foreach (CheckRequestDTO item in dtos.Items)
            {
                entity = CheckRequestDTO.GetDomainEntityFromDTO(item);
                entidades.Add(entity);
            }
            return entidades;
        }

        /// <summary>
        /// Uses the same runtime-type serialization as the single DTO; LoadXML below reads it back
        /// typed as CheckRequestDTOs.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Replaces the file if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFile, xml);

            // Deleting first keeps File.Move from failing on an existing destination, and a
            // missing target is not an error.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmpFile, file);
            System.IO.File.Delete(tmpFile);
        }

        public static CheckRequestDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestDTOs>(xml);
        }

        /// <summary>
        /// Unlike CheckRequestDTO.LoadXMLFromFile, it calls the serializer directly instead of
        /// going through LoadXML, with the same result.
        /// </summary>
        public static CheckRequestDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}

/*
 * Converts a check request queue record between its domain entity and a flat transfer object, and
 * moves that object to and from XML text or files. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy each scalar property one to one. They also rebuild the nested
 * approval rows as new objects, so the two sides hold separate approval instances afterward. ToXML
 * and both load methods go through the shared Serializer with this type, and SaveToXML builds on
 * ToXML. The constructor's empty approvals list lets the entity-to-DTO copy append rows with no
 * null check.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// Property types must stay assignable to and from the matching entity properties, because both
    /// mapping methods copy them directly. Only Id, CreateDate and CreateByUserId are plain value
    /// types, so a newly constructed instance holds 0, DateTime.MinValue and 0 in them until they
    /// are set.
    /// </summary>
    public class CheckRequestQueueDTO
    {
        /// <summary>
        /// The list starts empty, not null, so GetDTOFromDomainEntity can call Add at once and
        /// callers can enumerate approvals on a record that has none.
        /// </summary>
        public CheckRequestQueueDTO() { 
            this.CheckRequestQueueApprovals = new List<CheckRequestQueueApprovalDTO>();
        }
        public long Id { get; set; }
        public Nullable<long> CheckRequestId { get; set; }
        public Nullable<System.DateTime> VoidDate { get; set; }
        public Nullable<long> VoidByUserId { get; set; }
        public string CheckName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public string CheckNumber { get; set; }
        public Nullable<decimal> Amount { get; set; }
        public Nullable<System.DateTime> ExportDate { get; set; }
        public Nullable<long> ExportByUserId { get; set; }
        public Nullable<long> CombineToId { get; set; }
        public Nullable<bool> Approved { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long CreateByUserId { get; set; }
        public Nullable<System.DateTime> ModifyDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<long> CheckRequestTypeId { get; set; }
        public Nullable<System.DateTime> PostDate { get; set; }
        public Nullable<long> CheckRequestNumber { get; set; }
        public Nullable<bool> Denied { get; set; }
        public string CaseNumber { get; set; }
        public string CheckNameLine2 { get; set; }
        public string CheckNameLine3 { get; set; }
        public string CheckNameLine4 { get; set; }
        public string CheckNameCareOf { get; set; }
        public string Note { get; set; }
        public Nullable<System.DateTime> CheckIssueDate { get; set; }
        public Nullable<System.DateTime> ValidDate { get; set; }
        public Nullable<bool> ByPassValidDate { get; set; }
        public string TaxCertificateNumber { get; set; }
        public string Location { get; set; }
        public Nullable<System.DateTime> ApprovedDate { get; set; }
        public Nullable<System.DateTime> DeniedDate { get; set; }
        /// <summary>
        /// Holds copies of the entity's approval rows. GetDomainEntityFromDTO enumerates this list,
        /// so setting it to null makes that method throw a NullReferenceException.
        /// </summary>
        public List<CheckRequestQueueApprovalDTO> CheckRequestQueueApprovals { get; set; }

        /// <summary>
        /// Builds a new DTO from an entity. Scalars are copied as they are: strings by reference,
        /// and nullable values stay null when null. Each approval is then rebuilt. Throws
        /// NullReferenceException if item or its approvals collection is null.
        /// </summary>
        public static CheckRequestQueueDTO GetDTOFromDomainEntity(Domain.Entities.CheckRequestQueue item)
        {
            var dto = new CheckRequestQueueDTO();
            dto.Id = item.Id;
            dto.CheckRequestId = item.CheckRequestId;
            dto.VoidDate = item.VoidDate;
            dto.VoidByUserId = item.VoidByUserId;
            dto.CheckName = item.CheckName;
            dto.Address1 = item.Address1;
            dto.Address2 = item.Address2;
            dto.City = item.City;
            dto.State = item.State;
            dto.Zip = item.Zip;
            dto.PhoneNumber = item.PhoneNumber;
            dto.CheckNumber = item.CheckNumber;
            dto.Amount = item.Amount;
            dto.ExportDate = item.ExportDate;
            dto.ExportByUserId = item.ExportByUserId;
            dto.CombineToId = item.CombineToId;
            dto.Approved = item.Approved;
            dto.CreateDate = item.CreateDate;
            dto.CreateByUserId = item.CreateByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.CheckRequestTypeId = item.CheckRequestTypeId;
            dto.PostDate = item.PostDate;
            dto.CheckRequestNumber = item.CheckRequestNumber;
            dto.Denied = item.Denied;
            dto.CaseNumber = item.CaseNumber;
            dto.CheckNameLine2 = item.CheckNameLine2;
            dto.CheckNameLine3 = item.CheckNameLine3;
            dto.CheckNameLine4 = item.CheckNameLine4;
            dto.CheckNameCareOf = item.CheckNameCareOf;
            dto.Note = item.Note;
            dto.CheckIssueDate = item.CheckIssueDate;
            dto.ValidDate = item.ValidDate;
            dto.ByPassValidDate = item.ByPassValidDate;
            dto.TaxCertificateNumber = item.TaxCertificateNumber;
            dto.Location = item.Location;
            dto.ApprovedDate = item.ApprovedDate;
            dto.DeniedDate = item.DeniedDate;

            // Creates one new approval DTO per entity approval, in the order the entity collection
            // enumerates. An entity with two approvals yields a list of two. An entity with none
            // leaves the constructor's empty list.
            CheckRequestQueueApprovalDTO deta;
            foreach (var det in item.CheckRequestQueueApprovals)
            {
                deta = new CheckRequestQueueApprovalDTO();
                deta.Id = det.Id;
                deta.CheckRequestQueueId = det.CheckRequestQueueId;
                deta.Status = det.Status;
                deta.Comment = det.Comment;
                deta.ApprovalLevelId = det.ApprovalLevelId;
                deta.CreateDate = det.CreateDate;
                deta.CreateByUserId = det.CreateByUserId;
                deta.ModifyDate = det.ModifyDate;
                deta.ModifyByUserId = det.ModifyByUserId;

                dto.CheckRequestQueueApprovals.Add(deta);
            }

            return dto;
        }
        /// <summary>
        /// Reverse mapping into a new entity. The DTO's Id is copied unchanged, including 0 on a
        /// DTO that was built with the constructor and never filled.
        /// </summary>
        public static Domain.Entities.CheckRequestQueue GetDomainEntityFromDTO(CheckRequestQueueDTO item)
        {
            var entity = new Domain.Entities.CheckRequestQueue();
            entity.Id = item.Id;
            entity.CheckRequestId = item.CheckRequestId;
            entity.VoidDate = item.VoidDate;
            entity.VoidByUserId = item.VoidByUserId;
            entity.CheckName = item.CheckName;
            entity.Address1 = item.Address1;
            entity.Address2 = item.Address2;
            entity.City = item.City;
            entity.State = item.State;
            entity.Zip = item.Zip;
            entity.PhoneNumber = item.PhoneNumber;
            entity.CheckNumber = item.CheckNumber;
            entity.Amount = item.Amount;
            entity.ExportDate = item.ExportDate;
            entity.ExportByUserId = item.ExportByUserId;
            entity.CombineToId = item.CombineToId;
            entity.Approved = item.Approved;
            entity.CreateDate = item.CreateDate;
            entity.CreateByUserId = item.CreateByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.CheckRequestTypeId = item.CheckRequestTypeId;
            entity.PostDate = item.PostDate;
            entity.CheckRequestNumber = item.CheckRequestNumber;
            entity.Denied = item.Denied;
            entity.CaseNumber = item.CaseNumber;
            entity.CheckNameLine2 = item.CheckNameLine2;
            entity.CheckNameLine3 = item.CheckNameLine3;
            entity.CheckNameLine4 = item.CheckNameLine4;
            entity.CheckNameCareOf = item.CheckNameCareOf;
            entity.Note = item.Note;
            entity.CheckIssueDate = item.CheckIssueDate;
            entity.ValidDate = item.ValidDate;
            entity.ByPassValidDate = item.ByPassValidDate;
            entity.TaxCertificateNumber = item.TaxCertificateNumber;
            entity.Location = item.Location;
            entity.ApprovedDate = item.ApprovedDate;
            entity.DeniedDate = item.DeniedDate;

            // Appends to the collection that the new entity already carries, so this relies on the
            // entity creating that collection. The DTO's list must be non-null.
            Domain.Entities.CheckRequestQueueApproval det;
            foreach(var itm in item.CheckRequestQueueApprovals)
            {
                det = new Domain.Entities.CheckRequestQueueApproval();
                det.Id = itm.Id;
                det.CheckRequestQueueId = itm.CheckRequestQueueId;
                det.Status = itm.Status;
                det.Comment = itm.Comment;
                det.ApprovalLevelId = itm.ApprovalLevelId;
                det.CreateDate = itm.CreateDate;
                det.CreateByUserId = itm.CreateByUserId;
                det.ModifyDate = itm.ModifyDate;
                det.ModifyByUserId = itm.ModifyByUserId;

                entity.CheckRequestQueueApprovals.Add(det);
            }

            return entity;
        }
        /// <summary>
        /// Passes the runtime type rather than a fixed type, so an instance of a derived class is
        /// serialized as its own type.
        /// </summary>
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Writes the XML to a fresh temp file first, then moves it to the target. The target name
        /// only appears after all text has been written. An existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing first means a serialization error throws before any file is created or
            // the target is removed.
            var xml = ToXML();

            // GetTempFileName creates a uniquely named empty file in the user's temp folder and
            // returns its full path. WriteAllText then overwrites that empty file.
            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // The two-argument File.Move throws when the destination exists, so the old target is
            // removed first. File.Delete does not throw when the target is absent, so a first save
            // works too.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        /// <summary>
        /// Parses XML text, such as ToXML output, back into a new instance through the shared
        /// Serializer.
        /// </summary>
        public static CheckRequestQueueDTO LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestQueueDTO>(xml);
        }

        /// <summary>
        /// ReadAllText loads the whole file, and throws FileNotFoundException if the file is
        /// missing. The text is then parsed the same way as in LoadXML.
        /// </summary>
        public static CheckRequestQueueDTO LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestQueueDTO>(xml);
        }
    }
}

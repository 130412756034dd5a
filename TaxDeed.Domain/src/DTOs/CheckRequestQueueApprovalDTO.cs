/*
 * Holds one approval record of a check request queue as a flat set of values, copies it field by
 * field to and from the CheckRequestQueueApproval entity, and serializes it through the shared
 * Serializer. A companion wrapper does the same for a list, mapping each element through the
 * single-item methods. CheckRequestDTO copies approvals with its own inline loop over the same
 * fields instead of calling these methods, so a field added here must be added there too.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System;
using System.IO;
namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestQueueApprovalDTO
    {
	    public CheckRequestQueueApprovalDTO()
	    { 
	    }
        
            public long Id {get;set;}
	        public long? CheckRequestQueueId {get;set;}
	        public string Status {get;set;}
	        public string Comment {get;set;}
	        public long? ApprovalLevelId {get;set;}
	        /// <summary>
	        /// CreateDate and CreateByUserId are non-nullable, so a new DTO reads DateTime.MinValue
	        /// and 0 until they are set, while the modify pair stays null.
	        /// </summary>
	        public DateTime CreateDate {get;set;}
	        public long CreateByUserId {get;set;}
	        public DateTime? ModifyDate {get;set;}
	        public long? ModifyByUserId {get;set;}

        /// <summary>
        /// Copies all nine values one to one. GetDomainEntityFromDTO copies the same nine back, so
        /// a round trip gives an equal set of values in a new object.
        /// </summary>
        public static CheckRequestQueueApprovalDTO GetDTOFromDomainEntity(CheckRequestQueueApproval item)
        {
            CheckRequestQueueApprovalDTO dto = new CheckRequestQueueApprovalDTO();
            dto.Id = item.Id;
            dto.CheckRequestQueueId = item.CheckRequestQueueId;
            dto.Status = item.Status;
            dto.Comment = item.Comment;
            dto.ApprovalLevelId = item.ApprovalLevelId;
            dto.CreateDate = item.CreateDate;
            dto.CreateByUserId = item.CreateByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            return dto;	    
        }

        public static CheckRequestQueueApproval GetDomainEntityFromDTO(CheckRequestQueueApprovalDTO item)
        {
            CheckRequestQueueApproval dto = new CheckRequestQueueApproval();
            dto.Id = item.Id;
            dto.CheckRequestQueueId = item.CheckRequestQueueId;
            dto.Status = item.Status;
            dto.Comment = item.Comment;
            dto.ApprovalLevelId = item.ApprovalLevelId;
            dto.CreateDate = item.CreateDate;
            dto.CreateByUserId = item.CreateByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            return dto;	    
        }

        /// <summary>
        /// Passes the runtime type rather than a fixed one, and LoadXML reads text back with
        /// DeserializeResponse typed to this class.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes through a temp file and then moves it. This replaces the target file if it
        /// already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tmpFile = Path.GetTempFileName();
            File.WriteAllText(tmpFile, xml);

            // A missing target is not an error for File.Delete. Clearing an existing one lets the
            // Move succeed, since a destination that exists would make it throw.
            File.Delete(file);
            File.Move(tmpFile, file);
            File.Delete(tmpFile);
        }

        public static CheckRequestQueueApprovalDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApprovalDTO>(xml);
        }

        public static CheckRequestQueueApprovalDTO LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApprovalDTO>(System.IO.File.ReadAllText(file));
        }
    }

    public class CheckRequestQueueApprovalDTOs
    {
        /// <summary>
        /// Starts Items empty so callers can add without a null check.
        /// </summary>
        public CheckRequestQueueApprovalDTOs()
        {
            this.Items = new List<CheckRequestQueueApprovalDTO>();
        }

        public List<CheckRequestQueueApprovalDTO> Items { get; set; }

        /// <summary>
        /// Makes one DTO per entity in enumeration order: three approvals give three Items, and
        /// none gives an empty list.
        /// </summary>
        public static CheckRequestQueueApprovalDTOs GetDTOsFromDomainEntities(IEnumerable<CheckRequestQueueApproval> CheckRequestQueueApprovals)
        {
            CheckRequestQueueApprovalDTOs dtos = new CheckRequestQueueApprovalDTOs();
            CheckRequestQueueApprovalDTO dto = null;
            foreach (CheckRequestQueueApproval item in CheckRequestQueueApprovals)
            {
                dto = CheckRequestQueueApprovalDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }

        /// <summary>
        /// Ignores this instance's Items and walks only the dtos argument. A null argument or a
        /// null Items list throws.
        /// </summary>
        public List<CheckRequestQueueApproval> GetDomainEntitiesFromDTOs(CheckRequestQueueApprovalDTOs dtos)
        {
            List<CheckRequestQueueApproval> entidades = new List<CheckRequestQueueApproval>();
            CheckRequestQueueApproval entity = null;
            foreach (CheckRequestQueueApprovalDTO item in dtos.Items)
            {
                entity = CheckRequestQueueApprovalDTO.GetDomainEntityFromDTO(item);
                entidades.Add(entity);
            }
            return entidades;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Same temp file and move steps as the single DTO. An existing target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFile, xml);

            System.IO.File.Delete(file);
            System.IO.File.Move(tmpFile, file);
            System.IO.File.Delete(tmpFile);
        }

        public static CheckRequestQueueApprovalDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApprovalDTOs>(xml);
        }

        /// <summary>
        /// Reads the whole file into memory before deserializing, and a missing file throws from
        /// File.ReadAllText.
        /// </summary>
        public static CheckRequestQueueApprovalDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CheckRequestQueueApprovalDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}

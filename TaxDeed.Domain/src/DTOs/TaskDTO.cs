/*
 * Carries one Task record as a flat DTO, with explicit copy methods in both directions between the
 * domain entity and the DTO. Each mapping builds a new object and assigns all fifteen properties
 * declared here, so a property added to one side must be added to both methods. The XML methods
 * serialize or restore the DTO through the shared Serializer, from a string or from a file.
 */
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaskDTO
    {
        public TaskDTO()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// Every id here except Id and CreateByUserId is nullable, so "not set" stays null and is
        /// never turned into 0.
        /// </summary>
        public long? CaseId { get; set; }

        public string Description { get; set; }

        public DateTime? TaskDate { get; set; }

        public bool? Completed { get; set; }

        public long? CompletedByUserId { get; set; }

        public DateTime? CompletedByDate { get; set; }

        /// <summary>
        /// CreateByUserId and CreateDate have no null state. On a new DTO they read 0 and
        /// DateTime.MinValue until they are assigned.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public long? TaskTypeId { get; set; }

        /// <summary>
        /// Sequence is copied as it is. Nothing here orders tasks by it or checks that it is
        /// unique.
        /// </summary>
        public int? Sequence { get; set; }

        public long? PartyId { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// The parameter type is spelled with its full namespace, so Task here is the domain entity
        /// and not another type named Task. A null item throws on the first read.
        /// </summary>
        public static TaskDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.Task item)
        {
            TaskDTO dto = new TaskDTO();
            dto.Id = item.Id;
            dto.CaseId = item.CaseId;
            dto.Description = item.Description;
            dto.TaskDate = item.TaskDate;
            dto.Completed = item.Completed;
            dto.CompletedByUserId = item.CompletedByUserId;
            dto.CompletedByDate = item.CompletedByDate;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.TaskTypeId = item.TaskTypeId;
            dto.Sequence = item.Sequence;
            dto.PartyId = item.PartyId;
            dto.Memo = item.Memo;
            return dto;
        }

        /// <summary>
        /// Returns a new entity. Completed, CompletedByUserId and CompletedByDate are copied on
        /// their own, so nothing here keeps them consistent with each other.
        /// </summary>
        public static TaxDeed.Domain.Entities.Task GetDomainEntityFromDTO(TaskDTO item)
        {
            TaxDeed.Domain.Entities.Task entity = new TaxDeed.Domain.Entities.Task();
            entity.Id = item.Id;
            entity.CaseId = item.CaseId;
            entity.Description = item.Description;
            entity.TaskDate = item.TaskDate;
            entity.Completed = item.Completed;
            entity.CompletedByUserId = item.CompletedByUserId;
            entity.CompletedByDate = item.CompletedByDate;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.TaskTypeId = item.TaskTypeId;
            entity.Sequence = item.Sequence;
            entity.PartyId = item.PartyId;
            entity.Memo = item.Memo;
            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file and then moves it to the target. Replaces the target if it already
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The two-argument File.Move throws if the destination exists, which is why the target
            // is deleted first. A missing target causes no error.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaskDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaskDTO>(xml);
        }

        public static TaskDTO LoadXMLFromFile(string file)
        {
            // Loads the whole file as one string before it is deserialized.
            return Serializer.DeserializeResponse<TaskDTO>(System.IO.File.ReadAllText(file));
        }
    }
}

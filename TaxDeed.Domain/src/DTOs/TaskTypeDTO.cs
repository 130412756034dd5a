/*
 * Carries one TaskType record as a flat DTO, with static copy methods in each direction and XML
 * round-tripping through the shared Serializer. Both mapping methods build a new object and assign
 * all twelve properties declared here, so the two methods must stay in step when a property is
 * added.
 */
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaskTypeDTO
    {
        public TaskTypeDTO()
        {
        }

        public long Id { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public int? Sequence { get; set; }

        /// <summary>
        /// AddWithNewCase and AddUpdateWhenSaleDateChanges are nullable flags, so null, false and
        /// true are three separate states that are copied through unchanged.
        /// </summary>
        public bool? AddWithNewCase { get; set; }

        public bool? AddUpdateWhenSaleDateChanges { get; set; }

        /// <summary>
        /// DueDateCalculation is only stored and copied as text. Nothing here parses or evaluates
        /// it.
        /// </summary>
        public string DueDateCalculation { get; set; }

        public string ProgramControl { get; set; }

        /// <summary>
        /// Reads the entity without changing it. A null item throws on the first property access.
        /// </summary>
        public static TaskTypeDTO GetDTOFromDomainEntity(TaskType item)
        {
            TaskTypeDTO dto = new TaskTypeDTO();
            dto.Id = item.Id;
            dto.Code = item.Code;
            dto.Description = item.Description;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.Sequence = item.Sequence;
            dto.AddWithNewCase = item.AddWithNewCase;
            dto.AddUpdateWhenSaleDateChanges = item.AddUpdateWhenSaleDateChanges;
            dto.DueDateCalculation = item.DueDateCalculation;
            dto.ProgramControl = item.ProgramControl;
            return dto;
        }

        /// <summary>
        /// Id, CreateByUserId and CreateDate are not nullable, so a DTO that never had them set
        /// yields an entity with 0, 0 and DateTime.MinValue.
        /// </summary>
        public static TaskType GetDomainEntityFromDTO(TaskTypeDTO item)
        {
            TaskType entity = new TaskType();
            entity.Id = item.Id;
            entity.Code = item.Code;
            entity.Description = item.Description;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.Sequence = item.Sequence;
            entity.AddWithNewCase = item.AddWithNewCase;
            entity.AddUpdateWhenSaleDateChanges = item.AddUpdateWhenSaleDateChanges;
            entity.DueDateCalculation = item.DueDateCalculation;
            entity.ProgramControl = item.ProgramControl;
            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Serializes to a temp file and then moves it onto the target. Replaces the target if it
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The target must be gone before the two-argument File.Move, which throws on an
            // existing destination. File.Delete does nothing when the file is absent.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaskTypeDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaskTypeDTO>(xml);
        }

        public static TaskTypeDTO LoadXMLFromFile(string file)
        {
            // ReadAllText loads the entire file, and its contents are deserialized the same way as
            // in LoadXML.
            return Serializer.DeserializeResponse<TaskTypeDTO>(System.IO.File.ReadAllText(file));
        }
    }
}

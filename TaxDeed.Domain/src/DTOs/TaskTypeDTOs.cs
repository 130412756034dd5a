/*
 * Groups TaskTypeDTO items so that a list of TaskType entities can be converted and written to or
 * read from one XML document. Each mapping method delegates element by element to TaskTypeDTO and
 * keeps the input order.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaskTypeDTOs
    {
        public TaskTypeDTOs()
        {
            // Items is never null after construction, so the loop below can Add at once.
            Items = new List<TaskTypeDTO>();
        }

        public List<TaskTypeDTO> Items { get; set; }

        /// <summary>
        /// Two TaskType entities become two DTOs at positions 0 and 1. An empty sequence gives an
        /// empty wrapper, and a null one throws in the foreach.
        /// </summary>
        public static TaskTypeDTOs GetDTOsFromDomainEntities(IEnumerable<TaskType> TaskTypes)
        {
            TaskTypeDTOs dtos = new TaskTypeDTOs();
            TaskTypeDTO dto = null;
            foreach (var item in TaskTypes)
            {
                dto = TaskTypeDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Reads the argument's Items, not this object's. The result is a new list that the caller
        /// owns.
        /// </summary>
        public List<TaskType> GetDomainEntitiesFromDTOs(TaskTypeDTOs dtos)
        {
            List<TaskType> TaskTypes = new List<TaskType>();
            TaskType TaskType = null;

            foreach (var item in dtos.Items)
            {
                TaskType = TaskTypeDTO.GetDomainEntityFromDTO(item);
                TaskTypes.Add(TaskType);
            }

            return TaskTypes;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move. Replaces the target if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // Deleting first lets the two-argument File.Move succeed, since it throws when the
            // destination exists. A missing target does not raise an error.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaskTypeDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaskTypeDTOs>(xml);
        }

        public static TaskTypeDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<TaskTypeDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}

/*
 * Bundles TaskDTO items so that a batch of Task entities can be mapped and saved or loaded as a
 * single XML document. Both mapping methods loop over the input and call TaskDTO's per-item
 * converters, keeping the order.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaskDTOs
    {
        public TaskDTOs()
        {
            // The list exists from construction, so Add never hits null.
            Items = new List<TaskDTO>();
        }

        public List<TaskDTO> Items { get; set; }

        /// <summary>
        /// Task resolves to TaxDeed.Domain.Entities.Task because System.Threading.Tasks is not
        /// imported. An empty input gives an empty Items list.
        /// </summary>
        public static TaskDTOs GetDTOsFromDomainEntities(IEnumerable<Task> Tasks)
        {
            TaskDTOs dtos = new TaskDTOs();
            TaskDTO dto = null;
            foreach (var item in Tasks)
            {
                dto = TaskDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Uses the dtos parameter and ignores this instance's own Items.
        /// </summary>
        public List<Task> GetDomainEntitiesFromDTOs(TaskDTOs dtos)
        {
            List<Task> Tasks = new List<Task>();
            Task Task = null;

            foreach (var item in dtos.Items)
            {
                Task = TaskDTO.GetDomainEntityFromDTO(item);
                Tasks.Add(Task);
            }

            return Tasks;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Replaces the file at the target path if one is already there.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The old target is removed before the move because the two-argument File.Move does
            // not overwrite. Deleting a missing file is silent.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaskDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaskDTOs>(xml);
        }

        public static TaskDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<TaskDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}

/*
 * Holds a list of workstation DTOs and converts whole sets between entities and DTOs by calling
 * WorkStationDTO's single-item mappers in input order. The whole list serializes as one XML
 * document through the shared Serializer, and it can be written to a file through a temp file or
 * read back from text or a file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Collections.Generic;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class WorkStationDTOs
    {
        public WorkStationDTOs()
        {
            // Items starts empty, so an unfilled instance iterates and serializes without a null
            // check.
            Items = new List<WorkStationDTO>();
        }

        public List<WorkStationDTO> Items { get; set; }

        public static WorkStationDTOs GetDTOsFromDomainEntities(IEnumerable<WorkStation> WorkStations)
        {
            WorkStationDTOs entity = new WorkStationDTOs();
            WorkStationDTO item = null;
            // Empty input gives an empty Items list. A null sequence or a null element throws.
            foreach (WorkStation workStation in WorkStations)
            {
                item = WorkStationDTO.GetDTOFromDomainEntity(workStation);
                entity.Items.Add(item);
            }

            return entity;
        }

        /// <summary>
        /// Reads only the argument's Items list, not this instance's, and returns a new list of new
        /// entities.
        /// </summary>
        public List<WorkStation> GetDomainEntitiesFromDTOs(WorkStationDTOs dtos)
        {
            List<WorkStation> WorkStations = new List<WorkStation>();
            WorkStation workStation = null;
            foreach (var item in dtos.Items)
            {
                workStation = WorkStationDTO.GetDomainEntityFromDTO(item);
                WorkStations.Add(workStation);
            }

            return WorkStations;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The target is deleted first because File.Move throws when the destination exists. A
            // missing target is simply skipped by File.Delete.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a WorkStationDTOs object.
        /// </summary>
        public static WorkStationDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<WorkStationDTOs>(xml);
        }

        public static WorkStationDTOs LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}

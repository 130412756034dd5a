/*
 * Maps action headers, together with their child action details, between
 * TaxDeed.Domain.Entities.ActionHeader and an XML-serializable DTO. ActionHeaderDTO copies its own
 * eight properties, then builds one new child per detail. It copies the detail fields inline
 * instead of calling ActionDetailDTO's mappers, so both places have to change together when a
 * detail field is added. ActionHeaderDTOs converts sequences of headers through the single-header
 * mappers, carrying each header's details along. Both types read and write XML through the shared
 * Serializer.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class ActionHeaderDTO
    {
        /// <summary>
        /// ActionDetails starts as an empty list so the mappers can add children directly.
        /// </summary>
        public ActionHeaderDTO() { ActionDetails = new List<ActionDetailDTO>(); }

        public long Id { get; set; }
        public string ActionName { get; set; }
        public long CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<DateTime> ModifyDate { get; set; }
        /// <summary>
        /// Active is nullable, so a header can be active, inactive or unset, and the mappers keep
        /// null as null.
        /// </summary>
        public Nullable<bool> Active { get; set; }
        public string ProgramControl { get; set; }

        /// <summary>
        /// Children belong to this header. Mapping creates new child objects, so editing a mapped
        /// child leaves the source's children untouched.
        /// </summary>
        public List<ActionDetailDTO> ActionDetails { get; set; }

        public static ActionHeaderDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.ActionHeader item)
        {
            ActionHeaderDTO result = new ActionHeaderDTO();
            result.Id = item.Id;
            result.ActionName = item.ActionName;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.Active = item.Active;
            result.ProgramControl = item.ProgramControl;
            // Walks the entity's ActionDetails, which must not be null, and adds one new
            // ActionDetailDTO per detail with the same eight values, in the entity's enumeration
            // order. A header with two details gives an ActionDetails count of 2.
            foreach (var detail in item.ActionDetails)
            {
                ActionDetailDTO temp = new ActionDetailDTO();
                temp.Id = detail.Id;
                temp.ActionId = detail.ActionId;
                temp.FeeId = detail.FeeId;
                temp.Sequence = detail.Sequence;
                temp.CreateByUserId = detail.CreateByUserId;
                temp.CreateDate = detail.CreateDate;
                temp.ModifyByUserId = detail.ModifyByUserId;
                temp.ModifyDate = detail.ModifyDate;
                result.ActionDetails.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// Reverse of GetDTOFromDomainEntity: builds a new entity, copies the header values and
        /// then each detail.
        /// </summary>
        public static TaxDeed.Domain.Entities.ActionHeader GetDomainEntityFromDTO(ActionHeaderDTO item)
        {
            TaxDeed.Domain.Entities.ActionHeader result = new TaxDeed.Domain.Entities.ActionHeader();
            result.Id = item.Id;
            result.ActionName = item.ActionName;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.Active = item.Active;
            result.ProgramControl = item.ProgramControl;
            foreach (var detail in item.ActionDetails)
            {
                TaxDeed.Domain.Entities.ActionDetail temp = new TaxDeed.Domain.Entities.ActionDetail();
                temp.Id = detail.Id;
                temp.ActionId = detail.ActionId;
                temp.FeeId = detail.FeeId;
                temp.Sequence = detail.Sequence;
                temp.CreateByUserId = detail.CreateByUserId;
                temp.CreateDate = detail.CreateDate;
                temp.ModifyByUserId = detail.ModifyByUserId;
                temp.ModifyDate = detail.ModifyDate;
                // Adds straight to the new entity's ActionDetails, so that collection has to exist
                // once the entity is constructed.
                result.ActionDetails.Add(temp);
            }
            return result;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file, then copies it into place, overwriting any existing target,
        /// and deletes the temp file.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static ActionHeaderDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ActionHeaderDTO>(xml);
        }

        public static ActionHeaderDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory before parsing.
            return Serializer.DeserializeResponse<ActionHeaderDTO>(File.ReadAllText(file));
        }
    }

    public class ActionHeaderDTOs // typed list of ActionHeaderDTO
    {
        /// <summary>
        /// Items is created empty so Add works at once.
        /// </summary>
        public ActionHeaderDTOs() { Items = new List<ActionHeaderDTO>(); }

        public List<ActionHeaderDTO> Items { get; set; }

        /// <summary>
        /// Maps each header with its details in source order. The header mapper throws for any
        /// header whose ActionDetails is null.
        /// </summary>
        public static ActionHeaderDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.ActionHeader> ActionHeaders)
        {
            ActionHeaderDTOs result = new ActionHeaderDTOs();
            ActionHeaderDTO temp = null;

            foreach (var item in ActionHeaders)
            {
                temp = ActionHeaderDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// Reads only the dtos argument. Each DTO's ActionDetails must be non-null, because the
        /// header mapper enumerates it.
        /// </summary>
        public List<TaxDeed.Domain.Entities.ActionHeader> GetDomainEntitiesFromDTOs(ActionHeaderDTOs dtos)
        {
            List<TaxDeed.Domain.Entities.ActionHeader> result = new List<TaxDeed.Domain.Entities.ActionHeader>();
            TaxDeed.Domain.Entities.ActionHeader temp = null;

            foreach (var item in dtos.Items)
            {
                temp = ActionHeaderDTO.GetDomainEntityFromDTO(item);
                result.Add(temp);
            }
            return result;
        }

        public string ToXML()
        {
            // Serializes the wrapper with its runtime type.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Same temp-then-copy save; an existing target file is overwritten.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static ActionHeaderDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ActionHeaderDTOs>(xml);
        }

        public static ActionHeaderDTOs LoadXMLFromFile(string file)
        {
            // Loads a saved header list from disk.
            return Serializer.DeserializeResponse<ActionHeaderDTOs>(File.ReadAllText(file));
        }
    }
}

/*
 * Moves action detail records, each holding ActionId, FeeId and Sequence plus audit fields,
 * between TaxDeed.Domain.Entities.ActionDetail and an XML-serializable DTO. ActionDetailDTO copies
 * its eight properties in both directions. ActionDetailDTOs wraps a list and converts sequences by
 * calling those per-record mappers in turn. Text and file conversion go through the shared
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
    public class ActionDetailDTO
    {
        public ActionDetailDTO() { }

        public long Id { get; set; }
        public Nullable<long> ActionId { get; set; }
        public Nullable<long> FeeId { get; set; }
        /// <summary>
        /// Sequence is a nullable decimal: it may be absent or fractional, and the mappers copy it
        /// without rounding.
        /// </summary>
        public Nullable<decimal> Sequence { get; set; }
        /// <summary>
        /// CreateByUserId and CreateDate are not nullable, so a DTO built without them carries 0
        /// and DateTime.MinValue.
        /// </summary>
        public long CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<DateTime> ModifyDate { get; set; }

        /// <summary>
        /// Creates a fresh DTO and copies all eight values; a null entity throws
        /// NullReferenceException.
        /// </summary>
        public static ActionDetailDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.ActionDetail item)
        {
            ActionDetailDTO result = new ActionDetailDTO();
            result.Id = item.Id;
            result.ActionId = item.ActionId;
            result.FeeId = item.FeeId;
            result.Sequence = item.Sequence;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        /// <summary>
        /// Copies the same eight values into a new entity. Id is taken as is, so a DTO whose Id was
        /// never set yields an entity with Id 0.
        /// </summary>
        public static TaxDeed.Domain.Entities.ActionDetail GetDomainEntityFromDTO(ActionDetailDTO item)
        {
            TaxDeed.Domain.Entities.ActionDetail result = new TaxDeed.Domain.Entities.ActionDetail();
            result.Id = item.Id;
            result.ActionId = item.ActionId;
            result.FeeId = item.FeeId;
            result.Sequence = item.Sequence;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        public string ToXML()
        {
            // Serializes with the runtime type of this instance.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file, then copies it into place, replacing any existing target,
        /// and deletes the temp file.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The temp file sits in the user's temp folder; only the copy step touches the target
            // path.
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static ActionDetailDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ActionDetailDTO>(xml);
        }

        public static ActionDetailDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file as text, then parses it.
            return Serializer.DeserializeResponse<ActionDetailDTO>(File.ReadAllText(file));
        }
    }

    public class ActionDetailDTOs // typed list of ActionDetailDTO
    {
        /// <summary>
        /// Items is created empty so Add can be called immediately.
        /// </summary>
        public ActionDetailDTOs() { Items = new List<ActionDetailDTO>(); }

        public List<ActionDetailDTO> Items { get; set; }

        /// <summary>
        /// Creates one DTO per entity in source order: three entities give an Items count of 3, at
        /// indexes 0 to 2. A null sequence throws.
        /// </summary>
        public static ActionDetailDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.ActionDetail> ActionDetails)
        {
            ActionDetailDTOs result = new ActionDetailDTOs();
            ActionDetailDTO temp = null;

            foreach (var item in ActionDetails)
            {
                temp = ActionDetailDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// Converts the argument's Items, not this instance's, into new entities in the same order.
        /// </summary>
        public List<TaxDeed.Domain.Entities.ActionDetail> GetDomainEntitiesFromDTOs(ActionDetailDTOs dtos)
        {
            List<TaxDeed.Domain.Entities.ActionDetail> result = new List<TaxDeed.Domain.Entities.ActionDetail>();
            TaxDeed.Domain.Entities.ActionDetail temp = null;

            foreach (var item in dtos.Items)
            {
                temp = ActionDetailDTO.GetDomainEntityFromDTO(item);
                result.Add(temp);
            }
            return result;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Same temp-then-copy save; it replaces the target file if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static ActionDetailDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ActionDetailDTOs>(xml);
        }

        public static ActionDetailDTOs LoadXMLFromFile(string file)
        {
            // Loads a saved list from disk.
            return Serializer.DeserializeResponse<ActionDetailDTOs>(File.ReadAllText(file));
        }
    }
}

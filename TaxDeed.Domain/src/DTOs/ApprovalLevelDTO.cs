/*
 * Maps approval level records, which hold an ApprovalRank, a MaxAmount, a Code, a RightName and an
 * optional CheckRequestTypeId, between TaxDeed.Domain.Entities.ApprovalLevel and an
 * XML-serializable DTO. ApprovalLevelDTO copies its eleven properties each way, and
 * ApprovalLevelDTOs converts whole sequences by calling those mappers per item. Saving to a file
 * deletes the target and moves the temp file into place rather than copying over it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class ApprovalLevelDTO
    {
        public ApprovalLevelDTO() { }

        public long Id { get; set; }
        /// <summary>
        /// ApprovalRank and MaxAmount are nullable. The mappers copy null as null, so a level
        /// without a MaxAmount never gains a MaxAmount of 0.
        /// </summary>
        public Nullable<int> ApprovalRank { get; set; }
        public Nullable<decimal> MaxAmount { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string RightName { get; set; }
        public DateTime CreateDate { get; set; }
        public long CreateByUserId { get; set; }
        public Nullable<DateTime> ModifyDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<long> CheckRequestTypeId { get; set; }

        /// <summary>
        /// Copies all eleven values into a new DTO; a null entity throws NullReferenceException.
        /// </summary>
        public static ApprovalLevelDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.ApprovalLevel item)
        {
            ApprovalLevelDTO result = new ApprovalLevelDTO();
            result.Id = item.Id;
            result.ApprovalRank = item.ApprovalRank;
            result.MaxAmount = item.MaxAmount;
            result.Code = item.Code;
            result.Description = item.Description;
            result.RightName = item.RightName;
            result.CreateDate = item.CreateDate;
            result.CreateByUserId = item.CreateByUserId;
            result.ModifyDate = item.ModifyDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.CheckRequestTypeId = item.CheckRequestTypeId;
            return result;
        }

        /// <summary>
        /// Copies the same eleven values into a new entity, including Id and the audit fields,
        /// unchanged.
        /// </summary>
        public static TaxDeed.Domain.Entities.ApprovalLevel GetDomainEntityFromDTO(ApprovalLevelDTO item)
        {
            TaxDeed.Domain.Entities.ApprovalLevel result = new TaxDeed.Domain.Entities.ApprovalLevel();
            result.Id = item.Id;
            result.ApprovalRank = item.ApprovalRank;
            result.MaxAmount = item.MaxAmount;
            result.Code = item.Code;
            result.Description = item.Description;
            result.RightName = item.RightName;
            result.CreateDate = item.CreateDate;
            result.CreateByUserId = item.CreateByUserId;
            result.ModifyDate = item.ModifyDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.CheckRequestTypeId = item.CheckRequestTypeId;
            return result;
        }

        public string ToXML()
        {
            // Serializes with the runtime type of this instance.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file, then moves it into place. An existing target is replaced, and the
        /// delete after the move finds nothing to remove.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The temp file is created empty here and filled by the next call.
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            // File.Move throws when the destination exists, so the target is removed first.
            // File.Delete does nothing when the file is absent, so a first save works too. Between
            // these two calls no file exists at the target path.
            System.IO.File.Delete(file);
            System.IO.File.Move(filename, file);
            System.IO.File.Delete(filename);
        }

        public static ApprovalLevelDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ApprovalLevelDTO>(xml);
        }

        public static ApprovalLevelDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory, then parses it.
            return Serializer.DeserializeResponse<ApprovalLevelDTO>(File.ReadAllText(file));
        }
    }

    public class ApprovalLevelDTOs // typed list of ApprovalLevelDTO
    {
        /// <summary>
        /// Items starts empty so Add works at once.
        /// </summary>
        public ApprovalLevelDTOs() { Items = new List<ApprovalLevelDTO>(); }

        public List<ApprovalLevelDTO> Items { get; set; }

        /// <summary>
        /// Creates one DTO per entity in source order; an empty input gives an empty Items list.
        /// </summary>
        public static ApprovalLevelDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.ApprovalLevel> ApprovalLevels)
        {
            ApprovalLevelDTOs result = new ApprovalLevelDTOs();
            ApprovalLevelDTO temp = null;

            foreach (var item in ApprovalLevels)
            {
                temp = ApprovalLevelDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// Converts the argument's Items, not this instance's, keeping their order.
        /// </summary>
        public List<TaxDeed.Domain.Entities.ApprovalLevel> GetDomainEntitiesFromDTOs(ApprovalLevelDTOs dtos)
        {
            List<TaxDeed.Domain.Entities.ApprovalLevel> result = new List<TaxDeed.Domain.Entities.ApprovalLevel>();
            TaxDeed.Domain.Entities.ApprovalLevel temp = null;

            foreach (var item in dtos.Items)
            {
                temp = ApprovalLevelDTO.GetDomainEntityFromDTO(item);
                result.Add(temp);
            }
            return result;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Same temp-then-move save; it replaces the target file if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            // Same ordering as the single-record save: the target must be gone before Move, which
            // then renames the temp file into place.
            System.IO.File.Delete(file);
            System.IO.File.Move(filename, file);
            System.IO.File.Delete(filename);
        }

        public static ApprovalLevelDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ApprovalLevelDTOs>(xml);
        }

        public static ApprovalLevelDTOs LoadXMLFromFile(string file)
        {
            // Loads a saved list from disk.
            return Serializer.DeserializeResponse<ApprovalLevelDTOs>(File.ReadAllText(file));
        }
    }
}

/*
 * Carries an accounting link record between the domain layer and XML. AccountingLinkDTO copies
 * each of its sixteen properties to and from TaxDeed.Domain.Entities.AccountingLink, and
 * AccountingLinkDTOs holds a list of them and converts whole sequences by calling those
 * single-record mappers in order. Both types write themselves as XML through the shared Serializer
 * and rebuild from XML text or a file's contents. A full round trip runs entity to DTO, DTO to
 * XML, XML to DTO and DTO back to entity.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class AccountingLinkDTO
    {
        public AccountingLinkDTO() { }

        public long Id { get; set; }
        public string VoucherId { get; set; }
        public Nullable<long> CheckId { get; set; }
        public Nullable<decimal> CheckAmount { get; set; }
        public string CheckNumber { get; set; }
        public Nullable<DateTime> CheckIssueDate { get; set; }
        public string VoidFlag { get; set; }
        public Nullable<DateTime> VoidDate { get; set; }
        public string VoidReason { get; set; }
        /// <summary>
        /// Processed and ProcessError are nullable, so three states survive mapping: true, false
        /// and null.
        /// </summary>
        public Nullable<bool> Processed { get; set; }
        public long CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<DateTime> ModifyDate { get; set; }
        public Nullable<bool> ProcessError { get; set; }
        public string ProcessErrorText { get; set; }

        /// <summary>
        /// Builds a new DTO and copies the values across one by one. Nullable values pass through
        /// as they are, so a null CheckAmount stays null rather than becoming 0. A null item throws
        /// NullReferenceException at the first read.
        /// </summary>
        public static AccountingLinkDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.AccountingLink item)
        {
            AccountingLinkDTO result = new AccountingLinkDTO();
            result.Id = item.Id;
            result.VoucherId = item.VoucherId;
            result.CheckId = item.CheckId;
            result.CheckAmount = item.CheckAmount;
            result.CheckNumber = item.CheckNumber;
            result.CheckIssueDate = item.CheckIssueDate;
            result.VoidFlag = item.VoidFlag;
            result.VoidDate = item.VoidDate;
            result.VoidReason = item.VoidReason;
            result.Processed = item.Processed;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.ProcessError = item.ProcessError;
            result.ProcessErrorText = item.ProcessErrorText;
            return result;
        }

        /// <summary>
        /// Reverse of GetDTOFromDomainEntity into a new entity. Id and the audit fields are copied
        /// unchanged, so a DTO made from an entity maps back to an entity with the same values.
        /// </summary>
        public static TaxDeed.Domain.Entities.AccountingLink GetDomainEntityFromDTO(AccountingLinkDTO item)
        {
            TaxDeed.Domain.Entities.AccountingLink result = new TaxDeed.Domain.Entities.AccountingLink();
            result.Id = item.Id;
            result.VoucherId = item.VoucherId;
            result.CheckId = item.CheckId;
            result.CheckAmount = item.CheckAmount;
            result.CheckNumber = item.CheckNumber;
            result.CheckIssueDate = item.CheckIssueDate;
            result.VoidFlag = item.VoidFlag;
            result.VoidDate = item.VoidDate;
            result.VoidReason = item.VoidReason;
            result.Processed = item.Processed;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.ProcessError = item.ProcessError;
            result.ProcessErrorText = item.ProcessErrorText;
            return result;
        }

        public string ToXML()
        {
            // GetType passes the runtime type, so an instance of a derived type is written with
            // its own members.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file, then copies it over the target, replacing any existing file,
        /// and deletes the temp file afterwards.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // GetTempFileName creates an empty, uniquely named file; WriteAllText then replaces
            // its contents.
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static AccountingLinkDTO LoadXML(string xml)
        {
            // Parses text in the form ToXML produces back into a new DTO.
            return Serializer.DeserializeResponse<AccountingLinkDTO>(xml);
        }

        public static AccountingLinkDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory first; a missing file throws from File.ReadAllText
            // before any parsing.
            return Serializer.DeserializeResponse<AccountingLinkDTO>(File.ReadAllText(file));
        }
    }

    public class AccountingLinkDTOs // typed list of AccountingLinkDTO
    {
        /// <summary>
        /// Items starts empty rather than null, so the mappers can Add to it at once.
        /// </summary>
        public AccountingLinkDTOs() { Items = new List<AccountingLinkDTO>(); }

        public List<AccountingLinkDTO> Items { get; set; }

        /// <summary>
        /// Enumerates the source once and maps each entity in order. An empty sequence gives an
        /// empty Items list, while a null one throws.
        /// </summary>
        public static AccountingLinkDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.AccountingLink> AccountingLinks)
        {
            AccountingLinkDTOs result = new AccountingLinkDTOs();
            AccountingLinkDTO temp = null;

            foreach (var item in AccountingLinks)
            {
                temp = AccountingLinkDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(temp);
            }
            return result;
        }

        /// <summary>
        /// Reads only the dtos argument, not this instance's Items. The returned list keeps the
        /// order of dtos.Items, with one new entity per DTO.
        /// </summary>
        public List<TaxDeed.Domain.Entities.AccountingLink> GetDomainEntitiesFromDTOs(AccountingLinkDTOs dtos)
        {
            List<TaxDeed.Domain.Entities.AccountingLink> result = new List<TaxDeed.Domain.Entities.AccountingLink>();
            TaxDeed.Domain.Entities.AccountingLink temp = null;

            foreach (var item in dtos.Items)
            {
                temp = AccountingLinkDTO.GetDomainEntityFromDTO(item);
                result.Add(temp);
            }
            return result;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Same temp-file save: an existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Copy(filename, file, true);
            System.IO.File.Delete(filename);
        }

        public static AccountingLinkDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<AccountingLinkDTOs>(xml);
        }

        public static AccountingLinkDTOs LoadXMLFromFile(string file)
        {
            // Loads a list saved by SaveToXML from disk.
            return Serializer.DeserializeResponse<AccountingLinkDTOs>(File.ReadAllText(file));
        }
    }
}

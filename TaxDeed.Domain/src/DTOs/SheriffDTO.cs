/*
 * Copies a Sheriff record into a serializable SheriffDTO and back, including its contact and
 * address details, DefaultCost, Active flag, GLNumberId, CrossRefNum and audit fields, and saves
 * or loads a single SheriffDTO as XML. Both mapping methods assign the same twenty-one properties
 * in the same order, so a field added to the entity needs a line in each.
 */
using System;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class SheriffDTO
	{
		public SheriffDTO()
		{
		}
		
		public long Id { get; set; }
		public string Code { get; set; }
		public string SheriffName { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string AttentionTo { get; set; }
		public string County { get; set; }
		public string Phone { get; set; }
		public string Fax { get; set; }
		public string Email { get; set; }
		/// <summary>
		/// This field is nullable, so a sheriff with no cost set keeps null rather than zero
		/// through the mapping.
		/// </summary>
		public decimal? DefaultCost { get; set; }
		public bool? Active { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		/// <summary>
		/// Only the id is carried; no GL number object is loaded or mapped here.
		/// </summary>
		public long? GLNumberId { get; set; }
		public string CrossRefNum { get; set; }
		
		/// <summary>
		/// Values pass through unformatted: phone, zip and email strings are not trimmed or
		/// validated, and nulls stay null.
		/// </summary>
		public static SheriffDTO GetDTOFromDomainEntity(Sheriff item)
		{
			SheriffDTO dto = new SheriffDTO();
			dto.Id = item.Id;
			dto.Code = item.Code;
			dto.SheriffName = item.SheriffName;
			dto.Address1 = item.Address1;
			dto.Address2 = item.Address2;
			dto.City = item.City;
			dto.State = item.State;
			dto.Zip = item.Zip;
			dto.AttentionTo = item.AttentionTo;
			dto.County = item.County;
			dto.Phone = item.Phone;
			dto.Fax = item.Fax;
			dto.Email = item.Email;
			dto.DefaultCost = item.DefaultCost;
			dto.Active = item.Active;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.GLNumberId = item.GLNumberId;
			dto.CrossRefNum = item.CrossRefNum;
			
			return dto;
		}
		
		/// <summary>
		/// A null item throws at the first field read; the entity gets the DTO's Id as it is, so a
		/// zero Id comes through as zero.
		/// </summary>
		public static Sheriff GetDomainEntityFromDTO(SheriffDTO item)
		{
			Sheriff entity = new Sheriff();
			entity.Id = item.Id;
			entity.Code = item.Code;
			entity.SheriffName = item.SheriffName;
			entity.Address1 = item.Address1;
			entity.Address2 = item.Address2;
			entity.City = item.City;
			entity.State = item.State;
			entity.Zip = item.Zip;
			entity.AttentionTo = item.AttentionTo;
			entity.County = item.County;
			entity.Phone = item.Phone;
			entity.Fax = item.Fax;
			entity.Email = item.Email;
			entity.DefaultCost = item.DefaultCost;
			entity.Active = item.Active;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			entity.GLNumberId = item.GLNumberId;
			entity.CrossRefNum = item.CrossRefNum;
			
			return entity;
		}

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Writes the XML to a temporary file, deletes any existing target, moves the temporary
		/// file over, then calls Delete on the now-empty temporary path, which File.Delete allows
		/// without error.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// An existing target file is deleted first.
			System.IO.File.Delete(file);
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		
		public static SheriffDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<SheriffDTO>(xml);
		}

		public static SheriffDTO LoadXMLFromFile(string file)
		{
			return SheriffDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}

/*
 * Copies a Setting, which is a SettingKey and SettingValue pair with Category, Description and
 * audit fields, into a serializable SettingDTO and back, and saves or loads a single SettingDTO as
 * XML. SettingValue is carried as a plain string in both directions, with no parsing or validation
 * here.
 */
using System;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class SettingDTO
	{
		public SettingDTO()
		{
		}
		
		public long Id { get; set; }
		public string SettingKey { get; set; }
		public string SettingValue { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		public string Category { get; set; }
		public string Description { get; set; }
		
		/// <summary>
		/// Each string field is copied by reference, so null or empty values pass through
		/// unchanged.
		/// </summary>
		public static SettingDTO GetDTOFromDomainEntity(Setting item)
		{
			SettingDTO dto = new SettingDTO();
			dto.Id = item.Id;
			dto.SettingKey = item.SettingKey;
			dto.SettingValue = item.SettingValue;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.Category = item.Category;
			dto.Description = item.Description;
			
			return dto;
		}
		
		/// <summary>
		/// A null item throws at the first field read; the resulting entity holds exactly the DTO's
		/// values, including its Id.
		/// </summary>
		public static Setting GetDomainEntityFromDTO(SettingDTO item)
		{
			Setting entity = new Setting();
			entity.Id = item.Id;
			entity.SettingKey = item.SettingKey;
			entity.SettingValue = item.SettingValue;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			entity.Category = item.Category;
			entity.Description = item.Description;
			
			return entity;
		}

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// An existing target file is deleted first.
			System.IO.File.Delete(file);
			// File.Move throws when the destination exists, so the delete above is required for
			// every save after the first.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		
		public static SettingDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<SettingDTO>(xml);
		}

		public static SettingDTO LoadXMLFromFile(string file)
		{
			return SettingDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}

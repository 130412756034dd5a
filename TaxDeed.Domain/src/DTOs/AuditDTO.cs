/*
 * Carries one audit record between the domain layer and XML. Two static mappers copy the same
 * eleven members one by one between AuditDTO and the Audit entity, and the XML methods send the
 * DTO through the shared Serializer. A round trip through both mappers gives back each copied
 * value, so a member added to the properties must also be added to both mappers.
 */
using System;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class AuditDTO
	{
		public AuditDTO()
		{
		}
	
		public long Id { get; set; }
		public string TableName { get; set; }
		public long? TableId { get; set; }
		public string FieldName { get; set; }
		public string Action { get; set; }
		public string OldValue { get; set; }
		public string NewValue { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }

		/// <summary>
		/// A null item throws NullReferenceException on the first read; strings are assigned by
		/// reference, so the DTO and the entity share the same string instances.
		/// </summary>
		public static AuditDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.Audit item)
		{
			AuditDTO dto = new AuditDTO();
			dto.Id = item.Id;
			dto.TableName = item.TableName;
			dto.TableId = item.TableId;
			dto.FieldName = item.FieldName;
			dto.Action = item.Action;
			dto.OldValue = item.OldValue;
			dto.NewValue = item.NewValue;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;

			return dto;
		}

		public static TaxDeed.Domain.Entities.Audit GetDomainEntityFromDTO(AuditDTO item)
		{
			TaxDeed.Domain.Entities.Audit entity = new TaxDeed.Domain.Entities.Audit();
			entity.Id = item.Id;
			entity.TableName = item.TableName;
			entity.TableId = item.TableId;
			entity.FieldName = item.FieldName;
			entity.Action = item.Action;
			entity.OldValue = item.OldValue;
			entity.NewValue = item.NewValue;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;

			return entity;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// The XML is built before any file is touched, so a serialization error leaves the target
		/// file as it was; otherwise the temp copy replaces the target and is then deleted.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static AuditDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<AuditDTO>(xml);
		}

		public static AuditDTO LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<AuditDTO>(File.ReadAllText(file));
		}
	}
}

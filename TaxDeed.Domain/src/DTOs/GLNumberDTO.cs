/*
 * Carries one GLNumber's values between the domain entity and XML text. The two static mappers
 * copy the same 19 properties field for field in opposite directions, so a new property must be
 * added to both. ToXML and LoadXML handle serialization through the shared Serializer, and
 * SaveToXML and LoadXMLFromFile add file access. GLNumberDTOs uses the mappers per item.
 */
namespace TaxDeed.Domain.DTOs
{
	public class GLNumberDTO
	{
		public GLNumberDTO()
		{
		}

		public long Id { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public string GLNumber1 { get; set; }
		/// <summary>
		/// Active is bool?, so null, false and true are three separate states that both mappers
		/// pass through.
		/// </summary>
		public bool? Active { get; set; }
		public long CreateByUserId { get; set; }
		public System.DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public System.DateTime? ModifyDate { get; set; }
		public string ReportCategory { get; set; }
		public string AccountNumber { get; set; }
		public string FundNumber { get; set; }
		public string CostCenter { get; set; }
		public string Bars { get; set; }
		public string Location { get; set; }
		public string RefNumber1 { get; set; }
		public string RefNumber2 { get; set; }
		public string RefNumber3 { get; set; }
		public string RefNumber4 { get; set; }

		/// <summary>
		/// A null item throws NullReferenceException at the first property read. The result holds
		/// only strings and values, so later edits to the entity do not show in it.
		/// </summary>
		public static GLNumberDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.GLNumber item)
		{
			GLNumberDTO itemDTO = new GLNumberDTO();

			itemDTO.Id = item.Id;
			itemDTO.Code = item.Code;
			itemDTO.Description = item.Description;
			itemDTO.GLNumber1 = item.GLNumber1;
			itemDTO.Active = item.Active;
			itemDTO.CreateByUserId = item.CreateByUserId;
			itemDTO.CreateDate = item.CreateDate;
			itemDTO.ModifyByUserId = item.ModifyByUserId;
			itemDTO.ModifyDate = item.ModifyDate;
			itemDTO.ReportCategory = item.ReportCategory;
			itemDTO.AccountNumber = item.AccountNumber;
			itemDTO.FundNumber = item.FundNumber;
			itemDTO.CostCenter = item.CostCenter;
			itemDTO.Bars = item.Bars;
			itemDTO.Location = item.Location;
			itemDTO.RefNumber1 = item.RefNumber1;
			itemDTO.RefNumber2 = item.RefNumber2;
			itemDTO.RefNumber3 = item.RefNumber3;
			itemDTO.RefNumber4 = item.RefNumber4;
			return itemDTO;
		}

		/// <summary>
		/// Returns a new entity on each call and copies Id unchanged, so an Id left unset on the
		/// DTO arrives as 0.
		/// </summary>
		public static TaxDeed.Domain.Entities.GLNumber GetDomainEntityFromDTO(GLNumberDTO item)
		{
			TaxDeed.Domain.Entities.GLNumber itemEntity = new Domain.Entities.GLNumber();

			itemEntity.Id = item.Id;
			itemEntity.Code = item.Code;
			itemEntity.Description = item.Description;
			itemEntity.GLNumber1 = item.GLNumber1;
			itemEntity.Active = item.Active;
			itemEntity.CreateByUserId = item.CreateByUserId;
			itemEntity.CreateDate = item.CreateDate;
			itemEntity.ModifyByUserId = item.ModifyByUserId;
			itemEntity.ModifyDate = item.ModifyDate;
			itemEntity.ReportCategory = item.ReportCategory;
			itemEntity.AccountNumber = item.AccountNumber;
			itemEntity.FundNumber = item.FundNumber;
			itemEntity.CostCenter = item.CostCenter;
			itemEntity.Bars = item.Bars;
			itemEntity.Location = item.Location;
			itemEntity.RefNumber1 = item.RefNumber1;
			itemEntity.RefNumber2 = item.RefNumber2;
			itemEntity.RefNumber3 = item.RefNumber3;
			itemEntity.RefNumber4 = item.RefNumber4;
			return itemEntity;
		}

		/// <summary>
		/// Passing GetType() makes a derived instance serialize under its own runtime type.
		/// </summary>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// Written to a temp file and moved, so the target is never partly written. An existing
		/// target is deleted first. The final Delete targets the moved-away temp path, and
		/// File.Delete does not throw for it.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// File.Move throws IOException when the destination exists, hence this delete before
			// the move.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static GLNumberDTO LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<GLNumberDTO>(xml);
		}

		/// <summary>
		/// Reads the whole file as text first. ReadAllText follows a byte-order mark and otherwise
		/// assumes UTF-8, matching the encoding WriteAllText saved with.
		/// </summary>
		public static GLNumberDTO LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<GLNumberDTO>(System.IO.File.ReadAllText(file));
		}


	}
}

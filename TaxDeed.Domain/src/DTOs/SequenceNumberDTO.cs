/*
 * Copies a SequenceNumber, which holds a Code with a long SeqNumber, a decimal BigSeq and audit
 * fields, into a serializable SequenceNumberDTO and back, and saves or loads one as XML. The
 * mapping only transfers values; nothing here advances or checks a sequence.
 */
using System;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class SequenceNumberDTO
	{
		public SequenceNumberDTO()
		{
		}
		
		public long Id { get; set; }
		public string Code { get; set; }
		public long? SeqNumber { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		public decimal? BigSeq { get; set; }
		
		/// <summary>
		/// SeqNumber and BigSeq are both nullable and are copied independently, so either, both or
		/// neither may be null in the result.
		/// </summary>
		public static SequenceNumberDTO GetDTOFromDomainEntity(SequenceNumber item)
		{
			SequenceNumberDTO dto = new SequenceNumberDTO();
			dto.Id = item.Id;
			dto.Code = item.Code;
			dto.SeqNumber = item.SeqNumber;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.BigSeq = item.BigSeq;
			
			return dto;
		}
		
		public static SequenceNumber GetDomainEntityFromDTO(SequenceNumberDTO item)
		{
			SequenceNumber entity = new SequenceNumber();
			entity.Id = item.Id;
			entity.Code = item.Code;
			entity.SeqNumber = item.SeqNumber;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			entity.BigSeq = item.BigSeq;
			
			return entity;
		}

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Writes to a temporary file first, deletes the target, then moves the temporary file into
		/// its place, so the target is replaced only once the XML is on disk.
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
		
		public static SequenceNumberDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<SequenceNumberDTO>(xml);
		}

		public static SequenceNumberDTO LoadXMLFromFile(string file)
		{
			return SequenceNumberDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}

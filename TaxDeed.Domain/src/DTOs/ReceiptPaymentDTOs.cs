/*
 * Wraps a list of ReceiptPaymentDTO items and converts between that list and ReceiptPayment domain
 * entities by handing each item to ReceiptPaymentDTO's static mappers. The same wrapper can be
 * turned into XML through the shared Serializer, written to disk by way of a temp file, and read
 * back from an XML string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReceiptPaymentDTOs
	{
		public ReceiptPaymentDTOs()
		{
			// Starting with an empty list lets the mapping loop call Items.Add without a null
			// check, and an empty source gives an empty Items list rather than null.
			Items = new List<ReceiptPaymentDTO>();
		}
		public List<ReceiptPaymentDTO> Items { get; set; }

		/// <summary>
		/// Items come out in the order the input is enumerated. A null sequence throws at the
		/// foreach.
		/// </summary>
		public static ReceiptPaymentDTOs GetDTOsFromDomainEntities(IEnumerable<ReceiptPayment> ReceiptPayments)
		{
			ReceiptPaymentDTOs dtos = new ReceiptPaymentDTOs();
			ReceiptPaymentDTO dto = null;
			foreach (ReceiptPayment ReceiptPayment in ReceiptPayments)
			{
				dto = ReceiptPaymentDTO.GetDTOFromDomainEntity(ReceiptPayment);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Reads only the dtos argument and never this instance's own Items, so calling it on one
		/// wrapper with another wrapper converts the argument's list.
		/// </summary>
		public List<ReceiptPayment> GetDomainEntitiesFromDTOs(ReceiptPaymentDTOs dtos)
		{
			List<ReceiptPayment> ReceiptPayments = new List<ReceiptPayment>();
			ReceiptPayment ReceiptPayment = null;
			foreach (ReceiptPaymentDTO dto in dtos.Items)
			{
				ReceiptPayment = ReceiptPaymentDTO.GetDomainEntityFromDTO(dto);
				ReceiptPayments.Add(ReceiptPayment);
			}
			return ReceiptPayments;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// The XML is built before any file is touched, so a failure in ToXML leaves an existing
		/// target file as it was.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Any earlier file at the target is deleted first.
			System.IO.File.Delete(file);
			// File.Move throws when the destination already exists, which is why the delete above
			// has to come first; after it, the target path holds either no file or the complete
			// XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReceiptPaymentDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptPaymentDTOs>(xml);
		}
		public static ReceiptPaymentDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptPaymentDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}

/*
 * Carries one case's auction record between the domain layer and XML: sale and advertising dates,
 * bidder and new-owner contact details, payment data and status flags. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy all forty members one to one, with no checks or conversions, so a
 * round trip returns equal values. ToXML, SaveToXML and the two loaders move the DTO through the
 * shared Serializer. A member added here but left out of a mapper is dropped in that direction.
 */
using System;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseAuctionDateDTO
	{
		/// <summary>
		/// Leaves every member at its default: null for nullable and string members, 0 for Id and
		/// CreateByUserId, and DateTime.MinValue for CreateDate.
		/// </summary>
		public CaseAuctionDateDTO()
		{
		}
	
		public long Id { get; set; }
		public long? CaseId { get; set; }
		/// <summary>
		/// The sale date and the four advertising dates are separate nullable slots; nothing here
		/// orders them or requires any of them to be set.
		/// </summary>
		public DateTime? AuctionSaleDate { get; set; }
		public DateTime? AdvertisingDate1 { get; set; }
		public DateTime? AdvertisingDate2 { get; set; }
		public DateTime? AdvertisingDate3 { get; set; }
		public DateTime? AdvertisingDate4 { get; set; }
		/// <summary>
		/// Id, CreateByUserId and CreateDate are the only non-nullable members, so the DTO cannot
		/// express a missing value for them; an unset one travels as 0 or DateTime.MinValue.
		/// </summary>
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		/// <summary>
		/// AuctionDateId is nullable, so both mappers keep null apart from 0.
		/// </summary>
		public long? AuctionDateId { get; set; }
		/// <summary>
		/// Bid and deposit are nullable decimals: null stays distinct from 0m, and neither mapper
		/// rounds them or changes their scale.
		/// </summary>
		public decimal? BidderBid { get; set; }
		public decimal? BidderDeposit { get; set; }
		public string BidderName { get; set; }
		public string BidderPhone { get; set; }
		public string BidderAddress1 { get; set; }
		public string BidderAddress2 { get; set; }
		public string BidderCity { get; set; }
		public string BidderState { get; set; }
		public string BidderZip { get; set; }
		public string Status { get; set; }
		/// <summary>
		/// Struck, NoBids, Resale and LOLA are three-state flags; null passes through unchanged
		/// rather than being read as false.
		/// </summary>
		public bool? Struck { get; set; }
		public bool? NoBids { get; set; }
		public bool? Resale { get; set; }
		public bool? LOLA { get; set; }
		public DateTime? DateLettersMailed { get; set; }
		public long? PaymentTypeId { get; set; }
		public string PaymentReferenceNumber { get; set; }
		public int? RecordingPages { get; set; }
		public DateTime? OneTimeReAddDate { get; set; }
		public string BidderOnlineAuctionNumber { get; set; }
		public string NewOwnerName { get; set; }
		public string NewOwnerPhone { get; set; }
		public string NewOwnerAddress1 { get; set; }
		public string NewOwnerAddress2 { get; set; }
		public string NewOwnerCity { get; set; }
		public string NewOwnerState { get; set; }
		public string NewOwnerZip { get; set; }
		/// <summary>
		/// Kept as free text; the mappers neither parse nor check its contents.
		/// </summary>
		public string DepositPaymentBreakdown { get; set; }

		/// <summary>
		/// A null item throws NullReferenceException on the first read, before anything is
		/// returned.
		/// </summary>
		public static CaseAuctionDateDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.CaseAuctionDate item)
		{
			CaseAuctionDateDTO dto = new CaseAuctionDateDTO();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.AuctionSaleDate = item.AuctionSaleDate;
			dto.AdvertisingDate1 = item.AdvertisingDate1;
			dto.AdvertisingDate2 = item.AdvertisingDate2;
			dto.AdvertisingDate3 = item.AdvertisingDate3;
			dto.AdvertisingDate4 = item.AdvertisingDate4;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.AuctionDateId = item.AuctionDateId;
			dto.BidderBid = item.BidderBid;
			dto.BidderDeposit = item.BidderDeposit;
			dto.BidderName = item.BidderName;
			dto.BidderPhone = item.BidderPhone;
			dto.BidderAddress1 = item.BidderAddress1;
			dto.BidderAddress2 = item.BidderAddress2;
			dto.BidderCity = item.BidderCity;
			dto.BidderState = item.BidderState;
			dto.BidderZip = item.BidderZip;
			dto.Status = item.Status;
			dto.Struck = item.Struck;
			dto.NoBids = item.NoBids;
			dto.Resale = item.Resale;
			dto.LOLA = item.LOLA;
			dto.DateLettersMailed = item.DateLettersMailed;
			dto.PaymentTypeId = item.PaymentTypeId;
			dto.PaymentReferenceNumber = item.PaymentReferenceNumber;
			dto.RecordingPages = item.RecordingPages;
			dto.OneTimeReAddDate = item.OneTimeReAddDate;
			dto.BidderOnlineAuctionNumber = item.BidderOnlineAuctionNumber;
			dto.NewOwnerName = item.NewOwnerName;
			dto.NewOwnerPhone = item.NewOwnerPhone;
			dto.NewOwnerAddress1 = item.NewOwnerAddress1;
			dto.NewOwnerAddress2 = item.NewOwnerAddress2;
			dto.NewOwnerCity = item.NewOwnerCity;
			dto.NewOwnerState = item.NewOwnerState;
			dto.NewOwnerZip = item.NewOwnerZip;
			dto.DepositPaymentBreakdown = item.DepositPaymentBreakdown;

			return dto;
		}

		/// <summary>
		/// Mirrors GetDTOFromDomainEntity: a new entity is filled from the DTO with no validation,
		/// so a value such as a negative bid or an empty status passes straight through.
		/// </summary>
		public static TaxDeed.Domain.Entities.CaseAuctionDate GetDomainEntityFromDTO(CaseAuctionDateDTO item)
		{
			TaxDeed.Domain.Entities.CaseAuctionDate entity = new TaxDeed.Domain.Entities.CaseAuctionDate();
			entity.Id = item.Id;
			entity.CaseId = item.CaseId;
			entity.AuctionSaleDate = item.AuctionSaleDate;
			entity.AdvertisingDate1 = item.AdvertisingDate1;
			entity.AdvertisingDate2 = item.AdvertisingDate2;
			entity.AdvertisingDate3 = item.AdvertisingDate3;
			entity.AdvertisingDate4 = item.AdvertisingDate4;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			entity.AuctionDateId = item.AuctionDateId;
			entity.BidderBid = item.BidderBid;
			entity.BidderDeposit = item.BidderDeposit;
			entity.BidderName = item.BidderName;
			entity.BidderPhone = item.BidderPhone;
			entity.BidderAddress1 = item.BidderAddress1;
			entity.BidderAddress2 = item.BidderAddress2;
			entity.BidderCity = item.BidderCity;
			entity.BidderState = item.BidderState;
			entity.BidderZip = item.BidderZip;
			entity.Status = item.Status;
			entity.Struck = item.Struck;
			entity.NoBids = item.NoBids;
			entity.Resale = item.Resale;
			entity.LOLA = item.LOLA;
			entity.DateLettersMailed = item.DateLettersMailed;
			entity.PaymentTypeId = item.PaymentTypeId;
			entity.PaymentReferenceNumber = item.PaymentReferenceNumber;
			entity.RecordingPages = item.RecordingPages;
			entity.OneTimeReAddDate = item.OneTimeReAddDate;
			entity.BidderOnlineAuctionNumber = item.BidderOnlineAuctionNumber;
			entity.NewOwnerName = item.NewOwnerName;
			entity.NewOwnerPhone = item.NewOwnerPhone;
			entity.NewOwnerAddress1 = item.NewOwnerAddress1;
			entity.NewOwnerAddress2 = item.NewOwnerAddress2;
			entity.NewOwnerCity = item.NewOwnerCity;
			entity.NewOwnerState = item.NewOwnerState;
			entity.NewOwnerZip = item.NewOwnerZip;
			entity.DepositPaymentBreakdown = item.DepositPaymentBreakdown;

			return entity;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Serializes first, then writes the text to a new temp file, copies it over the target
		/// with overwrite on and deletes the temp file; a serialization error therefore leaves any
		/// existing target untouched.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static CaseAuctionDateDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseAuctionDateDTO>(xml);
		}

		/// <summary>
		/// Reads the whole file into memory before deserializing; a missing file throws
		/// FileNotFoundException from File.ReadAllText.
		/// </summary>
		public static CaseAuctionDateDTO LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseAuctionDateDTO>(File.ReadAllText(file));
		}
	}
}

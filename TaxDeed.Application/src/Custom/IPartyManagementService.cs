/*
 * Declares lookup of a PartyLookup by auction id or by id, both keyed by a string refnum, plus
 * adding one.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Application.Custom
{
	public interface IPartyManagementService
	{
		void Init(long loggedinUserId);
		PartyLookup GetByAuctionId(string refnum);
		PartyLookup GetById(string refnum);
		void Add(PartyLookup entity);
	}
}

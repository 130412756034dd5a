/*
 * Routes party requests to two dependencies once Init has passed both of them the logged-in user
 * id. Lookups by auction reference go to the party management repository. Lookups by id and
 * additions go to the party lookup service.
 */
using TaxDeed.Application.CRUD;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Annotate;

namespace TaxDeed.Application.Custom
{ 
    public class PartyManagementService : IPartyManagementService
    {
        private IPartyManagementRepository _partyManagementRepository;
        private IPartyLookupService _partyLookupService;

        private long _loggedinUserId;

        public PartyManagementService(IPartyManagementRepository partyManagementRepository
                                     , IPartyLookupService partyLookupService)
        {
            _partyManagementRepository = partyManagementRepository;
            _partyLookupService = partyLookupService;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _partyManagementRepository.Init(loggedinUserId);
            _partyLookupService.Init(loggedinUserId);
        }




        public PartyLookup GetByAuctionId(string refnum)
        {
            return _partyManagementRepository.GetByAuctionId(refnum);
        }

        /// <summary>
        /// refnum is parsed as a number, and text that is not a valid long leaves the key at 0, so
        /// GetById("abc") asks ById for 0.
        /// </summary>
        public PartyLookup GetById(string refnum)
        {
            long primaryKey = 0;
            long.TryParse(refnum, out primaryKey);
            return _partyLookupService.ById(primaryKey);
        }

        public void Add(PartyLookup entity)
        {
            _partyLookupService.Add(entity);
        }

    }
}

/*
 * Chooses the auction date for a case from the stored auction dates and the AuctionDateOffSet
 * setting, read as a month count. Init must run first so both repositories have the user id.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using System;
using System.Linq;

namespace TaxDeed.Application.Custom
{
    public class AuctionDateManagementService : IAuctionDateManagementService
    {
        ISettingRepository _settingRepository;
        IAuctionDateRepository _auctionDateRepository;

        long _loggedinUserId;

        public AuctionDateManagementService(ISettingRepository settingRepository, IAuctionDateRepository auctionDateRepository)
        {
            _settingRepository = settingRepository;
            _auctionDateRepository = auctionDateRepository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _settingRepository.Init(loggedinUserId);
            _auctionDateRepository.Init(loggedinUserId);
        }

        /// <summary>
        /// A missing or unparsable setting leaves the offset at 0, which returns the latest auction
        /// date whenever any exist. Otherwise the earliest auction on or after the case's create
        /// date plus the offset wins: a case created 15 January with offset 3 gets the first
        /// auction from 15 April on. If none is that late the latest is returned, and null only
        /// when there are no dates.
        /// </summary>
        public AuctionDate GetAuctionDate(Case caseItem)
        {
            Setting.Retriever retriever = new Setting.Retriever(_settingRepository.GetAll());
            string settingValue = retriever.GetValueForKey("AuctionDateOffSet");

            var items = _auctionDateRepository.GetAll();

            int monthOffset = 0;
            int.TryParse(settingValue, out monthOffset);

            if(monthOffset == 0 && items.Count > 0)
            {
                return items.OrderByDescending(t=>t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)).FirstOrDefault();
            }

            // Without a case, or with an unset create date, the current time is the base.
            DateTime createDate = DateTime.Now;
            if (caseItem != null)
            {
                createDate = caseItem.CreateDate;
            }
            if(createDate == DateTime.MinValue)
            {
                createDate = DateTime.Now;
            }

            DateTime minDate = createDate.AddMonths(monthOffset);
            foreach(var item in items.OrderBy(t => t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)))
            {
                if (item.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue) >= minDate)
                {
                    return item;
                }
            }

            if (items.Count > 0)
            {
                return items.OrderByDescending(t => t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)).FirstOrDefault();
            }

            return null;
        }
    }
}

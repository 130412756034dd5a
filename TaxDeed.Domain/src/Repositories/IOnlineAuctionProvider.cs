/*
 * Defines a provider for online auctions. Init receives a Retriever and a log-info repository.
 * Submit sends a single Case. The three Get methods return lists of auction results, payment files
 * and deposit files. Each of those item types has a matching Remove method that takes one such
 * item.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;

namespace TaxDeed.Domain.Repositories
{
    public interface IOnlineAuctionProvider
    {
        void Init(Retriever retriever, ILogInfoRepository loginfoRepository);
        void Submit(Case caseInfo);
        List<OnlineAuctionResultData> GetAuctionResults(); 
        List<OnlineAuctionPaymentData> GetPaymentFiles();
        List<OnlineAuctionDeposit> GetDepositFiles();

        void RemoveAuctionResultsFile(OnlineAuctionResultData data);
        void RemovePaymentFile(OnlineAuctionPaymentData data);
        void RemoveDepositFile(OnlineAuctionDeposit data);
    }
}

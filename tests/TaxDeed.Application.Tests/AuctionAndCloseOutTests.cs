/*
 * Tests auction-date selection driven by a setting offset, the first online-auction check on a
 * case, close-out payment totals, and supervisor approval of a close-out. Every repository and
 * unit of work is a Fake proxy. A proxy answers only the method names its handler recognises and
 * returns null or a default value for every other call.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class AuctionAndCloseOutTests
    {
        [Theory]
        [InlineData("0", "2026-06-01")]
        [InlineData("3", "2026-05-01")]
        [InlineData("12", "2026-06-01")]
        public void Auction_date_is_the_first_sale_the_offset_reaches_else_the_latest(string offset, string expected)
        {
            // The sales are listed out of both date order and Id order, so the expected date
            // cannot simply come from list position.
            var sales = new List<AuctionDate>
            {
                new AuctionDate { Id = 3, AuctionSaleDate = new DateTime(2026, 6, 1) },
                new AuctionDate { Id = 1, AuctionSaleDate = new DateTime(2026, 3, 1) },
                new AuctionDate { Id = 2, AuctionSaleDate = new DateTime(2026, 5, 1) },
            };
            // Both fakes answer only GetAll. The setting supplies the offset for the current
            // theory row.
            var service = new AuctionDateManagementService(
                Fake<ISettingRepository>.Of((n, a) => n == "GetAll" ? new List<Setting> { new Setting { SettingKey = "AuctionDateOffSet", SettingValue = offset } } : null),
                Fake<IAuctionDateRepository>.Of((n, a) => n == "GetAll" ? sales : null));

            // With the case created on 2026-01-15, offset 3 expects May 1, while offsets 0 and 12
            // both expect the latest sale, June 1.
            var date = service.GetAuctionDate(new Case { CreateDate = new DateTime(2026, 1, 15) });

            Assert.Equal(DateTime.Parse(expected), date.AuctionSaleDate);
        }

        [Fact]
        public void First_online_auction_check_flags_the_case_for_sending()
        {
            // The sale date is 30 days ahead and the status list starts empty. The test expects
            // the check to set the send flag and to build the online-auction data.
            var c = new Case { Id = 5, AuctionDateId = 3, StatusId = 1, SaleDate = DateTime.Today.AddDays(30), StatusList = new List<Status>() };

            c.CheckToUpdateOnlineAuction();

            Assert.True(c.OnlineAuctionNeedToSend.GetValueOrDefault());
            Assert.NotNull(c.OnlineAuctionData);
        }

        [Fact]
        public void Close_out_system_totals_add_cash_and_checks_and_save()
        {
            bool saved = false;
            // The handler records a Save call. The close-out repository hands out this unit of
            // work through its UnitofWork getter, which the proxy sees as the method name
            // "get_UnitofWork".
            var unitOfWork = Fake<IUnitofWork>.Of((n, a) => { if (n == "Save") saved = true; return null; });
            var service = new AccountingService(Fake<IAccountingRepository>.Of(),
                Fake<ICloseOutRepository>.Of((n, a) => n == "get_UnitofWork" ? unitOfWork : null),
                Fake<IReceiptGLRepository>.Of(), Fake<IPaymentTypeRepository>.Of(), Fake<IFeeRepository>.Of());
            var closeOut = new CloseOut { StartingCash = 20m, EndingCash = 120m, TotalChecks = 40m };

            // Categories match regardless of padding or case: " Cash " counts as cash, CHECK and
            // check together make 25 + 15 = 40, and card counts toward neither.
            service.SetSystemPaymentsForCloseout(closeOut, new List<CloseOutPayment>
            {
                new CloseOutPayment { PaymentCategory = " Cash ", PaymentAmount = 60m },
                new CloseOutPayment { PaymentCategory = "CHECK", PaymentAmount = 25m },
                new CloseOutPayment { PaymentCategory = "check", PaymentAmount = 15m },
                new CloseOutPayment { PaymentCategory = "card", PaymentAmount = 99m },
            });

            Assert.Equal(60m, closeOut.SystemCash);
            Assert.Equal(40m, closeOut.SystemChecks);
            // Cash over/short: EndingCash 120 − StartingCash 20 − SystemCash 60 = 40. Checks
            // over/short: TotalChecks 40 − SystemChecks 40 = 0.
            Assert.Equal(40m, closeOut.CashOverShort);
            Assert.Equal(0m, closeOut.ChecksOverShort);
            Assert.True(saved);
        }

        [Fact]
        public void Supervisor_approval_records_the_logged_in_supervisor()
        {
            var unitOfWork = Fake<IUnitofWork>.Of();
            var service = new AccountingService(
                Fake<IAccountingRepository>.Of((n, a) => n == "GetCloseOutPayments" ? new List<CloseOutPayment>() : n == "GetCloseOuts" ? new List<CloseOut>() : null),
                Fake<ICloseOutRepository>.Of((n, a) => n == "get_UnitofWork" ? unitOfWork : null),
                Fake<IReceiptGLRepository>.Of(), Fake<IPaymentTypeRepository>.Of(), Fake<IFeeRepository>.Of());
            // Init(9) sets the logged-in user, which the test expects to be recorded as the
            // close-out's supervisor. Both lookups return empty lists.
            service.Init(9);
            var closeOut = new CloseOut { Id = 1, CashierUserId = 4, CloseoutDate = new DateTime(2026, 3, 2) };

            service.SetCloseoutReconciled(closeOut, true, true);

            Assert.Equal(9L, closeOut.SupervisorUserId);
        }
    }
}

/*
 * Tests case fees calculated from ExpressMath formulas, how a receipt's over- or under-payment is
 * classified against refund and shortage settings, and giving back change when several cash lines
 * overpay.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using Xunit;

namespace TaxDeed.Domain.Tests
{
    public class FeeTests
    {
        /// <summary>
        /// The single flag sets AddToTotal, Disburse and ShowToUser together, so the HighBid line
        /// below is input only.
        /// </summary>
        static FeeDisbursement Line(long id, string name, string formula, bool total) =>
            new FeeDisbursement { Id = id, VariableName = name, FormulaFunction = formula, AddToTotal = total, Disburse = total, ShowToUser = total };

        // A case fee takes its variables from the case (HighBid here) and its amount from the
        // fee's ExpressMath formula.
        [Fact]
        public void CaseFeeIsCalculatedFromItsFormula()
        {
            var fee = Fee.CreateNew();
            fee.Id = 5;
            fee.Description = "Clerk commission";
            fee.FeeDisbursements.Add(Line(1, "HighBid", null, false));
            // {highbid} in the formula matches the HighBid variable regardless of case.
            fee.FeeDisbursements.Add(Line(2, "Commission", "Round({highbid}*0.015,2)+5", true));
            var c = Case.CreateNew();
            c.HighBid = 12345.67m;

            // Worked value: 12345.67 × 0.015 = 185.18505, which rounds to 185.19, plus 5 gives
            // 190.19.
            FeeCalculation.AddAndCalculateFeeToCase(fee, c);

            // Exactly one case fee is expected, carrying the source fee's Id 5 as FeeId.
            var caseFee = Assert.Single(c.CaseFees);
            Assert.Equal(5, caseFee.FeeId);
            Assert.Equal(190.19m, caseFee.TotalAmount);
            Assert.Contains("Commission", caseFee.CalcLog);
        }

        // A receipt for a 100.00 fee: what is paid over or under decides between keeping an overage,
        // a check or cash refund, and a shortage in or out of the allowed range.
        [Theory]
        [InlineData(130, true, false, true, false)]
        [InlineData(180, false, true, false, false)]
        [InlineData(90, false, false, false, false)]
        [InlineData(60, false, false, false, true)]
        public void ReceiptOverageShortageAndRefunds(decimal paid, bool overage, bool checkRefund, bool cashRefund, bool shortageOutOfRange)
        {
            // Settings and PaymentTypes are static, so each test sets the ones it needs.
            FeeCalculation.Settings = new List<Setting>
            {
                new Setting { SettingKey = "AutoRefundAmount", SettingValue = "50" },
                new Setting { SettingKey = "MaxCashRefundFromCheck", SettingValue = "40" },
                new Setting { SettingKey = "MaxAllowedShortage", SettingValue = "20" },
            };
            FeeCalculation.PaymentTypes = new List<PaymentType> { new PaymentType { Id = 3, ProgramControl = "check" } };
            var c = Case.CreateNew();
            // The 100.00 case fee is tied to receipt 7 through a CaseReceiptFee, and payment type
            // 3 is a check.
            c.CaseFees.Add(new CaseFee { Id = 1, DisburseAmount = 100m });
            var caseReceipt = new CaseReceipt { ReceiptId = 7 };
            caseReceipt.CaseReceiptFees.Add(new CaseReceiptFee { CaseFeeId = 1 });
            c.CaseReceipts.Add(caseReceipt);
            var receipt = new Receipt { Id = 7 };
            receipt.ReceiptPayments.Add(new ReceiptPayment { PaymentTypeId = 3, PaymentAmount = paid });
            var post = new ReceiptPostParams { Receipt = receipt };
            post.Cases.Add(c);

            // Paying 130 leaves 30 over, below both the 50 and 40 settings. The test expects this
            // to count as an overage and a cash refund. Paying 180 leaves 80 over, which is
            // expected as a check refund only. Paying 90 is 10 short, within the allowed 20.
            // Paying 60 is 40 short, which is out of range.
            Assert.Equal(paid - 100m, post.OverPaymentAmount());
            Assert.Equal(overage, FeeCalculation.IsOverage(post));
            Assert.Equal(checkRefund, FeeCalculation.IsCheckRefund(post));
            Assert.Equal(cashRefund, FeeCalculation.IsCashRefund(post, false));
            Assert.Equal(shortageOutOfRange, FeeCalculation.DoesOutofRangeShortageExist(post));
        }

        [Fact]
        public void SeveralCashLinesGiveTheOverpaymentBackAsChange()
        {
            // Two cash payments of 100 against a 50.00 fee leave 150 over. The test expects that
            // amount to be returned as change across the lines, bringing the overpayment to 0.
            FeeCalculation.PaymentTypes = new List<PaymentType> { new PaymentType { Id = 4, ProgramControl = "cash" } };
            var c = Case.CreateNew();
            c.CaseFees.Add(new CaseFee { Id = 1, DisburseAmount = 50m });
            var caseReceipt = new CaseReceipt { ReceiptId = 7 };
            caseReceipt.CaseReceiptFees.Add(new CaseReceiptFee { CaseFeeId = 1 });
            c.CaseReceipts.Add(caseReceipt);
            var receipt = new Receipt { Id = 7 };
            receipt.ReceiptPayments.Add(new ReceiptPayment { PaymentTypeId = 4, PaymentAmount = 100m });
            receipt.ReceiptPayments.Add(new ReceiptPayment { PaymentTypeId = 4, PaymentAmount = 100m });
            var post = new ReceiptPostParams { Receipt = receipt };
            post.Cases.Add(c);

            FeeCalculation.AdjustCashTenderedAmount(post);

            Assert.Equal(0m, post.OverPaymentAmount());
            Assert.Equal(150m, receipt.ReceiptPayments.Sum(p => p.Change.Value));
        }
    }
}

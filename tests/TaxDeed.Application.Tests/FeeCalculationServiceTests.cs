/*
 * Checks that UpdateCaseFees totals a case's fees when a line in one fee refers to another fee's
 * total through the name "fee:recording".
 */
using System.Collections.Generic;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class FeeCalculationServiceTests
    {
        /// <summary>
        /// Every line built here both adds to the total and disburses.
        /// </summary>
        private static CaseFeeDisbursement Line(string variable, decimal baseValue = 0, decimal paid = 0)
        {
            return new CaseFeeDisbursement { VariableName = variable, BaseValue = baseValue, AmountPaid = paid, AddToTotal = true, Disburse = true };
        }

        [Theory]
        [InlineData(0, 35)]
        [InlineData(5, 0)]
        public void Fee_totals_take_other_fees_totals_unless_the_fee_is_paid(decimal paid, decimal expected)
        {
            // Each GetAll returns a single default entity. The GL number repository answers
            // nothing.
            var service = new FeeCalculationService(
                Fake<IFeeRepository>.Of((n, a) => n == "GetAll" ? new List<Fee> { new Fee() } : null),
                Fake<IPaymentTypeRepository>.Of((n, a) => n == "GetAll" ? new List<PaymentType> { new PaymentType() } : null),
                Fake<ISettingRepository>.Of((n, a) => n == "GetAll" ? new List<Setting> { new Setting() } : null),
                Fake<IGLNumberRepository>.Of());
            service.Init(1);
            var recording = new CaseFee { ProgramControl = "Recording" };
            recording.CaseFeeDisbursements.Add(Line("Base", 10));
            recording.CaseFeeDisbursements.Add(Line("Extra", 25));
            var deed = new CaseFee { ProgramControl = "Deed" };
            // The Deed fee's only line refers to the Recording fee. Recording totals 10 + 25 = 35.
            // The test expects Deed to take those 35 when nothing is paid, and 0 when 5 is already
            // paid on the line.
            deed.CaseFeeDisbursements.Add(Line("fee:recording", paid: paid));
            var caseItem = new Case();
            // Deed is added before Recording, so the expected totals do not depend on the
            // referenced fee coming first in the list.
            caseItem.CaseFees.Add(deed);
            caseItem.CaseFees.Add(recording);

            service.UpdateCaseFees(caseItem);

            Assert.Equal(35m, recording.TotalAmount);
            Assert.Equal(expected, deed.TotalAmount);
        }
    }
}

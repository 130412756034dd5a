/*
 * Tests an expression-based fee calculator. Each test builds a fresh fee header from Fee(), so an
 * override in one test never reaches another. The tests cover a full calculation, overriding and
 * restoring a line with ChangeFee, ZeroOut, the single-variable helpers, and spreading a total
 * over lines that have a maximum.
 */
using System.Collections.Generic;
using ExpressMath;
using Xunit;

namespace ExpressMath.Tests
{
    /// <summary>
    /// Puts the class in the xUnit collection named ExpressMath, so its tests never run in parallel
    /// with other classes in that collection.
    /// </summary>
    [Collection("ExpressMath")]
    public class FeeCalculatorTests
    {
        // A fee of 10.00 charged as TOTAL and paid out in three thirds, plus 5% of the total.
        static BaseFeeHeader Fee() => new BaseFeeHeader
        {
            FeeDetails = new List<IFeeDetail>
            {
                new BaseFeeDetail { VariableName = "AMOUNT", BaseValue = 10m },
                new BaseFeeDetail { VariableName = "CLERK", FormulaFunction = "{AMOUNT}/3", Disburse = true },
                new BaseFeeDetail { VariableName = "STATE", FormulaFunction = "{AMOUNT}/3", Disburse = true },
                new BaseFeeDetail { VariableName = "COUNTY", FormulaFunction = "{AMOUNT}/3", Disburse = true },
                new BaseFeeDetail { VariableName = "TOTAL", FormulaFunction = "{AMOUNT}", AddToTotal = true, ShowToUser = true },
                new BaseFeeDetail { VariableName = "SURCHARGE", CalcBasedOn = "total", BaseValue = 0.05m, ShowToUser = true, MaxAmount = 0.4m },
            }
        };

        [Fact]
        public void Calculates_a_fee_header_and_puts_the_pennies_on_a_disbursed_line()
        {
            // Worked numbers: 10/3 is 3.333…, and three lines at 3.33 come to 9.99. The remaining
            // penny is expected on CLERK, the first disbursed line, which becomes 3.34. The
            // surcharge is 5% of 10, or 0.50, capped by MaxAmount at 0.4. The receipt is therefore
            // 10 + 0.4 = 10.4.
            var fee = Fee();
            FeeCalculator.Calculate(fee);
            Assert.Equal(10m, fee.TotalAmount);
            Assert.Equal(10m, fee.DisburseAmount);
            Assert.Equal(10.4m, fee.ReceiptAmount);
            Assert.Equal(3.34m, fee.FeeDetails[1].OverridenAmount);
            // Variable lookups ignore case, so "state" finds STATE.
            Assert.Equal(3.33m, fee.DisburseAmountPerVariable("state"));
            Assert.Equal(0.4m, fee.ReceiptAmountPerVariable("SURCHARGE"));
            // Only the ShowToUser lines are expected here, in the order they are declared.
            Assert.Equal(new[] { "TOTAL", "SURCHARGE" }, fee.ReceiptAmountVariables());
            Assert.Contains("Extra Pennies Added", fee.CalcLog);
        }

        [Fact]
        public void ChangeFee_overrides_a_line_and_the_totals_follow()
        {
            var fee = Fee();
            // "Total" matches TOTAL regardless of case. The override keeps the calculated 10
            // alongside the new 12. DisburseAmount follows the override to 12.
            fee.ChangeFee("Total", 12m);
            Assert.True(fee.FeeDetails[4].Overriden);
            Assert.Equal(10m, fee.FeeDetails[4].CalculatedAmount);
            Assert.Equal(12m, fee.TotalNamedVariableAmount());
            Assert.Equal(12m, fee.DisburseAmount);
            // The surcharge stays 0.4 because 5% of 12 is 0.6, which the MaxAmount cap also holds
            // at 0.4.
            Assert.Equal(0.4m, fee.ReceiptAmountPerVariable("SURCHARGE"));
            // A negative amount removes the override, and the total goes back to the calculated
            // 10.
            fee.ChangeFee("TOTAL", -1m);
            Assert.False(fee.FeeDetails[4].Overriden);
            Assert.Equal(10m, fee.TotalAmount);
            // Assert.Throws checks the exact type, so the unknown name must raise System.Exception
            // itself and not a subclass.
            Assert.Throws<System.Exception>(() => fee.ChangeFee("NOPE", 1m));
        }

        [Fact]
        public void ZeroOut_keeps_only_overridden_amounts()
        {
            var fee = Fee();
            fee.ChangeFee("TOTAL", 12m);
            // After the override to 12, ZeroOut leaves the overridden total in place, sets the
            // disbursed lines to 0 and replaces the whole log.
            FeeCalculator.ZeroOut(fee);
            Assert.Equal(12m, fee.TotalAmount);
            Assert.Equal(0m, fee.DisburseAmount);
            Assert.Equal("Zero Out Fee", fee.CalcLog);
        }

        [Fact]
        public void Unbalanced_fee_without_a_disbursed_line_throws()
        {
            // The only line adds 5 to the total, but no line disburses it, so the test expects
            // Calculate to throw.
            var fee = new BaseFeeHeader { FeeDetails = new List<IFeeDetail> { new BaseFeeDetail { VariableName = "TOTAL", BaseValue = 5m, AddToTotal = true } } };
            Assert.Throws<System.Exception>(() => FeeCalculator.Calculate(fee));
        }

        [Fact]
        public void ChangeFee_on_a_single_variable_fee_and_total_spread_by_max()
        {
            var single = new BaseFeeHeader { FeeDetails = new List<IFeeDetail> { new BaseFeeDetail { VariableName = "TOTAL", AddToTotal = true, Disburse = true } } };
            // The overload without a name targets the fee's only line.
            single.ChangeFee(25m);
            Assert.Equal(25m, single.SingleVariableAmount());
            Assert.Equal("TOTAL", single.SingleVariableName());
            Assert.True(single.SingleVariableOverridden());
            var split = new BaseFeeHeader
            {
                FeeDetails = new List<IFeeDetail>
                {
                    new BaseFeeDetail { VariableName = "TOTAL", Disburse = true, AddToTotal = true },
                    new BaseFeeDetail { VariableName = "TOTAL", Disburse = true, AddToTotal = true, MaxAmount = 100m },
                }
            };
            // Two lines share the name TOTAL, so the fee is not treated as single-variable and the
            // name comes back empty.
            Assert.Equal("", split.SingleVariableName());
            // 150 is spread as 100 to the line capped at MaxAmount 100 and the remaining 50 to the
            // uncapped line.
            split.ChangeFeeTotal(150m);
            Assert.Equal(50m, split.FeeDetails[0].OverridenAmount);
            Assert.Equal(100m, split.FeeDetails[1].OverridenAmount);
            Assert.Equal(150m, split.TotalAllNamedVariableAmount());
        }
    }
}

/*
 * Recomputes each detail line of a fee header and rolls the results up into the header's totals.
 * Calculate walks FeeDetailLines in order, taking each line's amount from an ExpressionEngine
 * formula, from BaseValue times the sum of other lines named in CalcBasedOn, or from BaseValue
 * alone. It then clamps that amount to the line's min/max range and appends the line's detail text
 * to the header log. UpdateAmounts then sums OverridenAmount into the header figures, and
 * UpdateRoundingPennies balances the disburse amount against the total.
 */
using System;
using System.Linq;

namespace ExpressMath
{
    public static class FeeCalculator
    {
        public static void Calculate(IFeeHeader fee)
        {
            ExpressionEngine engine = new ExpressionEngine();
            decimal lBaseValue = 0;

            // Cleared first because each line appends to it.
            fee.CalcLogBuilder.Clear();

            // Each upper-cased name maps to every line carrying it, so duplicate names share one
            // list; VariableName must not be null on any line because ToUpper is called on it.
            engine.Variables = fee.FeeDetailLines
            .GroupBy(x => x.VariableName.ToUpper())
            .ToDictionary(x => x.Key, x => x.ToList());

            // CALC EACH VARIABLE
            foreach (var x in fee.FeeDetailLines)
            {
                // A non-blank formula wins over CalcBasedOn, which wins over the plain BaseValue;
                // whitespace-only text counts as blank.
                if ((x.FormulaFunction ?? "").Trim() != "")
                {
                    // FORMULA SETUP
                    x.CalculatedAmount = engine.Calculate(x.FormulaFunction, x.Disburse);
                    if (x.Overriden == false) x.OverridenAmount = x.CalculatedAmount;

                    x.CalculationDetailBuilder.Clear();
                    x.CalculationDetailBuilder.Append(x.VariableName + ":\n\r" + engine.Log + "\n\r\n\r");
                    // Cleared so the next formula line's detail text starts from an empty engine
                    // log.
                    engine.ClearLog();
                }
                else
                {
                    // CALC BASED ON SETUP
                    if ((x.CalcBasedOn ?? "").Trim() != "")
                    {
                        lBaseValue = 0;
                        // Lines later in FeeDetailLines have not been recalculated in this pass
                        // yet, so they contribute the amounts they held beforehand.
                        lBaseValue = CalcOnFeeAmount(fee, x.CalcBasedOn, false, x);
                        // Example: BaseValue 0.05 over a referenced amount of 200.00 gives 10.00.
                        x.CalculatedAmount = ExpressionEngine.RoundData(x.BaseValue * lBaseValue,2);
                        if (x.Overriden == false)
                        {
                            // Uses the referenced lines' OverridenAmount, so their overrides reach
                            // this line's OverridenAmount but not its CalculatedAmount.
                            lBaseValue = CalcOnFeeAmount(fee, x.CalcBasedOn, true, x);
                            x.OverridenAmount = ExpressionEngine.RoundData(x.BaseValue * lBaseValue,2);
                        }

                        x.CalculationDetailBuilder.Clear();
                        x.CalculationDetailBuilder.Append(x.VariableName + ":\n\r");
                        // After the override step has run, lBaseValue holds the override-based
                        // sum, which is what gets logged here.
                        x.CalculationDetailBuilder.Append(x.BaseValue + " * " + lBaseValue + "\n\r");
                        x.CalculationDetailBuilder.Append(x.CalculatedAmount.ToString("c") + "\n\r\n\r");
                    }
                    else
                    {
                        // BASE VALUE SETUP
                        x.CalculatedAmount = x.BaseValue;
                        if (x.Overriden == false)  x.OverridenAmount = x.CalculatedAmount;

                        x.CalculationDetailBuilder.Clear();
                        if(x.VariableType == FeeVariableType.DateVariable)
                        {
                            x.CalculationDetailBuilder.Append(x.VariableName + ":\n\r" + x.DateVariable.Date + "\n\r\n\r");
                        }
                        else
                        {
                            x.CalculationDetailBuilder.Append(x.VariableName + ":\n\r" + x.CalculatedAmount.ToString() + "\n\r\n\r");
                        }
                    }
                }
                
                // MINMAX VALUE PROCESSING
                if ((x.MinAmount != 0 || x.MaxAmount != 0) && x.MaxAmount >= x.MinAmount)
                {
                    // Example: Min 10 and Max 50 turn 75 into 50 and 4 into 10; Min 10 with Max 0
                    // fails the range check and leaves the amount unclamped. Overridden lines keep
                    // their OverridenAmount.
                    if (x.CalculatedAmount > x.MaxAmount)
                    {
                        x.CalculatedAmount = x.MaxAmount;
                        if (x.Overriden == false)
                        {
                            x.OverridenAmount = x.MaxAmount;
                        }
                    }
                    if (x.CalculatedAmount < x.MinAmount)
                    {
                        x.CalculatedAmount = x.MinAmount;
                        if (x.Overriden == false)
                        {
                            x.OverridenAmount = x.MinAmount;
                        }
                    }
                }

                // APPEND CALC DETAIL TO LOG
                x.CalculationDetail = x.CalculationDetailBuilder.ToString();
                // CalculationDetail is fixed here, so penny-adjustment text appended to the
                // builder later reaches CalcLog but not this property.
                fee.CalcLogBuilder.Append(x.CalculationDetail);
            }

            UpdateAmounts(fee);
            UpdateRoundingPennies(fee);

            fee.CalcLog = fee.CalcLogBuilder.ToString();
        }

        /// <summary>
        /// Adds TotalAmount minus DisburseAmount to the first disbursed line outside the total,
        /// preferring one that is not overridden, and throws if no line qualifies. Example: total
        /// 100.00 and disburse 99.99 add 0.01 to that line. ReceiptAmount is not recomputed
        /// afterwards.
        /// </summary>
        private static void UpdateRoundingPennies(IFeeHeader fee)
        {
            // CHECK TOTAL EQUALS DISBURSE AMOUNT
            decimal lDifference = fee.TotalAmount - fee.DisburseAmount;
            if (lDifference != 0)
            {
                // FIND TOTAL AMOUNT TO ADD PENNIEES TO
                foreach (var d in fee.FeeDetailLines)
                {
                    if (d.Disburse == true && d.AddToTotal == false && d.Overriden == false)
                    {
                        d.CalculatedAmount = d.CalculatedAmount + lDifference;
                        d.OverridenAmount = d.OverridenAmount + lDifference;
                        d.CalculationDetailBuilder.Append("\n\rExtra Pennies Added: " + lDifference.ToString("c"));
                        fee.CalcLogBuilder.Append("\n\rExtra Pennies Added: " + lDifference.ToString("c"));
                        // Matches a fresh sum because the chosen line counts toward DisburseAmount
                        // but not TotalAmount.
                        fee.DisburseAmount = fee.TotalAmount;
                        lDifference = 0;
                        break;
                    }
                }
            }

            if (lDifference != 0)
            {
                foreach (var d in fee.FeeDetailLines)
                {
                    if (d.Disburse == true && d.AddToTotal == false)
                    {
                        d.CalculatedAmount = d.CalculatedAmount + lDifference;
                        d.OverridenAmount = d.OverridenAmount + lDifference;
                        d.CalculationDetailBuilder.Append("\n\rExtra Pennies Added: " + lDifference.ToString("c"));
                        fee.CalcLogBuilder.Append("\n\rExtra Pennies Added: " + lDifference.ToString("c"));
                        fee.DisburseAmount = fee.TotalAmount;
                        lDifference = 0;
                        break;
                    }
                }
            }

            // Reached only when no line is disbursed and outside the total.
            if (lDifference != 0)
            {
                string message = "Fee Setup Issue, unable to balance extra penneies = " + lDifference.ToString("c");
                message += Environment.NewLine;
                message += "A possible cause is the disburse checkbox has not been checked in the total entry.";
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Overridden lines keep their OverridenAmount and so still count in the sums. No penny
        /// balancing runs, and the header's CalcLog string is left as is; only its builder changes.
        /// </summary>
        public static void ZeroOut(IFeeHeader fee)
        {
            foreach (var x in fee.FeeDetailLines)
            {
                x.CalculatedAmount = 0;
                if (x.Overriden == false)
                {
                    x.OverridenAmount = 0;
                }
            }

            fee.CalcLogBuilder.Clear();
            fee.CalcLogBuilder.Append("Zero Out Fee");

            UpdateAmounts(fee);
        }

        /// <summary>
        /// Every sum reads OverridenAmount, so overrides drive all three header figures.
        /// </summary>
        private static void UpdateAmounts(IFeeHeader fee)
        {
            UpdateTotalAmount(fee);
            UpdateDisburseAmount(fee);
            UpdateReceiptAmount(fee);
        }

        private static void UpdateTotalAmount(IFeeHeader fee)
        {
            decimal sum = 0;
            foreach (var x in fee.FeeDetailLines)
            {
                if (x.AddToTotal) sum = sum + x.OverridenAmount;
            }
            fee.TotalAmount = sum;
        }

        private static void UpdateDisburseAmount(IFeeHeader fee)
        {
            decimal sum = 0;

            foreach (var x in fee.FeeDetailLines)
            {
                if (x.Disburse) sum = sum + x.OverridenAmount;
            }
            fee.DisburseAmount = sum;
        }

        private static void UpdateReceiptAmount(IFeeHeader fee)
        {
            decimal sum = 0;

            foreach (var x in fee.FeeDetailLines)
            {
                if (x.ShowToUser) sum = sum + x.OverridenAmount;
            }
            fee.ReceiptAmount = sum;
        }

        /// <summary>
        /// Names are compared trimmed and ignoring case, and calledFrom is skipped by reference so
        /// a line never counts itself. Returns 0 when nothing matches.
        /// </summary>
        private static decimal CalcOnFeeAmount(IFeeHeader fee, string psCalcOn, bool pbOverride, IFeeDetail calledFrom)
        {
            decimal sum = 0;

            foreach (var x in fee.FeeDetailLines)
            {
                if (x != calledFrom)
                {
                    if ((x.VariableName ?? "").ToLower().Trim() == psCalcOn.ToLower().Trim())
                    {
                        if (pbOverride)
                        {
                            sum = sum + x.OverridenAmount;
                        }
                        else
                        {
                            sum = sum + x.CalculatedAmount;
                        }
                    }
                }
            }
            return sum;
        }
    }
}

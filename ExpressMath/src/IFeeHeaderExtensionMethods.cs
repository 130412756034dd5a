/*
 * Helpers that read and change a fee header's detail lines. By-name lookups match names after
 * trimming and ignoring case, and the sums add OverridenAmount for lines carrying the relevant
 * flag. Each ChangeFee variant that changes a line then reruns FeeCalculator.Calculate on the
 * whole header, so the header totals are current when it returns. Several helpers treat a line
 * named "total" specially, and fall back to the sole Disburse line when no such line exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExpressMath
{
    public static class IFeeHeaderExtensionMethods
    {
        /// <summary>
        /// Names of AddToTotal lines in first-seen order, trimmed. Duplicates are dropped with a
        /// case-sensitive check, unlike the case-insensitive matching of the per-variable sums, so
        /// "Fee" and "fee" both appear.
        /// </summary>
        public static List<string> TotalAmountVariables(this IFeeHeader fee)
        {
            List<string> names = new List<string>();

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if (x.AddToTotal)
                {
                    if (!names.Contains((x.VariableName ?? "").Trim()))
                    {
                        names.Add((x.VariableName ?? "").Trim());
                    }
                }
            }

            return names;
        }

        public static List<string> DisburseAmountVariables(this IFeeHeader fee)
        {
            List<string> names = new List<string>();

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if (x.Disburse)
                {
                    if (!names.Contains((x.VariableName ?? "").Trim()))
                    {
                        names.Add((x.VariableName ?? "").Trim());
                    }
                }
            }

            return names;
        }

        public static List<string> ReceiptAmountVariables(this IFeeHeader fee) // ShowToUser
        {
            List<string> names = new List<string>();

            // Ordered by DisplayOrder; the other two lists follow FeeDetailLines order.
            foreach (IFeeDetail x in fee.FeeDetailLines.OrderBy(t => t.DisplayOrder))
            {
                if (x.ShowToUser)
                {
                    if (!names.Contains((x.VariableName ?? "").Trim()))
                    {
                        names.Add((x.VariableName ?? "").Trim());
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Adds OverridenAmount of every AddToTotal line whose trimmed name matches ignoring case,
        /// and returns 0 for an unknown name. variableName must not be null.
        /// </summary>
        public static decimal TotalAmountPerVariable(this IFeeHeader fee, string variableName)
        {
            decimal sum = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == variableName.Trim().ToLower())
                {
                    if (x.AddToTotal)
                    {
                        sum = sum + x.OverridenAmount;
                    }
                }
            }

            return sum;
        }

        public static decimal DisburseAmountPerVariable(this IFeeHeader fee, string variableName)
        {
            decimal sum = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == variableName.Trim().ToLower())
                {
                    if (x.Disburse)
                    {
                        sum = sum + x.OverridenAmount;
                    }
                }
            }

            return sum;
        }

        public static decimal ReceiptAmountPerVariable(this IFeeHeader fee, string variableName) //showtouser
        {
            decimal sum = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == variableName.Trim().ToLower())
                {
                    if (x.ShowToUser)
                    {
                        sum = sum + x.OverridenAmount;
                    }
                }
            }

            return sum;
        }

        public static void CalcFee(this IFeeHeader fee)
        {
            FeeCalculator.Calculate(fee);
        }

        /// <summary>
        /// Only the first line with a matching name is changed. A value of 0 or more becomes both
        /// BaseValue and OverridenAmount and sets Overriden to overrideFee; a negative value resets
        /// both to 0 and clears the override. A name that is not found throws unless ignoreNotFound
        /// is set, in which case nothing is recalculated.
        /// </summary>
        public static void ChangeFee(this IFeeHeader fee, string variableName, decimal value, bool overrideFee = true, bool ignoreNotFound = false)
        {
            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == variableName.Trim().ToLower())
                {
                    if (value >= 0)
                    {
                        x.BaseValue = value;
                        x.OverridenAmount = value;
                        x.Overriden = overrideFee;
                    } else
                    {
                        x.BaseValue = 0;
                        x.OverridenAmount = 0;
                        x.Overriden = false;
                    }

                    // Recalculation runs once, after the change, so the header sums reflect the
                    // new value.
                    FeeCalculator.Calculate(fee);
                    return;
                }
            }

            if (ignoreNotFound == false)
            {
                throw new Exception("Change Fee Variable Not Found: " + variableName);
            }
        }
        
        /// <summary>
        /// Requires exactly one plain numeric line (no formula, no CalcBasedOn) as counted by
        /// VariableCount, and throws otherwise; that line is then changed by its name.
        /// </summary>
        public static void ChangeFee(this IFeeHeader fee, decimal value, bool overrideFee = true) {
            // only works on a fee with one variable
            if (VariableCount(fee) > 1 || VariableCount(fee) == 0) throw new Exception("Can only change a fee with one variable");
            
            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ( (x.FormulaFunction ?? "").Trim() == "" && (x.CalcBasedOn ?? "").Trim() == "" && x.VariableType == FeeVariableType.NumericVariable )
                {
                    ChangeFee(fee, x.VariableName, value, overrideFee, false);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Same value rules as the by-name variant, but applied to the given line object, so lines
        /// sharing a name can be set individually.
        /// </summary>
        public static void ChangeFee(this IFeeHeader fee, IFeeDetail fv, decimal value, bool overrideFee = true)
        {
            if (value >= 0)
            {
                fv.BaseValue = value;
                fv.OverridenAmount = value;
                fv.Overriden = overrideFee;
            }
            else
            {
                fv.BaseValue = 0;
                fv.OverridenAmount = 0;
                fv.Overriden = false;
            }

            FeeCalculator.Calculate(fee);
        }

        /// <summary>
        /// When more than one disbursed "total" line exists, the value is split across all "total"
        /// lines, disbursed or not, from highest MaxAmount down. Each takes up to its MaxAmount, a
        /// MaxAmount of 0 or less takes all that remains, and later lines get 0 once it runs out;
        /// for example 150 over maxima 100 and 0 gives 100 then 50. Otherwise the first "total"
        /// line, or without one the sole Disburse line, gets the whole value. With several Disburse
        /// lines and no "total", nothing changes.
        /// </summary>
        public static void ChangeFeeTotal(this IFeeHeader fee, decimal value, bool overrideFee = true)
        {
            // total or single variable
            int lCountTotal = 0;
            int lCountDisburse = 0;
            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                // Only "total" lines with Disburse set are counted, so one disbursed total plus
                // undisbursed ones takes the single-line branch.
                if ((x.VariableName ?? "").Trim().ToLower() == "total" )
                {
                    if (x.Disburse) lCountTotal++;
                }
            }

            if (lCountTotal > 1)
            {
                // FIRST OBEY THE MAX AMOUNT
                foreach (IFeeDetail x in fee.FeeDetailLines.OrderByDescending(t => t.MaxAmount))
                {
                    if ((x.VariableName ?? "").Trim().ToLower() == "total")
                    {
                        decimal lValueTotal = 0;
                        if (x.MaxAmount >= value || x.MaxAmount <= 0)
                        {
                            lValueTotal = value;
                        } else
                        {
                            lValueTotal = x.MaxAmount;
                        }
                        ChangeFee(fee, x, lValueTotal, overrideFee);
                        // The remainder carries to the next line; the floor at zero keeps it from
                        // going negative.
                        value = value - lValueTotal;
                        if (value < 0) value = 0;
                    }
                }
            } else {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ((x.VariableName ?? "").Trim().ToLower() == "total")
                    {
                        ChangeFee(fee, x.VariableName, value, overrideFee, false);
                        return;
                    }
                    
                    // Counted only before a "total" line is found; since finding one returns, the
                    // count covers all lines whenever it is used.
                    if (x.Disburse) lCountDisburse++;
                }

                // FIND FIRST DISBURSE VARIABLE
                if (lCountDisburse == 1)
                {
                    foreach (IFeeDetail x in fee.FeeDetailLines)
                    {
                        if (x.Disburse)
                        {
                            ChangeFee(fee, x.VariableName, value, overrideFee, false);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the OverridenAmount of the first "total" line, or of the sole Disburse line when
        /// there is no "total" line, else 0.
        /// </summary>
        public static decimal TotalNamedVariableAmount(this IFeeHeader fee)
        {
            // SINGLE VARIABLE
            int lCount = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == "total" )
                {
                    return x.OverridenAmount;
                }

                if (x.Disburse) lCount++;
            }

            if (lCount == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if (x.Disburse)
                    {
                        return x.OverridenAmount;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Unlike TotalNamedVariableAmount, adds up every "total" line. Without any, it returns the
        /// sole Disburse line's OverridenAmount, or 0 when the Disburse count is not one.
        /// </summary>
        public static decimal TotalAllNamedVariableAmount(this IFeeHeader fee)
        {
            // SINGLE VARIABLE
            bool lTotalFound = false;
            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == "total")
                {
                    lTotalFound = true;
                    break;
                }
            }

            if (lTotalFound)
            {
                decimal lValue = 0;
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ((x.VariableName ?? "").Trim().ToLower() == "total")
                    {
                        lValue = lValue + x.OverridenAmount;
                    }
                }
                return lValue;
            }
            else
            {
                int lCount = 0;

                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ((x.VariableName ?? "").Trim().ToLower() == "total")
                    {
                        return x.OverridenAmount;
                    }

                    if (x.Disburse) lCount++;
                }

                if (lCount == 1)
                {
                    foreach (IFeeDetail x in fee.FeeDetailLines)
                    {
                        if (x.Disburse)
                        {
                            return x.OverridenAmount;
                        }
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// True when a "total" line exists or exactly one line is disbursed, matching the cases the
        /// total helpers above can resolve.
        /// </summary>
        public static bool HasTotalVariable(this IFeeHeader fee)
        {
            int lCount = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == "total" )
                {
                    return true;
                }

                if (x.Disburse) lCount++;
            }

            // SINGLE VARIABLE
            if (lCount == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if (x.Disburse)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts plain numeric inputs: lines with blank FormulaFunction and CalcBasedOn and type
        /// NumericVariable. Date lines and derived lines are excluded.
        /// </summary>
        public static int VariableCount(this IFeeHeader fee)
        {
            int lCount = 0;

            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.FormulaFunction ?? "").Trim() == "" && (x.CalcBasedOn ?? "").Trim() == "" && x.VariableType == FeeVariableType.NumericVariable )
                {
                    lCount++;
                }
            }

            return lCount;
        }

        /// <summary>
        /// Returns the trimmed name of the single plain numeric line, or an empty string unless
        /// VariableCount is exactly 1.
        /// </summary>
        public static string SingleVariableName(this IFeeHeader fee)
        {
            // only works for header with one calculation
            if (VariableCount(fee) == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ( (x.FormulaFunction ?? "").Trim() == "" && (x.CalcBasedOn ?? "").Trim() == "" && x.VariableType == FeeVariableType.NumericVariable )
                    {
                        return (x.VariableName ?? "").Trim();
                    }
                }
            }
            return "";
        }

        public static decimal SingleVariableAmount(this IFeeHeader fee)
        {
            // only works for header with one calculation
            if (VariableCount(fee) == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ( (x.FormulaFunction ?? "").Trim() == "" && (x.CalcBasedOn ?? "").Trim() == "" && x.VariableType == FeeVariableType.NumericVariable )
                    {

                        // BaseValue is returned, which is the entered input rather than the
                        // computed or clamped amount.
                        return x.BaseValue;
                    }
                }
            }
            return 0;
        }

        public static bool SingleVariableOverridden(this IFeeHeader fee)
        {
            // only works for header with one calculation
            if (VariableCount(fee) == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if ( (x.FormulaFunction ?? "").Trim() == "" && (x.CalcBasedOn ?? "").Trim() == "" && x.VariableType == FeeVariableType.NumericVariable )
                    {

                        return x.Overriden;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false whenever VariableCount is not 1; otherwise checks every line, derived
        /// lines included, for Overriden.
        /// </summary>
        public static bool AnyVariableOverridden(this IFeeHeader fee)
        {
            // only works for header with one calculation
            if (VariableCount(fee) == 1)
            {
                foreach (IFeeDetail x in fee.FeeDetailLines)
                {
                    if (x.Overriden)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the first matching line's date and marks it overridden, leaving its amounts
        /// untouched, then recalculates; throws when no line matches.
        /// </summary>
        public static void ChangeFee(this IFeeHeader fee, string variableName, DateTime value)
        {
            foreach (IFeeDetail x in fee.FeeDetailLines)
            {
                if ((x.VariableName ?? "").Trim().ToLower() == variableName.Trim().ToLower())
                {
                    x.DateVariable = value;
                    x.Overriden = true;
                    FeeCalculator.Calculate(fee);
                    return;
                }
            }

       
            throw new Exception("Change Fee Variable Not Found: " + variableName);
        }
    }
}

/*
 * Holds static, process-wide lists of fee definitions, payment types and settings, copies fee
 * definitions onto case fees, fills their variables from the case, and classifies and books
 * receipt shortages and overpayments. Fees, PaymentTypes and Settings must each be assigned before
 * any lookup over them, since every lookup enumerates the list directly. A case fee is built by
 * UpdateCaseFeeFromFee, filled by UpdateFeeVariables and then priced by FeeCalculator.Calculate.
 * Fee variables can pull the totals of other case fees, which are recomputed first under a
 * per-thread guard against loops. On posting, PrePost books a shortage, then trims cash and escrow
 * payments and hands any overpayment to ProcessOverage, which adds refund payments and fees to the
 * receipt parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using System.Data;
using System.ComponentModel;

using System.Data.Common;
using System.Reflection;


using TaxDeed;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;

using TaxDeed.Infrastructure;
using TaxDeed.Infrastructure.CrossCutting;


using ExpressMath;


using Microsoft.VisualBasic;


namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Every member is static, so all callers in the process share the same fee, payment-type and
    /// setting lists; only _feesInUpdate is kept per thread.
    /// </summary>
    public class  FeeCalculation
    {

        #region Fee calulcation
            /// <summary>
            /// Backing list for Settings; replacing it through the Settings setter also resets the
            /// cached retriever and the expression engine's rounding rule.
            /// </summary>
            private static List<Setting> _settings = null;
            /// <summary>
            /// Lazily built retriever over _settings; it is set back to null whenever Settings is
            /// assigned, so the next Setting read wraps the new list.
            /// </summary>
            private static Setting.Retriever _setting = null;
            public static bool Refresh { get; set; }


            /// <summary>
            /// Builds a new case fee by creating an empty CaseFee and delegating all copying to
            /// UpdateCaseFeeFromFee, so creation and refresh copy exactly the same fields.
            /// </summary>
            public static CaseFee GetCaseFeeFromFee(Fee item)
            {
                CaseFee copy = CaseFee.CreateNew();
                UpdateCaseFeeFromFee(item, copy);
                return copy;
            }

            /// <summary>
            /// Overwrites the case fee's header fields with the definition's and rebuilds its
            /// disbursement list from scratch. Disbursements already on the case fee, including any
            /// overridden amounts they held, are replaced by copies of the definition's rows, each
            /// linked back through FeeDisbursementId.
            /// </summary>
            public static void UpdateCaseFeeFromFee(Fee item, CaseFee copy)
            {
                copy.FeeId = item.Id;
                copy.Description = item.Description;

                copy.CalcLog = item.CalcLog;


                copy.TotalAmount = item.TotalAmount;
                copy.DisburseAmount = item.DisburseAmount;
                copy.ReceiptAmount = item.ReceiptAmount;

                copy.ProgramControl = item.ProgramControl;
                copy.Surplus = item.Surplus;

                copy.PaidOutofDeposit = item.PaidOutofDeposit;

                // Clearing first keeps the list one-to-one with item.FeeDisbursements; without it,
                // repeated calls would append a second copy of every row.
                copy.CaseFeeDisbursements.Clear();
                CaseFeeDisbursement d = null;
                foreach (var s in item.FeeDisbursements)
                {
                    d = CaseFeeDisbursement.CreateNew();
                    d.FeeDisbursementId = s.Id;
                    d.GLNumberId = s.GLNumberId;
                    d.VariableName = s.VariableName;
                    d.BaseValue = s.BaseValue;
                    d.DateVariable = s.DateVariable;
                    d.FormulaFunction = s.FormulaFunction;
                    d.CalcBasedOn = s.CalcBasedOn;
                    d.VariableType = s.VariableType;
                    d.CalculatedAmount = s.CalculatedAmount;
                    d.OverridenAmount = s.OverridenAmount;
                    d.Overriden = s.Overriden;
                    d.MinAmount = s.MinAmount;
                    d.MaxAmount = s.MaxAmount;
                    d.AddToTotal = s.AddToTotal;
                    d.Disburse = s.Disburse;

                    d.ShowToUser = s.ShowToUser;
                    d.DisplayOrder = s.DisplayOrder;
                    d.CalculationDetail = s.CalculationDetail;

                    copy.CaseFeeDisbursements.Add(d);
                }
            }

            // ** fees objects
            public static bool Reload { get; set; }
            /// <summary>
            /// Fee definitions searched linearly by Id or ProgramControl; enumerating it while it
            /// is null throws a NullReferenceException, so it must be loaded before any fee lookup.
            /// </summary>
            public static List<Fee> Fees { get; set; } = null;
            /// <summary>
            /// Payment-type definitions behind every GetPaymentType and CheckPaymentType lookup;
            /// the same load-before-use rule as Fees applies.
            /// </summary>
            public static List<PaymentType> PaymentTypes { get; set; } = null;


            /// <summary>
            /// Finds the first definition with the given Id and adds it to the case; when no
            /// definition matches, the case is left unchanged.
            /// </summary>
            public static void AddAndCalculateFeeToCase(long feeID, Case caseitem)
            {
                foreach (Fee item in Fees)
                {
                    if (item.Id == feeID)
                    {
                        AddAndCalculateFeeToCase(item, caseitem);
                        break;
                    }
                }
            }

            /// <summary>
            /// Repairs a case fee whose disbursements no longer line up with its definition. It is
            /// rebuilt when it has no disbursements, or when any disbursement's FeeDisbursementId
            /// is absent from the definition's list: case rows 4 and 7 against definition rows 4
            /// and 8 fail at 7. A rebuild replaces every disbursement, not just the stale one.
            /// VariableCount runs whether or not a rebuild happened.
            /// </summary>
            public static void CheckCaseFee(CaseFee fee)
            {
                bool addAll = false;

                if (fee.CaseFeeDisbursements.Count == 0)
                {
                    addAll = true;
                }
                else
                {
                    // With disbursements present, FeeId must have a value and resolve to a loaded
                    // definition, because .Value and f.FeeDisbursements are used directly.
                    var f = GetFeeFromFeeID(fee.FeeId.Value);
                    bool ok = false;
                    // ok is reset for each disbursement, so every one must match a definition
                    // disbursement.
                    foreach (CaseFeeDisbursement cfd in fee.CaseFeeDisbursements)
                    {
                        ok = false;
                        foreach (FeeDisbursement cs in f.FeeDisbursements)
                        {
                            if (cfd.FeeDisbursementId == cs.Id)
                            {
                                ok = true;
                                break;
                            }
                        }
                        if (!ok)
                        {
                            addAll = true;
                            break;
                        }
                    }
                }



                // The two property notifications are raised only after a rebuild, when the set of
                // variables may have changed.
                if (addAll)
                {
                    //add all fee disbursements
                    if (fee != null)
                    {
                        if (fee.FeeId.HasValue)
                        {
                            UpdateCaseFeeFromFee(GetFeeFromFeeID(fee.FeeId.Value), fee);
                        }
                    }
                    fee.RaisePropertyChanged("FeeHasOneVariable");
                    fee.RaisePropertyChanged("FeeDoesNotHaveOneVariable");

                }

                fee.VariableCount();

            }

            /// <summary>
            /// Returns the first definition with a matching Id, or null; a linear scan, so its cost
            /// grows with the size of Fees.
            /// </summary>
            public static Fee GetFeeFromFeeID(long feeID)
            {
                foreach (Fee item in Fees)
                {
                    if (item.Id == feeID)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Compares ProgramControl after trimming and lower-casing both sides, so " CopyFee "
            /// and "copyfee" match; returns the first match in list order, or null.
            /// </summary>
            public static Fee GetFeeByProgramControl(string programControl)
            {
                foreach (Fee item in Fees)
                {
                    if (item.ProgramControl.NullSafeTrim().ToLower() == programControl.NullSafeTrim().ToLower())
                    {
                        return item;
                    }
                }
                return null;
            }


            /// <summary>
            /// Uses the enum member's name as the program-control text and relies on the
            /// case-insensitive comparison to match stored values.
            /// </summary>
            public static Fee GetFeeByProgramControl(OverageShortage programControl)
            {
                return GetFeeByProgramControl(programControl.ToString());
            }

            /// <summary>
            /// Each of these accessors resolves one fixed OverageShortage member; a null result is
            /// what the Is...Missing checks test and what makes the Process methods throw.
            /// </summary>
            public static Fee GetCheckRefundFee()
            {
                return GetFeeByProgramControl(OverageShortage.CheckRefundFee);
            }

            public static Fee GetCheckRefundWritingFee()
            {
                return GetFeeByProgramControl(OverageShortage.CheckRefundWritingFee);
            }


           
            public static Fee GetOverPaymentFee()
            {
                return GetFeeByProgramControl(OverageShortage.OverPaymentFee);
            }

            public static Fee GetCashRefundFee()
            {
                return GetFeeByProgramControl(OverageShortage.CashRefundFee);
            }


            /// <summary>
            /// Resolves the ESCROWDEPOSITREFUNDFEE name, the same text IsFeeEscrowRefundDeposit
            /// compares case fees against through FeeProgramControl.
            /// </summary>
            public static Fee GetEscrowRefundFee()
            {
                return GetFeeByProgramControl(OverageShortage.ESCROWDEPOSITREFUNDFEE);
            }

            public static Fee GetCopyFee()
            {
                return GetFeeByProgramControl(OverageShortage.CopyFee);
            }



            /// <summary>
            /// Same linear first-match pattern as GetFeeFromFeeID, over PaymentTypes; returns null
            /// when no Id matches.
            /// </summary>
            public static PaymentType GetPaymentTypeById(long Id)
            {
                foreach (PaymentType item in PaymentTypes)
                {
                    if (item.Id == Id)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Trimmed, case-insensitive ProgramControl match, the same comparison CheckPaymentType
            /// applies to the "cash", "check", "escrow" and similar literals.
            /// </summary>
            public static PaymentType GetPaymentTypeByProgramControl(string programControl)
            {
                foreach (PaymentType item in PaymentTypes)
                {
                    if (item.ProgramControl.NullSafeTrim().ToLower() == programControl.NullSafeTrim().ToLower())
                    {
                        return item;
                    }
                }
                return null;
            }

            public static PaymentType GetPaymentTypeByProgramControl(OverageShortage programControl)
            {
                return GetPaymentTypeByProgramControl(programControl.ToString());
            }

            public static PaymentType GetShortagePayment()
            {
                return GetPaymentTypeByProgramControl(OverageShortage.ShortagePayment);
            }
            
            public static PaymentType GetCashRefundPayment()
            {
                return GetPaymentTypeByProgramControl(OverageShortage.CashRefundPayment);
            }

            /// <summary>
            /// Returns the first escrow payment on the receipt in list order, or null when the
            /// receipt has none.
            /// </summary>
            public static ReceiptPayment GetEscrowPaymentOnReceipt(ReceiptPostParams entity)
            {
                foreach(ReceiptPayment rp in entity.Receipt.ReceiptPayments)
                {
                    if (IsPaymentEscrow(rp))
                    {
                        return rp;
                    }
                }
                return null;
            }

            /// <summary>
            /// The enum name Escrow lower-cases to the literal IsPaymentEscrow compares against, so
            /// this returns the first payment type that check would accept.
            /// </summary>
            public static PaymentType GetEscrowRefundPayment()
            {
                return GetPaymentTypeByProgramControl(OverageShortage.Escrow);
            }


            /// <summary>
            /// Resolves the definition by program control and delegates to the Fee overload.
            /// </summary>
            public static void AddAndCalculateFeeToCase(OverageShortage programControl, Case caseitem)
            {
                var f = GetFeeByProgramControl(programControl);
                AddAndCalculateFeeToCase(f, caseitem);
            }

            /// <summary>
            /// Copies the definition onto a new case fee and attaches it to the case before filling
            /// variables and calculating. Because it is already in caseitem.CaseFees, a feeabl:
            /// variable on it counts this new copy as the newest one, and a feel: variable resolves
            /// to it.
            /// </summary>
            public static void AddAndCalculateFeeToCase(Fee fee, Case caseitem)
            {
                var casefee = GetCaseFeeFromFee(fee);
                caseitem.CaseFees.Add(casefee);

                UpdateFeeVariables(caseitem, casefee);
                FeeCalculator.Calculate(casefee);

                
            }

            public static bool ShouldWaiveFee(CaseFee caseFee, Case caseitem)
            {

                var fee = GetFeeFromFeeID(caseFee.FeeId.GetValueOrDefault(0));


                return false;

            }



            /// <summary>
            /// Recomputes every case fee in list order; fees reached through fee-style variables
            /// are also recomputed on demand, so one fee can be calculated more than once per call.
            /// </summary>
            public static void UpdateCaseFees(Case caseitem)
            {
                foreach(CaseFee caseFee in caseitem.CaseFees)
                {
                    UpdateCaseFee(caseitem, caseFee);
                }
            }
            /// <summary>
            /// Leaves a fee untouched once any disbursement has a positive AmountPaid, so paid fees
            /// keep their amounts. Otherwise it refreshes variables from the case, calculates, and
            /// zeroes the result when ShouldWaiveFee returns true and no variable is overridden.
            /// </summary>
            public static void UpdateCaseFee(Case caseitem, CaseFee caseFee)
            {
                foreach(var cfd in caseFee.CaseFeeDisbursements)
                {
                    if (cfd.AmountPaid > 0)
                    {
                        return;
                    }
                }
                UpdateFeeVariables(caseitem, caseFee);
                FeeCalculator.Calculate(caseFee);


                if (ShouldWaiveFee(caseFee, caseitem) && !caseFee.AnyVariableOverridden())
                {

                    FeeCalculator.ZeroOut(caseFee);

                }


                // Raised only on the recalculation path; the early return for paid fees skips this
                // notification.
                caseFee.RaisePropertyChanged("Quantity");
            }

            /// <summary>
            /// Per-thread set of case fees being recalculated through a reference. A ThreadStatic
            /// initializer would run for the first thread only, so the set is created lazily in
            /// UpdateReferencedCaseFee instead.
            /// </summary>
            [ThreadStatic]
            private static HashSet<CaseFee> _feesInUpdate;

            /// <summary>
            /// Recalculates a referenced case fee unless the same fee is already in progress on
            /// this thread, which ends cycles such as fee A reading fee:B while B reads fee:A. The
            /// finally removes the entry even when UpdateCaseFee throws, so a failed pass does not
            /// leave the fee skipped afterwards.
            /// </summary>
            private static void UpdateReferencedCaseFee(Case caseitem, CaseFee item)
            {
                if (_feesInUpdate == null)
                {
                    _feesInUpdate = new HashSet<CaseFee>();
                }
                // HashSet.Add returns false for an item already present; at that point the caller
                // reads the fee's current TotalAmount without recalculating it again.
                if (!_feesInUpdate.Add(item))
                {
                    return;
                }
                try
                {
                    UpdateCaseFee(caseitem, item);
                }
                finally
                {
                    _feesInUpdate.Remove(item);
                }
            }


            /// <summary>
            /// Fills BaseValue or DateVariable on each disbursement from the case, with the
            /// variable name selecting the source. Prefixes are compared including their colon, so
            /// "feeabl:", "feel:", "feei:", "feeri:", "feeriabl:" and "feeril:" never match an
            /// earlier, shorter test. Any other name is either "FeeDate" or the name of a Case
            /// property read by reflection.
            /// </summary>
            public static void UpdateFeeVariables(Case caseitem, CaseFee caseFee)
            {
                
                foreach (CaseFeeDisbursement cfd in caseFee.CaseFeeDisbursements)
                {
                    
                    // Formula-driven rows, overridden rows and rows without a variable name keep
                    // their existing values; a disbursement failing this test is left exactly as
                    // it was.
                    if (cfd.FormulaFunction.IsEmpty() && !cfd.Overriden && !cfd.VariableName.IsEmpty())
                    {
                        string variableName = cfd.VariableName.NullSafeTrim();
                        object val = null;
                        // fee:PC sums TotalAmount over every case fee whose ProgramControl is PC;
                        // fee:PC:VAR instead sums OverridenAmount of the disbursements named VAR
                        // inside those fees. Two PC fees totalling 25 and 40 give fee:PC a base of
                        // 65. A name with more than three parts leaves programControl empty and
                        // the row untouched.
                        if (variableName.Left(4).ToLower() == "fee:")
                        {
                            string[] vals = variableName.Split(':');
                            string programControl = "";
                            if (vals != null && (vals.Length == 2 || vals.Length == 3))
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {

                                // Reset only once a program control is known, so the sum starts
                                // from zero on each pass instead of accumulating across calls.
                                cfd.BaseValue = 0;

                                foreach (CaseFee item in caseitem.CaseFees)
                                {
                                    // Each matching fee is recalculated first, so its TotalAmount
                                    // or disbursement values reflect the current case before they
                                    // are added.
                                    if (item.ProgramControl.NullSafeTrim().ToLower() == programControl.ToLower())
                                    {
                                        // *** could be another fee with the same fee program control
                                        UpdateReferencedCaseFee(caseitem, item);

                                        // Only the three-part form reads a disbursement variable;
                                        // names are compared trimmed and lower-cased, and every
                                        // disbursement with that name contributes.
                                        if (vals.Length == 3)
                                        {

                                            
                                            string disbursementVariable = "";
                                            if (vals != null)
                                            {
                                                disbursementVariable = vals[2].NullSafeTrim();
                                            }
                                            if (!disbursementVariable.IsEmpty())
                                            {
                                                foreach (var disbursement in item.CaseFeeDisbursements)
                                                {
                                                    if (disbursement.VariableName.NullSafeTrimToLower() == disbursementVariable.NullSafeTrimToLower())
                                                    {
                                                        cfd.BaseValue += disbursement.OverridenAmount;

                                                    }

                                                }

                                            }
                                        }
                                        else
                                        {
                                            cfd.BaseValue += item.TotalAmount;
                                        }

                                        

                                    }
                                }

                            }
                        }
                        else if (variableName.Left(7).ToLower() == "feeabl:")
                        {
                            // feeabl:PC adds every PC fee except the newest by Id: c counts the
                            // matches and i numbers them in ascending Id order, so only i < c
                            // contribute. Fees with Ids 5, 9 and 12 sum the first two; a single PC
                            // fee yields 0. The excluded newest fee is not recalculated.
                            string[] vals = variableName.Split(':');
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {

                                /// add together every version of this fee 
                                /// except the last version
                                cfd.BaseValue = 0;
                                int c = caseitem.CaseFees.Count(t => t.ProgramControl.NullSafeTrim().ToLower() == programControl.ToLower());
                                int i = 0;
                                foreach (CaseFee item in caseitem.CaseFees.OrderBy(t => t.Id))
                                {
                                    if (item.ProgramControl.NullSafeTrim().ToLower() == programControl.ToLower())
                                    {
                                        // *** could be another fee with the same fee program control
                                        i += 1;
                                        if (i < c)
                                        {
                                            UpdateReferencedCaseFee(caseitem, item);
                                            cfd.BaseValue += item.TotalAmount;
                                        }
                                    }
                                }
                            }
                        }
                        else if (variableName.Left(5).ToLower() == "feel:")
                        {
                            // feel:PC takes only the PC fee with the highest Id, recalculating it
                            // first; with no PC fee on the case the base stays 0.
                            string[] vals = variableName.Split(':');
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {
                                // update the latest fee only
                                cfd.BaseValue = 0;
                                foreach (CaseFee item in caseitem.CaseFees.OrderByDescending(t => t.Id))
                                {
                                    if (item.ProgramControl.NullSafeTrim().ToLower() == programControl.ToLower())
                                    {
                                        // *** could be another fee with the same fee program control
                                        UpdateReferencedCaseFee(caseitem, item);
                                        cfd.BaseValue += item.TotalAmount;
                                        break;
                                    }
                                }

                            }
                        }
                        else if (variableName.Left(5).ToLower() == "feei:")
                        {
                            // * fee on interest
                            string[] vals = variableName.Split(':');
                            // feei:PC replaces the base with the case's SaleInterestAmount for
                            // that program control; no case fee is recalculated in this branch.
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {
                                cfd.BaseValue = 0;
                                cfd.BaseValue += caseitem.SaleInterestAmount(programControl);
                            }

                        }
                        else if (variableName.Left(6).ToLower() == "feeri:")
                        {
                            // * fee on interest
                            string[] vals = variableName.Split(':');
                            // feeri:, feeriabl: and feeril: all call RedemptionInterestAmount with
                            // the program control and differ only in the two flags passed: (false,
                            // false), (true, false) and (false, true).
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {
                                cfd.BaseValue = 0;
                                cfd.BaseValue += caseitem.RedemptionInterestAmount(programControl, false,false);
                            }
                        }
                        else if (variableName.Left(9).ToLower() == "feeriabl:")
                        {
                            // * fee on interest
                            string[] vals = variableName.Split(':');
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {
                                cfd.BaseValue = 0;
                                cfd.BaseValue += caseitem.RedemptionInterestAmount(programControl, true, false);
                            }
                        }
                        else if (variableName.Left(7).ToLower() == "feeril:")
                        {
                            // * fee on interest
                            string[] vals = variableName.Split(':');
                            string programControl = "";
                            if (vals != null && vals.Length == 2)
                            {
                                programControl = vals[1].NullSafeTrim();
                            }
                            if (!programControl.IsEmpty())
                            {
                                cfd.BaseValue = 0;
                                cfd.BaseValue += caseitem.RedemptionInterestAmount(programControl, false, true);
                            }
                        }
                        else
                        {


            
                            // FeeDate comes from the case fee rather than the case; a missing date
                            // becomes DateTime.MinValue and is then raised to the floor date that
                            // every date variable here shares.
                            if (variableName == "FeeDate")
                            {
                                cfd.DateVariable = caseFee.FeeDate.GetValueOrDefault();
                                if (cfd.DateVariable < new DateTime(2000, 1, 1))
                                {
                                    cfd.DateVariable = new DateTime(2000, 1, 1);
                                }

                            }
                            else
                            {
                                //Reflection
                                PropertyInfo[] caseProperties = typeof(Case).GetProperties();
                                // Any other name must equal a public Case property name exactly,
                                // including letter case; the first match is read and the loop
                                // breaks. If no property matches, BaseValue and DateVariable keep
                                // whatever they held before.
                                foreach (PropertyInfo property in caseProperties)
                                {

                                    if (property.Name.NullSafeTrim() == variableName)
                                    {


                                        val = property.GetValue(caseitem, null);
                                        // VariableType picks the target: NumericVariable stores
                                        // into BaseValue through Convert.ToDecimal, which turns a
                                        // null property value into 0; every other type is treated
                                        // as a date.
                                        if (cfd.VariableType == (int)FeeVariableType.NumericVariable)
                                        {

                                            // TotalCertified becomes 0 when the
                                            // AdjustmentsAffectCertifiedAmount setting is on and
                                            // the case has positive adjustment fees; adjustments
                                            // of 12.50 zero it, while adjustments of 0 keep the
                                            // certified total.
                                            if (variableName == "TotalCertified")
                                            {
                                                if (Setting.AdjustmentsAffectCertifiedAmount)
                                                {
                                                    decimal adj = caseitem.TotalAdjustmentsFees();
                                                    if (adj > 0)
                                                    {
                                                        cfd.BaseValue = 0;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        cfd.BaseValue = Convert.ToDecimal(val);
                                                        break;
                                                    }

                                                }
                                                else
                                                {
                                                     cfd.BaseValue = Convert.ToDecimal(val);
                                                   break;

                                                }                                             
                                                
                                            }
                                            else
                                            {
                                                cfd.BaseValue = Convert.ToDecimal(val);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // Convert.ToDateTime maps null to DateTime.MinValue,
                                            // which the floor below lifts; a value of a type with
                                            // no date conversion throws.
                                            cfd.DateVariable = Convert.ToDateTime(val);
                                            if (cfd.DateVariable < new DateTime(2000, 1, 1))
                                            {
                                                cfd.DateVariable = new DateTime(2000, 1, 1);
                                            }
                                            break;
                                        }

                                    }
                                }
                               
                            }

                        }
                    }
                    
                }
                             


            }
            #endregion

            #region preferences


            /// <summary>
            /// Assigning settings also reconfigures the global ExpressionEngine rounding. Order
            /// matters: _settings is stored before RoundingRuleMethod is read, because that read
            /// goes through GetPreference over this list; _setting is then cleared so Setting
            /// rebuilds over the new list.
            /// </summary>
            public static List<Setting> Settings
            {
                get
                {
                    return _settings;
                }
                set
                {
                    _settings = value;
                    ExpressionEngine.RoundingRule = RoundingRuleMethod;
                _setting = null;
            }
        }

            /// <summary>
            /// Created on the first read after each Settings assignment and wraps whatever
            /// _settings holds at that moment.
            /// </summary>
            public static Setting.Retriever Setting
            {
                get
                {
                    if (_setting == null)
                    {
                        _setting = new Setting.Retriever(_settings);
                    }
                    return _setting;
                }
            }


            /// <summary>
            /// Trimmed, case-insensitive key match that returns the first value found, or an empty
            /// string when no key matches; a null key or SettingKey is compared as empty text.
            /// </summary>
            public static string GetPreference(string key)
            {
                foreach (Setting item in Settings)
                {
                    if ((key ?? "").Trim().ToLower() == (item.SettingKey ?? "").Trim().ToLower())
                    {
                        return item.SettingValue;
                    }
                }
                return "";
            }
            /// <summary>
            /// Missing or non-numeric values become 0, because TryParse sets its out value to 0 on
            /// failure and the returned flag is ignored.
            /// </summary>
            public static int GetIntPreference(string key)
            {
                string val = GetPreference(key).NullSafeTrim();
                int qty = 0;
                int.TryParse(val, out qty);
                return qty;
            }

            public static int RoundingRule
            {
                get
                {
                    return GetIntPreference("RoundingRule");
                }
            }

            /// <summary>
            /// A RoundingRule of 0, which includes a missing or non-numeric setting, selects
            /// ToEven; any other integer selects AwayFromZero.
            /// </summary>
            public static ExpressionEngine.RoundingTieBreakingRule RoundingRuleMethod
            {
                get { 
                    
                    if (RoundingRule == 0){
                        return ExpressionEngine.RoundingTieBreakingRule.ToEven;
                    }else{
                        return ExpressionEngine.RoundingTieBreakingRule.AwayFromZero;
                    }
                }
            }

           


            #endregion

            #region setting retrieval
            /// <summary>
            /// Same matching as GetPreference, written with NullSafeTrim; both read the same
            /// Settings list and return an empty string when nothing matches.
            /// </summary>
            public static string GetSettingValue(string settingKey)
            {
                foreach (Setting item in Settings)
                {
                    if (item.SettingKey.NullSafeTrim().ToLower() == settingKey.NullSafeTrim().ToLower())
                    {
                        return item.SettingValue;
                    }
                }

                return "";
            }

            /// <summary>
            /// Parsed with the current culture; missing or non-numeric settings read as 0, and
            /// callers treat that 0 as a real value, so a MaxAllowedShortage of 0 turns shortages
            /// off.
            /// </summary>
            public static decimal GetSettingValueAsDecimal(string settingKey)
            {
                string val = GetSettingValue(settingKey);
                decimal num = default(decimal);
                decimal.TryParse(val, out num);
                return num;
            }

            public static int GetSettingValueAsInt(string settingKey)
            {
                string val = GetSettingValue(settingKey);
                int num = 0;
                int.TryParse(val, out num);
                return num;
            }

        /// <summary>
        /// Each of these wraps one named setting and re-reads the list on every call; nothing is
        /// cached.
        /// </summary>
        public static decimal MinAllowedShortage()
            {
                return GetSettingValueAsDecimal("MinAllowedShortage");
            }

            public static decimal MaxAllowedShortage()
            {
                return GetSettingValueAsDecimal("MaxAllowedShortage");
            }

            public static decimal MaxCashRefundFromCheck()
            {
                return GetSettingValueAsDecimal("MaxCashRefundFromCheck");
            }

            public static int EscrowRefund()
            {
                return GetSettingValueAsInt("EscrowRefund");
            }

            public static decimal MaxOverageAmount()
            {
                return GetSettingValueAsDecimal("MaxOverageAmount");
            }

            public static decimal AutoRefundAmount()
            {
                return GetSettingValueAsDecimal("AutoRefundAmount");
            }

            public static decimal CheckRefundWritingFee()
            {
                return GetSettingValueAsDecimal("CheckRefundWritingFee");
            }

            #endregion


            #region post receipt methods and functions


            /// <summary>
            /// A shortage is accepted only when a positive MaxAllowedShortage is set and the amount
            /// does not exceed it: with a maximum of 5.00, 3.50 passes and 6.00 fails, and a
            /// maximum of 0 rejects every shortage.
            /// </summary>
            public static bool ShortageInRange(decimal shortageAmount)
            {
                if (shortageAmount <= MaxAllowedShortage() && MaxAllowedShortage() > 0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// True only when the receipt has a shortage that ShortageInRange rejects; a receipt
            /// without a shortage returns false.
            /// </summary>
            public static bool DoesOutofRangeShortageExist(ReceiptPostParams entity)
            {
                //* check to see if there is an out of range shortage
                if (entity.HasShortage())
                {
                    if (!ShortageInRange(entity.ShortageAmount()))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Shortages are enabled by a positive maximum; a configured minimum is tested
            /// separately by AreMinShortagesAllowed.
            /// </summary>
            public static bool AreShortagesAllowed()
            {
                if (MaxAllowedShortage() > 0)
                {
                    return true;
                }
                return false;
            }

            public static bool AreMinShortagesAllowed()
            {
                if (MinAllowedShortage() > 0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The Is...Missing checks report whether a required payment type or fee is absent from
            /// the loaded lists, the same null results that make the Process methods throw.
            /// </summary>
            public static bool IsShortagePaymentMissing()
            {
                PaymentType paymentType = GetShortagePayment();
                if (paymentType == null)
                {
                    return true;
                }
                return false;
            }

            public static bool IsCashRefundPaymentMissing()
            {
                PaymentType paymentType = GetCashRefundPayment();
                if (paymentType == null)
                {
                    return true;
                }
                return false;
            }




            public static bool IsCheckRefundFeeMissing()
            {
                Fee fee = GetCheckRefundFee();
                if (fee == null)
                {
                    return true;
                }
                return false;
            }

            public static bool IsCheckRefundWritingFeeMissing()
            {
                Fee fee = GetCheckRefundWritingFee();
                if (fee == null)
                {
                    return true;
                }
                return false;
            }


            public static bool IsOverPaymentFeeMissing()
            {
                Fee fee = GetOverPaymentFee();
                if (fee == null)
                {
                    return true;
                }
                return false;
            }

            public static bool IsCashRefundFeeMissing()
            {
                Fee fee = GetCashRefundFee();
                if (fee == null)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A plain overage is a positive overpayment below AutoRefundAmount with neither check
            /// nor escrow refund approved; with AutoRefundAmount 10, an overpayment of 4 qualifies
            /// and one of 10 does not.
            /// </summary>
            public static bool IsOverage(ReceiptPostParams entity)
            {
                return entity.OverPaymentAmount() > 0 && entity.OverPaymentAmount() < AutoRefundAmount() && !entity.ApproveCheckRefund
                    && !entity.ApproveEscrowRefund;
            }

            /// <summary>
            /// A check refund applies when the overpayment reaches AutoRefundAmount without escrow
            /// approval, or whenever ApproveCheckRefund is set, in which case the amount is not
            /// tested. With AutoRefundAmount 10, 15 qualifies and 4 does not; with 0, every
            /// positive overpayment does.
            /// </summary>
            public static bool IsCheckRefund(ReceiptPostParams entity)
            {
                return (entity.OverPaymentAmount() > 0 && (!entity.ApproveEscrowRefund) && (entity.OverPaymentAmount() >= AutoRefundAmount()))
                    || entity.ApproveCheckRefund;

            }

            /// <summary>
            /// An escrow refund needs a positive overpayment and ApproveEscrowRefund; unlike the
            /// other routes it does not depend on AutoRefundAmount.
            /// </summary>
            public static bool IsEscrowRefund(ReceiptPostParams entity)
            {
                if (entity.OverPaymentAmount() > 0 && entity.ApproveEscrowRefund == true)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Cash back is allowed only when no check refund is approved, cash back from checks
            /// was approved (tested only when fullCheck is true), and the overpayment is positive,
            /// at most MaxCashRefundFromCheck and at most the check payments. With checks of 50 and
            /// a maximum of 20, 15 passes and 25 fails. The single &amp; evaluates both sides but
            /// gives the same result as &amp;&amp;.
            /// </summary>
            public static bool IsCashRefund(ReceiptPostParams entity, bool fullCheck)
            {
                if (entity.ApproveCheckRefund )
                {
                    return false;
                }
                if (!entity.CashBackFromChecksApproved & fullCheck)
                {
                    return false;
                }
                if (entity.OverPaymentAmount() > MaxCashRefundFromCheck())
                {
                    return false;
                }
                if (entity.OverPaymentAmount() > TotalReceiptCheckPayments(entity))
                {
                    return false;
                }
                if (entity.OverPaymentAmount() <= 0)
                {
                    return false;
                }
                if (TotalReceiptCheckPayments(entity) <= 0)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Sums only payments that have an amount and whose payment type resolves to program
            /// control "check"; payments without a PaymentTypeId are skipped.
            /// </summary>
            public static decimal TotalReceiptCheckPayments(ReceiptPostParams entity)
            {
                decimal retVal = 0;


                foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                {
                    if (payment.PaymentAmount.HasValue && IsPaymentCheck(payment))
                    {
                        retVal += payment.PaymentAmount.Value;
                    }

                }
                return retVal;
            }

            /// <summary>
            /// Same pattern as the check total, for payment types whose program control is "cash".
            /// </summary>
            public static decimal TotalReceiptCashPayments(ReceiptPostParams entity)
            {
                decimal retVal = 0;
                foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                {
                    if (payment.PaymentAmount.HasValue && IsPaymentCash(payment))
                    {
                        retVal += payment.PaymentAmount.Value;
                    }
                }
                return retVal;
            }
            /// <summary>
            /// Escrow payments received plus the escrow-deposit refund fees, whose sum
            /// TotalReceiptEscrowFees returns negated.
            /// </summary>
            public static decimal TotalReceiptEscrowAll(ReceiptPostParams entity)
            {
                return TotalReceiptEscrowPayments(entity) + TotalReceiptEscrowFees(entity);
            }

            /// <summary>
            /// Check requests carry only the escrow-refund fee part, and that sum is not negated.
            /// </summary>
            public static decimal TotalCheckRequestEscrowAll(CheckRequestPostParms entity)
            {
                return TotalCheckRequestEscrowFees(entity);
            }

            /// <summary>
            /// Receipts match the ESCROWDEPOSITREFUNDFEE name, while check requests use
            /// ESCROWREFUNDFEE in IsFeeEscrowRefund below.
            /// </summary>
            public static bool IsFeeEscrowRefundDeposit( CaseFee fee)
            {
                return CheckFeeType(fee, FeeProgramControl.ESCROWDEPOSITREFUNDFEE.ToString());
            }

            public static bool IsFeeEscrowRefund(CaseFee fee)
            {
                return CheckFeeType(fee, FeeProgramControl.ESCROWREFUNDFEE.ToString());
            }
            /// <summary>
            /// A case fee without a FeeId matches no fee type.
            /// </summary>
            public static bool CheckFeeType(CaseFee fee, string feeType)
            {
                if (fee.FeeId.HasValue)
                {
                    return CheckFeeType(fee.FeeId.Value, feeType);
                }

                return false;
            }


            /// <summary>
            /// Ids of zero or below skip the lookup and return false; otherwise the definition's
            /// ProgramControl is compared trimmed and case-insensitively.
            /// </summary>
            public static bool CheckFeeType(long feeTypeId, string feeType)
            {
                Fee fee = null;
                if (feeTypeId > 0)
                {
                    fee = GetFeeFromFeeID(feeTypeId);
                }
                

                if (fee != null && fee.ProgramControl.NullSafeTrim().ToLower() == feeType.NullSafeTrim().ToLower())
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Walks each case's CaseReceipts for this receipt, then each linked CaseReceiptFee to
            /// its case fee by Id, summing GetDetailDisburseAmount for escrow-deposit refund fees.
            /// The sum is returned negated, so fees totalling 120 give -120.
            /// </summary>
            public static decimal TotalReceiptEscrowFees(ReceiptPostParams entity)
            {
                decimal retVal = 0;

 

                foreach (Case c in entity.Cases)
                {
                    foreach (CaseReceipt cr in c.CaseReceipts.Where(t => t.ReceiptId == entity.Receipt.Id))
                    {
                        foreach(CaseReceiptFee crf in cr.CaseReceiptFees)
                        {
                            foreach(CaseFee caseFee in c.CaseFees.Where(t => t.Id == crf.CaseFeeId))
                            {
                                if (IsFeeEscrowRefundDeposit(caseFee))
                                {
                                    retVal += caseFee.GetDetailDisburseAmount();
                                }
                            }
                            
                        }
                        
                    }               
                }

                return retVal * -1;

            }


            /// <summary>
            /// Same traversal through CaseCheckRequests and CaseCheckRequestFees for the entity's
            /// check request, counting escrow refund fees, and returned without negation.
            /// </summary>
            public static decimal TotalCheckRequestEscrowFees(CheckRequestPostParms entity)
            {
                decimal retVal = 0;



                foreach (Case c in entity.Cases)
                {
                    foreach (CaseCheckRequest cr in c.CaseCheckRequests.Where(t => t.CheckRequestId == entity.CheckRequest.Id))
                    {
                        foreach (CaseCheckRequestFee crf in cr.CaseCheckRequestFees)
                        {
                            foreach (CaseFee caseFee in c.CaseFees.Where(t => t.Id == crf.CaseFeeId))
                            {
                                if (IsFeeEscrowRefund(caseFee))
                                {
                                    retVal += caseFee.GetDetailDisburseAmount();
                                }
                            }

                        }

                    }
                }

                return retVal;

            }



            /// <summary>
            /// Sums the escrow payments on the receipt, those whose payment type resolves to
            /// program control "escrow".
            /// </summary>
            public static decimal TotalReceiptEscrowPayments(ReceiptPostParams entity)
            {
                decimal retVal = 0;
                foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                {
                    if (payment.PaymentAmount.HasValue && IsPaymentEscrow(payment))
                    {
                        retVal += payment.PaymentAmount.Value;
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Same pattern for payment types whose program control is "deferred".
            /// </summary>
            public static decimal TotalReceiptDeferredPayments(ReceiptPostParams entity)
            {
                decimal retVal = 0;
                foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                {
                    if (payment.PaymentAmount.HasValue && IsPaymentDeferred(payment))
                    {
                        retVal += payment.PaymentAmount.Value;
                    }
                }
                return retVal;
            }
            /// <summary>
            /// Payments without a PaymentTypeId match no payment type.
            /// </summary>
            public static bool CheckPaymentType(ReceiptPayment payment, string paymentType)
            {
                if (payment.PaymentTypeId.HasValue)
                {
                    return CheckPaymentType(payment.PaymentTypeId.Value, paymentType);
                }

                return false;
            }

            /// <summary>
            /// Resolves the Id through PaymentTypes and compares its ProgramControl to the literal,
            /// trimmed and lower-cased; ids of 0 or below, or ids not in the list, return false.
            /// </summary>
            public static bool CheckPaymentType(long paymentTypeId, string paymentType)
            {
                PaymentType ptt = null;
                if (paymentTypeId > 0)
                {
                    ptt = GetPaymentTypeById(paymentTypeId);
                }

                if (ptt != null && ptt.ProgramControl.NullSafeTrim().ToLower() == paymentType.NullSafeTrim().ToLower())
                {
                    return true;
                }

                return false;
            }

            public static bool IsPaymentCash(ReceiptPayment payment)
            {
                return CheckPaymentType(payment, "cash");
            }

            public static bool IsPaymentCheck(ReceiptPayment payment)
            {
                return CheckPaymentType(payment, "check");
            }

            /// <summary>
            /// Credit covers two program controls, "credit" and "creditonline".
            /// </summary>
            public static bool IsPaymentCredit(ReceiptPayment payment)
            {
                return (CheckPaymentType(payment, "credit") || CheckPaymentType(payment, "creditonline"));
            }

            public static bool IsPaymentEscrow(ReceiptPayment payment)
            {
                return CheckPaymentType(payment, "escrow");
            }

            public static bool IsPaymentDeferred(ReceiptPayment payment)
            {
                return CheckPaymentType(payment, "deferred");
            }

            /// <summary>
            /// The share of the overpayment that can come back as cash is the smaller of the
            /// overpayment and the cash paid: overpayment 30 with cash 20 gives 20, and overpayment
            /// 5 gives 5.
            /// </summary>
            public static decimal CashOverpaymentAmount(ReceiptPostParams entity)
            {
                //2/25/2018
                decimal cashTotal = TotalReceiptCashPayments(entity);
                if (entity.OverPaymentAmount() >= cashTotal)
                {
                    return cashTotal;
                } else
                {
                    return entity.OverPaymentAmount();
                }
                

            }


            /// <summary>
            /// Same cap against escrow payments; it reads the payments as they stand at each call,
            /// so a caller that has just reduced one payment gets a new result.
            /// </summary>
            public static decimal EscrowOverpaymentAmount(ReceiptPostParams entity)
            {
                //2/25/2018
                decimal escrowTotal = TotalReceiptEscrowPayments(entity);
                if (entity.OverPaymentAmount() >= escrowTotal)
                {
                    return escrowTotal;
                } else
                {
                    return entity.OverPaymentAmount();
                }
                
            }

            /// <summary>
            /// Turns part of the cash into change, payment by payment in list order, and keeps the
            /// original amount in PaymentAmountTendered. Overpayment 30 with cash lines of 20 and
            /// 50: cashOver starts at 30, the 20 line drops to 0 with 20 change leaving 10, and the
            /// 50 line drops to 40 with 10 change.
            /// </summary>
            public static void AdjustCashTenderedAmount(ReceiptPostParams entity)
            {
                decimal cashOver = CashOverpaymentAmount(entity);

                foreach (ReceiptPayment pmt in entity.Receipt.ReceiptPayments)
                {
                    if (IsPaymentCash(pmt))
                    {
                        if (pmt.PaymentAmount.HasValue && pmt.PaymentAmount > 0)
                        {
                            pmt.PaymentAmountTendered = pmt.PaymentAmount;
                            // CashOverpaymentAmount is computed once over all cash payments, and
                            // what each cash line absorbs is taken off before the next line.
                            decimal toProcess = pmt.PaymentAmount.Value - cashOver;
                            // If the remaining overpayment is larger than this payment, the
                            // payment is reduced to zero and returned in full as change.
                            if (toProcess < 0)
                            {
                                toProcess = 0;
                            }
                            cashOver -= pmt.PaymentAmount.Value - toProcess;
                            pmt.PaymentAmount = toProcess;
                            pmt.Change = pmt.PaymentAmountTendered - pmt.PaymentAmount;
                            // The reference text uses the current culture's currency format; a
                            // line that absorbed nothing still gets a zero-change message.
                            pmt.ReferenceNumber = "Return " + pmt.Change.Value.ToString("c") + " in change";
                        }
                    }
                }
            }

            /// <summary>
            /// Lowers each positive escrow payment by the escrow share of the overpayment and is
            /// skipped entirely when the receipt has no fees. EscrowOverpaymentAmount is recomputed
            /// for each payment after earlier ones were reduced. One escrow payment of 100 with an
            /// overpayment of 30 becomes 70; if the share exceeds the payment, the payment keeps
            /// its amount.
            /// </summary>
            public static void AdjustEscrowAmount(ReceiptPostParams entity)
            {
                if (entity.TotalFees() == 0)
                {
                    return;
                }

                foreach (ReceiptPayment pmt in entity.Receipt.ReceiptPayments)
                {
                    if (IsPaymentEscrow(pmt))
                    {
                        if (pmt.PaymentAmount.HasValue && pmt.PaymentAmount > 0)
                        {
                            decimal toProcess = pmt.PaymentAmount.Value - EscrowOverpaymentAmount(entity);
                            if (toProcess < 0)
                            {
                                toProcess = pmt.PaymentAmount.Value;
                            }
                            pmt.PaymentAmount = toProcess;
                        }
                    }

                }

            }


            /// <summary>
            /// True for an overage with any cash on the receipt; PrePost adds further conditions
            /// before it actually adjusts the cash.
            /// </summary>
            public static bool DoesCashTenderedNeedAdjusting(ReceiptPostParams entity)
            {
                if (entity.HasOverage() && TotalReceiptCashPayments(entity) > 0)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The comparison is strictly greater than the setting, so a MaxOverageAmount of 0
            /// flags every positive overpayment.
            /// </summary>
            public static bool OverageAmountExceeded(ReceiptPostParams entity)
            {
                return entity.OverPaymentAmount() > MaxOverageAmount();
            }



            /// <summary>
            /// Prepares a receipt for posting, booking any shortage first. For an overage, cash is
            /// turned into change only when cash was paid, no check or escrow refund is approved
            /// and fees are due; escrow payments are then trimmed. Read after those adjustments, an
            /// overpayment above MaxOverageAmount throws unless escrow was paid or no fees are due,
            /// and ProcessOverage routes the rest.
            /// </summary>
            public static void PrePost(ReceiptPostParams entity)
            {

                if (entity.HasShortage())
                {
                   ProcessShortage(entity);
                    
                }

                if (entity.HasOverage())
                {

                    if (TotalReceiptCashPayments(entity) > 0 && !entity.ApproveCheckRefund && !entity.ApproveEscrowRefund
                        && entity.TotalFees() > 0)
                    {
                        AdjustCashTenderedAmount(entity);
                    }

                    AdjustEscrowAmount(entity);

                    if (entity.OverPaymentAmount() > MaxOverageAmount() && TotalReceiptEscrowPayments(entity) == 0 && entity.TotalFees() > 0)
                    {
                        throw new Exception("Over Payment Exceeds Maximum Allowed");
                    }
                    ProcessOverage(entity);

                }

            }

        /// <summary>
        /// An in-range shortage is covered by adding a shortage-type payment for the shortage
        /// amount; an out-of-range shortage, or a missing shortage payment type, throws before
        /// anything is added.
        /// </summary>
        public static void ProcessShortage(ReceiptPostParams entity)
            {
               
                //shortage
                if (ShortageInRange(entity.ShortageAmount()))
                {
                    PaymentType paymentType = GetShortagePayment();
                    if (paymentType == null)
                    {
                        throw new Exception("Shortage Payment Missing");
                    }

                    entity.Receipt.AddPayment(paymentType, entity.ShortageAmount(), "");
                }
                else
                {
                    throw new Exception("Shortage Amount exceeds limit");
                }
          
        }

            /// <summary>
            /// Runs the classifiers in a fixed order (cash refund, plain overage, check refund,
            /// escrow refund), and each match calls its handler to add payments and fees. The tests
            /// are independent of one another, so more than one handler can run for the same
            /// receipt.
            /// </summary>
            public static void ProcessOverage(ReceiptPostParams entity)
            {
  
                if (IsCashRefund(entity, true))
                {
                    ProcessCashRefund(entity);
                }

                if (IsOverage(entity))
                {
                    ProcessOverPayment(entity);
                }

                if (IsCheckRefund(entity))
                {
                    ProcessCheckRefund(entity);
                }


                if (IsEscrowRefund(entity))
                {
                    ProcessEscrowRefund(entity);
                }
            }

            /// <summary>
            /// Books cash back as a negative cash-refund payment for the full overpayment, sets the
            /// overpayment fee to that amount, and sets the cash refund fee's first disbursement
            /// base to minus that amount. Both Fee objects are the ones held in the static Fees
            /// list, so these values are written onto the shared definitions.
            /// </summary>
            public static void ProcessCashRefund(ReceiptPostParams entity)
            {
                //cash refund payment
                PaymentType paymentType = GetCashRefundPayment();
                if (paymentType == null)
                {
                    throw new Exception("Cash Refund Payment Missing");
                }

                //*** add cash refund payment for amount of overpayment amount
                decimal cashRefund = entity.OverPaymentAmount();
                    
                    entity.Receipt.AddPayment(paymentType, -1 * entity.OverPaymentAmount(), "");

                Fee overPaymentFee = GetOverPaymentFee();
                Fee cashRefundFee = GetCashRefundFee();

                if (overPaymentFee == null)
                {
                    throw new Exception("overPaymentFee missing");
                }
                if (cashRefundFee == null)
                {
                    throw new Exception("cashRefundFee missing");
                }

                overPaymentFee.ChangeFee(cashRefund, true);
                entity.AddFee(overPaymentFee);

            // ElementAt(0) needs the cash refund fee to have at least one disbursement; an empty
            // list throws.
            cashRefundFee.FeeDisbursements.ElementAt(0).BaseValue = -1 * cashRefund;
            entity.AddFee(cashRefundFee);
            }

            /// <summary>
            /// Mirrors ProcessCashRefund with the escrow payment type and the escrow-deposit refund
            /// fee; the negative payment carries a reference such as "Escrow Deposit: $30.00" in
            /// the current currency format.
            /// </summary>
            public static void ProcessEscrowRefund(ReceiptPostParams entity)
            {
                //escrow refund payment
                PaymentType paymentType = GetEscrowRefundPayment();
                if (paymentType == null)
                {
                    throw new Exception("Escrow Payment Missing");
                }

                decimal escrowRefund = entity.OverPaymentAmount();
                entity.Receipt.AddPayment(paymentType, -1 * entity.OverPaymentAmount(), $"Escrow Deposit: { entity.OverPaymentAmount().ToString("c")}");

                Fee overPaymentFee = GetOverPaymentFee();
                Fee escrowDepositRefundFee = GetEscrowRefundFee();

                if (overPaymentFee == null)
                {
                    throw new Exception("overPaymentFee missing");
                }
                if (escrowDepositRefundFee == null)
                {
                    throw new Exception("EscrowDepositRefundFee missing");
                }

                overPaymentFee.ChangeFee(escrowRefund, true);
                entity.AddFee(overPaymentFee);

                escrowDepositRefundFee.FeeDisbursements.ElementAt(0).BaseValue = -1 * escrowRefund;
                entity.AddFee(escrowDepositRefundFee);
            }

            /// <summary>
            /// Splits a check refund between the refund fee and the check-writing fee. The writing
            /// fee is charged only when it is not waived, no check refund is approved and no escrow
            /// was paid: an overpayment of 40 with a CheckRefundWritingFee setting of 5 gives a
            /// refund of 35 and a writing fee of 5, otherwise the refund is 40 and the writing fee
            /// 0.
            /// </summary>
            public static void ProcessCheckRefund(ReceiptPostParams entity)
            {
                Fee checkRefundFee = GetCheckRefundFee();
                Fee checkRefundWritingFee = GetCheckRefundWritingFee();

                if (checkRefundFee == null)
                {
                    throw new Exception("checkRefundFee missing");
                }
                if (checkRefundWritingFee == null)
                {
                    throw new Exception("checkRefundWritingFee missing");
                }

                

                if (entity.WaiveCheckWritingFee || entity.ApproveCheckRefund || TotalReceiptEscrowPayments(entity) != 0)
                {

                    checkRefundFee.ChangeFee(entity.OverPaymentAmount(), true);
                    entity.AddFee(checkRefundFee);

                    checkRefundWritingFee.ChangeFee(0, true);
                    entity.AddFee(checkRefundWritingFee);

                }
                else
                {
                    checkRefundFee.ChangeFee(entity.OverPaymentAmount() - CheckRefundWritingFee(), true);
                    entity.AddFee(checkRefundFee);

                    checkRefundWritingFee.ChangeFee(CheckRefundWritingFee(), true);
                    entity.AddFee(checkRefundWritingFee);

                }

            }

            /// <summary>
            /// Keeps a plain overage on the receipt as a fee by setting the overpayment fee to the
            /// full overpayment and adding it; a missing definition throws.
            /// </summary>
            public static void ProcessOverPayment(ReceiptPostParams entity)
            {

                Fee overPaymentFee = GetOverPaymentFee();

                if (overPaymentFee == null)
                {
                    throw new Exception("OverPaymentFee missing");
                }


                overPaymentFee.ChangeFee(entity.OverPaymentAmount(), true);
                entity.AddFee(overPaymentFee);

            }



            #endregion 
    }
}

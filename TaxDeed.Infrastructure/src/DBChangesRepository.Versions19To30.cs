/*
 * Schema and data changes that move the database from version 19 to version 30, with one public
 * method per version that returns true when it finishes. The schema steps send raw T-SQL through
 * ExecuteSQL. Column additions are guarded by DoesFieldExist so an existing column is not added
 * twice. The fee steps load every Fee through _dbContext, add or edit Fee and FeeDisbursement
 * rows, and persist them with _dbContext.Save. Those fees form a chain of dr513 lines whose Total
 * formulas refer to other lines by placeholders such as {fee:dr513.14}, so later versions depend
 * on fees that earlier versions created or renamed, and the methods have to run in ascending
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using System.Data.SqlClient;
using System.Data.Entity.Validation;
namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Adds seven nullable money columns, Line1 to Line7, to Case, each with a description
        /// property and a default of 0. Only Line1 is probed, so the batch assumes all seven arrive
        /// together; if Line1 exists, the whole batch is skipped. Each default constraint is added
        /// after its column already exists, so rows already in Case keep NULL in these columns and
        /// only rows inserted later receive 0.
        /// </summary>
        public bool UpdateToVersion19()
        {
            if (!DoesFieldExist("[Case]", "Line1"))
            {
                string sql = @"
                              
                                 ALTER TABLE dbo.[Case] ADD
	                                Line1 money NULL,
	                                Line2 money NULL,
	                                Line3 money NULL,
	                                Line4 money NULL,
	                                Line5 money NULL,
	                                Line6 money NULL,
	                                Line7 money NULL
  
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line1', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line1'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line2', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line2'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line3', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line3'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line4', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line4'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line5', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line5'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line6', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line6'
                                 EXECUTE sp_addextendedproperty N'MS_Description', N'Line7', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Line7'
                               
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line1 DEFAULT 0 FOR Line1
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line2 DEFAULT 0 FOR Line2
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line3 DEFAULT 0 FOR Line3
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line4 DEFAULT 0 FOR Line4
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line5 DEFAULT 0 FOR Line5
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line6 DEFAULT 0 FOR Line6
                                 ALTER TABLE dbo.[Case] ADD CONSTRAINT  DF_Case_Line7 DEFAULT 0 FOR Line7
                              
                              ";

                ExecuteSQL(sql);
            }
            // Returns true both when the batch runs and when Line1 already exists, so the result
            // cannot tell the two cases apart.
            return true;
        }

        /// <summary>
        /// Creates fees dr513.14, dr513.15 and dr513.16, each only if no fee already carries that
        /// ProgramControl. Every new fee gets input disbursements named after the values its
        /// formula reads, plus a Total disbursement that holds the formula and is marked
        /// AddToTotal, Disburse and ShowToUser. The three fees are saved one at a time in this
        /// order, so dr513.16, whose Total reads {fee:dr513.14} and {fee:dr513.15}, is written
        /// after both of them.
        /// </summary>
        public bool UpdateToVersion20()
        {
            //14 - 15 - 16
            int idx14 = 14;
            int idx15 = 15;
            int idx16 = 16;
            
            // A single snapshot serves all three existence checks below. Fees added by this method
            // are not in it, which does not matter because each check looks for a different code.
            List<Fee> fees = _dbContext.Fees.ToList();
            // Stays true unless some fee's ProgramControl, after NullSafeTrim and ToLower, equals
            // dr513.14. Because of ToLower, a stored value in upper case such as DR513.14 also
            // blocks creation.
            bool bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.14")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.14
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                // Code and ProgramControl get the same string. The existence checks in this file
                // match on ProgramControl only, so a fee whose Code alone said dr513.14 would not
                // stop a second one from being created.
                newFee.Code = "dr513.14";
                newFee.Description = "14.  Total  (Lines 8 - 13)";
                newFee.ProgramControl = "dr513.14";
                newFee.Sequence = idx14;
                newFee.CreateDate = DateTime.Now;
                // ModifyDate copies CreateDate instead of calling DateTime.Now again, so both
                // stamps on a new row are identical. User id 1 is recorded as both creator and
                // modifier.
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;

                FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                // Input disbursements carry only a VariableName and no formula. Each name here has
                // the same text as a placeholder in the Total formula built below, for example
                // fee:dr513.8 and {fee:dr513.8}.
                feeDisbursement.VariableName = "fee:dr513.8";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.9";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.10";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);
                
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.11";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.12";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.13";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                //total
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                feeDisbursement.FormulaFunction = "{fee:dr513.8} + {fee:dr513.9} + {fee:dr513.10} + {fee:dr513.11} + {fee:dr513.12} + {fee:dr513.13}";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                // The disbursements travel with the fee through its FeeDisbursements collection,
                // since Entity Framework adds the whole object graph when the parent is added to
                // the set.
                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            // Reset before the dr513.15 check. Without the reset, a skipped dr513.14 would leave
            // the flag false and dr513.15 would never be created.
            bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.15")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.15
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                newFee.Code = "dr513.15";
                newFee.Description = "15.  One-half Assessed Value of Homestead Property";
                newFee.ProgramControl = "dr513.15";
                newFee.Sequence = idx15;
                newFee.CreateDate = DateTime.Now;
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;

                FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.8";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                // AssessedValue and Homestead are plain names without the fee: prefix that the
                // other inputs in this method use.
                feeDisbursement.VariableName = "AssessedValue";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Homestead";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                //total
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                // Halves the product of the two inputs. With Homestead 1 and AssessedValue 80000
                // the Total is 40000; with Homestead 0 it is 0.
                feeDisbursement.FormulaFunction = "{Homestead} * {AssessedValue} / 2";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            // Reset again, for the same reason as before the dr513.15 check.
            bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.16")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.16
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                newFee.Code = "dr513.16";
                newFee.Description = "16.  Statutory (Opening) Bid";
                newFee.ProgramControl = "dr513.16";
                newFee.Sequence = idx16;
                newFee.CreateDate = DateTime.Now;
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;

                FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                // Line7 has the same name as one of the Case columns added in UpdateToVersion19.
                feeDisbursement.VariableName = "Line7";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.14";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.15";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                //total
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                // With Line7 at 300, dr513.14 at 190 and dr513.15 at 40000, the Total is 40490.
                feeDisbursement.FormulaFunction = "{Line7} + {fee:dr513.14} + {fee:dr513.15}";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            return true;
        }

        public bool UpdateToVersion21()
        {
            //17 - 16
            int idx17 = 17;
            int idx16 = 16;

            List<Fee> fees = _dbContext.Fees.ToList();
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.16")
                {
                    //16 ---> 17
                    fee.Code = "dr513.17";
                    fee.Description = "17.  Statutory (Opening) Bid";
                    fee.ProgramControl = "dr513.17";
                    // Code, Description, ProgramControl and Sequence all move to 17 together. The
                    // row keeps its identity in the table and its existing input disbursements;
                    // only the old Total is replaced.
                    fee.Sequence = idx17;

                    // The old Total is found by its exact formula text, as UpdateToVersion20 wrote
                    // it. If that text differs, nothing is removed and the old Total stays beside
                    // the new one added below.
                    FeeDisbursement feeDisbursement2Remove = null;
                    foreach (FeeDisbursement fd2 in fee.FeeDisbursements)
                    {
                        if (fd2.FormulaFunction.NullSafeTrim() == "{Line7} + {fee:dr513.14} + {fee:dr513.15}")
                        {
                            feeDisbursement2Remove = fd2;
                            break;
                        }
                    }
                    // Removal happens after the loop because changing FeeDisbursements while
                    // enumerating it would invalidate the enumerator for the usual collection
                    // types.
                    if (feeDisbursement2Remove != null)
                        fee.FeeDisbursements.Remove(feeDisbursement2Remove);


                    FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                    feeDisbursement.VariableName = "fee:dr513.16";
                    feeDisbursement.CreateDate = DateTime.Now;
                    feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                    feeDisbursement.CreateByUserId = 1;
                    feeDisbursement.ModifyByUserId = 1;
                    fee.FeeDisbursements.Add(feeDisbursement);

                    //total
                    feeDisbursement = FeeDisbursement.CreateNew();
                    feeDisbursement.VariableName = "Total";
                    feeDisbursement.FormulaFunction = "{Line7} + {fee:dr513.14} + {fee:dr513.15} + {fee:dr513.16}";
                    feeDisbursement.AddToTotal = true;
                    feeDisbursement.Disburse = true;
                    feeDisbursement.ShowToUser = true;
                    feeDisbursement.GLNumberId = 88;//Increase Surplus
                    feeDisbursement.CreateDate = DateTime.Now;
                    feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                    feeDisbursement.CreateByUserId = 1;
                    feeDisbursement.ModifyByUserId = 1;
                    fee.FeeDisbursements.Add(feeDisbursement);

                    // Saves the rename, the removal and both additions together, then stops at the
                    // first matching fee.
                    _dbContext.Save();
                    break;
                }
            }

            //16 - Other Outstanding Certificates and Delinquent Taxes
            bool bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.16")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.16
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                newFee.Code = "dr513.16";
                newFee.Description = "16.  Other Outstanding Certificates and Delinquent Taxes";
                newFee.ProgramControl = "dr513.16";
                newFee.Sequence = idx16;
                newFee.CreateDate = DateTime.Now;
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;

                FeeDisbursement feeDisbursement = null;//Is User Input

                //total
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                feeDisbursement.FormulaFunction = "";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            return true;
        }
        /// <summary>
        /// Clears the FormulaFunction of the fee:dr513.11 input on fee dr513.13, leaving that input
        /// with only its name. Only the first dr513.13 fee and its first matching disbursement are
        /// touched. The VariableName match is not lowercased, so it is case-sensitive. Save runs
        /// only when the disbursement is found, and the outer break stops the scan either way.
        /// Running the method again just clears an already empty formula.
        /// </summary>
        public bool UpdateToVersion22()
        {
            //change the formula of dr513.13

            List<Fee> fees = _dbContext.Fees.ToList();
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.13")
                {
                    foreach (FeeDisbursement fdis in fee.FeeDisbursements)
                    {
                        if (fdis.VariableName.NullSafeTrim() == "fee:dr513.11")
                        {
                            fdis.FormulaFunction = "";
                            _dbContext.Save();
                            break;
                        }
                    }

                    break;
                }                
            }       
          
            return true;
        }

        /// <summary>
        /// Creates dr513.18 once, with a single Total disbursement and no inputs.
        /// </summary>
        public bool UpdateToVersion23()
        {
            //add 18
            int idx18 = 18;
            
            List<Fee> fees = _dbContext.Fees.ToList();
            bool bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.18")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.18
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                newFee.Code = "dr513.18";
                newFee.Description = "18.  Redemption Fee";
                newFee.ProgramControl = "dr513.18";
                newFee.Sequence = idx18;
                newFee.CreateDate = DateTime.Now;
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;
                         
                //total
                FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                // BaseValue 6.25 is set while FormulaFunction is left empty, so this Total holds a
                // stored amount instead of a formula over other lines.
                feeDisbursement.BaseValue = 6.25M;
                feeDisbursement.FormulaFunction = "";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            return true;
        }

        public bool UpdateToVersion24()
        {
            //add 19
            int idx19 = 19;

            List<Fee> fees = _dbContext.Fees.ToList();
            bool bCreateIt = true;
            foreach (Fee fee in fees)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.19")
                {
                    bCreateIt = false;
                    break;
                }
            }
            if (bCreateIt)
            {
                //dr513.19
                Fee newFee = Fee.CreateNew();
                newFee.AddWithNewCase = true;
                newFee.Code = "dr513.19";
                newFee.Description = "19.  Total Amount to Redeem";
                newFee.ProgramControl = "dr513.19";
                newFee.Sequence = idx19;
                newFee.CreateDate = DateTime.Now;
                newFee.ModifyDate = newFee.CreateDate;
                newFee.CreateByUserId = 1;
                newFee.ModifyByUserId = 1;

                FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.17";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);

                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "fee:dr513.18";
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                //total
                feeDisbursement = FeeDisbursement.CreateNew();
                feeDisbursement.VariableName = "Total";
                feeDisbursement.FormulaFunction = "{fee:dr513.17} + {fee:dr513.18}";
                feeDisbursement.AddToTotal = true;
                feeDisbursement.Disburse = true;
                feeDisbursement.ShowToUser = true;
                feeDisbursement.GLNumberId = 88;//Increase Surplus
                feeDisbursement.CreateDate = DateTime.Now;
                feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                feeDisbursement.CreateByUserId = 1;
                feeDisbursement.ModifyByUserId = 1;
                newFee.FeeDisbursements.Add(feeDisbursement);


                _dbContext.Fees.Add(newFee);

                _dbContext.Save();
            }

            return true;
        }

        /// <summary>
        /// Sets Task.completed to 0 wherever it is NULL. Rows holding any non-NULL value are
        /// untouched, so a second run changes nothing.
        /// </summary>
        public bool UpdateToVersion25()
        {
            //Task should be completed when set is complete. It's possible to have those null. Update them all to false so that it's consistent
            string sql = @"
 
                        update task set completed=0 where completed is null
 
                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds a nullable varchar(255) CrystalViewerVersion column to WorkStation, with a
        /// description and an empty-string default, only when DoesFieldExist reports it missing. As
        /// in UpdateToVersion19, the default is attached after the column exists, so existing
        /// WorkStation rows keep NULL and only later inserts get an empty string.
        /// </summary>
        public bool UpdateToVersion26()
        {
            if (!DoesFieldExist("[WorkStation]", "CrystalViewerVersion"))
            {
                string sql = @"
                              
                                ALTER TABLE dbo.WorkStation ADD
	                                CrystalViewerVersion varchar(255) NULL
                                                            
                                EXECUTE sp_addextendedproperty N'MS_Description',N'Crystal Reports Viewer Version', N'SCHEMA', N'dbo', N'TABLE', N'WorkStation', N'COLUMN', N'CrystalViewerVersion'
                                
                                ALTER TABLE dbo.WorkStation ADD CONSTRAINT
	                                DF_WorkStation_CrystalViewerVersion DEFAULT '' FOR CrystalViewerVersion
                                
                              
                              ";

                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Writes fixed surplus amounts to two Case rows chosen by id, as two statements in one
        /// batch. There is no guard, but both statements assign constants, so a rerun leaves the
        /// same values; if either id is absent, its UPDATE affects no rows.
        /// </summary>
        public bool UpdateToVersion27()
        {
            string sql = @"
                              
                                Update [case] set surplus=500 where id=1000775;Update [case] set surplus=100 where id=1000767;
                                
                              
                              ";

            ExecuteSQL(sql);

            return true;
        }
        /// <summary>
        /// Follows the UpdateToVersion26 pattern for a CPU column: varchar(255), nullable,
        /// described, and defaulting to an empty string for rows inserted later.
        /// </summary>
        public bool UpdateToVersion28()
        {
            if (!DoesFieldExist("[WorkStation]", "CPU"))
            {
                string sql = @"
                              
                                ALTER TABLE dbo.WorkStation ADD
	                                CPU varchar(255) NULL
                                                            
                                EXECUTE sp_addextendedproperty N'MS_Description',N'CPU Info', N'SCHEMA', N'dbo', N'TABLE', N'WorkStation', N'COLUMN', N'CPU'
                                
                                ALTER TABLE dbo.WorkStation ADD CONSTRAINT
	                                DF_WorkStation_CPU DEFAULT '' FOR CPU
                                
                              
                              ";

                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Follows the same pattern for a GraphicsCard column on WorkStation, guarded by its own
        /// DoesFieldExist check.
        /// </summary>
        public bool UpdateToVersion29()
        {
            if (!DoesFieldExist("[WorkStation]", "GraphicsCard"))
            {
                string sql = @"
                              
                                ALTER TABLE dbo.WorkStation ADD
	                                GraphicsCard varchar(255) NULL
                                                            
                                EXECUTE sp_addextendedproperty N'MS_Description',N'GraphicsCard Info', N'SCHEMA', N'dbo', N'TABLE', N'WorkStation', N'COLUMN', N'GraphicsCard'
                                
                                ALTER TABLE dbo.WorkStation ADD CONSTRAINT
	                                DF_WorkStation_GraphicsCard DEFAULT '' FOR GraphicsCard
                                
                              
                              ";

                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Reworks dr513.19 so its Total reads Line7, dr513.14 and dr513.18 instead of dr513.17 and
        /// dr513.18. It rewrites the Total formula, renames the fee:dr513.17 input to fee:dr513.14,
        /// and adds a Line7 input if none exists. Only the first dr513.19 fee is processed. A
        /// second run rewrites the same formula, finds nothing to rename, sees Line7 and leaves
        /// without adding another.
        /// </summary>
        public bool UpdateToVersion30() {
            List<Fee> fees = _dbContext.Fees.ToList();
           
            foreach (Fee fee in fees) {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.19") {

                    // Starts true, meaning Line7 still has to be added. It turns false once a
                    // Line7 input is seen, and the outer loop is then left before the add.
                    bool breakOuter = true;
                    foreach(FeeDisbursement fd in fee.FeeDisbursements) {
                        if (fd.VariableName.CompareValue() == "total") {
                            fd.FormulaFunction = "{Line7} + {fee:dr513.14} + {fee:dr513.18}";
                            _dbContext.Save();
                        }
                        // Only the VariableName changes, so the disbursement keeps its row. After
                        // the rename, the Line7 test below sees fee:dr513.14 for this same item.
                        if (fd.VariableName.CompareValue() == "fee:dr513.17") {
                            fd.VariableName = "fee:dr513.14";
                            _dbContext.Save();
                        }
                        if (fd.VariableName.CompareValue() == "line7") {
                            breakOuter = false;
                        }
                    }
                    if (!breakOuter) {
                        break;
                    }

                    // Reached only when no Line7 input was found. Line7 is added as a plain input
                    // like those created in UpdateToVersion20 and saved, and the break then ends
                    // the scan after this first dr513.19 fee.
                    FeeDisbursement feeDisbursement = FeeDisbursement.CreateNew();
                    feeDisbursement.VariableName = "Line7";
                    feeDisbursement.CreateDate = DateTime.Now;
                    feeDisbursement.ModifyDate = feeDisbursement.CreateDate;
                    feeDisbursement.CreateByUserId = 1;
                    feeDisbursement.ModifyByUserId = 1;
                    fee.FeeDisbursements.Add(feeDisbursement);

                    _dbContext.Save();

                    break;
                }
            }

            return true;
        }


    }
}

/*
 * Holds the database migration steps for versions 257 through 283, one public UpdateToVersionN
 * method per version on the partial DBChangesRepository. Most steps build a T-SQL batch and hand
 * it to ExecuteSQL. Others load an XML file through ImportFeeXMLFile, and the steps that add
 * columns first check DoesFieldExist. Link-table inserts look up parent and fee ids by Description
 * or program control into T-SQL variables and skip pairs that already exist, so a rerun adds no
 * duplicates, while the plain UPDATE statements overwrite values on every run. Some steps fill
 * columns that earlier ones add (263 after 262, 280 after 279, 283 after 282), so they must run in
 * ascending order. Every method returns true without examining the outcome of the helper it calls.
 */
using System.Linq;
using System.Xml.Serialization;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using System.Data.Entity;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Links three fees (SurplusClerkFee, SurplusMailFee and auctionregistryfee, by program
        /// control) to the 'Struck to Applicant' receipt type and then the same three to 'Lands
        /// Available'. They go in at sequences 7, 8 and 9 with StopWhenFound 0 and user id 1 as
        /// creator and modifier.
        /// </summary>
        public bool UpdateToVersion257()
        {

            // @parent and @fee are reassigned before each block. If a scalar subquery finds no
            // row, the variable becomes NULL, the equality test in NOT EXISTS matches nothing, and
            // the INSERT is attempted with that NULL id. A lookup that matches more than one row
            // makes the SET fail. Each guard keys on the receipt type and fee pair, so a rerun
            // leaves pairs that are already linked untouched, including their sequence.
            string strsql = @"
 
                        declare @pt int
            declare @parent int
            declare @fee int

    set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Struck to Applicant')


			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,7
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end

  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,8
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end


  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,9
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end


 set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Lands Available')


			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,7
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end

  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,8
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end


  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,9
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end
                
                        ";

            // The whole batch goes to the server in one ExecuteSQL call, which keeps the DECLAREd
            // variables in scope across all six blocks.
            ExecuteSQL(strsql);

            return true;
        }


        /// <summary>
        /// Makes LandsAvailableTotal a fee of the 'Surplus Funds' check request type, and first
        /// changes the payment amount type wherever that fee is already linked.
        /// </summary>
        public bool UpdateToVersion258()
        {

            // The first UPDATE runs before the insert and touches every CheckRequestTypeFee row
            // for LandsAvailableTotal, under any check request type. So a Surplus Funds link that
            // already existed ends up with 'basebid', while one created by the INSERT below gets
            // '0' at sequence 5. If no fee has that program control, the subquery yields NULL and
            // the UPDATE changes no row.
            string strsql = @"
 
                update checkrequesttypefee set paymentamounttype='basebid' where feeid=(select id from fee where programcontrol='LandsAvailableTotal')
                
                 
             declare @pt int
            declare @parent int
            declare @fee int

          set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'LandsAvailableTotal')
            IF NOT EXISTS (SELECT 1 FROM  [dbo].[CheckRequestTypeFee] WHERE [CheckRequestTypeId] = @parent and [FeeId]=@fee)
                BEGIN
		            INSERT INTO [dbo].[CheckRequestTypeFee]
				               ([CheckRequestTypeId]
				               ,[FeeId]
				               ,[Sequence]
				               ,[PaymentAmountType]
				               ,[CreateByUserId]
				               ,[CreateDate]
				               ,[ModifyByUserId]
				               ,[ModifyDate])
			             VALUES
				               (@parent
				               ,@fee
				               ,5
				               ,'0'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        /// <summary>
        /// Clears PaymentAmountType on every check request link to the omittedtaxes fee, whatever
        /// the check request type.
        /// </summary>
        public bool UpdateToVersion259()
        {

            // If no fee has this program control, feeid = NULL matches no row and nothing changes.
            // More than one matching fee makes the statement fail.
            string strsql = @"
 
                 update checkrequesttypefee set paymentamounttype='' where feeid=(select id from fee where programcontrol='omittedtaxes')
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        /// <summary>
        /// Clears PaymentAmountType on all LandsAvailableTotal links. This includes the 'basebid'
        /// and '0' values written by version 258, and version 261 then sets them again.
        /// </summary>
        public bool UpdateToVersion260()
        {
            string strsql = @"
 
                 update checkrequesttypefee set paymentamounttype='' where feeid=(select id from fee where programcontrol='LandsAvailableTotal')
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        /// <summary>
        /// Sets every LandsAvailableTotal link to '0' across all check request types. The one
        /// exception is the AuctionProceeds link, which gets 'landavailablepayout'.
        /// </summary>
        public bool UpdateToVersion261()
        {
            // The order of the two UPDATEs matters. The blanket '0' runs first and the
            // AuctionProceeds row is overridden after it; swapped, the second statement would
            // reset that row to '0'. Here the check request type is found by ProgramControl rather
            // than by Description.
            string strsql = @"
 
                 update checkrequesttypefee set paymentamounttype='0' where feeid=(select id from fee where programcontrol='LandsAvailableTotal')
                 update checkrequesttypefee set paymentamounttype='landavailablepayout' where checkrequesttypeid=(select id from checkrequesttype where programcontrol='AuctionProceeds') and feeid=(select id from fee where programcontrol='LandsAvailableTotal')
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        /// <summary>
        /// Adds a nullable PaidOutofDeposit bit to both Fee and CaseFee, each with an
        /// MS_Description extended property naming the column.
        /// </summary>
        public bool UpdateToVersion262()
        {

            // Only the Fee table is probed, so the CaseFee column is added only when Fee lacks its
            // column. If Fee already has it, CaseFee is left as it is. The guard keeps a rerun
            // from failing on a duplicate ALTER TABLE.
            if (!DoesFieldExist("[Fee]", "PaidOutofDeposit"))
            {
                string strsql = @"
 
                    ALTER TABLE dbo.Fee ADD
	                    PaidOutofDeposit bit NULL
                    
                    EXECUTE sp_addextendedproperty N'MS_Description',N'PaidOutofDeposit', N'SCHEMA', N'dbo', N'TABLE', N'Fee', N'COLUMN', N'PaidOutofDeposit'
                    
                    ALTER TABLE dbo.CaseFee ADD
	                    PaidOutofDeposit bit NULL
                                      
                    EXECUTE sp_addextendedproperty N'MS_Description', N'PaidOutofDeposit', N'SCHEMA', N'dbo', N'TABLE', N'CaseFee', N'COLUMN', N'PaidOutofDeposit'

                        ";

                ExecuteSQL(strsql);

            }

            return true;
        }

        /// <summary>
        /// Gives every fee and case fee an explicit 0 in place of the NULL left by version 262. It
        /// then sets 1 on the Fee rows for the two listed program controls. The CaseFee update for
        /// those same codes writes 1 as well.
        /// </summary>
        public bool UpdateToVersion263()
        {
            // None of these UPDATEs checks prior values, so each run first resets any
            // PaidOutofDeposit set elsewhere back to 0 and then marks the two codes again.
            string strsql = @"
 
                      update fee set PaidOutofDeposit=0
                      update casefee set PaidOutofDeposit=0

                      update fee set PaidOutofDeposit=1 where programcontrol in ('dr513.8.2','dr513.10.2')
                      update casefee set PaidOutofDeposit=1   where programcontrol in ('dr513.8.2','dr513.10.2')
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        public bool UpdateToVersion264()
        {

            // Loads fee data from Update264.xml through ImportFeeXMLFile, passing true as the
            // second argument, as each XML import in this range does.
            ImportFeeXMLFile("Update264.xml", true);


            return true;

        }

        /// <summary>
        /// Links fee dr513.12.12 to the 'Auction Deposit' receipt type at sequence 4, and to the
        /// 'RenreTia' check request type at sequence 2 with an empty payment amount type.
        /// </summary>
        public bool UpdateToVersion265()
        {

            // Both parents are found by Description and the fee by programcontrol. A missing
            // receipt or check request type leaves @parent NULL, and the guarded insert is still
            // tried with it. @fee is looked up twice with the same program control, so the second
            // SET yields the same id as the first.
            string strsql = @"
 
                   declare @parent int
            declare @fee int

         
                

                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Deposit')
			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.12')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,4
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'RenreTia')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.12')
            IF NOT EXISTS (SELECT 1 FROM  [dbo].[CheckRequestTypeFee] WHERE [CheckRequestTypeId] = @parent and [FeeId]=@fee)
                BEGIN
		            INSERT INTO [dbo].[CheckRequestTypeFee]
				               ([CheckRequestTypeId]
				               ,[FeeId]
				               ,[Sequence]
				               ,[PaymentAmountType]
				               ,[CreateByUserId]
				               ,[CreateDate]
				               ,[ModifyByUserId]
				               ,[ModifyDate])
			             VALUES
				               (@parent
				               ,@fee
				               ,2
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        public bool UpdateToVersion266()
        {

            // Imports Update266.xml; version 267 follows with Update267.xml, so the two files are
            // applied in that order when the steps run in sequence.
            ImportFeeXMLFile("Update266.xml", true);


            return true;

        }

        public bool UpdateToVersion267()
        {

            ImportFeeXMLFile("Update267.xml", true);

            return true;

        }

        /// <summary>
        /// Adds dr513.12.11 to the 'Re-Advertising Bill' receipt at sequence 3 and to two check
        /// request types. It also moves dr513.12.1 to sequence 1 under 'RenreTia'. That
        /// sequence update changes nothing if the link does not exist, and no error is raised.
        /// </summary>
        public bool UpdateToVersion268()
        {
            // @fee is switched from dr513.12.1 to dr513.12.11 only after the sequence UPDATE has
            // used it, and @parent stays on 'RenreTia' for the first check request insert. Moving
            // these SETs would aim the update or the insert at the wrong pair. The dr513.12.11
            // links use sequence 3 under 'RenreTia' and 7 under 'Applicant Bill Refund'.
            string strsql = @"
 
                       declare @parent int
            declare @fee int

         
                

                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Re-Advertising Bill')
			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.11')
					 		             
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,3
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end
                
            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'RenreTia')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.1')

            update CheckRequestTypeFee set sequence=1 where [CheckRequestTypeId] = @parent and [FeeId]=@fee

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.11')

            IF NOT EXISTS (SELECT 1 FROM  [dbo].[CheckRequestTypeFee] WHERE [CheckRequestTypeId] = @parent and [FeeId]=@fee)
                BEGIN
		            INSERT INTO [dbo].[CheckRequestTypeFee]
				               ([CheckRequestTypeId]
				               ,[FeeId]
				               ,[Sequence]
				               ,[PaymentAmountType]
				               ,[CreateByUserId]
				               ,[CreateDate]
				               ,[ModifyByUserId]
				               ,[ModifyDate])
			             VALUES
				               (@parent
				               ,@fee
				               ,3
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Applicant Bill Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.11')

            IF NOT EXISTS (SELECT 1 FROM  [dbo].[CheckRequestTypeFee] WHERE [CheckRequestTypeId] = @parent and [FeeId]=@fee)
                BEGIN
		            INSERT INTO [dbo].[CheckRequestTypeFee]
				               ([CheckRequestTypeId]
				               ,[FeeId]
				               ,[Sequence]
				               ,[PaymentAmountType]
				               ,[CreateByUserId]
				               ,[CreateDate]
				               ,[ModifyByUserId]
				               ,[ModifyDate])
			             VALUES
				               (@parent
				               ,@fee
				               ,7
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

                

                        ";

            ExecuteSQL(strsql);

            return true;
        }

        /// <summary>
        /// Update269.xml through Update273.xml are imported by five consecutive steps, one file
        /// each, so they are applied in version order.
        /// </summary>
        public bool UpdateToVersion269()
        {

            ImportFeeXMLFile("Update269.xml", true);

            return true;

        }
        
        public bool UpdateToVersion270()
        {

            ImportFeeXMLFile("Update270.xml", true);

            return true;

        }

        public bool UpdateToVersion271()
        {

            ImportFeeXMLFile("Update271.xml", true);

            return true;

        }
        public bool UpdateToVersion272()
        {

            ImportFeeXMLFile("Update272.xml", true);

            return true;

        }
        public bool UpdateToVersion273()
        {

            ImportFeeXMLFile("Update273.xml", true);

            return true;

        }


        /// <summary>
        /// Removes the SurplusOtherFee fee and its disbursement rows, then marks dr513.12.2 and
        /// dr513.BidCredit inactive instead of deleting them.
        /// </summary>
        public bool UpdateToVersion274()
        {
            // FeeDisbursement rows go first, so none is left pointing at a Fee id that the next
            // statement removes. The Fee DELETE uses the same IN lookup, so it removes every Fee
            // row with that program control, and zero matches deletes nothing. ISNULL turns a NULL
            // programcontrol into a value outside the list, so those rows stay active.
            string strsql = @"
 
                    delete from FeeDisbursement where feeid in( select id from fee where   programcontrol in ('SurplusOtherFee') )
							 

                   delete from Fee where id in(
    							 select id from fee where   programcontrol  in ('SurplusOtherFee') )
	     							 
                
                
                     update fee set active=0 where isnull(programcontrol,'') in ('dr513.12.2','dr513.BidCredit')

                        ";

            ExecuteSQL(strsql);

            return true;
        }

        public bool UpdateToVersion275()
        {

            // Runs after version 274, so the fees removed or deactivated there are already gone or
            // inactive when Update275.xml is imported.
            ImportFeeXMLFile("Update275.xml", true);

            return true;

        }

        /// <summary>
        /// Creates a 'Redemption' action header if none exists and attaches fee dr513.19.2 to it as
        /// its first detail. It then drops the link between the 'OwnerRedeemed' receipt type and
        /// fee dr513.19.
        /// </summary>
        public bool UpdateToVersion276()
        {
            // The header insert must come before @parent is set, because the lookup by ActionName
            // needs the row to exist on a first run. On later runs the existing header is reused
            // and no second one is created. The DELETE finds the receipt type by ProgramControl
            // and removes nothing if either subquery finds no row.
            string strsql = @"
 
                   declare @parent int
            declare @fee int

        
		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Redemption')
            BEGIN
				INSERT INTO [dbo].[ActionHeader]
					   ([ActionName]
					   ,[CreateByUserId]
					   ,[CreateDate]
					   ,[ModifyByUserId]
					   ,[ModifyDate]
					   ,[Active]
					   ,[ProgramControl])
				 VALUES
					   ('Redemption'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,1
					   ,'Redemption')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Redemption')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.19.2')
                IF NOT EXISTS (SELECT 1 FROM  ActionDetail WHERE ActionId = @parent and [FeeId]=@fee)
                    BEGIN
		               INSERT INTO [dbo].[ActionDetail]
								   ([ActionId]
								   ,[FeeId]
								   ,[Sequence]
								   ,[CreateByUserId]
								   ,[CreateDate]
								   ,[ModifyByUserId]
								   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

                   delete from receipttypefee where receipttypeid=(select id from receipttype where programcontrol='OwnerRedeemed') and feeid=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.19')
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }
        

        public bool UpdateToVersion277()
        {
            // The two sequence UPDATEs at the end sit outside any guard and run on every
            // execution. They move 'Redemption' to 13 and 'Miscellaneous' to 14, after the new
            // type's 12. If 'Overpayment Refund' already exists, its row, including its sequence,
            // is left as it is.
            string strsql = @"
 

             declare @pt int
            declare @parent int
            declare @fee int

            set @pt=0

                 IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Overpayment Refund')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
						            ,[ProgramControl]
						            ,[Active]
									,[AutoDisburse]
						            ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Overpayment Refund'
                                    ,12
						            ,'OverpaymentRefund'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Overpayment Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'OVERPAYMENTFEE')
            IF NOT EXISTS (SELECT 1 FROM  [dbo].[CheckRequestTypeFee] WHERE [CheckRequestTypeId] = @parent and [FeeId]=@fee)
                BEGIN
		            INSERT INTO [dbo].[CheckRequestTypeFee]
				               ([CheckRequestTypeId]
				               ,[FeeId]
				               ,[Sequence]
				               ,[PaymentAmountType]
				               ,[CreateByUserId]
				               ,[CreateDate]
				               ,[ModifyByUserId]
				               ,[ModifyDate])
			             VALUES
				               (@parent
				               ,@fee
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end
                
                update checkrequesttype set sequence=13 where description='Redemption'
                update checkrequesttype set sequence=14 where description='Miscellaneous'

                        ";

            ExecuteSQL(strsql);

            return true;
        }
        /// <summary>
        /// Adds a nullable money column NewCaseAmount to Fee, with an extended property describing
        /// its use.
        /// </summary>
        public bool UpdateToVersion278()
        {

            // The DoesFieldExist guard makes a rerun skip both the ALTER and
            // sp_addextendedproperty. Without it both would fail, because the column and its
            // property already exist.
            if (!DoesFieldExist("[Fee]", "NewCaseAmount"))
            {
                string strsql = @"
 
                    ALTER TABLE dbo.Fee ADD
	                    NewCaseAmount money NULL
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'fee amount to default to on new cases - used only by receipts added during case creation', N'SCHEMA', N'dbo', N'TABLE', N'Fee', N'COLUMN', N'NewCaseAmount'
                     
               
                
                        ";

                ExecuteSQL(strsql);

            }

            return true;
        }

        /// <summary>
        /// Adds AddAndPostOnNewCase to ReceiptType as a nullable bit, using the same existence
        /// guard as version 278.
        /// </summary>
        public bool UpdateToVersion279()
        {

            if (!DoesFieldExist("[ReceiptType]", "AddAndPostOnNewCase"))
            {
                string strsql = @"
 
                ALTER TABLE dbo.ReceiptType ADD
	                AddAndPostOnNewCase bit NULL
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'Add this receipt on a new case and post', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptType', N'COLUMN', N'AddAndPostOnNewCase'
                 
                
                        ";

                ExecuteSQL(strsql);

            }

            return true;
        }

        public bool UpdateToVersion280()
        {

            // With no WHERE clause, every receipt type gets 0. Running this again clears any
            // receipt type that was later switched to 1.
            string strsql = @"
 
                 update receipttype set AddAndPostOnNewCase=0
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }

        public bool UpdateToVersion281()
        {
            // Inserts the Finance setting AutoReceiptPaymentType with value 'JE' only when no row
            // has that key. An existing row keeps its current value, so a rerun does not overwrite
            // a changed setting.
            string strsql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AutoReceiptPaymentType')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category])
                                 VALUES
                                       ('AutoReceiptPaymentType'
                                       ,'JE'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')                                    
                    END 
                 
                
                        ";

            ExecuteSQL(strsql);

            return true;

        }
        public bool UpdateToVersion282()
        {

            // Same guarded column addition as version 279, for DoNotAutoDisburseCheckRequests on
            // ReceiptType; here the extended property text is just the column name.
            if (!DoesFieldExist("[ReceiptType]", "DoNotAutoDisburseCheckRequests"))
            {
                string strsql = @"
 
                ALTER TABLE dbo.ReceiptType ADD
	                DoNotAutoDisburseCheckRequests bit NULL
                
                 
                EXECUTE sp_addextendedproperty N'MS_Description', N'DoNotAutoDisburseCheckRequests', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptType', N'COLUMN', N'DoNotAutoDisburseCheckRequests'
                   
                
                        ";

                ExecuteSQL(strsql);

            }

            return true;
        }

        public bool UpdateToVersion283()
        {

            // Sets DoNotAutoDisburseCheckRequests to 0 on every ReceiptType row. This replaces the
            // NULLs left by version 282 and resets any 1 on a rerun.
            string strsql = @"
 
                 update receipttype set DoNotAutoDisburseCheckRequests=0
                
                        ";

            ExecuteSQL(strsql);

            return true;
        }
    }
}

/*
 * Moves the database forward through migration steps 151 to 169. Each public method on the partial
 * DBChangesRepository does one of two things: it builds a T-SQL batch and passes it to ExecuteSQL,
 * or it passes an XML file name to ImportReportXMLFile or ImportFeeXMLFile. Either way it then
 * returns true. No fields are shared, so the steps depend on each other only through the database
 * and must run in ascending order: 153, 164 and 167 write the AutoDisburse column that 152 adds,
 * 156 indexes the BatchId column from 154, and 158 overwrites sequence numbers that 151 set. Most
 * scripts find rows by their Description or ProgramControl text rather than by id, and they wrap
 * each insert in IF NOT EXISTS on the key it is about to write.
 */
using System.Data.SqlClient;
using System.Linq;

using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

using TaxDeed.Domain.Entities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
      
        /// <summary>
        /// Links four fees to the 'Clerk Fee' check request type at sequences 3 to 6. It then moves
        /// the existing AuctionPayment link under 'Auction Proceeds' to sequence 2 and links two
        /// more fees there, at sequences 1 and 3. A CheckRequestTypeFee row is identified by its
        /// (CheckRequestTypeId, FeeId) pair. Every insert checks that pair first, so running the
        /// batch again leaves existing links as they are.
        /// </summary>
        public bool UpdateToVersion151()
        {
            // @parent holds the check request type id and @fee the current fee id, and @fee is
            // reassigned before each guarded insert. A SET from a subquery raises an error when
            // the subquery returns more than one row, which is why the DOCSTAMPSDEED lookup
            // filters to active rows and takes TOP 1. For example, with one inactive and one
            // active DOCSTAMPSDEED fee, only the active fee's id is linked, at sequence 6. The
            // AuctionPayment update runs before @parent is switched to 'Auction Proceeds', so it
            // looks that type up by Description inside its own subquery. The resulting Auction
            // Proceeds order is AuctionDeposit 1 (PaymentAmountType '0'), AuctionPayment 2,
            // dr513.18 3.
            var cmdText = @"
 
                  declare @pt int
                            declare @parent int
                            declare @fee int

                   

	                            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

                            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'AuctionClerkFee')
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

								   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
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
			                               ,4
			                               ,''
			                               ,1
			                               ,GETDATE()
			                               ,1
			                               ,GETDATE())
	                            end

								   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'RECORDING')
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
			                               ,''
			                               ,1
			                               ,GETDATE()
			                               ,1
			                               ,GETDATE())
	                            end

								   set @fee=(select top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'DOCSTAMPSDEED')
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
			                               ,6
			                               ,''
			                               ,1
			                               ,GETDATE()
			                               ,1
			                               ,GETDATE())
	                            end


								 update checkrequesttypefee set sequence=2 where feeid=(select id from fee where ProgramControl='AuctionPayment') and checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

								 set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

                            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'AuctionDeposit')

							 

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
			                               ,'0'
			                               ,1
			                               ,GETDATE()
			                               ,1
			                               ,GETDATE())
	                            end

								 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.18')

							 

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
                
                        ";
            
            // The variables declared at the top are used all the way through the string, so it has
            // to be sent as a single call; split into pieces, the later parts would no longer see
            // @parent and @fee.
            ExecuteSQL(cmdText);


            // Returns true unconditionally once ExecuteSQL returns; the value does not report how
            // many rows were inserted or updated.
            return true;
        }

        /// <summary>
        /// Adds two nullable columns, CheckRequestType.AutoDisburse (bit) and
        /// CheckRequest.AutoDisburseReceiptID (bigint). It attaches an MS_Description extended
        /// property to each through sp_addextendedproperty. Because the columns allow NULL and have
        /// no default, existing rows hold NULL until version 153 fills AutoDisburse.
        /// </summary>
        public bool UpdateToVersion152()
        {
            // Each sp_addextendedproperty call names a schema, table and column, and that column
            // must already exist. So each call has to come after the ALTER TABLE that adds its
            // column.
            var cmdText = @"
 
                    ALTER TABLE dbo.CheckRequestType ADD
	                    AutoDisburse bit NULL
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Flag used to Indicate whether to auto disburse when a receipt is enterd', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequestType', N'COLUMN', N'AutoDisburse'
                  
                
                    ALTER TABLE dbo.CheckRequest ADD
	                    AutoDisburseReceiptID bigint NULL
 
                    EXECUTE sp_addextendedproperty N'MS_Description', N'FK to Receipt Table if this Check Request was autodisbursed by this receipt', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'AutoDisburseReceiptID'


                        ";

            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Turns the NULLs left by version 152 into explicit values. Every CheckRequestType row is
        /// first set to 0, then only rows whose ProgramControl is 'ClerkFee' or 'Postage' are set
        /// to 1. The order matters: with the two updates swapped, the blanket update would run last
        /// and leave every row at 0. Example: types ClerkFee, Postage and Miscellaneous end up as
        /// 1, 1 and 0.
        /// </summary>
        public bool UpdateToVersion153()
        {
            var cmdText = @"
 
                 update checkrequesttype set autodisburse=0
                    update checkrequesttype set autodisburse=1 where programcontrol in ('ClerkFee','Postage')

                
                        ";

            // Running this again gives the same result, because both updates assign fixed values.
            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Adds a nullable bigint BatchId to CheckRequest, with a description saying it groups
        /// check requests generated together. Version 156 creates an index on this column, so this
        /// step must have run first.
        /// </summary>
        public bool UpdateToVersion154()
        {
            var cmdText = @"
 
                 ALTER TABLE dbo.CheckRequest ADD
	                BatchId bigint NULL
           
                 EXECUTE sp_addextendedproperty N'MS_Description',N'Used to group check requests generated together like Sheriff check requests', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'BatchId'

                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Delegates entirely to ImportReportXMLFile with 'Update155.xml'. No SQL is built here;
        /// what changes depends on that file and on that method.
        /// </summary>
        public bool UpdateToVersion155()
        {
            

            ImportReportXMLFile("Update155.xml");



            return true;
        }

        /// <summary>
        /// Creates four nonclustered indexes: CreateDate on Case, Receipt and CheckRequest, and
        /// BatchId on CheckRequest. Case is bracketed because CASE is a T-SQL keyword. The BatchId
        /// index needs the column added in version 154.
        /// </summary>
        public bool UpdateToVersion156()
        {
            // IGNORE_DUP_KEY affects only unique indexes, so with these non-unique indexes several
            // rows can share a CreateDate or BatchId value. Row and page locks stay allowed, and
            // statistics stay automatically recomputed.
            var cmdText = @"
 
                 CREATE NONCLUSTERED INDEX IX_Case_CreateDate ON dbo.[Case]
	            (
	            CreateDate
	            ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                CREATE NONCLUSTERED INDEX IX_Receipt_CreateDate ON dbo.Receipt
	                (
	                CreateDate
	                ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                CREATE NONCLUSTERED INDEX IX_CheckRequest_CreateDate ON dbo.CheckRequest
	                (
	                CreateDate
	                ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                CREATE NONCLUSTERED INDEX IX_CheckRequest_BatchId ON dbo.CheckRequest
	                (
	                BatchId
	                ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Imports fee data from 'Update157.xml'. The second argument is true here and in each of
        /// the other fee imports in these steps (160, 162, 163 and 169).
        /// </summary>
        public bool UpdateToVersion157()
        {
            ImportFeeXMLFile("Update157.xml", true);

            return true;
        }


        /// <summary>
        /// Reorders the three fee links that version 151 set up under 'Auction Proceeds': dr513.18
        /// moves from 3 to 1, AuctionDeposit from 1 to 2 and AuctionPayment from 2 to 3. Each
        /// update targets a single (fee, type) pair, so the statements do not depend on each
        /// other's order, and rerunning them writes the same values.
        /// </summary>
        public bool UpdateToVersion158()
        {
            // Each feeid comparison uses a subquery without TOP 1, so the statement raises an
            // error if that ProgramControl appears on more than one Fee row. If it appears on
            // none, the comparison is with NULL and the update changes nothing.
            var cmdText = @"
 
                    update checkrequesttypefee set sequence=1 where
                    feeid=(select id from fee where ProgramControl='dr513.18') and 
	                checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

	                update checkrequesttypefee set sequence=2 where
                    feeid=(select id from fee where ProgramControl='AuctionDeposit') and 
	                checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

	                update checkrequesttypefee set sequence=3 where
                    feeid=(select id from fee where ProgramControl='AuctionPayment') and 
	                checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')
                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Adds a Setting row with key 'ReAdvertisingFeeInterestMonthChoice', value '0' and
        /// category 'Finance'. The insert is skipped when the key already exists, so a value
        /// already stored is not overwritten with '0'.
        /// </summary>
        public bool UpdateToVersion159()
        {
            var cmdText = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ReAdvertisingFeeInterestMonthChoice')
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
                                           ('ReAdvertisingFeeInterestMonthChoice'
                                           ,'0'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }


        /// <summary>
        /// Fee import from 'Update160.xml', passing true like the other fee import steps.
        /// </summary>
        public bool UpdateToVersion160()
        {
            ImportFeeXMLFile("Update160.xml", true);
            return true;
        }

        /// <summary>
        /// Sets PaymentAmountType to 'basebid' on the AuctionPayment link under 'Auction Proceeds'
        /// only. The links that 151 inserted under that type keep '' or '0'. If either lookup
        /// returns no row, the WHERE clause matches nothing.
        /// </summary>
        public bool UpdateToVersion161()
        {
            var cmdText = @"
 
                   update checkrequesttypefee set paymentamounttype='basebid' where
                    feeid=(select id from fee where ProgramControl='AuctionPayment') and 
	                checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')
                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }


        /// <summary>
        /// Fee import from 'Update162.xml'.
        /// </summary>
        public bool UpdateToVersion162()
        {
            ImportFeeXMLFile("Update162.xml", true);
            return true;
        }

        /// <summary>
        /// Fee import from 'Update163.xml'.
        /// </summary>
        public bool UpdateToVersion163()
        {
            ImportFeeXMLFile("Update163.xml", true);
            return true;
        }

        public bool UpdateToVersion164()
        {
            // @pt is set before the insert because it supplies PartyTypeId. If no 'taxcollector'
            // party type exists, @pt stays NULL and that NULL is what the insert writes.
            var cmdText = @"
 
                     declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='taxcollector')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Redemption Proceeds')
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
                                    ('Redemption Proceeds'
                                    ,7
						            ,'redemptionproceeds'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Redemption Proceeds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.19.2')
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
                
               

                        ";

            // Running this again inserts nothing: the type insert and the link insert are each
            // guarded.
            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Gives 'Miscellaneous' sequence 8, which places it after 'Redemption Proceeds' at 7.
        /// Version 167 later moves it to 9 when 'Applicant Bill Refund' takes 8.
        /// </summary>
        public bool UpdateToVersion165()
        {
            var cmdText = @"
 
                  update checkrequesttype set sequence=8 WHERE [Description] = 'Miscellaneous' 
                
                        ";

            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Links fee auctiondeposit to 'Surplus Funds' at sequence 1 with PaymentAmountType '0',
        /// the value 151 used for the same fee under 'Auction Proceeds'. It then moves the existing
        /// AuctionPayment link under 'Surplus Funds' to sequence 2. The update only renumbers a row
        /// that is already there; this batch creates no AuctionPayment link.
        /// </summary>
        public bool UpdateToVersion166()
        {
            var cmdText = @"
 
                           declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctiondeposit')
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
			               ,'0'
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
                
  update checkrequesttypefee set sequence=2 where
                    feeid=(select id from fee where ProgramControl='AuctionPayment') and 
	                checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')


                        ";

            // The insert is guarded and the update assigns a fixed value, so running the batch
            // again changes nothing further.
            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Creates 'Applicant Bill Refund' with sequence 8 and ProgramControl
        /// 'applicantbillrefund', owned by the 'applicant' party type. It links six fees at
        /// sequences 1 to 6 in this order: dr513.8, dr513.9, dr513.10, dr513.12, dr513.8.1,
        /// dr513.10.1. The sequence follows this listing, not the fee codes, so dr513.8.1 is fifth,
        /// after dr513.12. Last, 'Miscellaneous' moves from 8 to 9, after the new type at 8.
        /// </summary>
        public bool UpdateToVersion167()
        {
            // Each link block reassigns @fee and checks the (type, fee) pair before inserting. To
            // add another fee, copy a block and give it the next free sequence number, 7.
            var cmdText = @"
 
                  declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='applicant')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Applicant Bill Refund')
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
                                    ('Applicant Bill Refund'
                                    ,8
						            ,'applicantbillrefund'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Applicant Bill Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8')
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

				 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.9')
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

					 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10')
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

						 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12')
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
			               ,4
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

							 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.1')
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
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

								 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.1')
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
			               ,6
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

   update checkrequesttype set sequence=9 WHERE [Description] = 'Miscellaneous' 
                
                        ";

            // The whole batch is one string passed in a single call, because @parent is reused by
            // all six link blocks.
            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Links fee LandsAvailableTotal to 'Auction Proceeds' at sequence 4, after the three links
        /// that 158 numbered 1 to 3. It then deletes the ReceiptTypeFee row at sequence 6 under
        /// receipt type 'Auction Payment'.
        /// </summary>
        public bool UpdateToVersion168()
        {
            // The delete matches by position, not by fee id, so whatever fee sits at sequence 6
            // for that receipt type is removed. A rerun deletes nothing unless another row has
            // taken sequence 6 in the meantime.
            var cmdText = @"
 
                               declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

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
			               ,4
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
                
            delete from ReceiptTypeFee where Sequence=6 and ReceiptTypeId=(select id from ReceiptType where Description='Auction Payment')

                        ";

            // The guarded insert and the position-based delete run in the same call, with the
            // insert first.
            ExecuteSQL(cmdText);


            return true;
        }

        /// <summary>
        /// Fee import from 'Update169.xml', the last step in this range; like every step here it
        /// returns true once the call returns.
        /// </summary>
        public bool UpdateToVersion169()
        {
            ImportFeeXMLFile("Update169.xml", true);
            return true;
        }
    }
}

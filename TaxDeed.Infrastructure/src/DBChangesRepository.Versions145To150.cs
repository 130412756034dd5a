/*
 * Applies numbered database upgrades, one per UpdateToVersion method from 145 to 150, each as a
 * single T-SQL string passed to ExecuteSQL and followed by a return of true. The steps build on
 * each other and must run in ascending order. Version 145 seeds the CheckRequestType and
 * CheckRequestTypeFee rows, 146 fills foreign-key ids from those rows, and 148 changes two of the
 * types 145 created. Versions 145 and 148 guard their inserts so they can be rerun, while the
 * ALTER TABLE in 150 is not guarded and must run only once.
 */
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Seeds six check request types, each tied through PartyTypeId to a party type, and links
        /// five of them to fees looked up by Fee.programcontrol, seven links in all. Every insert
        /// is wrapped in IF NOT EXISTS, so running it again adds no duplicates.
        /// </summary>
        public bool UpdateToVersion145()
        {
            // Each type follows the same pattern: set @pt from PartyType.ProgramControl, insert
            // the CheckRequestType if no row has its Description, then read its id into @parent
            // whether it was just inserted or already existed. For each fee it reads @fee and
            // inserts the (@parent, @fee) link if that pair is absent. The link Sequence restarts
            // at 1 for each type, so Clerk Fee gets dr513.8 at 1 and dr513.8.1 at 2. @pt is not
            // reset before Miscellaneous, so that row gets the taxcollector id assigned just
            // before it.
            var sql = @"
            declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='clerk')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Clerk Fee')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Clerk Fee'
                                    ,1
					                ,'ClerkFee'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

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
				               ,2
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end


	            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Postage')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Postage'
                                    ,2
					                ,'Postage'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

	            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Postage')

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
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end



	            set @pt=(select id from PartyType where ProgramControl='newspaper')

	            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Advertising')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Advertising'
                                    ,3
					                ,'Advertising'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

	            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Advertising')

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
				               ,1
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
				               ,2
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end


		            set @pt=(select id from PartyType where ProgramControl='sheriff')

	            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Sheriff')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Sheriff'
                                    ,4
					                ,'Sheriff'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END


	            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Sheriff')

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
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

	            set @pt=(select id from PartyType where ProgramControl='taxcollector')

	            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Auction Proceeds')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Auction Proceeds'
                                    ,5
					                ,'AuctionProceeds'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

	            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionpayment')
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

	            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Miscellaneous')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
					                ,[ProgramControl]
					                ,[Active]
					                ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate])
                            VALUES
                                    ('Miscellaneous'
                                    ,6
					                ,'Miscellaneous'
					                ,1
					                ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END
                
                        ";
            // The whole script goes out as one string, so @pt, @parent and @fee stay in scope
            // across every step. Each set from a subquery fails if more than one row matches and
            // yields NULL if none does. A NULL @fee makes the FeeId = @fee test match no row, so
            // the existence guard does not block that insert.
            ExecuteSQL(sql);
            // Returns true once ExecuteSQL returns, whether the batch inserted every row or none
            // because they already existed.
            return true;
        }

        /// <summary>
        /// Fills the id foreign-key columns of receipt and CheckRequest from their older text
        /// columns by matching each text value to the Description of a row in the lookup table. It
        /// relies on the CheckRequestType rows that UpdateToVersion145 inserts.
        /// </summary>
        public bool UpdateToVersion146()
        {
            // Each update sets the id from a scalar subquery, so a Description found in no row
            // writes NULL, and one found in two rows makes the statement fail. The three
            // note-based CheckRequest updates run after the text-based ones and override them
            // wherever a note matches exactly, including the double space after the number. For
            // example, a row with CheckRequestType 'Miscellaneous' and note '9.  CLERK OF COURT
            // CERTIFIED MAIL CHARGE' ends up with the Postage id. Running it again writes the same
            // values.
            var sql = @"
                update receipt set receipttypeid=(select id from receipttype where description='Applicant Bill') where receipttype='Applicant Bill'
                update receipt set receipttypeid=(select id from receipttype where description='Re-Advertising Bill') where receipttype='Re-Advertising Bill'
                update receipt set receipttypeid=(select id from receipttype where description='Auction Deposit') where receipttype='Auction Deposit'
                update receipt set receipttypeid=(select id from receipttype where description='Auction Payment') where receipttype='Auction Payment'
                update receipt set receipttypeid=(select id from receipttype where description='Redeemed') where receipttype='Redeemed'
                update receipt set receipttypeid=(select id from receipttype where description='Miscellaneous') where receipttype='Miscellaneous'

                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Clerk Fee') where [CheckRequestType]='Clerk Fee'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Postage') where [CheckRequestType]='Postage'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Advertising') where [CheckRequestType]='Advertising'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Sheriff') where [CheckRequestType]='Sheriff'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Auction Proceeds') where [CheckRequestType]='Auction Proceeds'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Miscellaneous') where [CheckRequestType]='Miscellaneous'


                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Clerk Fee') where note='8.  CLERK OF COURT STATUTORY FEE FOR PROCESSING TAX DEED'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Postage') where note='9.  CLERK OF COURT CERTIFIED MAIL CHARGE'
                update CheckRequest set [CheckRequestTypeId]=(select id from CheckRequestType where description='Advertising') where note='10.  CLERK OF COURT ADVERTISING FEE'



                        ";
            // The batch holds no variables, and each statement depends only on the tables, so the
            // order matters only where the note updates follow the text updates.
            ExecuteSQL(sql);
            // Returns true as soon as the batch finishes, whether or not any row matched.
            return true;
        }

        /// <summary>
        /// Sets the party type of the partylookup row with id 294 to the partytype row whose
        /// programcontrol is 'bidder'.
        /// </summary>
        public bool UpdateToVersion147()
        {
            // If no partytype has programcontrol 'bidder', the subquery yields NULL and the row's
            // partytypeid becomes NULL. If the row with id 294 does not exist, the update changes
            // nothing. Running it again gives the same result.
            var sql = @"
                update partylookup set partytypeid=(select id from partytype where programcontrol='bidder') where id=294
                
                        ";
            // A single statement, so there is no ordering inside the batch to preserve.
            ExecuteSQL(sql);
            // Returns true after the update, whether one row or none was affected.
            return true;
        }

        /// <summary>
        /// Changes two types seeded by UpdateToVersion145 and adds a Surplus Funds check request
        /// type linked to the same auctionpayment fee as Auction Proceeds.
        /// </summary>
        public bool UpdateToVersion148()
        {
            // Miscellaneous first moves from sequence 6 to 7 and gets PartyTypeId 0, leaving 6
            // free for Surplus Funds, which is also inserted with PartyTypeId 0. Every fee link of
            // Auction Proceeds gets PaymentAmountType 'applicantpayout' in place of the empty
            // string 145 wrote, while the new Surplus Funds link stores '0'. The two updates run
            // unconditionally and write the same values on each run. The Surplus Funds row and its
            // link keep the IF NOT EXISTS guards used in version 145. A NULL @fee, when no
            // auctionpayment fee exists, lets the link insert run on every execution.
            var sql = @"
                update checkrequesttype set PartytypeId=0,sequence=7 where [ProgramControl]='Miscellaneous'
                update checkrequesttypefee set paymentamounttype ='applicantpayout' where checkrequesttypeid = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

                    declare @pt int
                            declare @parent int
                            declare @fee int

                    IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Surplus Funds')
                                BEGIN
                                        INSERT INTO [CheckRequestType]
                                                    ([Description]
                                                    ,[Sequence]
					                                ,[ProgramControl]
					                                ,[Active]
					                                ,[PartyTypeId]
                                                    ,[CreateByUserId]
                                                    ,[CreateDate]
                                                    ,[ModifyByUserId]
                                                    ,[ModifyDate])
                                            VALUES
                                                    ('Surplus Funds'
                                                    ,6
					                                ,'SurplusFunds'
					                                ,1
					                                ,0
                                                    ,1
                                                    ,getdate()
                                                    ,1
                                                    ,getdate())
                                END

	                            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

                            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionpayment')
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


                
                        ";
            // As in version 145, the variables live only for this one batch, so the text must not
            // be split into separate executions.
            ExecuteSQL(sql);
            // Returns true once the batch completes, whatever it inserted.
            return true;
        }

        /// <summary>
        /// Deletes inactive fees that have no program control or whose program control is 'TAX',
        /// together with the FeeDisbursement rows that reference them.
        /// </summary>
        public bool UpdateToVersion149()
        {
            // A fee counts as inactive when active is 0 or NULL, because isnull(active,0)=0 covers
            // both. programcontrol NULL and '' both become '', so they match the IN list. For
            // example, a fee with active NULL and programcontrol NULL is removed, a fee with
            // active 1 and programcontrol 'TAX' stays, and one with active 0 and programcontrol
            // 'dr513.8' stays. FeeDisbursement rows go first, while the same fee ids can still be
            // found in Fee, so no disbursement is left pointing at a removed fee.
            var sql = @"
                delete from FeeDisbursement where feeid in(
																select id from fee where (isnull(active,0)=0 AND (isnull(programcontrol,'') in ('','TAX')))
																)

                delete from Fee where id in(
    																select id from fee where (isnull(active,0)=0 AND (isnull(programcontrol,'') in ('','TAX')))
	     																)
                
                        ";
            // Both deletes use the same condition, so a second run finds nothing left to delete.
            ExecuteSQL(sql);
            // Returns true once the deletes finish, even if nothing matched.
            return true;
        }

        /// <summary>
        /// Adds two money columns to CaseFeeDisbursement that record the paid and outstanding
        /// amounts for check requests, and attaches a description to each.
        /// </summary>
        public bool UpdateToVersion150()
        {
            // Both columns are NOT NULL with a default of 0, so existing rows get 0 when the
            // columns are added, and later inserts that omit them do too. Neither the ALTER TABLE
            // nor the sp_addextendedproperty calls check whether the column or description already
            // exists, so a second run fails on the first ADD. The two descriptions are stored as
            // MS_Description extended properties on the named columns.
            var sql = @"
                ALTER TABLE dbo.CaseFeeDisbursement ADD
	                AmountPaidCR money NOT NULL CONSTRAINT DF_CaseFeeDisbursement_AmountPaid1 DEFAULT ((0)),
	                AmountOutstandingCR money NOT NULL CONSTRAINT DF_CaseFeeDisbursement_AmountOutstanding1 DEFAULT ((0))
               
               
                EXECUTE sp_addextendedproperty N'MS_Description', N'Amount paid to date on the disbursement for check requests', N'SCHEMA', N'dbo', N'TABLE', N'CaseFeeDisbursement', N'COLUMN', N'AmountPaidCR'
               
           
                EXECUTE sp_addextendedproperty N'MS_Description',N'Amount outstanding on the disbursement for check requests', N'SCHEMA', N'dbo', N'TABLE', N'CaseFeeDisbursement', N'COLUMN', N'AmountOutstandingCR'

                
                        ";
            // The ALTER TABLE and the property calls go in one batch, and the property calls name
            // columns the ALTER TABLE adds, so the ALTER TABLE has to come first.
            ExecuteSQL(sql);
            // Returns true only after ExecuteSQL returns, so the columns exist by the time the
            // caller sees the result.
            return true;
        }
    }
}

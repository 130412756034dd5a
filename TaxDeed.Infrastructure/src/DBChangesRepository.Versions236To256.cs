/*
 * Runs the numbered upgrade steps for versions 236 to 256, each a public UpdateToVersionN method
 * of the partial repository. A step either sends one inline T-SQL batch to ExecuteSQL or passes a
 * packaged XML file name to ImportFeeXMLFile or ImportReportXMLFile, and then returns true. Later
 * steps find rows made by earlier ones through names and programcontrol codes, so the chain gives
 * its intended result only in ascending order: 247 needs the action header from 236, 250 takes out
 * the links of 247 to 249, and 251 replaces the check request links from 239. Every insert sits
 * behind an IF NOT EXISTS check, so a step can run again without duplicating rows.
 */
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository: IDBChangesRepository
    {
        /// <summary>
        /// Builds the 'Surplus Clerk and Mail Fees' action. The header gets programcontrol
        /// 'surplusclerkandmailfees' and Active 1, and its detail rows are SurplusClerkFee at
        /// Sequence 1 and SurplusMailFee at Sequence 2. Each fee is found through a scalar subquery
        /// on programcontrol, so each code must match exactly one Fee row. SQL Server raises an
        /// error when a subquery used as a value returns more than one row.
        /// </summary>
        public bool UpdateToVersion236()
        {
            // Every insert here sits behind IF NOT EXISTS, so running this step again adds no
            // duplicate header or detail rows. @parent is read back by ActionName after the
            // insert. That way it holds the header's id whether the row was created just now or on
            // an earlier run.
            string sql = @"
 
                    declare @parent int
            declare @fee int

        
		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Surplus Clerk and Mail Fees')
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
					   ('Surplus Clerk and Mail Fees'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,1
					   ,'surplusclerkandmailfees')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Surplus Clerk and Mail Fees')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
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

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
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
				                   ,2
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
                
                        ";

            // The whole script goes to ExecuteSQL as one string. The declared variables therefore
            // live only for this batch and never carry over into another step.
            this.ExecuteSQL(sql);

            // This step returns true whatever the script did. The result does not show whether any
            // row was actually inserted.
            return true;
        }

        /// <summary>
        /// Version 237 has no SQL of its own. Its whole effect is whatever Update237.xml defines.
        /// </summary>
        public bool UpdateToVersion237()
        {
            // The fee definitions come from the packaged file named after this version. It is
            // imported with the same flag value that the other fee import steps use.
            this.ImportFeeXMLFile("Update237.xml", true);
            // The import's outcome is not inspected, so this true only marks that the call
            // returned.
            return true;
        }

        /// <summary>
        /// Like version 237, this step only imports fees, here from Update238.xml.
        /// </summary>
        public bool UpdateToVersion238()
        {
            // The second argument is true here, as it is in every ImportFeeXMLFile call in this
            // file.
            this.ImportFeeXMLFile("Update238.xml", true);
            return true;
        }

        /// <summary>
        /// No existing sequences are shifted before these inserts. A new link at Sequence 9 under
        /// 'Clerk Fee' or at Sequence 2 under 'Postage' can therefore share its number with a row
        /// already there. Both links store PaymentAmountType as an empty string.
        /// </summary>
        public bool UpdateToVersion239()
        {
            // This links the surplus clerk fee to the 'Clerk Fee' check request type at Sequence
            // 9, and the surplus mail fee to 'Postage' at Sequence 2. Both check request types are
            // found by Description, so they must already exist under exactly those names. Version
            // 251 later deletes every CheckRequestTypeFee row for these two fees and links them
            // again under their own types. The links made here only last until that step runs.
            string sql = @"
 
                       declare @pt int
            declare @parent int
            declare @fee int

            

           


            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')
            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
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
				               ,9
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end
 
  
            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Postage')
            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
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

            // @parent and @fee are both reassigned before the second insert. A missing 'Postage'
            // type or SurplusMailFee row therefore affects only that insert and not the 'Clerk
            // Fee' link.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion240()
        {
            // The surplus flag is set by programcontrol in both fee and casefee, for the same
            // three codes. Changing the list in one statement without the other would leave the
            // two tables out of step for those fees.
            string sql = @"
 
                 update fee set surplus=1 where programcontrol in ('SurplusClerkFee','SurplusMailFee','auctionregistryfee')
                 update casefee set surplus=1 where programcontrol in ('SurplusClerkFee','SurplusMailFee','auctionregistryfee')
                
                        ";

            // Both updates run in one batch. Fee and casefee rows with any other programcontrol
            // keep their current surplus value, and version 242 later turns those that are null
            // into 0.
            this.ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Version 241 runs between the surplus flag update of version 240 and the null cleanup of
        /// version 242. Any fee it adds with a null surplus is therefore set to 0 by the next step.
        /// </summary>
        public bool UpdateToVersion241()
        {
            this.ImportFeeXMLFile("Update241.xml", true);
            return true;
        }

        public bool UpdateToVersion242()
        {
            // After this step, every fee and casefee row that existed when it ran has surplus 0 or
            // 1, never null. Rows added later are not covered by this statement.
            string sql = @"
 
                 update fee set surplus=0 where surplus is null
                 update casefee set surplus=0 where surplus is null
                
                        ";

            // Both updates touch only rows where surplus is null. Running this step again changes
            // nothing, and the 1 values set in version 240 are left alone.
            this.ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Versions 243 to 246 are each a single fee import with no SQL of their own. Each one
        /// reads the packaged file that carries its own version number.
        /// </summary>
        public bool UpdateToVersion243()
        {
            this.ImportFeeXMLFile("Update243.xml", true);
            return true;
        }

        /// <summary>
        /// Fee import from Update244.xml, with the same flag as the other fee steps.
        /// </summary>
        public bool UpdateToVersion244()
        {
            this.ImportFeeXMLFile("Update244.xml", true);
            return true;
        }

        /// <summary>
        /// Fee import from Update245.xml, with the same flag as the other fee steps.
        /// </summary>
        public bool UpdateToVersion245()
        {
            this.ImportFeeXMLFile("Update245.xml", true);
            return true;
        }

        public bool UpdateToVersion246()
        {
            // Version 247 runs right after this import and looks up SurplusOtherFee by
            // programcontrol, so that fee must exist in Fee by then.
            this.ImportFeeXMLFile("Update246.xml", true);
            return true;
        }

        /// <summary>
        /// The new detail row takes Sequence 3 as written. No existing ActionDetail sequences are
        /// shifted, so a header that already holds a row at 3 ends up with two.
        /// </summary>
        public bool UpdateToVersion247()
        {
            // This adds SurplusOtherFee as the third fee under the 'Surplus Clerk and Mail Fees'
            // action, after Sequence 1 and 2 from version 236. The header is looked up by name and
            // is not created here, so version 236 must have run first.
            string sql = @"
 
                         declare @parent int
            declare @fee int

        
		  

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Surplus Clerk and Mail Fees')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusOtherFee')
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
				                   ,3
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
                
                        ";

            // The script reads the existing header and fee and creates neither of them.
            // SurplusOtherFee must already be in Fee when it runs.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion248()
        {
            // This links SurplusOtherFee to the 'Auction Payment' receipt type at Sequence 14,
            // with StopWhenFound 0. The IF NOT EXISTS check on the receipt type and fee pair keeps
            // a rerun from adding a second row.
            string sql = @"
 
                       declare @pt int
            declare @parent int
            declare @fee int

    set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')


			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusOtherFee')
					 	             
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
				                   ,14
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end

                
                        ";

            // Sequence 14 is a fixed number and is not computed from the receipt type's current
            // links. Existing ReceiptTypeFee rows keep their sequences.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion249()
        {
            // This links SurplusOtherFee to the 'Surplus Funds' check request type at Sequence 5.
            // Unlike the links in version 239, PaymentAmountType is stored as '0' here rather than
            // ''.
            string sql = @"
 
                   declare @pt int
                            declare @parent int
                            declare @fee int

 

	                            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

                            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusOtherFee')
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

            // Sequence 5 under 'Surplus Funds' is written as is. Unlike the shifting pattern used
            // in version 209, no update first moves the fees already at 5 or above.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion250()
        {
            // This removes every action, receipt type and check request type link for
            // SurplusOtherFee, which takes out what versions 247 to 249 added. The Fee row itself
            // is kept. The earlier steps stay in place so that the numbered chain runs the same
            // way on every database. Running this again finds nothing to delete.
            string sql = @"
 
                  
                            declare @fee int

                            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusOtherFee')

                            delete from actiondetail where feeid=@fee
                            delete from receipttypefee where feeid=@fee
                            delete from checkrequesttypefee where feeid=@fee 

                
                        ";

            // All three deletes share one @fee lookup. If SurplusOtherFee is absent, @fee is null,
            // and under SQL Server's default ANSI_NULLS setting feeid=null matches no row, so
            // nothing is deleted.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion251()
        {
            // First, every check request link is cleared for the five fees that this step links
            // again further down. The surplus clerk and mail fees therefore end up under their own
            // types and no longer under 'Clerk Fee' and 'Postage'. A rerun deletes and then
            // recreates the same rows.
            string sql = @"
 
                           
                          
                  delete from checkrequesttypefee where feeid=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
                  delete from checkrequesttypefee where feeid=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
                  delete from checkrequesttypefee where feeid=(select top 1  id FROM  [Fee] WHERE [programcontrol] = 'DOCSTAMPSDEED')
                  delete from checkrequesttypefee where feeid=(select id FROM  [Fee] WHERE [programcontrol] = 'INDEX')
                  delete from checkrequesttypefee where feeid=(select id FROM  [Fee] WHERE [programcontrol] = 'RECORDING')



             declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='clerk')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Surplus Clerk Fee')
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
                                    ('Surplus Clerk Fee'
                                    ,8
							,'surplusclerkfee'
							,1
							,0
							,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Clerk Fee')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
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



 IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Surplus Mail Fee')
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
                                    ('Surplus Mail Fee'
                                    ,9
							,'surplusmailfee'
							,1
							,0
							,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Mail Fee')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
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


IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Recording Fees')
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
                                    ('Recording Fees'
                                    ,6
							,'recordingfees'
							,1
							,1
							,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Recording Fees')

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
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'INDEX')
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

  set @fee=(select  top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'DOCSTAMPSDEED')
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


IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'RenreTia')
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
                                    ('RenreTia'
                                    ,5
							,'renretia'
							,1
							,1
							,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'RenreTia')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.1')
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
                

                update checkrequesttype set sequence=1 where description='Clerk Fee'
                update checkrequesttype set sequence=2 where description='Postage'
                update checkrequesttype set sequence=3 where description='Advertising'
                update checkrequesttype set sequence=4 where description='Sheriff'
                update checkrequesttype set sequence=5 where description='RenreTia'
                update checkrequesttype set sequence=6 where description='Recording Fees'
                update checkrequesttype set sequence=7 where description='Applicant Disbursement'
                update checkrequesttype set sequence=8 where description='Surplus Clerk Fee'
                update checkrequesttype set sequence=9 where description='Surplus Mail Fee'
                update checkrequesttype set sequence=10 where description='Surplus Funds'
                update checkrequesttype set sequence=11 where description='Applicant Bill Refund'
                update checkrequesttype set sequence=12, description='Redemption' where description='Redemption Proceeds'
                update checkrequesttype set sequence=13 where description='Miscellaneous'
                

                        ";

            // The closing updates set each listed type's sequence by Description, from 'Clerk Fee'
            // at 1 to 'Miscellaneous' at 13, and rename 'Redemption Proceeds' to 'Redemption' at
            // 12. The four types created above were inserted with the same numbers this list gives
            // them (RenreTia 5, Recording Fees 6, Surplus Clerk Fee 8, Surplus Mail Fee 9), so a
            // first run and a rerun produce the same order. Types not named here keep their
            // sequence. On a rerun the rename finds no 'Redemption Proceeds' row, and 'Redemption'
            // keeps 12.
            this.ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion252()
        {
            // The report definitions come from the packaged file for this version, through the
            // report importer and not the fee importer.
            ImportReportXMLFile("Update252.xml");

            return true;
        }

        /// <summary>
        /// This step also loads report definitions, this time from Update253.xml.
        /// ImportReportXMLFile takes only a file name and no flag like the fee importer's.
        /// </summary>
        public bool UpdateToVersion253()
        {
            ImportReportXMLFile("Update253.xml");

            return true;
        }

        /// <summary>
        /// Versions 254 to 256 each import one packaged fee file and run no SQL of their own.
        /// </summary>
        public bool UpdateToVersion254()
        {
            ImportFeeXMLFile("Update254.xml", true);
            return true;
        }

        /// <summary>
        /// Same shape as version 254: a single fee import, here from Update255.xml.
        /// </summary>
        public bool UpdateToVersion255()
        {
            ImportFeeXMLFile("Update255.xml", true);
            return true;
        }

        /// <summary>
        /// The last step shown imports Update256.xml, again with the flag set to true.
        /// </summary>
        public bool UpdateToVersion256()
        {
            ImportFeeXMLFile("Update256.xml", true);
            return true;
        }
    }
}

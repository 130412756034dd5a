/*
 * Brings a fee-schedule database from version 169 up to 178 by running fixed T-SQL batches or, for
 * version 173, importing a fee XML file. Each UpdateToVersionN method stands alone and returns
 * true once its call to ExecuteSQL or ImportFeeXMLFile comes back. The batches add receipt types,
 * check request types and action rows and link them to Fee rows found by program control. Later
 * versions rely on rows written by earlier ones and re-sequence them, so the methods are meant to
 * run in ascending order. Most inserts sit behind IF NOT EXISTS guards, so a rerun does not
 * duplicate those rows.
 */
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Adds the 'Lands Available Proceeds' check request type for the tax collector party type
        /// and links two fees to it, then moves 'Miscellaneous' down one place in the check request
        /// ordering.
        /// </summary>
        public bool UpdateToVersion170()
        {
            // The new type's id is read again by Description after the guarded insert. This finds
            // it whether the row was inserted just now or on an earlier run. The two fee links get
            // Sequence 1 and 2, in the order the fees are looked up. New rows get sequence 9 and
            // 'Miscellaneous' moves to 10, so 'Miscellaneous' stays after the new type. Each SET
            // from a subquery leaves the variable NULL when no row matches, and SQL Server raises
            // an error if more than one row matches.
            var sql = @"
 
                  declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='taxcollector')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Lands Available Proceeds')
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
                                    ('Lands Available Proceeds'
                                    ,9
						            ,'landsavailableproceeds'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Lands Available Proceeds')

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
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

				 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'landsavailabletotal')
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

				 
   update checkrequesttype set sequence=10 WHERE [Description] = 'Miscellaneous' 
                
                        ";
            // The whole batch goes out as one string, so its variables exist only for this call.
            ExecuteSQL(sql);
            // True is returned whatever the batch changed. This method reads no row count or
            // result.
            return true;
        }

        /// <summary>
        /// Adds the 'Lands Available' receipt type for the buyer party type and links five fees to
        /// it, then moves 'Miscellaneous' receipt types to sequence 7.
        /// </summary>
        public bool UpdateToVersion171()
        {
            // Each receipt-type fee link is guarded by its own IF NOT EXISTS on the
            // (ReceiptTypeId, FeeId) pair. A rerun inserts only the pairs that are missing.
            // Sequence runs 1 to 5 in the order the fees appear, and every link has StopWhenFound
            // 0. The 'docstampsdeed' lookup alone also filters on active=1. Without TOP, that
            // lookup still fails if more than one active Fee row has that program control. The new
            // type takes sequence 6, and 'Miscellaneous' goes to 7 to stay after it.
            var sql = @"
 
                   declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='buyer')
 
 IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Lands Available')
                    BEGIN
                            INSERT INTO [ReceiptType]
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
                                        ('Lands Available'
                                        ,6
						                ,'landsavailable'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Lands Available')

                

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.18')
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
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'landsavailabletotal')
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
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		          

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'recording')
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

		                set @fee=(select id FROM  [Fee] WHERE active=1 and [programcontrol] = 'docstampsdeed')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE  [ReceiptTypeId] = @parent and [FeeId]=@fee)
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

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'misc')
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
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end


					update ReceiptType set sequence=7 WHERE [Description] = 'Miscellaneous' 
                
                        ";
            // Runs the batch through the shared ExecuteSQL helper; any error it raises is not
            // caught here.
            ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Adds the recording and 'docstampsdeed' fees to the existing action named 'Lands
        /// Available', at detail sequences 3 and 4.
        /// </summary>
        public bool UpdateToVersion172()
        {
            // This batch does not create the ActionHeader row; it only looks it up by ActionName.
            // If no row matches, @parent is NULL. The equality in the guard then matches nothing,
            // so the insert still runs with a NULL ActionId. Sequences 3 and 4 leave 1 and 2 free,
            // and nothing here writes them. Using TOP 1 on the active 'docstampsdeed' lookup means
            // several active rows with that program control cannot make the assignment fail.
            var sql = @"
 
                
            declare @parent int
            declare @fee int

        
		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Lands Available')

                

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'recording')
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

					   set @fee=(select top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'docstampsdeed')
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
				                   ,4
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
					 
                
                        ";
            // Executes the two guarded ActionDetail inserts as one batch.
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Applies version 173 through a fee XML import instead of inline SQL.
        /// </summary>
        public bool UpdateToVersion173()
        {

            // Passes the file name and a boolean flag to ImportFeeXMLFile. Both their meaning and
            // how the file is located are defined by that helper.
            ImportFeeXMLFile("Update173.xml", true);

            // Returns true once the import call returns. No result from the import is checked
            // here.
            return true;
        }

        /// <summary>
        /// Links the 'strucktotal' fee to the existing 'Auction Payment' receipt type as its sixth
        /// fee.
        /// </summary>
        public bool UpdateToVersion174()
        {
            // Both ids come from lookups: the receipt type by Description and the fee by program
            // control. If either is missing, the variable is NULL and the guarded insert still
            // runs with that NULL. Sequence 6 places the fee after any links already at 1 to 5.
            // StopWhenFound is 0, as in the other receipt-type fee links in this class.
            var sql = @"
 
                
            declare @parent int
            declare @fee int

        


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')

                

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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
				                   ,6
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
                
                        ";
            // Sends the single guarded insert to the database.
            ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Links the 'strucktotal' fee to the existing 'Auction Proceeds' check request type at
        /// sequence 5.
        /// </summary>
        public bool UpdateToVersion175()
        {
            // Only @parent and @fee are assigned here. The check request type is found by
            // Description and is not created if absent. PaymentAmountType is written as an empty
            // string, as in the other check request fee links in this class. The NOT EXISTS guard
            // on the type-and-fee pair keeps a rerun from adding a second link.
            var sql = @"
 
                    declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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
                
                        ";
            // Executes the batch; the method returns true regardless of whether the insert ran.
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds the 'Struck to Applicant' receipt type for the applicant party type with five fee
        /// links. It then re-sequences three other receipt types so the new one sorts before them.
        /// </summary>
        public bool UpdateToVersion176()
        {
            // The five fee links follow the same order as version 171, except 'strucktotal'
            // replaces 'landsavailabletotal' at sequence 2. Each insert is guarded per
            // (ReceiptTypeId, FeeId) pair. The new type takes sequence 5, and the updates at the
            // end shift the rest. After this batch the order is Struck to Applicant 5, Lands
            // Available 6, Redeemed 7 and Miscellaneous 8. The updates match by Description and
            // run on every execution, so repeating them leaves the same numbers.
            var sql = @"
 
                      declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='applicant')
 
 IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Struck to Applicant')
                    BEGIN
                            INSERT INTO [ReceiptType]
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
                                        ('Struck to Applicant'
                                        ,5
						                ,'strucktoapplicant'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Struck to Applicant')

                

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.18')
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
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		          

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'recording')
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

		                set @fee=(select id FROM  [Fee] WHERE active=1 and [programcontrol] = 'docstampsdeed')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE  [ReceiptTypeId] = @parent and [FeeId]=@fee)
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

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'misc')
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
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end


					update ReceiptType set sequence=6 WHERE [Description] = 'Lands Available' 
					update ReceiptType set sequence=7 WHERE [Description] = 'Redeemed' 					
					update ReceiptType set sequence=8 WHERE [Description] = 'Miscellaneous' 
                
                        ";
            // Runs the creation, fee links and re-sequencing together in one batch.
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds the 'Struck to Applicant Proceeds' check request type for the tax collector party
        /// type and links the 'dr513.18' and 'strucktotal' fees to it at sequences 1 and 2.
        /// </summary>
        public bool UpdateToVersion177()
        {
            // The new type is inserted with sequence 9, the same value version 170 gave 'Lands
            // Available Proceeds' before moving it. Version 178 separates the two. The type's id
            // is read back by Description after the guarded insert, so the fee links attach to the
            // existing row on a rerun. AutoDisburse is 0 and Active is 1, as in version 170.
            var sql = @"
 
                      declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='taxcollector')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Struck to Applicant Proceeds')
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
                                    ('Struck to Applicant Proceeds'
                                    ,9
						            ,'landsavailableproceeds'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Struck to Applicant Proceeds')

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
				               ,1
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

				 set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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
            // Executes the batch; no sequence updates happen here.
            ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Re-sequences check request types after version 177 added a second type at sequence 9.
        /// </summary>
        public bool UpdateToVersion178()
        {
            // After version 177, 'Struck to Applicant Proceeds' and 'Lands Available Proceeds'
            // both hold 9, and 'Miscellaneous' holds 10. These two updates give the final order:
            // Struck to Applicant Proceeds 9, Lands Available Proceeds 10 and Miscellaneous 11.
            // Both match by Description, so every row with that Description is updated. Running
            // them again changes nothing.
            var sql = @"
 
               	update checkrequestType set sequence=10 WHERE [Description] = 'Lands Available Proceeds' 
                update checkrequestType set sequence=11 WHERE [Description] = 'Miscellaneous' 
                
                        ";
            // Sends both updates as one batch before returning true.
            ExecuteSQL(sql);
            return true;
        }
    }
}

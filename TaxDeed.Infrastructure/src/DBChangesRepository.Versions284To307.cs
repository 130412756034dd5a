/*
 * Moves the database forward through numbered steps 284 to 307, as part of a repository class
 * split over several files. Each UpdateToVersionN method does one of three things: adds columns
 * behind a DoesFieldExist guard, sends a fixed T-SQL batch to ExecuteSQL, or passes a named XML
 * file to ImportFeeXMLFile with the flag true. The methods share no C# state; they are linked only
 * through the database. For example, step 287 fills a column that step 286 adds, and steps 292,
 * 303 and 306 look up rows by description or programcontrol text that must already be there. Every
 * method returns true on every path, whatever its SQL did.
 */
namespace TaxDeed.Infrastructure.Repositories
{
    using Domain.Repositories;

    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Adds a nullable datetime column DateLettersMailed to CaseAuctionDate and gives it an
        /// MS_Description extended property. Rows that already exist hold NULL in the new column.
        /// </summary>
        public bool UpdateToVersion284()
        {

            // The guard lets the step run more than once. When the column is already present, both
            // the ALTER and the sp_addextendedproperty call are skipped. This matters because
            // adding the same column or the same extended property a second time raises a SQL
            // Server error.
            if (!DoesFieldExist("[CaseAuctionDate]", "DateLettersMailed"))
            {
                string sql1 = @"
 
                ALTER TABLE dbo.CaseAuctionDate ADD
	                DateLettersMailed datetime NULL
            
                EXECUTE sp_addextendedproperty N'MS_Description', N'DateLettersMailed', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'DateLettersMailed'
                
                                        ";

                // The ALTER and the property call travel together in one batch, so the description
                // is attached right after the column exists.
                ExecuteSQL(sql1);


            }


            // True comes back whether or not the column was added; the method does not look at
            // what ExecuteSQL did.
            return true;


        }

        public bool UpdateToVersion285()
        {
            // Sets autodisburse to 1 on every CheckRequestType row whose description is exactly
            // 'Overpayment Refund'. If no row matches, nothing changes. Running it again just
            // writes the same value.
            string sql = @"
 
                 update checkrequesttype set autodisburse=1 where description='Overpayment Refund'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion286()
        {

            // Signature uses the SQL Server image type, which its description calls a byte array.
            // It is nullable, so existing users need no value.
            if (!DoesFieldExist("[User]", "Signature"))
            {
                string sql1 = @"
 
                ALTER TABLE dbo.[User] ADD
	                Signature image NULL
                              
                EXECUTE sp_addextendedproperty N'MS_Description',N'Image byte array', N'SCHEMA', N'dbo', N'TABLE', N'User', N'COLUMN', N'Signature'
                         
                                        ";

                ExecuteSQL(sql1);


            }



            // Only CanEscrowPayment is tested. If it exists, the whole batch is skipped, including
            // the other two escrow columns and all three default constraints, so finding this
            // column stands for the full set being in place.
            if (!DoesFieldExist("[PartyLookup]", "CanEscrowPayment"))
            {
                // The columns are added as nullable first and the DEFAULT (0) constraints are
                // attached afterwards. The defaults therefore apply only to rows inserted later
                // without a value; rows already in PartyLookup keep NULL, which is why step 287
                // sets CanEscrowPayment directly. The doubled quote in agent''s is how T-SQL
                // writes one apostrophe inside an N'...' literal.
                string sql2 = @"
 
                ALTER TABLE dbo.PartyLookup ADD
	                CanEscrowPayment bit NULL,
	                EscrowBalance money NULL,
	                MinAllowedEscrowBalance money NULL
                
               
                EXECUTE sp_addextendedproperty N'MS_Description',N'Indicates whether this Agent is allowed to make Escrow payments.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'CanEscrowPayment'
               
                
                EXECUTE sp_addextendedproperty N'MS_Description',N'Balance of agent''s escrow account.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'EscrowBalance'
                
             
                EXECUTE sp_addextendedproperty N'MS_Description', N'Minimum Escrow Balance Amount.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'MinAllowedEscrowBalance'
               
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_CanEscrowPayment DEFAULT ((0)) FOR CanEscrowPayment
                
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_EscrowBalance DEFAULT ((0)) FOR EscrowBalance
                
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_MinAllowedEscrowBalance DEFAULT ((0)) FOR MinAllowedEscrowBalance
                                     
                                        ";

                // The three column additions, three descriptions and three constraints run as one
                // batch, so a failure part way through can leave some of them applied.
                ExecuteSQL(sql2);


            }




            // True is returned whether the escrow block ran or was skipped.
            return true;


        }

        public bool UpdateToVersion287()
        {
            // There is no WHERE clause, so CanEscrowPayment ends at 0 on every PartyLookup row.
            // That covers rows left NULL by step 286 and any row set to 1 before this step runs.
            string sql = @"
 
                 update partylookup set CanEscrowPayment=0
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Adds a link to PartyLookup on Receipt and escrow tracking on ReceiptGL. The two tables
        /// are checked separately, so one can be altered while the other is skipped.
        /// </summary>
        public bool UpdateToVersion288()
        {

            // Receipt.PartyLookupId is added without a default, so both existing rows and new rows
            // without a value hold NULL.
            if (!DoesFieldExist("[Receipt]", "PartyLookupId"))
            {
                string sql1 = @"
 
                 ALTER TABLE dbo.Receipt ADD
	                PartyLookupId bigint NULL
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'PartyLookupId', N'SCHEMA', N'dbo', N'TABLE', N'Receipt', N'COLUMN', N'PartyLookupId'

                
                        ";

                ExecuteSQL(sql1);


            }


            if (!DoesFieldExist("[ReceiptGL]", "PartyLookupId"))
            {
                // The constraint named DF_ReceiptGL_AgentId_1 is the default on PartyLookupId.
                // Example: a ReceiptGL row inserted later without any of the four new columns gets
                // PartyLookupId 0, EscrowBalanceBefore 0, EscrowAmountApplied 0 and
                // EscrowBalanceAfter 0. Rows that already existed keep NULL in all four, because
                // the constraints come after the columns.
                string sql2 = @"
 
                ALTER TABLE dbo.ReceiptGL ADD
	                PartyLookupId bigint NULL,
	                EscrowBalanceBefore money NULL,
	                EscrowAmountApplied money NULL,
	                EscrowBalanceAfter money NULL
                
               
                EXECUTE sp_addextendedproperty N'MS_Description', N'PartyLookupId', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'PartyLookupId'
                 
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'Amount of Escrow in Account Before Receipt', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'EscrowBalanceBefore'
               
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'Amount of Escrow Applied to this Receipt', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'EscrowAmountApplied'
               
              
                EXECUTE sp_addextendedproperty N'MS_Description',  N'Amount of Escrow in Account After Receipt', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'EscrowBalanceAfter'
               
                ALTER TABLE dbo.ReceiptGL ADD CONSTRAINT
	                DF_ReceiptGL_AgentId_1 DEFAULT ((0)) FOR PartyLookupId
              
                ALTER TABLE dbo.ReceiptGL ADD CONSTRAINT
	                DF_ReceiptGL_EscrowBalanceBefore_1 DEFAULT ((0)) FOR EscrowBalanceBefore
               
                ALTER TABLE dbo.ReceiptGL ADD CONSTRAINT
	                DF_ReceiptGL_EscrowAmountApplied_1 DEFAULT ((0)) FOR EscrowAmountApplied
                 
                ALTER TABLE dbo.ReceiptGL ADD CONSTRAINT
	                DF_ReceiptGL_EscrowBalanceAfter_1 DEFAULT ((0)) FOR EscrowBalanceAfter
                         
                        ";

                // Only PartyLookupId is checked. If it is present, the three escrow money columns
                // and their defaults are taken to be present as well.
                ExecuteSQL(sql2);


            }




            return true;


        }

        /// <summary>
        /// Adds the same nullable PartyLookupId column to CheckRequest that step 288 added to
        /// Receipt, again with no default constraint.
        /// </summary>
        public bool UpdateToVersion289()
        {

            if (!DoesFieldExist("[CheckRequest]", "PartyLookupId"))
            {
                string sql1 = @"
 
                 ALTER TABLE dbo.CheckRequest ADD
	                PartyLookupId bigint NULL
               
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'PartyLookupId', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'PartyLookupId'

                 
                                        ";

                ExecuteSQL(sql1);


            }


            return true;


        }

        public bool UpdateToVersion290()
        {

            // The whole step is handed to ImportFeeXMLFile with the file name Update290.xml and
            // the flag true. What the file holds and what the flag does are decided inside that
            // method.
            ImportFeeXMLFile("Update290.xml", true);



            return true;


        }

        public bool UpdateToVersion291()
        {

            // Same pattern as step 290, using Update291.xml.
            ImportFeeXMLFile("Update291.xml", true);



            return true;


        }


        /// <summary>
        /// Links the fee whose programcontrol is 'auctionregistryfee' to the 'Clerk Fee'
        /// check-request type, with Sequence 4 and an empty PaymentAmountType. The audit columns
        /// use user id 1 and the server's current time.
        /// </summary>
        public bool UpdateToVersion292()
        {
            // The IF NOT EXISTS on the pair of type and fee keeps a rerun from adding a second
            // link. A SET from a subquery raises an error if more than one row matches. If no row
            // matches, the variable becomes NULL, the equality test in the guard finds nothing,
            // and the insert is attempted with NULL.
            string sql = @"
 
                 
             
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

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
                
                        ";


            ExecuteSQL(sql);

            return true;


        }


        public bool UpdateToVersion293()
        {

            // Same pattern as step 290, using Update293.xml.
            ImportFeeXMLFile("Update293.xml", true);



            return true;


        }

        public bool UpdateToVersion294()
        {

            // Same pattern as step 290, using Update294.xml.
            ImportFeeXMLFile("Update294.xml", true);



            return true;


        }

        /// <summary>
        /// Makes sure a right named ChangeCaseNumber exists, with the same text as its description,
        /// and grants it to the role named Admin.
        /// </summary>
        public bool UpdateToVersion295()
        {
            // @id is read only after the guarded insert. It then holds the right's id both when
            // the row was just created and when it already existed. @role comes from the role
            // whose rolename is 'Admin'; a missing role leaves it NULL in the RoleRight insert.
            string sql = @"
 
                 	     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'ChangeCaseNumber')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('ChangeCaseNumber'
                                       ,'ChangeCaseNumber'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
                

     declare @role int
        declare @id int

set @role = (select id from [role] where rolename='Admin')


                set @id = (select id from [right] where rightname='ChangeCaseNumber')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


                        ";


            // The right creation and the role grant run as one batch, so the grant always sees the
            // right the batch has just ensured.
            ExecuteSQL(sql);

            return true;


        }


        /// <summary>
        /// Same two-part pattern as step 295, this time for the PickAccountingDate right, which is
        /// then granted to Admin.
        /// </summary>
        public bool UpdateToVersion296()
        {
            // As in step 295, the right's id is read after the guarded insert, so it is found
            // whether or not this run created the row.
            string sql = @"
 
                 	     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'PickAccountingDate')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('PickAccountingDate'
                                       ,'PickAccountingDate'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
                

     declare @role int
        declare @id int

set @role = (select id from [role] where rolename='Admin')


                set @id = (select id from [right] where rightname='PickAccountingDate')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Seeds the PickAccountingDate setting in the Finance category with the text '0'. It is
        /// inserted only when no Setting row has that key, so a value changed since then is left as
        /// it is.
        /// </summary>
        public bool UpdateToVersion297()
        {

            // Setting values are stored as text. The flag here starts as '0', while steps 298 and
            // 299 use the words 'false' and 'true'.
            string sql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'PickAccountingDate')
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
                                       ('PickAccountingDate'
                                       ,'0'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')                                    
                    END 
                 
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion298()
        {

            // Seeds AllowERecord under the ERecord category with the text 'false'. The key guard
            // means a rerun never overwrites a value changed later.
            string sql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AllowERecord')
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
                                       ('AllowERecord'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')                                    
                    END 
                 
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion299()
        {

            // Seeds a document-pull switch under the Imaging category with the text 'true'. It
            // uses the same key guard as the other setting steps.
            string sql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AllowDalvazaDocumentPull')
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
                                       ('AllowDalvazaDocumentPull'
                                       ,'true'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Imaging')                                    
                    END 
                 
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion300()
        {

            // Seeds PostingRule under Finance with the text '0', inserted only when the key is
            // missing.
            string sql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'PostingRule')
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
                                       ('PostingRule'
                                       ,'0'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')                                    
                    END 
                 
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion301()
        {
            // Deletes the two ReAdvertiseFromDeposit settings by key. Missing keys are not an
            // error, and a rerun deletes nothing more.
            string sql = @"
 
                 delete from setting where settingkey in ('ReAdvertiseFromDepositVoidReceipt','ReAdvertiseFromDepositUseBidCreditFee')
                
                        ";


            ExecuteSQL(sql);

            return true;
        }


        public bool UpdateToVersion302()
        {

            // Same pattern as step 290, using Update302.xml.
            ImportFeeXMLFile("Update302.xml", true);



            return true;
        }


        /// <summary>
        /// Creates an ActionHeader with ProgramControl 'readdallcasefees' when no header has the
        /// ActionName 'Re-Add All Case Fees'. It then attaches four fees to that header in a fixed
        /// order.
        /// </summary>
        public bool UpdateToVersion303()
        {
            // @parent is read by ActionName after the guarded insert, so it holds the header id on
            // the first run and on later runs alike. Each fee is looked up by programcontrol and
            // linked with its own Sequence: dr513.8 gets 1, dr513.9 gets 2, dr513.10 gets 3 and
            // dr513.12 gets 4. @fee is reset before each guard, so every IF NOT EXISTS checks
            // exactly the ActionId and FeeId pair it is about to insert.
            string sql = @"
 
                         declare @parent int
            declare @fee int

        
		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Re-Add All Case Fees')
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
					   ('Re-Add All Case Fees'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,1
					   ,'readdallcasefees')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Re-Add All Case Fees')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8')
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

    set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.9')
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

set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10')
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


set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12')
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


            // The header, its lookup and all four links run in one batch, because the links need
            // the header id that the batch has just ensured.
            ExecuteSQL(sql);

            return true;
        }


        public bool UpdateToVersion304()
        {

            // Adds a Status row that is active, with code Bankruptcy, description BANKRUPTCY and
            // program control bankruptcy. The audit columns use user id 1 and the server's current
            // time.
            string sql = @"
 
                 INSERT INTO  [Status]
           ([Code]
           ,[Description]
           ,[ProgramControl]
           ,[Active]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate])
     VALUES
           ('Bankruptcy'
           ,'BANKRUPTCY'
           ,'bankruptcy'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE())
                
                        ";


            ExecuteSQL(sql);

            return true;

        }

        public bool UpdateToVersion305()
        {
            // Same pattern as step 290, using Update305.xml.
            ImportFeeXMLFile("Update305.xml", true);

            return true;
        }

        /// <summary>
        /// Links fees to two check-request types, then turns off autodisburse for the overpayment
        /// refund type, matched by program control.
        /// </summary>
        public bool UpdateToVersion306()
        {

            // @parent is reassigned partway through. The first three links go to 'Applicant Bill
            // Refund': dr513.11 with Sequence 8, dr513.12.1 with 8, and dr513.12.2 with 9. The
            // next two go to 'Applicant Disbursement': dr513.12.2 with 6 and OVERPAYMENTFEE with
            // 7. Each link is checked on its own pair, so dr513.12.2 can belong to both types.
            string sql = @"
 
                  declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Applicant Bill Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.11')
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
				               ,8
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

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
				               ,8
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.2')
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
                

        set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Applicant Disbursement')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.2')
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
				               ,7
				               ,''
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end


          update checkrequesttype set autodisburse=0 where programcontrol='OverpaymentRefund'
                        ";


            // The closing UPDATE matches programcontrol 'OverpaymentRefund', whereas step 285
            // matched the description 'Overpayment Refund'. It sets autodisburse to 0 on whichever
            // rows match here, and it runs every time the batch runs.
            ExecuteSQL(sql);

            return true;

        }

        /// <summary>
        /// Seeds two ERecord settings: ERecordDocType with the text 'D' and ERecordAgent with the
        /// text 'TAX'.
        /// </summary>
        public bool UpdateToVersion307()
        {

            // Each key has its own guard, so one setting can still be added when the other already
            // exists. Neither one overwrites a value that is already stored.
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordDocType')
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
                                       ('ERecordDocType'
                                       ,'D'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')      

                  end

                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordAgent')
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
                                       ('ERecordAgent'
                                       ,'TAX'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')          
                end
                        ";


            // Both settings go in one batch; a rerun does nothing once both keys exist.
            ExecuteSQL(sql);

            // Like every step in this file, this one returns true and reports nothing about which
            // inserts took place.
            return true;

        }


    }
}

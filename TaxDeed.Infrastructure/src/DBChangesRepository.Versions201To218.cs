/*
 * Upgrades the database from version 201 to 218 by adding settings, columns, rights and fee links,
 * and by removing some fee links. Each step is a public method that returns true once its work
 * returns without throwing. Some steps run a T-SQL batch through ExecuteSQL; others pass a
 * versioned XML file name to ImportFeeXMLFile. The SQL batches find rows by description, name or
 * program-control text and hold their ids in local variables, and they wrap most inserts in IF NOT
 * EXISTS checks. Step 205 fills the Case columns that step 204 adds, so 204 must run first.
 */
namespace TaxDeed.Infrastructure.Repositories
{
    #region namespace

    using System.Configuration;
    using System.Data.SqlClient;
    using System.Linq;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Infrastructure.CrossCutting.Utilities;

    #endregion namespace

    public partial class DBChangesRepository : IDBChangesRepository
    {
        #region Public Methods

   

        /// <summary>
        /// Attaches two fees to two check request types, each placed at Sequence 3, and returns
        /// true after ExecuteSQL returns; an exception from ExecuteSQL propagates instead.
        /// </summary>
        public bool UpdateToVersion201()
        {
            // Each scalar lookup such as (select id ... where Description = ...) yields NULL when
            // no row matches and raises a SQL error when more than one row matches. The
            // Advertising link is inserted at Sequence 3 without moving existing rows. For Clerk
            // Fee, rows above Sequence 2 are first moved up by one to free slot 3: sequences
            // 1,2,3,4 become 1,2,4,5, and the new fee takes 3. PaymentAmountType is stored as an
            // empty string and the audit user id is 1.
            string sql = @"
 
                   declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Advertising')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.2')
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


         set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

        update CheckRequestTypeFee set sequence=sequence+1 where sequence>2 and [CheckRequestTypeId] = @parent 

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.2')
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

            ExecuteSQL(sql);
            
            
            return true;

        }

        /// <summary>
        /// Applies this version's fee data by passing the file name to ImportFeeXMLFile, then
        /// returns true.
        /// </summary>
        public bool UpdateToVersion202()
        {
           

            ImportFeeXMLFile("Update202.xml", true);

           

            return true;


        }

        /// <summary>
        /// Adds the ReAdvertiseFromDepositVoidReceipt setting in the Finance category with value
        /// 'true'. The IF NOT EXISTS guard means a rerun leaves an existing row and its current
        /// value unchanged.
        /// </summary>
        public bool UpdateToVersion203()
        {
            string sql = @"
 
                 IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ReAdvertiseFromDepositVoidReceipt')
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
                                           ('ReAdvertiseFromDepositVoidReceipt'
                                           ,'true'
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


        /// <summary>
        /// Adds the nullable money columns BidCredit and OpeningBid to Case. Because they are
        /// nullable, existing rows receive NULL and need no default. Step 205 then fills them.
        /// </summary>
        public bool UpdateToVersion204()
        {
            // The ALTER TABLE has no existence check, so running this batch a second time fails
            // because the columns are already present. The two sp_addextendedproperty calls store
            // MS_Description text on the new columns.
            string sql = @"
 
                ALTER TABLE dbo.[Case] ADD
	                BidCredit money NULL,
	                OpeningBid money NULL
     
                EXECUTE sp_addextendedproperty N'MS_Description', N'Bid Credit', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'BidCredit'
        
                EXECUTE sp_addextendedproperty N'MS_Description',N'Opening Bid', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'OpeningBid'
                
                
                        ";

            ExecuteSQL(sql);


            return true;
        }

        /// <summary>
        /// Seeds the columns from step 204 on every Case row: OpeningBid is copied from BaseBid and
        /// BidCredit is set to zero. For example, a case with BaseBid 1500 ends with OpeningBid
        /// 1500 and BidCredit 0.
        /// </summary>
        public bool UpdateToVersion205()
        {
            // There is no WHERE clause, so a rerun overwrites any OpeningBid or BidCredit values
            // entered since the last run.
            string sql = @"
 
               update [case] set openingbid=basebid,bidcredit=0
                
                        ";

            ExecuteSQL(sql);


            return true;
        }

        /// <summary>
        /// Adds the ReAdvertiseFromDepositUseBidCreditFee Finance setting with value 'true', only
        /// when that key is absent.
        /// </summary>
        public bool UpdateToVersion206()
        {
            string sql = @"
 
                 IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ReAdvertiseFromDepositUseBidCreditFee')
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
                                           ('ReAdvertiseFromDepositUseBidCreditFee'
                                           ,'true'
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

        /// <summary>
        /// Passes Update207.xml to ImportFeeXMLFile and returns true once the call completes.
        /// </summary>
        public bool UpdateToVersion207()
        {


            ImportFeeXMLFile("Update207.xml", true);



            return true;


        }

        /// <summary>
        /// Links the fee whose program control is 'bidcredit' to the Auction Deposit receipt type
        /// at Sequence 1 with StopWhenFound 0. Existing rows for that receipt type are not
        /// renumbered.
        /// </summary>
        public bool UpdateToVersion208()
        {
            string sql = @"
 
                    declare @pt int
            declare @parent int
            declare @fee int

    set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Deposit')


			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'bidcredit')
						 		             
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
                
                        ";

            ExecuteSQL(sql);


            return true;
        }


        /// <summary>
        /// Adds the 'bidcredit' fee to three check request types. Each one first shifts its
        /// existing sequence numbers to open the slot the new link takes.
        /// </summary>
        public bool UpdateToVersion209()
        {
            // Each block shifts the rows of its parent above a threshold and then inserts at the
            // freed slot. Auction Proceeds and Lands Available Proceeds shift rows above 1 and
            // insert at 2: sequences 1,2,3 become 1,3,4, and the fee goes in at 2. Surplus Funds
            // shifts every row above 0 and inserts at 1, so the fee comes first. The shift runs
            // before the existence check, so repeating the batch renumbers again even when the
            // link already exists. PaymentAmountType here is '0'.
            string sql = @"
 
                     declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Auction Proceeds')

            update CheckRequestTypeFee set sequence=sequence+1 where sequence>1 and [CheckRequestTypeId] = @parent 

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'bidcredit')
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
				               ,'0'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end


            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

            update CheckRequestTypeFee set sequence=sequence+1 where sequence>0 and [CheckRequestTypeId] = @parent 

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'bidcredit')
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
 
 set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Lands Available Proceeds')

            update CheckRequestTypeFee set sequence=sequence+1 where sequence>1 and [CheckRequestTypeId] = @parent 

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'bidcredit')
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
				               ,'0'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

       
                
                        ";

            ExecuteSQL(sql);


            return true;
        }

        /// <summary>
        /// Passes Update210.xml to ImportFeeXMLFile; steps 211, 212, 214, 215 and 218 work the same
        /// way, each with its own file.
        /// </summary>
        public bool UpdateToVersion210()
        {


            ImportFeeXMLFile("Update210.xml", true);



            return true;


        }

        public bool UpdateToVersion211()
        {


            ImportFeeXMLFile("Update211.xml", true);



            return true;


        }

        public bool UpdateToVersion212()
        {


            ImportFeeXMLFile("Update212.xml", true);



            return true;


        }

        /// <summary>
        /// Creates the ModifyFees right if it is missing and grants it to the Admin role.
        /// </summary>
        public bool UpdateToVersion213()
        {
            // @id is read after the guarded insert, so it resolves whether the right was just
            // created or already existed. If no role is named Admin, @role is NULL and the
            // RoleRight insert receives a NULL RoleId.
            string sql = @"
 
                 

               

                  IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'ModifyFees')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('ModifyFees'
                                       ,'Modify Fees'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    

                declare @id int       
                declare @role int

                set @role = (select id from [Role] where RoleName='Admin')

                set @id = (select id from [right] where rightname='ModifyFees')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                
 
                        ";

            ExecuteSQL(sql);


            return true;
        }

        public bool UpdateToVersion214()
        {


            ImportFeeXMLFile("Update214.xml", true);



            return true;


        }

        public bool UpdateToVersion215()
        {


            ImportFeeXMLFile("Update215.xml", true);



            return true;


        }

        public bool UpdateToVersion216()
        {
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


            return true;
        }

        /// <summary>
        /// Turns off the AlwaysIncludeRedeemFee setting and detaches three fees from every place
        /// they are linked. It also removes the Struck to Applicant Proceeds check request type and
        /// renumbers the types after it.
        /// </summary>
        public bool UpdateToVersion217()
        {
            // For each fee (program controls dr513.18, AuctionClerkFee and auctionregistryfee),
            // the batch deletes its rows from ActionDetail, ReceiptTypeFee and
            // CheckRequestTypeFee; the Fee rows themselves stay. The CheckRequestTypeFee rows of
            // Struck to Applicant Proceeds are deleted before the type, so no link is left
            // pointing at a removed type. The final update lowers every check request type
            // sequence above 9 by one: 9,11,12 become 9,10,11.
            string sql = @"
            
            update setting set settingvalue='false' where settingkey='AlwaysIncludeRedeemFee'

            declare @fee int
            
            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.18')                 
            delete from actiondetail where feeid=@fee
            delete from receipttypefee where feeid=@fee
            delete from checkrequesttypefee where feeid=@fee
            
            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'AuctionClerkFee')
            delete from actiondetail where feeid=@fee
            delete from receipttypefee where feeid=@fee
            delete from checkrequesttypefee where feeid=@fee

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
            delete from actiondetail where feeid=@fee
            delete from receipttypefee where feeid=@fee
            delete from checkrequesttypefee where feeid=@fee
                
            delete from checkrequesttypefee where checkrequesttypeid=(select id from checkrequesttype where description ='Struck to Applicant Proceeds')
            delete from checkrequesttype where description ='Struck to Applicant Proceeds'
            
            update checkrequesttype set sequence=sequence-1 where sequence > 9
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Passes Update218.xml to ImportFeeXMLFile and returns true.
        /// </summary>
        public bool UpdateToVersion218()
        {


            ImportFeeXMLFile("Update218.xml", true);



            return true;


        }


        #endregion Public Methods






    }
}

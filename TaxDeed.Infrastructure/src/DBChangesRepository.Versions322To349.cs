/*
 * Applies the database changes for versions 322 through 349, one public method per version. Each
 * method sends a T-SQL batch through ExecuteSQL, or loads an XML file through an import helper,
 * and then returns true. Every method that adds a column first asks DoesFieldExist, so a rerun
 * skips the ALTER. Most data batches carry no guard; 341 and 344 test with IF NOT EXISTS inside
 * the SQL instead. Later versions lean on earlier ones: a column is added in one version and
 * filled in a later one (323 then 324, 328 then 329, 333 then 334, 348 then 349). Versions 330 and
 * 332 write the BigSeq column from 328, and 331 and 335 extend the table from 322, so the methods
 * must run in ascending order.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates the MailNumber table with an identity key, nullable links to a party address and
        /// a case auction date, a SurplusMailing flag and two 50-character mail number columns. The
        /// audit columns get defaults of 0 for CreateByUserId and getdate() for CreateDate, so an
        /// insert that names neither still meets their NOT NULL rules.
        /// </summary>
        public bool UpdateToVersion322()
        {
            // The two nonclustered indexes cover PartyAddressId and CaseAuctionDateId, so queries
            // filtering on either column can seek rather than scan the table. The
            // sp_addextendedproperty calls only attach MS_Description text and change no
            // behaviour.
            string sql = @"
 
                       
                CREATE TABLE [dbo].[MailNumber](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [PartyAddressId] [bigint] NULL,
	                [CaseAuctionDateId] [bigint] NULL,
	                [SurplusMailing] [bit] NULL,
	                [CertifiedMailNumber] [varchar](50) NULL,
	                [RegisteredMailNumber] [varchar](50) NULL,
	                [CreateByUserId] [bigint] NOT NULL,
	                [CreateDate] [datetime] NOT NULL,
	                [ModifyByUserId] [bigint] NULL,
	                [ModifyDate] [datetime] NULL,
                 CONSTRAINT [PK_MailNumber] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                ) ON [PRIMARY]

 

                ALTER TABLE [dbo].[MailNumber] ADD  CONSTRAINT [DF_MailNumber_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

                ALTER TABLE [dbo].[MailNumber] ADD  CONSTRAINT [DF_MailNumber_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

                ALTER TABLE [dbo].[MailNumber] ADD  CONSTRAINT [DF_MailNumber_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

                ALTER TABLE [dbo].[MailNumber] ADD  CONSTRAINT [DF_MailNumber_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'MailNumber', @level2type=N'COLUMN',@level2name=N'Id'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to PartyAddress Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'MailNumber', @level2type=N'COLUMN',@level2name=N'PartyAddressId'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'MailNumber', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'MailNumber', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'MailNumber', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

                 CREATE NONCLUSTERED INDEX [IX_MailNumber_CaseAuctionDateId] ON [dbo].[MailNumber]
                (
	                [CaseAuctionDateId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 
                CREATE NONCLUSTERED INDEX [IX_MailNumber_PartyAddressId] ON [dbo].[MailNumber]
                (
	                [PartyAddressId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 



                
                        ";


            // The whole batch goes out in one ExecuteSQL call, and true is returned without
            // inspecting anything from it. Every method below ends the same way.
            ExecuteSQL(sql);
            return true;
        }


        public bool UpdateToVersion323()
        {
            // A rerun would fail on an ALTER that adds an existing column, so the check skips the
            // batch in that case; true is returned whether or not the column was added.
            if (!DoesFieldExist("Report", "RequireMailNumbers"))
            {
                // The default constraint is attached in a separate statement after the nullable
                // column exists, so it applies only to rows inserted later. Existing Report rows
                // keep NULL until 324 sets them to 0.
                string sql = @"
 
                ALTER TABLE dbo.Report ADD
	                RequireMailNumbers bit NULL
               
             
                EXECUTE sp_addextendedproperty N'MS_Description', N'Requires MailNumbers', N'SCHEMA', N'dbo', N'TABLE', N'Report', N'COLUMN', N'RequireMailNumbers'
               
                ALTER TABLE dbo.Report ADD CONSTRAINT
	                DF_Report_RequireMailNumbers DEFAULT 0 FOR RequireMailNumbers
                        
                       

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Backfills the column from 323, so it must run after 323. There is no WHERE clause, so
        /// every Report row becomes 0. For example, three rows holding NULL, NULL and 1 all end at
        /// 0.
        /// </summary>
        public bool UpdateToVersion324()
        {
            string sql = @"
 
                update Report set RequireMailNumbers=0
                
                        ";


            ExecuteSQL(sql);
            return true;
        }



        public bool UpdateToVersion325()
        {
            // Adds a nullable 50-character DocType column to ERecord. No default is set and
            // nothing in this range fills it, so existing rows stay NULL.
            if (!DoesFieldExist("ERecord", "DocType"))
            {
                string sql = @"
 
                ALTER TABLE dbo.ERecord ADD
	                DocType varchar(50) NULL
               
         
                EXECUTE sp_addextendedproperty N'MS_Description', N'DocType', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'DocType'
                      
                       

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }

        public bool UpdateToVersion326()
        {
            // Adds CanERecord to DocumentType without a default; 327 then gives every row a value.
            if (!DoesFieldExist("DocumentType", "CanERecord"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.DocumentType ADD
	                    CanERecord bit NULL
                    
                 
                    EXECUTE sp_addextendedproperty N'MS_Description', N'CanERecord', N'SCHEMA', N'dbo', N'TABLE', N'DocumentType', N'COLUMN', N'CanERecord'
                                     

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }
 
        

        /// <summary>
        /// Needs the CanERecord column from 326; without it, both the updates and the inserts
        /// naming that column fail.
        /// </summary>
        public bool UpdateToVersion327()
        {
            // All rows are reset to 0 first, and only then are rows whose programcontrol is
            // taxdeed set to 1 and given Code 'D'. This order means no row keeps an earlier 1. The
            // two inserts add Proof of Publication and Notice of Mailing types with Sequence 11
            // and 12 and CanERecord 0. Neither insert checks for an existing row, so a second call
            // adds a second copy of each. The ERecordDocType setting row is then deleted.
            string sql = @"
 
                update DocumentType set CanERecord=0
                
                update documenttype set canerecord=1,Code='D' where programcontrol='taxdeed'

 

INSERT INTO  [DocumentType]
           ([Code]
           ,[Description]
           ,[AddWithNewCase]
           ,[DefaultPageCount]
           ,[Sequence]
           ,[ProgramControl]
           ,[HideFromWeb]
           ,[Active]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],CanERecord)
     VALUES
           ('PR'
           ,'Proof of Publication'
           ,0
           ,1
           ,11
           ,'proofofpublication'
           ,0
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),0)

		   
INSERT INTO  [DocumentType]
           ([Code]
           ,[Description]
           ,[AddWithNewCase]
           ,[DefaultPageCount]
           ,[Sequence]
           ,[ProgramControl]
           ,[HideFromWeb]
           ,[Active]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],CanERecord)
     VALUES
           ('NOT'
           ,'Notice of Mailing'
           ,0
           ,1
           ,12
           ,'noticeofmailing'
           ,0
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),0)
 



                delete from setting where settingkey='ERecordDocType'

                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion328()
        {
            // Adds BigSeq as decimal(22,0), which holds up to 22 digits. A bigint tops out at
            // 9,223,372,036,854,775,807, which is 19 digits, so the 22-digit seeds inserted in 330
            // would not fit in one.
            if (!DoesFieldExist("SequenceNumber", "BigSeq"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.SequenceNumber ADD
	                    BigSeq decimal(22, 0) NULL
                                     
                    EXECUTE sp_addextendedproperty N'MS_Description', N'BigSeq', N'SCHEMA', N'dbo', N'TABLE', N'SequenceNumber', N'COLUMN', N'BigSeq'
                                

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Copies each row's SeqNumber into BigSeq, so the wider counter starts where the old one
        /// stood. For example, a row at 57 gets BigSeq 57. It must follow 328, which creates the
        /// column.
        /// </summary>
        public bool UpdateToVersion329()
        {
            string sql = @"
 
                update SequenceNumber set BigSeq=[SeqNumber]
                
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion330()
        {
            // Adds two counters, CertifiedMailNumber and RegisteredMailNumber. Each starts with
            // SeqNumber 1 and a BigSeq seed literal of exactly 22 digits, the full width of
            // decimal(22,0). There is no existence check, so a repeat call adds another row with
            // the same Code.
            string sql = @"
 
                INSERT INTO [dbo].[SequenceNumber]
           ([Code]
           ,[SeqNumber]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],BigSeq)
     VALUES
           ('CertifiedMailNumber'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),9407100000000000000001)

		   INSERT INTO [dbo].[SequenceNumber]
           ([Code]
           ,[SeqNumber]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],BigSeq)
     VALUES
           ('RegisteredMailNumber'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),9208800000000000000001)
                
                        ";


            ExecuteSQL(sql);
            return true;
        }


        public bool UpdateToVersion331()
        {
            // Adds both columns in one ALTER, using the same decimal(22,0) type as BigSeq. Only
            // CertifiedMailSeq is tested, so if it already exists this method does not add
            // RegisteredMailSeq, even when that column is missing.
            if (!DoesFieldExist("MailNumber", "CertifiedMailSeq"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.MailNumber ADD
	                    CertifiedMailSeq decimal(22, 0) NULL,
	                    RegisteredMailSeq decimal(22, 0) NULL
                   
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'CertifiedMailSeq', N'SCHEMA', N'dbo', N'TABLE', N'MailNumber', N'COLUMN', N'CertifiedMailSeq'
                    
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'RegisteredMailSeq', N'SCHEMA', N'dbo', N'TABLE', N'MailNumber', N'COLUMN', N'RegisteredMailSeq'
                  
                                

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Raises BigSeq by exactly 1, and only for the codes receipt and checkrequest; for
        /// example, 500 becomes 501. The batch is unguarded, so each call adds another 1. It must
        /// follow 329, because on a NULL BigSeq, NULL+1 stays NULL.
        /// </summary>
        public bool UpdateToVersion332()
        {
            string sql = @"
 
                update sequencenumber set bigseq=bigseq+1 where code in ('receipt','checkrequest')
                
                        ";


            ExecuteSQL(sql);
            return true;
        }


        public bool UpdateToVersion333()
        {
            // Follows the same pattern as 323 for SurplusMailing: the default covers only new
            // rows, and 334 sets the existing rows to 0.
            if (!DoesFieldExist("Report", "SurplusMailing"))
            {
                string sql = @"
 
                ALTER TABLE dbo.Report ADD
	                SurplusMailing bit NULL
               
             
                EXECUTE sp_addextendedproperty N'MS_Description', N'SurplusMailing', N'SCHEMA', N'dbo', N'TABLE', N'Report', N'COLUMN', N'SurplusMailing'
               
                ALTER TABLE dbo.Report ADD CONSTRAINT
	                DF_Report_SurplusMailing DEFAULT 0 FOR SurplusMailing
                        
                       

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Sets SurplusMailing to 0 on every Report row and requires the column from 333.
        /// </summary>
        public bool UpdateToVersion334()
        {
            string sql = @"
 
                update Report set SurplusMailing=0
                
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion335()
        {
            // Adds a nullable bigint to MailNumber. The DoesFieldExist check, the ALTER and the
            // extended property must all name the column AuctonDateId exactly. If they differ, a
            // rerun would try to add the column again.
            if (!DoesFieldExist("MailNumber", "AuctonDateId"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.MailNumber ADD
	                    AuctonDateId bigint NULL 
	                
                   
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'AuctonDateId', N'SCHEMA', N'dbo', N'TABLE', N'MailNumber', N'COLUMN', N'AuctonDateId'
                    
                                               

                        ";


                ExecuteSQL(sql);
            }
            return true;
        }



        /// <summary>
        /// Loads fee data from Update336.xml through ImportFeeXMLFile with a second argument of
        /// true; the result is not inspected. Versions 337 and 338 repeat this with their own
        /// files.
        /// </summary>
        public bool UpdateToVersion336()
        {
            ImportFeeXMLFile("Update336.xml",true);
            return true;
        }

        public bool UpdateToVersion337()
        {
            ImportFeeXMLFile("Update337.xml", true);
            return true;
        }

        
        public bool UpdateToVersion338()
        {
            ImportFeeXMLFile("Update338.xml",true);
            return true;
        }

        /// <summary>
        /// Loads report data from Update339.xml through ImportReportXMLFile, which takes no flag
        /// here.
        /// </summary>
        public bool UpdateToVersion339()
        {
            ImportReportXMLFile("Update339.xml");
            return true;
        }


        public bool UpdateToVersion340()
        {
            // The detail rows go first because their WHERE clause finds the header id through a
            // subquery on actionheader. If the header were deleted first, that subquery would
            // match nothing and the detail rows would remain. When no Redemption header exists,
            // both statements delete nothing.
            string sql = @"
 
                delete from actiondetail where actionid=(select id from actionheader where programcontrol='Redemption')

                delete from actionheader where    programcontrol='Redemption' 
                  
                        ";


            ExecuteSQL(sql);
            return true;
        }



        public bool UpdateToVersion341()
        {
            // The IF NOT EXISTS test on SettingKey means that once the setting exists, a rerun
            // inserts nothing and leaves any changed SettingValue alone. The value '0' is stored
            // as text, and the Description records what 0 and 1 mean.
            string sql = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'RedemptionAmountRule')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category]
                                       ,[Description])
                                 VALUES
                                       ('RedemptionAmountRule'
                                       ,'0'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance'
                                       ,'0=always include applicant bill fees, 1=only include applicant bill fees when sheriff or advertising check request issued')                                    
                    END 
          
                 
                
                        ";


            ExecuteSQL(sql);
            return true;
        }


        public bool UpdateToVersion342()
        {
            // Rewrites two compact paymentamounttype codes into their spaced forms. Rows already
            // holding the new text do not match, so a rerun changes nothing.
            string sql = @"
 
                update checkrequesttypefee set paymentamounttype='Base Bid' where paymentamounttype='basebid'
                update checkrequesttypefee set paymentamounttype='Lands Available Payout' where paymentamounttype='landavailablepayout'
                
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion343()
        {
            // Sets sequence 4 on the LandsAvailableTotal fee link and 5 on the AuctionPayment fee
            // link, but only for links under the AuctionProceeds check request type. Each row is
            // located by two programcontrol subqueries.
            string sql = @"
 
                 update checkrequesttypefee set sequence=4 where feeid=(select id from fee where programcontrol='LandsAvailableTotal') and checkrequesttypeid=(select id from checkrequesttype where programcontrol='AuctionProceeds')
                 update checkrequesttypefee set sequence=5 where feeid=(select id from fee where programcontrol='AuctionPayment') and checkrequesttypeid=(select id from checkrequesttype where programcontrol='AuctionProceeds')
        
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion344()
        {
            // Looks up the taxcollector party type into @pt, then inserts an inactive Tax
            // Collector Disbursement type with Sequence 7 and AutoDisburse 0 if none exists by
            // that description. @parent is then read back by description, so it holds the id
            // whether the row was just inserted or already present. Four fees are then linked,
            // each guarded on its (CheckRequestTypeId, FeeId) pair, so a rerun adds no duplicate
            // links.
            string sql = @"
 
                      
   declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='taxcollector')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Tax Collector Disbursement')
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
                                    ('Tax Collector Disbursement'
                                    ,7
						            ,'taxcollectordisbursement'
						            ,0
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Tax Collector Disbursement')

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
				               ,3
				               ,'0'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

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
				               ,4
				               ,'Tax Collector Payout'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end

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
				               ,'Tax Collector Payout'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end


                        ";


            // The four links use Sequence 2, 3, 4 and 5 for bidcredit, auctiondeposit,
            // auctionpayment and LandsAvailableTotal. The first two get PaymentAmountType '0' and
            // the last two 'Tax Collector Payout'. A SET from a subquery that finds no row leaves
            // its variable NULL.
            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion345()
        {
            // Changes only the Description of the redemptionproceeds check request type; its other
            // columns are left as they were.
            string sql = @"
 
                 update checkrequesttype set description='Redemption Disbursement' where programcontrol='redemptionproceeds'
        
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion346()
        {
            // There is no WHERE clause, so every CheckRequestType row gets the applicant party
            // type id. This includes the Tax Collector Disbursement row that 344 created with the
            // taxcollector party type. If no applicant PartyType exists, the subquery yields NULL
            // and every row is set to NULL.
            string sql = @"
 
                 update checkrequesttype set partytypeid=(select id from partytype where programcontrol='applicant')
        
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion347()
        {
            // Rewrites only the Description text of the PostingRule setting; its stored
            // SettingValue is left as it was.
            string sql = @"
 
                update setting set description='only used when pickaccountdate=0, values: 0=always use todays date,1=use todays date when closeout reconcilled, else use original date' where settingkey='PostingRule'
                
                        ";


            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion348()
        {
            // Adds a nullable IncludePaidFeesOnly flag to CheckRequestType without a default; 349
            // then fills it.
            if (!DoesFieldExist("CheckRequestType", "IncludePaidFeesOnly"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.CheckRequestType ADD
	                    IncludePaidFeesOnly bit NULL
                   
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'IncludePaidFeesOnly', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequestType', N'COLUMN', N'IncludePaidFeesOnly'


                                  ";


                ExecuteSQL(sql);
            }
            return true;
        }

        /// <summary>
        /// Turns IncludePaidFeesOnly on for every CheckRequestType row, since there is no WHERE
        /// clause. It needs the column from 348, and a rerun leaves every row at 1 again.
        /// </summary>
        public bool UpdateToVersion349()
        {
            string sql = @"
 

                 update checkrequesttype set IncludePaidFeesOnly=1

                         ";


            ExecuteSQL(sql);
            return true;
        }

    }
}

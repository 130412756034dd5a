/*
 * Carries a SQL Server database forward one numbered version at a time, from 358 through 386. Each
 * method either sends a literal T-SQL script to ExecuteSQL or passes an XML file name to
 * ImportFeeXMLFile. Most steps guard themselves, column additions through DoesFieldExist and row
 * inserts through IF NOT EXISTS, so a step that meets its own earlier result adds nothing twice.
 * Later steps build on earlier ones: 375 indexes and 377 and 380 fill columns that 374 and 376
 * add, 385 fills the column 384 adds, and 359 and 360 overwrite values 358 wrote. The methods must
 * therefore run in ascending order.
 */
using System.Configuration;
using System.Data.SqlClient;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Links each check request type, matched by its programcontrol text, to the party type
        /// whose programcontrol names the payee: clerk, newspaper, sheriff, applicant, taxcollector
        /// or bidder. Each lookup is a scalar subquery. If no party type matches, it yields NULL
        /// and partytypeid becomes NULL. If more than one matches, SQL Server stops the batch with
        /// an error. Miscellaneous, SurplusFunds and OverpaymentRefund get 0 instead of a lookup.
        /// Nothing guards this script, and a rerun over unchanged data writes the same values
        /// again.
        /// </summary>
        public bool UpdateToVersion358()
        {
            // The updates are separated only by line breaks and run as one batch in the order
            // listed, so a later line for the same check request type would overwrite an earlier
            // one.
            string sql = @"

            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='ClerkFee'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='Postage'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='newspaper') where programcontrol='Advertising'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='sheriff') where programcontrol='Sheriff'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='applicant') where programcontrol='AuctionProceeds'
            update checkrequesttype set partytypeid=0 where programcontrol='Miscellaneous'
            update checkrequesttype set partytypeid=0 where programcontrol='SurplusFunds'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='applicant') where programcontrol='redemptionproceeds'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='applicant') where programcontrol='applicantbillrefund'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='surplusclerkfee'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='surplusmailfee'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='recordingfees'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='clerk') where programcontrol='renretia'
            update checkrequesttype set partytypeid=0 where programcontrol='OverpaymentRefund'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='taxcollector') where programcontrol='taxcollectordisbursement'
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='bidder') where programcontrol='bidderrefund'
           

                                      ";
            // The whole script goes to ExecuteSQL as one string, and true is returned once that
            // call comes back.
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Overwrites the applicant link that version 358 gave AuctionProceeds. Once both steps
        /// have run in order, that type points at the taxcollector party type.
        /// </summary>
        public bool UpdateToVersion359()
        {
            string sql = @"

           
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='taxcollector') where programcontrol='AuctionProceeds'
           
           

                                      ";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Replaces the 0 that version 358 set on OverpaymentRefund with the applicant party type's
        /// id. The same subquery rule applies, so a missing applicant row leaves NULL.
        /// </summary>
        public bool UpdateToVersion360()
        {
            string sql = @"

           
            update checkrequesttype set partytypeid=(select id from partytype where programcontrol='applicant') where programcontrol='OverpaymentRefund'
           
           

                                      ";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds two nullable columns to CaseAuctionDate, but the guard probes only PaymentTypeId.
        /// The presence of that one column is taken as proof that both exist, which holds because
        /// this step adds them together in one ALTER.
        /// </summary>
        public bool UpdateToVersion361()
        {
            // DoesFieldExist receives the table and the column name, and the ALTER script is built
            // and sent only when it returns false.
            if (!DoesFieldExist("CaseAuctionDate", "PaymentTypeId"))
            {
                // Each sp_addextendedproperty call stores the column's own name as its
                // MS_Description. The procedure takes the table and column names as string values,
                // resolved when it runs rather than when the batch compiles, so it can share a
                // batch with the ALTER that creates those columns.
                string sql = @"

                           ALTER TABLE dbo.CaseAuctionDate ADD
	                            PaymentTypeId bigint NULL,
	                            PaymentReferenceNumber varchar(100) NULL
                            
                         
                            EXECUTE sp_addextendedproperty N'MS_Description', N'PaymentTypeId', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'PaymentTypeId'
                            
                            
                            EXECUTE sp_addextendedproperty N'MS_Description', N'PaymentReferenceNumber', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'PaymentReferenceNumber'
                            
             
           

                                      ";
                ExecuteSQL(sql);
            }
            // Returns true whether or not the columns were added, so a rerun on an upgraded
            // database reports success without doing anything.
            return true;
        }

        /// <summary>
        /// Adds the DefaultSheriffPosting setting to the Finance category with the text 'false'.
        /// The IF NOT EXISTS guard on SettingKey makes a rerun do nothing and leaves any stored
        /// value untouched, including one changed since. Both user ids are written as 1 and both
        /// dates come from the server's getdate(). The later setting steps all follow this pattern.
        /// </summary>
        public bool UpdateToVersion362()
        {
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DefaultSheriffPosting')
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
                                       ('DefaultSheriffPosting'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')      

                  end";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// The same guarded insert as version 362, here for DistributeMultiCaseOverageEvenly, also
        /// starting as 'false' in the Finance category.
        /// </summary>
        public bool UpdateToVersion363()
        {
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DistributeMultiCaseOverageEvenly')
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
                                       ('DistributeMultiCaseOverageEvenly'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')      

                  end";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Three independent column additions, each behind its own DoesFieldExist probe and sent in
        /// its own ExecuteSQL call. A database that already has some of these columns gets only the
        /// missing ones. Party and PartyLookup both receive an OnLineAuctionNumber column of the
        /// same varchar(MAX) type.
        /// </summary>
        public bool UpdateToVersion364()
        {
            if (!DoesFieldExist("CaseAuctionDate", "RecordingPages"))
            {
                string sql = @"
 
                    ALTER TABLE dbo.CaseAuctionDate ADD
	                    RecordingPages int NULL
                   
                     
                    EXECUTE sp_addextendedproperty N'MS_Description', N'RecordingPages', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'RecordingPages'
                    

                                  ";
                ExecuteSQL(sql);
            }

            if (!DoesFieldExist("PartyLookup", "OnLineAuctionNumber"))
            {
                string sql1 = @"
 
                    ALTER TABLE dbo.PartyLookup ADD
	                    OnLineAuctionNumber varchar(MAX) NULL
                    
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'OnLineAuctionNumber', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'OnLineAuctionNumber'
                                     

                                  ";
                ExecuteSQL(sql1);
            }

            if (!DoesFieldExist("Party", "OnLineAuctionNumber"))
            {
                string sql2 = @"
 
                    ALTER TABLE dbo.Party ADD
	                    OnLineAuctionNumber varchar(MAX) NULL
                    
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'OnLineAuctionNumber', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'OnLineAuctionNumber'
                                     

                                  ";
                ExecuteSQL(sql2);
            }

            return true;
        }

        /// <summary>
        /// This step does no SQL work of its own. It hands ImportFeeXMLFile the file name
        /// Update365.xml and false.
        /// </summary>
        public bool UpdateToVersion365()
        {
            ImportFeeXMLFile("Update365.xml", false);
            return true;
        }

        /// <summary>
        /// The same guarded Finance setting insert, for PromptForAdRateWhenPayingFromDeposit,
        /// starting as 'false'.
        /// </summary>
        public bool UpdateToVersion366()
        {
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'PromptForAdRateWhenPayingFromDeposit')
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
                                       ('PromptForAdRateWhenPayingFromDeposit'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance')      

                  end";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Inserts CountyFax under the Reports category, guarded on its key like the other setting
        /// steps.
        /// </summary>
        public bool UpdateToVersion367()
        {
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CountyFax')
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
                                       ('CountyFax'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Reports')      

                  end";

            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion368()
        {
            // Like version 365, this step and version 369 consist of a single call to
            // ImportFeeXMLFile, with Update368.xml and Update369.xml respectively, each passing
            // false.
            ImportFeeXMLFile("Update368.xml", false);
            return true;
        }

        public bool UpdateToVersion369()
        {
            ImportFeeXMLFile("Update369.xml", false);
            return true;
        }

        /// <summary>
        /// From this step on, the setting inserts also fill the Description column. The offset is
        /// stored as the text '7' rather than a number, and its description ties it to the days
        /// before the sale date.
        /// </summary>
        public bool UpdateToVersion370()
        {
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AuctionAutoAddDatesOffset')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('AuctionAutoAddDatesOffset'
                                       ,'7'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','Number of Days before Sale Date for Last Advertising Date')      

                  end";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Inserts OCRBlackList in the OCR category, guarded on its key.
        /// </summary>
        public bool UpdateToVersion371()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OCRBlackList')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('OCRBlackList'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OCR','List of Characters that will get stripped out of OCR results')     

                         end
 
                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds AllowFreeFormTasks in the Tasks category. Unlike the flags added before it, it
        /// starts as 'true'.
        /// </summary>
        public bool UpdateToVersion372()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AllowFreeFormTasks')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('AllowFreeFormTasks'
                                       ,'true'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Tasks','')     

                         end
 
                        ";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// The same as version 372, for AllowFreeFormDocuments in the Documents category, also
        /// starting as 'true'.
        /// </summary>
        public bool UpdateToVersion373()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AllowFreeFormDocuments')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('AllowFreeFormDocuments'
                                       ,'true'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Documents','')     

                         end
 
                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds three nullable online-auction columns to Case in one ALTER, guarded by the presence
        /// of OnlineAuctionStatus only. CASE is a T-SQL keyword, so the table name is bracketed in
        /// the ALTER and in the string passed to DoesFieldExist. sp_addextendedproperty takes the
        /// bare name, because it receives it as a value.
        /// </summary>
        public bool UpdateToVersion374()
        {
            if (!DoesFieldExist("[Case]", "OnlineAuctionStatus"))
            {
                string sql = @"

                         ALTER TABLE dbo.[Case] ADD
	                        OnlineAuctionStatus varchar(255) NULL,
	                        OnlineAuctionKey varchar(MAX) NULL,
	                        OnlineAuctionNeedToSend bit NULL
                        
                     
                        EXECUTE sp_addextendedproperty N'MS_Description', N'OnlineAuctionStatus', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'OnlineAuctionStatus'
                       
                       
                        EXECUTE sp_addextendedproperty N'MS_Description', N'OnlineAuctionKey', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'OnlineAuctionKey'
                       
                        
                        EXECUTE sp_addextendedproperty N'MS_Description', N'OnlineAuctionNeedToSend', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'OnlineAuctionNeedToSend'
                        

                          ";
                ExecuteSQL(sql);
            }

            return true;
        }

        /// <summary>
        /// Builds nonclustered indexes on OnlineAuctionStatus and OnlineAuctionNeedToSend, so
        /// version 374's columns must already exist. Both indexes spell out their options and sit
        /// on the PRIMARY filegroup.
        /// </summary>
        public bool UpdateToVersion375()
        {
            string sql = @"
                CREATE NONCLUSTERED INDEX IX_Case_OnlineAuctionStatus ON dbo.[Case]
	                (
	                OnlineAuctionStatus
	                ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 
 
                CREATE NONCLUSTERED INDEX IX_Case_OnlineAuctionNeedToSend ON dbo.[Case]
	                (
	                OnlineAuctionNeedToSend
	                ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

                          ";
            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Adds the nullable PagesToRecord integer to Case without writing any value. Versions 377
        /// and 380 fill it, each in a later batch, because an UPDATE naming the column in the same
        /// batch as the ALTER that creates it would fail to compile.
        /// </summary>
        public bool UpdateToVersion376()
        {
            if (!DoesFieldExist("[Case]", "PagesToRecord"))
            {
                string sql = @"
                    ALTER TABLE dbo.[Case] ADD
	                    PagesToRecord int NULL
                                      
                    EXECUTE sp_addextendedproperty N'MS_Description',  N'PagesToRecord', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'PagesToRecord'

 
                          ";
                ExecuteSQL(sql);
            }

            return true;
        }   
        
        /// <summary>
        /// Adds DefaultPagesToRecord as '4' under Finance, then sets PagesToRecord to 4 on every
        /// case row. The UPDATE sits after the IF block's end. It therefore runs on every execution
        /// and overwrites any per-case value, even when the setting already existed.
        /// </summary>
        public bool UpdateToVersion377()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DefaultPagesToRecord')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('DefaultPagesToRecord'
                                       ,'4'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance','')     

                         end
 
            update [case] set PagesToRecord=4

                        ";
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Another step made of a single ImportFeeXMLFile call, here with Update378.xml and false.
        /// </summary>
        public bool UpdateToVersion378()
        {
            ImportFeeXMLFile("Update378.xml", false);
            return true;
        }

        /// <summary>
        /// Wires an escrow deposit into two lookup chains. First it renames the fee whose
        /// programcontrol is ESCROWDEPOSITREFUNDFEE. Next it adds an inactive 'Escrow Deposit'
        /// action header and links that fee to it as detail sequence 1. Then it adds an inactive
        /// 'Escrow Deposit' receipt type tied to the bidder party type and links the same fee to
        /// it. Every insert is guarded, so a rerun adds nothing.
        /// </summary>
        public bool UpdateToVersion379()
        {
            // @parent is reused: first it holds the action header id, later the receipt type id.
            // Each id is read back by name after its guarded insert, so it is right whether the
            // row was just added or already existed. If two rows share that name, the scalar
            // lookup errors and the batch stops. If the fee row is missing, @fee is NULL.
            // FeeId=NULL then matches no row, so both link guards pass and the inserts try to
            // write a NULL FeeId. The receipt type gets Sequence 8 with both extra flags 0.
            string sql = @"

                    update fee set description='Escrow Deposit' where programcontrol='ESCROWDEPOSITREFUNDFEE'

                    
            declare @pt int
            declare @parent int
            declare @fee int


		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Escrow Deposit')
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
					   ('Escrow Deposit'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,0
					   ,'escrowdeposit')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Escrow Deposit')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'ESCROWDEPOSITREFUNDFEE')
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








            set @pt=(select id from PartyType where ProgramControl='bidder')
 
 IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Escrow Deposit')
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
                                        ,[ModifyDate],[AddAndPostOnNewCase],[DoNotAutoDisburseCheckRequests])
                                VALUES
                                        ('Escrow Deposit'
                                        ,8
										,'escrowdeposit'
										,0
										,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate(),0,0)
                    END


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Escrow Deposit')

                

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'ESCROWDEPOSITREFUNDFEE')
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
        /// The PagesToRecord update here sets 4 only on cases that hold no value yet, so values
        /// already entered stay as they are.
        /// </summary>
        public bool UpdateToVersion380()
        {
            // Adds WaitForFirstAddDateToSendToOnlineAuction in the Auction category, starting as
            // 'false'. The PagesToRecord update follows the IF block, so, like the one in version
            // 377, it runs on every execution and not only when the setting is new.
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'WaitForFirstAddDateToSendToOnlineAuction')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('WaitForFirstAddDateToSendToOnlineAuction'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','')     

                         end
 
            update [case] set PagesToRecord=4 where PagesToRecord is null

                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds ApplicantUsesDefaultMailSettings in the Mailing category, starting as 'false' and
        /// inserted only when its key is absent.
        /// </summary>
        public bool UpdateToVersion381()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ApplicantUsesDefaultMailSettings')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('ApplicantUsesDefaultMailSettings'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Mailing','')     

                         end
 
           

                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds DefaultPropertyState under the Case category with the state code 'FL'. An existing
        /// row with this key keeps its value.
        /// </summary>
        public bool UpdateToVersion382()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DefaultPropertyState')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('DefaultPropertyState'
                                       ,'FL'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Case','')     

                         end
 
           

                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// The setting stores the chosen option as a text code. It starts at '0', the first code in
        /// its own description, and the guard keeps any code already chosen.
        /// </summary>
        public bool UpdateToVersion383()
        {
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'UpdateApplicantBillFeeDatesTrigger')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('UpdateApplicantBillFeeDatesTrigger'
                                       ,'0'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Finance','0=dont update, 1=application date changed, 2=certification date changed, 3=received date changed')     

                         end
 
           

                        ";

            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Adds the nullable DisplayOnWeb bit to Note, passing the bracketed table name to
        /// DoesFieldExist as the Case steps do.
        /// </summary>
        public bool UpdateToVersion384()
        {
            if (!DoesFieldExist("[Note]", "DisplayOnWeb"))
            {
                string sql = @"
                               ALTER TABLE dbo.Note ADD
	                                DisplayOnWeb bit NULL
                             
                                EXECUTE sp_addextendedproperty N'MS_Description', N'DisplayOnWeb', N'SCHEMA', N'dbo', N'TABLE', N'Note', N'COLUMN', N'DisplayOnWeb'
                              

 
                          ";
                ExecuteSQL(sql);
            }
            return true;
        }        
        
        /// <summary>
        /// Sets DisplayOnWeb to 0 on every note, with no filter and no guard, so each run resets
        /// every note, including any set to 1 since. It must be its own step: in the same batch as
        /// version 384's ALTER, this UPDATE would fail to compile because the column would not yet
        /// exist.
        /// </summary>
        public bool UpdateToVersion385()
        {
            string sql = @"
                             update [note] set displayonweb=0
 
                          ";
                ExecuteSQL(sql);
            
            return true;
        }

        public bool UpdateToVersion386()
        {
            // The cashier id setting is written only when its key is missing, so a later user row
            // with a new id would leave the setting holding the old one. If no role is named
            // Admin, @role is NULL. roleid=NULL then matches nothing, so the membership guard
            // passes and the insert tries a NULL RoleId. The declared variables last only for this
            // batch, so the script must stay one batch with no GO separator.
            string sql = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionLocation')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('OnlineAuctionLocation'
                                       ,'Main'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                         end

                        

                                   IF NOT EXISTS(SELECT 1 FROM [User] WHERE UserName = 'OnlineAuctionCashier')
                            BEGIN
							  INSERT INTO  [User]
									   ([UserName]
									   ,[PasswordHash]
									   ,[FullName]
									   ,[AgentId]
									   ,[Active]
									   ,[CreateByUserId]
									   ,[CreateDate]
									   ,[ModifyByUserId]
									   ,[ModifyDate]
									   ,[Signature])
								 VALUES
									   ('OnlineAuctionCashier'
									   ,'z'
									   ,'OnlineAuctionCashier'
									   ,0
									   ,1
									   ,1
									   ,getdate()
									   ,1
									   ,getdate()
									   ,null)

							end

						declare @id int
						set @id = (select id from [User] where username='OnlineAuctionCashier')

						 IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionCashierUserID')
                            BEGIN
                            INSERT INTO [Setting]
                                       ([SettingKey]
                                       ,[SettingValue]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate]
                                       ,[Category],[Description])
                                 VALUES
                                       ('OnlineAuctionCashierUserID'
                                       ,@id
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 
                        declare @role int
                        set @role = (select id from [role] where rolename='Admin')
 
                        if not exists(select * from roleuser where roleid=@role and userid=@id)
                        begin

                        INSERT INTO [RoleUser]
                                   ([RoleId]
                                   ,[UserId]
                                   ,[CreateByUserId]
                                   ,[CreateDate]
                                   ,[ModifyByUserId]
                                   ,[ModifyDate])
                             VALUES
                                   (@role
                                   ,@id
                                   ,1
                                   ,getdate()
                                   ,1
                                   ,getdate())

                        end            


                        ";

            ExecuteSQL(sql);
            return true;
        }        
        
    }


   
}

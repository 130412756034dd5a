/*
 * Brings the database schema and reference data from version 116 up to 139, one public method per
 * version step, each of which runs a T-SQL batch through ExecuteSQL or hands a report file name to
 * ImportReportXMLFile and then returns true. The steps depend on each other and must run in
 * ascending order: 117 grants rights that 116 creates, 119 fills the column 118 adds, and 136 and
 * 138 fill the columns 135 and 137 add. Some batches check for existing rows with IF NOT EXISTS
 * and can be rerun. Others, such as the ALTER TABLE and RoleRight inserts, have no such check and
 * are meant to run once per database.
 */
using TaxDeed.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;


namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Removes the ReviseOrder and VoidOrder rights along with their role grants, then creates
        /// eight receipt and check-request rights; returns true once ExecuteSQL returns, whatever
        /// the row counts were.
        /// </summary>
        public bool UpdateToVersion116()
        {
            // Each rightname lookup assigns @id through a scalar subquery, so a missing right
            // leaves @id NULL and the two deletes that follow match no rows, because RightId=NULL
            // is never true. If a name appeared twice, SQL Server would raise a subquery error
            // instead. RoleRight rows are deleted before the Right row so that no grant is left
            // pointing at a right that no longer exists. Each insert is wrapped in IF NOT EXISTS
            // on RightName, so rerunning the batch adds no duplicate rights. CreateByUserId and
            // ModifyByUserId are written as 1 and both dates as getdate().
            string SQL = @"
 
                  declare @id int

                set @id = (select id from [right] where rightname='ReviseOrder')

                delete from RoleRight where RightId=@id
                delete from [right] where id=@id

                set @id = (select id from [right] where rightname='VoidOrder')

                delete from RoleRight where RightId=@id
                delete from [right] where id=@id

                  IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'PostReceipt')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('PostReceipt'
                                       ,'Ability to Post Receipt'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'ReviseReceipt')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('ReviseReceipt'
                                       ,'Ability to Revise Receipt'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'VoidReceipt')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('VoidReceipt'
                                       ,'Ability to Void Receipt'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'UnVoidReceipt')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('UnVoidReceipt'
                                       ,'Ability to UnVoid Receipt'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END
 




                 IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'PostCheckRequest')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('PostCheckRequest'
                                       ,'Ability to Post Check Request'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'ReviseCheckRequest')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('ReviseCheckRequest'
                                       ,'Ability to Revise Check Request'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'VoidCheckRequest')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('VoidCheckRequest'
                                       ,'Ability to Void Check Request'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'UnVoidCheckRequest')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('UnVoidCheckRequest'
                                       ,'Ability to UnVoid Check Request'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END
                        ";
            // The whole string goes to ExecuteSQL as a single batch, so the variable @id declared
            // at the top stays in scope for every reassignment below it.
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Grants the eight rights created in UpdateToVersion116 to the role named Admin, so it has
        /// to run after that step.
        /// </summary>
        public bool UpdateToVersion117()
        {
            // @role and each @id come from scalar subqueries. If the Admin role or a right name is
            // missing, the matching variable is NULL and that NULL is what gets inserted. None of
            // the RoleRight inserts checks for an existing row, so running the batch a second time
            // tries to add a second grant for every pair.
            string SQL = @"
 
                 declare @id int
                declare @role int

                set @role = (select id from [Role] where RoleName='Admin')

                set @id = (select id from [right] where rightname='PostReceipt')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='ReviseReceipt')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
			   
                set @id = (select id from [right] where rightname='VoidReceipt')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='UnVoidReceipt')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='PostCheckRequest')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='ReviseCheckRequest')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='VoidCheckRequest')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='UnVoidCheckRequest')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable bit column, ShowInSurplusList, to Case and attaches an MS_Description
        /// extended property to it. Neither statement checks whether the column already exists, so
        /// on a database that already has it the ALTER fails.
        /// </summary>
        public bool UpdateToVersion118()
        {
            // sp_addextendedproperty refers to the column by name, which is why it can run in the
            // same batch as the ALTER that creates it.
            string SQL = @"
 
                    ALTER TABLE dbo.[Case] ADD
	                    ShowInSurplusList bit NULL
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Shows Case in Surplus List if there is a surplus balance', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'ShowInSurplusList'
                    
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Backfills the ShowInSurplusList column that UpdateToVersion118 added to Case.
        /// </summary>
        public bool UpdateToVersion119()
        {
            // The statements must run in this order. The first marks a case 1 only when both
            // surplus and highbid are above zero, with NULL counted as 0. The second then sets 0
            // on every row still NULL. For example, surplus 500 and highbid 1200 gives 1; surplus
            // 500 with highbid NULL gives 0; surplus 0 gives 0. If the order were swapped, every
            // row would already be 0 and the first update would match nothing.
            string SQL = @"
 
                 update [case] set ShowInSurplusList=1 where isnull(surplus,0)>0 and isnull(highbid,0)>0
                 update [case] set ShowInSurplusList=0 where ShowInSurplusList is null
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Inserts a Finance-category setting, ShowInSurplusDefault, with the text value 'false'.
        /// The IF NOT EXISTS check on SettingKey keeps an existing value untouched and makes the
        /// step safe to rerun.
        /// </summary>
        public bool UpdateToVersion120()
        {
            string SQL = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ShowInSurplusDefault')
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
                                           ('ShowInSurplusDefault'
                                           ,'false'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Deletes receipts that never got a receipt number and are still pending, along with their
        /// CaseReceipt links.
        /// </summary>
        public bool UpdateToVersion121()
        {
            // The CaseReceipt links are removed first, using the same filter as a subquery, so no
            // link is left pointing at a deleted receipt. A receipt matches when ReceiptNumber is
            // NULL or 0 and Status is NULL, 'PENDING' or an empty string; isnull(Status,'PENDING')
            // covers the NULL case and the second test covers the empty one. For example,
            // ReceiptNumber NULL with Status NULL is deleted, while ReceiptNumber 0 with Status
            // 'POSTED' is kept. Both deletes are in one batch, so the set they match is the same
            // unless other writers change it between the two statements.
            string SQL = @"
 
                     delete from CaseReceipt where receiptid in (
			                                                         select id from receipt where isnull(ReceiptNumber,0)=0 and (isnull(Status,'PENDING')='PENDING' or isnull(Status,'')='')
	                                                             )

                    delete from receipt where isnull(ReceiptNumber,0)=0 and (isnull(Status,'PENDING')='PENDING' or isnull(Status,'')='')
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable varchar(50) ReceiptType column to Receipt with a description. Like the
        /// other ALTER steps it has no existence check.
        /// </summary>
        public bool UpdateToVersion122()
        {
            string SQL = @"
 
                    ALTER TABLE dbo.Receipt ADD
	                    ReceiptType varchar(50) NULL
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Type of Receipt', N'SCHEMA', N'dbo', N'TABLE', N'Receipt', N'COLUMN', N'ReceiptType'
                    
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Sets ReceiptType to 'Applicant Bill' on every receipt where it is NULL or empty, so the
        /// column filled by this step must already exist from UpdateToVersion122. A receipt that
        /// already has any non-empty type, such as one set by newer code, is left as it is.
        /// </summary>
        public bool UpdateToVersion123()
        {
            string SQL = @"
 
                 update receipt set receipttype='Applicant Bill' where isnull(ReceiptType,'')=''
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Runs no SQL of its own; it passes the file name Update124.xml to ImportReportXMLFile and
        /// returns true once that call returns.
        /// </summary>
        public bool UpdateToVersion124()
        {
            ImportReportXMLFile("Update124.xml");
            return true;
        }

        /// <summary>
        /// Passes Update125.xml to ImportReportXMLFile, the same way as the previous step.
        /// </summary>
        public bool UpdateToVersion125()
        {
            ImportReportXMLFile("Update125.xml");
            return true;
        }

        /// <summary>
        /// Sets programcontrol to 'bidder' on each partytype row whose description is 'bidder'; if
        /// no row has that description, nothing changes and the step still returns true.
        /// </summary>
        public bool UpdateToVersion126()
        {
            string SQL = @"
 
                 update partytype set programcontrol='bidder' where description='bidder';
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Marks the same 'bidder' party type rows active by setting active to 1; it matches on
        /// description, just as the previous step does.
        /// </summary>
        public bool UpdateToVersion127()
        {
            string SQL = @"
 
                 update partytype set active=1 where description='bidder';
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds two Auction-category settings, AuctionPartyType set to 'bidder' and
        /// AuctionPaymentType set to 'check'. The 'bidder' text is the same value that
        /// UpdateToVersion126 writes into partytype.programcontrol.
        /// </summary>
        public bool UpdateToVersion128()
        {
            // Each setting insert is guarded by IF NOT EXISTS on its SettingKey, so an existing
            // value survives a rerun.
            string SQL = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AuctionPartyType')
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
                                           ('AuctionPartyType'
                                           ,'bidder'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Auction')
                                END
 
 
                        ";
            // The first batch is sent on its own, and SQL is then reassigned, so the two settings
            // go to ExecuteSQL in two separate calls.
            ExecuteSQL(SQL);

            SQL = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AuctionPaymentType')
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
                                           ('AuctionPaymentType'
                                           ,'check'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Auction')
                                END
 
 
                        ";
            // This second call is reached only after the first ExecuteSQL call returns; whether an
            // error there stops the method depends on how ExecuteSQL reports failures.
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds nine nullable bidder columns to CaseAuctionDate in a single ALTER: bid and deposit
        /// as money, and name, phone and address parts as varchar(255).
        /// </summary>
        public bool UpdateToVersion129()
        {
            // All nine columns are added by one ALTER statement, and each then gets an
            // MS_Description that repeats the column name. If any of the columns already exists,
            // the ALTER fails.
            string SQL = @"
 
                 ALTER TABLE dbo.CaseAuctionDate ADD
	                BidderBid money NULL,
	                BidderDeposit money NULL,
	                BidderName varchar(255) NULL,
	                BidderPhone varchar(255) NULL,
	                BidderAddress1 varchar(255) NULL,
	                BidderAddress2 varchar(255) NULL,
	                BidderCity varchar(255) NULL,
	                BidderState varchar(255) NULL,
	                BidderZip varchar(255) NULL
               
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderBid', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderBid'
                
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderDeposit', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderDeposit'
               
               
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderName', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderName'
                
               
                EXECUTE sp_addextendedproperty N'MS_Description',  N'BidderPhone', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderPhone'
               
              
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderAddress1', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderAddress1'
                
           
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderAddress2', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderAddress2'
                 
             
                EXECUTE sp_addextendedproperty N'MS_Description',N'BidderCity', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderCity'
                 
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderState', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderState'
                
          
                EXECUTE sp_addextendedproperty N'MS_Description', N'BidderZip', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderZip'
               
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable varchar(50) Status column to CaseAuctionDate and records a description
        /// for it; there is no existence check.
        /// </summary>
        public bool UpdateToVersion130()
        {
            string SQL = @"
 
                 ALTER TABLE dbo.CaseAuctionDate ADD
	                Status varchar(50) NULL
              
                 EXECUTE sp_addextendedproperty N'MS_Description', N'Status of receipt.', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'Status'

 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Inserts the Finance setting AuctionDepositWarningForLowFunds with the value 'false',
        /// unless that key is already present.
        /// </summary>
        public bool UpdateToVersion131()
        {
            string SQL = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AuctionDepositWarningForLowFunds')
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
                                           ('AuctionDepositWarningForLowFunds'
                                           ,'false'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Creates three workspace rights, ReceiptWorkspace, CheckRequestWorkspace and
        /// AuctionWorkspace, and grants them to the Admin role in the same batch.
        /// </summary>
        public bool UpdateToVersion132()
        {
            // The rights are inserted before the lookups further down. If that order were
            // reversed, each @id would still be NULL when its grant runs. The Right inserts are
            // guarded by IF NOT EXISTS, but the RoleRight inserts that follow are not, so only the
            // first half of the batch is safe to repeat.
            string SQL = @"
 
                 

               

                  IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'ReceiptWorkspace')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('ReceiptWorkspace'
                                       ,'Receipt Workspace'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'CheckRequestWorkspace')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('CheckRequestWorkspace'
                                       ,'Check Request Workspace'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'AuctionWorkspace')
                    BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('AuctionWorkspace'
                                       ,'Auction Workspace'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                    END

                declare @id int       
                declare @role int

                set @role = (select id from [Role] where RoleName='Admin')

                set @id = (select id from [right] where rightname='ReceiptWorkspace')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='CheckRequestWorkspace')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
			   
                set @id = (select id from [right] where rightname='AuctionWorkspace')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Converts stored text to upper case across Case, Party, PartyAddress, Receipt and
        /// CheckRequest.
        /// </summary>
        public bool UpdateToVersion133()
        {
            // None of these updates has a WHERE clause, so every row in each table is rewritten.
            // UPPER on a NULL column returns NULL, so empty fields stay NULL. Running the step
            // again changes no values, because the text is already upper case. Note and
            // ReceiptName on both Receipt and CheckRequest are included, which means the note text
            // that UpdateToVersion138 matches on is upper case after this step.
            string SQL = @"
 
                 
                    update [case] set [TaxCertificateNumber] = upper([TaxCertificateNumber]),
                                      [ParcelID]=upper([ParcelID]),
				                      [TaxCollectorNumber]=upper([TaxCollectorNumber]),
				                      [FullLegal]=upper([FullLegal]),
				                      [PropertyAddress1]=upper([PropertyAddress1]),
				                      [PropertyAddress2]=upper([PropertyAddress2]),
				                      [PropertyCity]=upper([PropertyCity]),
				                      [PropertyState]=upper([PropertyState]),
				                      [PropertyZip]=upper([PropertyZip])

                    update Party set partyname=UPPER(partyname),
                                     Address1=Upper(address1),
				                     Address2=Upper(address2),
				                     City=Upper(city),
				                     [State]=Upper([state]),
                                     [zip]=Upper([zip]),
				                     [CareOf]=Upper([CareOf]),
				                     [Email]=Upper([Email])

                    update PartyAddress set Address1=Upper(address1),
				                     Address2=Upper(address2),
				                     City=Upper(city),
				                     [State]=Upper([state]),
                                     [zip]=Upper([zip])
		
                    update receipt set ReceiptName=UPPER(ReceiptName),
                                     Address1=Upper(address1),
				                     Address2=Upper(address2),
				                     City=Upper(city),
				                     [State]=Upper([state]),
                                     [zip]=Upper([zip]),
                                     note=upper(note)
                                     

                    update CheckRequest set ReceiptName=UPPER(ReceiptName),
				                    Address1=Upper(address1),
				                    Address2=Upper(address2),
				                    City=Upper(city),
				                    [State]=Upper([state]),
				                    [zip]=Upper([zip]),
                                    note=upper(note)
				 


               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a SequenceNumber row with Code 'CheckRequest' and a SeqNumber of 1000. The insert
        /// is not guarded, so if a row with that code already exists this either adds a second one
        /// or fails on a constraint.
        /// </summary>
        public bool UpdateToVersion134()
        {
            string SQL = @"
 
                 
                INSERT INTO  [SequenceNumber]
                           ([Code]
                           ,[SeqNumber]
                           ,[CreateByUserId]
                           ,[CreateDate]
                           ,[ModifyByUserId]
                           ,[ModifyDate])
                     VALUES
                           ('CheckRequest'
                           ,1000
                           ,1
                           ,GETDATE()
                           ,1
                           ,getdate())
               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable bigint CheckRequestNumber column to CheckRequest, with a description
        /// that repeats the column name.
        /// </summary>
        public bool UpdateToVersion135()
        {
            string SQL = @"
 
                 
                        ALTER TABLE dbo.CheckRequest ADD
	                        CheckRequestNumber bigint NULL
               
                        EXECUTE sp_addextendedproperty N'MS_Description',N'CheckRequestNumber', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CheckRequestNumber'

               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Backfills CheckRequestNumber on posted check requests by copying the row's own id, so
        /// this step depends on the column from UpdateToVersion135.
        /// </summary>
        public bool UpdateToVersion136()
        {
            // Only rows whose status is 'POSTED' and whose number is NULL or 0 are changed. For
            // example, a posted row with id 57 and no number gets 57, while a pending row keeps
            // NULL. Rows that already have a number are left alone.
            string SQL = @"
 
                 
                update checkrequest set checkrequestnumber=id where ISNULL(checkrequestnumber,0)=0 and status='POSTED'
               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable varchar(50) CheckRequestType column to CheckRequest, which the next step
        /// fills.
        /// </summary>
        public bool UpdateToVersion137()
        {
            string SQL = @"
 
                 
                    ALTER TABLE dbo.CheckRequest ADD
	                    CheckRequestType varchar(50) NULL
              
                    EXECUTE sp_addextendedproperty N'MS_Description', N'CheckRequestType', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CheckRequestType'

               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Classifies existing check requests by copying a type from their note text into
        /// CheckRequestType.
        /// </summary>
        public bool UpdateToVersion138()
        {
            // The note comparisons are equality tests on whole strings, so the leading spaces and
            // numbering in each literal must match the stored text exactly; the doubled quote in
            // SHERIFF''S is the T-SQL escape for one apostrophe. The catch-all Miscellaneous
            // update has to run last, because it fills every row still NULL or empty. For example,
            // a note of 'APPLICANT PAYOUT' becomes 'Auction Proceeds', and any note that matches
            // none of the literals becomes 'Miscellaneous'. Because of that final update, no row
            // is left without a type.
            string SQL = @"
 
                 
                update CheckRequest set checkrequesttype='Advertising' where note='10.  CLERK OF COURT ADVERTISING FEE (ONE TIME RE-ADVERTISE)'
                update CheckRequest set checkrequesttype='Auction Proceeds' where note='APPLICANT PAYOUT'
                update CheckRequest set checkrequesttype='Clerk Fee' where note='  8.  CLERK OF COURT STATUTORY FEE FOR PROCESSING TAX DEED'
                update CheckRequest set checkrequesttype='Postage' where note='  9.  CLERK OF COURT CERTIFIED MAIL CHARGE'
                update CheckRequest set checkrequesttype='Sheriff' where note='12.  SHERIFF''S FEE'
                update CheckRequest set checkrequesttype='Miscellaneous' where isnull(checkrequesttype,'')=''
               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }

        /// <summary>
        /// Adds three nullable columns to CheckRequest: CheckNumber as varchar(255), CheckDate as
        /// datetime and SheriffId as bigint, each with its own description. As with the other ALTER
        /// steps, running it again fails once the columns exist.
        /// </summary>
        public bool UpdateToVersion139()
        {
            string SQL = @"
 
                 
                    ALTER TABLE dbo.CheckRequest ADD
	                    CheckNumber varchar(255) NULL,
	                    CheckDate datetime NULL,
	                    SheriffId bigint NULL
                   
                  
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Check Number Issued', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CheckNumber'
                    
                  
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Date Check was issued', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CheckDate'
                   
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'FK to Sheriff Table', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'SheriffId'
                    
               
 
 
                        ";
            ExecuteSQL(SQL);
            return true;
        }
    }
}

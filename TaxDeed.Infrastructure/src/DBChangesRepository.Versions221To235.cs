/*
 * Applies database schema and data upgrades for versions 221 through 235, one public method per
 * version. Most methods build a T-SQL batch as a verbatim string and pass it to ExecuteSQL.
 * Version 226 instead calls ImportFeeXMLFile with an XML file name, and version 233 first asks
 * DoesFieldExist whether Fee already has a Surplus column. Several steps build on earlier ones:
 * 232 fills the CaseAuctionDate columns added in 231, 234 fills the Surplus columns added in 233,
 * 235 links the same three fees that 234 marks, and 225 overwrites a setting written in 224, so
 * the results assume ascending version order. Some batches guard their inserts with IF NOT EXISTS
 * or a column check and add nothing when rerun, while the rest insert or alter unconditionally;
 * every method returns true once its work has been handed off.
 */
using System.Data.Entity;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates a Finance role and grants it a fixed list of 37 rights, then grants 8 of those
        /// rights to the existing Clerk role, all in one batch. Unlike the Setting inserts of
        /// version 222, neither the Role insert nor the RoleRight inserts check for an existing
        /// row, so the batch assumes a database that has neither the Finance role nor these grants.
        /// </summary>
        public bool UpdateToVersion221()
        {
            string sql;
            // Each grant looks up the right's id by RightName into @id and inserts one RoleRight
            // row pairing it with @role; a name that matches no Right row leaves @id NULL, and
            // that NULL is what is inserted as RightId. @role is looked up by name right after the
            // Role insert, which must come first for the lookup to find the new role. Later in the
            // script @role is reassigned to Clerk, so every insert after that point grants to
            // Clerk instead, and moving a grant across that line changes which role receives it.
            // Audit columns are stamped with user id 1 and getdate().
            sql = @"
 
                 INSERT INTO  [Role]
                       ([RoleName]
                       ,[RoleDescription]
                       ,[Active]
                       ,[CreateByUserId]
                       ,[CreateDate]
                       ,[ModifyByUserId]
                       ,[ModifyDate])
                 VALUES
                       ('Finance'
                       ,'Finance'
                       ,1
                       ,1
                       ,getdate()
                       ,1
                       ,getdate())
                
        declare @role int
        declare @id int

set @role = (select id from [role] where rolename='Finance')


                set @id = (select id from [right] where rightname='IsChiefCashiers')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                set @id = (select id from [right] where rightname='AllowOneTimeOrigDayRevision')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

    set @id = (select id from [right] where rightname='RedactDocument')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='AdministrationWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

 set @id = (select id from [right] where rightname='CaseWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='SearchWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='ReportsWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='AccountingWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='PreferencesWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='CloseoutReports')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

    set @id = (select id from [right] where rightname='PostReceipt')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='ReviseReceipt')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

    set @id = (select id from [right] where rightname='VoidReceipt')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='UnVoidReceipt')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='PostCheckRequest')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='ReviseCheckRequest')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='VoidCheckRequest')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='UnVoidCheckRequest')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='ReceiptWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='CheckRequestWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())



set @id = (select id from [right] where rightname='AuctionWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())



set @id = (select id from [right] where rightname='ModifyFees')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())



set @id = (select id from [right] where rightname='Admin_AuctionDates')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='Admin_DocumentType')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_PartyLookups')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_PartyTypes')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_Sheriffs')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_Statuses')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_Users')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_Roles')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_TaskTypes')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='Admin_Fees')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='Admin_FeeActions')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

set @id = (select id from [right] where rightname='Admin_GLNumbers')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_PaymentTypes')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())



set @id = (select id from [right] where rightname='Admin_ReceiptTypes')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


set @id = (select id from [right] where rightname='Admin_CheckRequests')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


 

set @role = (select id from [role] where rolename='Clerk')


             
    set @id = (select id from [right] where rightname='RedactDocument')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='AdministrationWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

 set @id = (select id from [right] where rightname='CaseWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='SearchWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    set @id = (select id from [right] where rightname='ReportsWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())


    

    set @id = (select id from [right] where rightname='PreferencesWorkspace')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

 
 

set @id = (select id from [right] where rightname='Admin_AuctionDates')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

 

set @id = (select id from [right] where rightname='Admin_PartyLookups')
                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])      VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

 
 


                        ";


            // The whole script is passed as one string; T-SQL variables live only for one batch,
            // so the DECLAREs of @role and @id must stay in the same string as every statement
            // that reads them.
            ExecuteSQL(sql);

            // The return value does not depend on what the batch did.
            return true;
        }

        /// <summary>
        /// Seeds five Finance-category settings for a credit card provider: provider name,
        /// endpoint, username, password, and a test-account flag stored as the text 'True'. Each
        /// insert is wrapped in IF NOT EXISTS on its own SettingKey, so rerunning this version
        /// leaves any existing value untouched, including one edited after the first run.
        /// </summary>
        public bool UpdateToVersion222()
        {
            string sql;
            // The five blocks are independent, because each IF NOT EXISTS tests only its own key.
            // A database that already holds some of the keys gains only the missing ones; for
            // example, one that already has CreditCardProvider receives just the other four rows.
            sql = @"
 
                 IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CreditCardProvider')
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
                                           ('CreditCardProvider'
                                           ,'SwipeForKids'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END

  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CreditCardProviderEndpoint')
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
                                           ('CreditCardProviderEndpoint'
                                           ,'https://test4.myfloridacounty.com/myflc-pay/OpenPay.do?'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END

  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CreditCardProviderUsername')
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
                                           ('CreditCardProviderUsername'
                                           ,'YOUR_PROVIDER_USERNAME'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END

  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CreditCardProviderPassword')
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
                                           ('CreditCardProviderPassword'
                                           ,'YOUR_PROVIDER_PASSWORD'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END

 IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CreditCardProviderUseTestAccount')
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
                                           ('CreditCardProviderUseTestAccount'
                                           ,'True'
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
        /// Activates the payment type whose ProgramControl is CREDITONLINE and sets its description
        /// to CREDIT CARD. The match is on ProgramControl rather than on description, so the row is
        /// still found after its description changes, and a rerun gives the same result. If no row
        /// has that code, nothing changes and no row is created.
        /// </summary>
        public bool UpdateToVersion223()
        {
            string sql;
            sql = @"
 
                 update paymenttype set active=1, description='CREDIT CARD' WHERE PROGRAMCONTROL='CREDITONLINE'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Overwrites the PropertyAppraiserLink and TaxCollectorLink settings with link templates
        /// containing a bracketed parcel token. These are updates, not inserts, so a database
        /// lacking either key gains nothing.
        /// </summary>
        public bool UpdateToVersion224()
        {
            string sql;
            // Both statements run in one batch and do not depend on each other. The
            // TaxCollectorLink value written here is replaced again by version 225.
            sql = @"
 
                 update setting set settingvalue='http://www.appraiser.example/Data.aspx?ParcelID=[ParcelIDNoDash]' where settingkey='PropertyAppraiserLink'
                 update setting set settingvalue='https://www.taxcollector.example/public/search?search_query=[ParcelIDNoDash]' where settingkey='TaxCollectorLink'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Rewrites TaxCollectorLink once more with the same text except that the token
        /// [ParcelIDNoDash] becomes [ParcelIDNoDashOrDot]. Because the whole value is replaced,
        /// running 224 after 225 would restore the older token, so the two rely on ascending order.
        /// </summary>
        public bool UpdateToVersion225()
        {
            string sql;
            sql = @"
                 
                 update setting set settingvalue='https://www.taxcollector.example/public/search?search_query=[ParcelIDNoDashOrDot]' where settingkey='TaxCollectorLink'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Hands the file name Update226.xml and true to ImportFeeXMLFile. What that flag selects
        /// is decided inside ImportFeeXMLFile, not here.
        /// </summary>
        public bool UpdateToVersion226()
        {
            ImportFeeXMLFile("Update226.xml", true);
            return true;
        }

        /// <summary>
        /// Renames the check request type described as Auction Proceeds to Applicant Disbursement.
        /// The WHERE clause matches the old description, so after one run it finds no row and a
        /// rerun changes nothing. Lookups by the old description stop matching once this step has
        /// run.
        /// </summary>
        public bool UpdateToVersion227()
        {
            string sql;
            sql = @"
 
                 update CheckRequestType set Description='Applicant Disbursement' where description='Auction Proceeds'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Removes the check request type described as Lands Available Proceeds together with its
        /// CheckRequestTypeFee rows.
        /// </summary>
        public bool UpdateToVersion228()
        {
            string sql;
            // The child rows go first because their DELETE finds the type id through a subquery on
            // the parent's description. If the parent were deleted first, that subquery would
            // return NULL, the comparison would match nothing, and the fee rows would stay. If
            // several types share that description, the scalar subquery compared with = raises an
            // error instead of deleting.
            sql = @"
 
                delete CheckRequestTypeFee where CheckRequestTypeId=(select id from CheckRequestType where Description='Lands Available Proceeds')
delete CheckRequestType where  Description='Lands Available Proceeds'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

/// <summary>
/// Adds an active Status row with code Escheated, description ESCHEATED and ProgramControl
/// escheated, stamped with user id 1 and GETDATE(). Unlike the inserts of versions 222 and 235,
/// this insert is not guarded by an existence check.
/// </summary>
public bool UpdateToVersion229()
        {
            string sql;
            sql = @"
 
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
           ('Escheated'
           ,'ESCHEATED'
           ,'escheated'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE())
                
                        ";


            ExecuteSQL(sql);

            return true;
        }
/// <summary>
/// Sets ReAdvertiseFromDepositVoidReceipt to 'false' and ReAdvertiseFromDepositUseBidCreditFee to
/// 'true', as lowercase strings, unlike the 'True' stored in version 222. Both are plain updates of
/// existing rows, so a missing key is not created.
/// </summary>
public bool UpdateToVersion230()
        {
            string sql;
            sql = @"
 
                 update setting set settingvalue='false' where settingkey='ReAdvertiseFromDepositVoidReceipt'
                 update setting set settingvalue='true' where settingkey='ReAdvertiseFromDepositUseBidCreditFee'
                
                        ";


            ExecuteSQL(sql);

            return true;
        }

/// <summary>
/// Adds nullable bit columns Resale and LOLA to CaseAuctionDate and gives each an MS_Description
/// extended property through sp_addextendedproperty. Unlike version 233, nothing here checks
/// whether the columns already exist. Existing rows hold NULL in both new columns until version 232
/// fills them.
/// </summary>
public bool UpdateToVersion231()
        {
            string sql;
            // The extended-property calls name their target by schema, table and column, so they
            // must follow the ALTER TABLE that creates those columns within this same batch.
            sql = @"
 
                   ALTER TABLE dbo.CaseAuctionDate ADD
	                    Resale bit NULL,
	                    LOLA bit NULL
                    
                   
                    EXECUTE sp_addextendedproperty N'MS_Description',  N'Resale', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'Resale'
                    
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'LOLA', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'LOLA'
                  
                
                        ";


            ExecuteSQL(sql);

            return true;
        }
/// <summary>
/// Backfills CaseAuctionDate: NULL NoBids values become 0, then Resale is copied from NoBids and
/// LOLA is set to 0 on every row.
/// </summary>
public bool UpdateToVersion232()
        {
            string sql;
            // The order matters: replacing NULL NoBids first means Resale receives 0 rather than
            // NULL for those rows. For example, a row with NoBids NULL ends with NoBids 0, Resale
            // 0 and LOLA 0, while a row with NoBids 1 ends with Resale 1 and LOLA 0. The second
            // update has no WHERE clause, so it overwrites Resale and LOLA on every row each time
            // it runs, and it needs the columns added in version 231.
            sql = @"
 
                 update caseauctiondate set nobids=0 where nobids is null 
                 update caseauctiondate set resale=nobids,lola=0
                
                        ";


            ExecuteSQL(sql);

            return true;
        }
/// <summary>
/// Adds a nullable bit Surplus column, with a matching MS_Description property, to both Fee and
/// CaseFee, but only when Fee lacks one.
/// </summary>
public bool UpdateToVersion233()
        {
            string sql;

            // Only Fee is checked; the CaseFee column is added in the same batch, so this single
            // check stands for both tables. If Fee already has Surplus, the whole batch is
            // skipped, including the CaseFee part.
            if (!DoesFieldExist("[Fee]", "Surplus"))
            {


                sql = @"
 
                 ALTER TABLE dbo.Fee ADD
	                Surplus bit NULL
               
         
                EXECUTE sp_addextendedproperty N'MS_Description', N'Surplus Fee', N'SCHEMA', N'dbo', N'TABLE', N'Fee', N'COLUMN', N'Surplus'

                ALTER TABLE dbo.CaseFee ADD
	                Surplus bit NULL
                
         
                EXECUTE sp_addextendedproperty N'MS_Description', N'Surplus Fee', N'SCHEMA', N'dbo', N'TABLE', N'CaseFee', N'COLUMN', N'Surplus'
               
                
                        ";


                ExecuteSQL(sql);
            }
            // True is returned whether or not the columns were added.
            return true;
        }

/// <summary>
/// Marks which fees are surplus fees in both Fee and CaseFee, using the columns added in version
/// 233.
/// </summary>
public bool UpdateToVersion234()
        {
            string sql;
            // Every row is first reset to 0, and then rows whose ProgramControl is
            // SurplusClerkFee, SurplusMailFee or auctionregistryfee are set to 1; swapping the two
            // steps would leave every row at 0. The reset also replaces the NULLs the new columns
            // start with. CaseFee is matched on its own ProgramControl column rather than through
            // Fee, so the two tables are marked independently.
            sql = @"
 
                 update fee set surplus=0
                 update casefee set surplus=0
                 
                 update fee set surplus=1 where programcontrol in ('SurplusClerkFee','SurplusMailFee','auctionregistryfee')
                 update casefee set surplus=1 where programcontrol in ('SurplusClerkFee','SurplusMailFee','auctionregistryfee')
                
                        ";


            ExecuteSQL(sql);

            return true;
        }
        
/// <summary>
/// Attaches the three surplus fees marked in version 234 to the receipt type described as Auction
/// Payment. Each link is a ReceiptTypeFee row with sequence 11, 12 or 13 and StopWhenFound 0.
/// </summary>
public bool UpdateToVersion235()
        {
            string sql;
            // @parent is looked up once and reused, while @fee is reassigned before each block, so
            // each IF NOT EXISTS tests the pair of Auction Payment and the current fee. A pair
            // that is already present is skipped, which lets the batch run again without adding
            // rows; for example, if only SurplusMailFee is already linked, a run adds just the
            // rows with sequences 11 and 13. The sequence numbers are fixed in each block, not
            // computed from existing rows.
            sql = @"
 
            declare @pt int
            declare @parent int
            declare @fee int

    set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')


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
					                   ,11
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
					                   ,12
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
					                   ,13
					                   ,0
					                   ,1
					                   ,GETDATE()
					                   ,1
					                   ,GETDATE())

	                end

                        ";


            // The three DECLAREd variables live only for one batch, so the whole script is passed
            // as a single string.
            ExecuteSQL(sql);

            return true;
        }

    }
}

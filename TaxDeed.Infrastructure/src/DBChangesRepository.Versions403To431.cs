/*
 * Each method applies one numbered schema or data step to the TaxDeed database and returns true,
 * either by building a T-SQL script and running it through ExecuteSQL or by calling helpers such
 * as AddSetting, AddColumn, AddRight and DeleteSetting. Later steps depend on earlier ones.
 * Version 412 reads a setting that existed before it, 423 replaces the setting added in 422, 428
 * removes the one added in 425, 427 fills the column added in 426, and 430 and 431 fill the
 * PartyType columns added in 429, with 431 also touching the row seeded in 419. Most steps can run
 * again without duplicating anything, because the setting inserts check IF NOT EXISTS and the
 * column additions check DoesFieldExist first.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates the TaxCollector table, which holds certificate numbers, parcel, dates, the
        /// seven money lines, the assessed value and flags, the property address and audit columns.
        /// It also creates its indexes and a pass-through view. Nothing here checks for existing
        /// objects, so the step assumes TaxCollector and TaxCollectorView are absent and that
        /// view_TestEntity is present to be dropped.
        /// </summary>
        public bool UpdateToVersion403()
        {
            // Line1 to Line7, CountyHeld, CreateByUserId and ModifyByUserId default to 0, and
            // CreateDate and ModifyDate default to getdate(). An insert that omits them therefore
            // gets zero amounts and the current time. CREATE VIEW must be the first statement of a
            // T-SQL batch, so it is wrapped in exec('...'). That lets it run inside this single
            // script; the other statements need no separate batches. The two nonclustered indexes
            // support lookups by TaxCertificateNumber and by TaxCollectorNumber.
            string sSQL = @"
 
                  CREATE TABLE [dbo].[TaxCollector](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [TaxCollectorNumber] [varchar](255) NULL,
	                [TaxCertificateNumber] [varchar](255) NULL,
	                [ParcelID] [varchar](255) NULL,
	                [IssuedDate] [datetime] NULL,
	                [ApplicationDate] [datetime] NULL,
	                [CertificationDate] [datetime] NULL,
	                [Line1] [money] NULL,
	                [Line2] [money] NULL,
	                [Line3] [money] NULL,
	                [Line4] [money] NULL,
	                [Line5] [money] NULL,
	                [Line6] [money] NULL,
	                [Line7] [money] NULL,
	                [AssessedValue] [money] NULL,
	                [Homestead] [bit] NULL,
	                [CountyHeld] [bit] NULL,
	                [VacantProperty] [bit] NULL,
	                [PropertyAddress1] [varchar](255) NULL,
	                [PropertyAddress2] [varchar](255) NULL,
	                [PropertyCity] [varchar](255) NULL,
	                [PropertyState] [varchar](255) NULL,
	                [PropertyZip] [varchar](255) NULL,
	                [FullLegal] [varchar](max) NULL,
	                [CreateByUserId] [bigint] NOT NULL,
	                [CreateDate] [datetime] NOT NULL,
	                [ModifyByUserId] [bigint] NULL,
	                [ModifyDate] [datetime] NULL,
                 CONSTRAINT [PK_TaxCollector] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                ) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

              

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line1]  DEFAULT ((0)) FOR [Line1]
               

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line2]  DEFAULT ((0)) FOR [Line2]
             
                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line3]  DEFAULT ((0)) FOR [Line3]
             

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line4]  DEFAULT ((0)) FOR [Line4]
               

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line5]  DEFAULT ((0)) FOR [Line5]
               

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line6]  DEFAULT ((0)) FOR [Line6]
                

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_Line7]  DEFAULT ((0)) FOR [Line7]
                

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_CountyHeld]  DEFAULT ((0)) FOR [CountyHeld]
                 

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
               

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
                

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
             

                ALTER TABLE [dbo].[TaxCollector] ADD  CONSTRAINT [DF_TaxCollector_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Id'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'date tax certificate was issued' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'IssuedDate'
              

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'ApplicationDate' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'ApplicationDate'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date Tax Collector Certifies DR-513' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'CertificationDate'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line1' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line1'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line2' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line2'
                 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line3' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line3'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line4' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line4'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line5' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line5'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line6' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line6'
                 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Line7' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Line7'
                 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'assessed value of property' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'AssessedValue'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'homestead' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'Homestead'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'county held' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'CountyHeld'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'vacant property' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'VacantProperty'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'address1' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'PropertyAddress1'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'address2' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'PropertyAddress2'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'city' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'PropertyCity'
                 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'state' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'PropertyState'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'zip' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'PropertyZip'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'CreateDate'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'TaxCollector', @level2type=N'COLUMN',@level2name=N'ModifyDate'
                

                CREATE NONCLUSTERED INDEX [IX_TaxCollector_TaxCertificateNumber] ON [dbo].[TaxCollector]
                (
	                [TaxCertificateNumber] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
              
                CREATE NONCLUSTERED INDEX [IX_TaxCollector_TaxCollectorNumber] ON [dbo].[TaxCollector]
                (
	                [TaxCollectorNumber] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                

 exec('

                CREATE VIEW [dbo].[TaxCollectorView]
                AS
                SELECT        dbo.TaxCollector.*
                FROM            dbo.TaxCollector

')

                                  
                DROP VIEW [dbo].[view_TestEntity]

                    ";

            // The whole script, including the table, defaults, descriptions, indexes, view and the
            // drop, goes to ExecuteSQL in one call.
            ExecuteSQL(sSQL);
            // The result is true no matter what the script did; this method reports nothing
            // through its return value.
            return true;
        }

        /// <summary>
        /// Seeds the ShowTaxCollectorPullInData setting in the TaxCollector category with the text
        /// value 'false'.
        /// </summary>
        public bool UpdateToVersion404()
        {
            // The IF NOT EXISTS guard on SettingKey makes a rerun insert nothing, so the key never
            // gets a second row. The row is stamped with user 1 and getdate() for both create and
            // modify, and it has an empty description.
            string sSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ShowTaxCollectorPullInData')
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
                                       ('ShowTaxCollectorPullInData'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'TaxCollector','')     

                            end";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Seeds ShowLOLAPurchasePriceOnWeb in the Web category as 'false', using the same guarded
        /// insert pattern as the previous step.
        /// </summary>
        public bool UpdateToVersion405()
        {
            // If a row with this SettingKey already exists, the insert is skipped and that row's
            // value is left unchanged.
            string sSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ShowLOLAPurchasePriceOnWeb')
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
                                       ('ShowLOLAPurchasePriceOnWeb'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Web','')     

                            end";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Seeds OnlineAuctionSourceFTPSSHKey in the Auction category with a fixed literal value.
        /// This happens only when the key is missing, so a value already stored is left untouched.
        /// </summary>
        public bool UpdateToVersion406()
        {
            // The value is written as a plain string into SettingValue, and the audit columns use
            // user 1 and the current time.
            string sSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPSSHKey')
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
                                       ('OnlineAuctionSourceFTPSSHKey'
                                       ,'ssh-rsa 2048 98:3c:bd:7d:ac:ae:3a:16:14:3b:3d:ce:7c:0b:05:fe'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','')     

                            end";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Adds the CertifiedBarCodeNumber and RegisteredBarCodeNumber columns to MailNumber,
        /// together with their column descriptions.
        /// </summary>
        public bool UpdateToVersion407()
        {
            // Only CertifiedBarCodeNumber is checked. Both columns are added in the same ALTER, so
            // the presence of the first one is taken to mean the whole step has already run.
            if (!DoesFieldExist("MailNumber", "CertifiedBarCodeNumber"))
            {
                // Both columns are nullable, so existing MailNumber rows get NULL in them without
                // needing a default. Each new column then gets an MS_Description extended property
                // equal to its own name.
                string sSQL = @"
 
                    ALTER TABLE dbo.MailNumber ADD
	                    CertifiedBarCodeNumber varchar(50) NULL,
	                    RegisteredBarCodeNumber varchar(50) NULL
                  
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'CertifiedBarCodeNumber', N'SCHEMA', N'dbo', N'TABLE', N'MailNumber', N'COLUMN', N'CertifiedBarCodeNumber'
                     
                    
                    EXECUTE sp_addextendedproperty N'MS_Description',  N'RegisteredBarCodeNumber', N'SCHEMA', N'dbo', N'TABLE', N'MailNumber', N'COLUMN', N'RegisteredBarCodeNumber'
                    
                                  
                        ";

                ExecuteSQL(sSQL);
            }
            // Returns true whether the columns were added now or were already there.
            return true;
        }

        /// <summary>
        /// Seeds the DUNSNumber setting in the Mail category, guarded by IF NOT EXISTS, with an
        /// empty string as its stored value.
        /// </summary>
        public bool UpdateToVersion408()
        {
            string sSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DUNSNumber')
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
                                       ('DUNSNumber'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Mail','')     

                            end";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Seeds OnlineAuctionReviewFirst in the Auction category as 'false'; a rerun leaves any
        /// existing row alone.
        /// </summary>
        public bool UpdateToVersion409()
        {
            string sSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionReviewFirst')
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
                                       ('OnlineAuctionReviewFirst'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','')     

                            end";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Adds a nullable varchar(50) CrossRefNum column to Sheriff, with a description equal to
        /// its name.
        /// </summary>
        public bool UpdateToVersion410()
        {
            // The existence check makes the step a no-op once the column is present, so running
            // this method again does not fail on a duplicate column.
            if (!DoesFieldExist("Sheriff", "CrossRefNum"))
            {
                string sSQL = @"
 
                    ALTER TABLE dbo.Sheriff ADD
	                    CrossRefNum varchar(50) NULL
                   
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'CrossRefNum', N'SCHEMA', N'dbo', N'TABLE', N'Sheriff', N'COLUMN', N'CrossRefNum'
                                  
                                  
                        ";

                ExecuteSQL(sSQL);
            }
            return true;
        }

        /// <summary>
        /// Adds OneTimeReAddDate (datetime) and BidderOnlineAuctionNumber (varchar(MAX)) to
        /// CaseAuctionDate, with their column descriptions.
        /// </summary>
        public bool UpdateToVersion411()
        {
            // Only OneTimeReAddDate is probed. Both columns are created by one ALTER, so finding
            // the first one means the second was added with it.
            if (!DoesFieldExist("CaseAuctionDate", "OneTimeReAddDate"))
            {
                string sSQL = @"
 
                    ALTER TABLE dbo.CaseAuctionDate ADD
	                    OneTimeReAddDate datetime NULL,
	                    BidderOnlineAuctionNumber varchar(MAX) NULL
                    
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'OneTimeReAddDate', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'OneTimeReAddDate'
                  
                     
                    EXECUTE sp_addextendedproperty N'MS_Description',  N'BidderOnlineAuctionNumber', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'BidderOnlineAuctionNumber'
                                          
                        ";

                ExecuteSQL(sSQL);
            }
            return true;
        }

        /// <summary>
        /// Splits the single ApplicantUsesDefaultMailSettings value into separate certified-mail
        /// and regular-mail applicant settings, then marks the old key as no longer used.
        /// </summary>
        public bool UpdateToVersion412()
        {
            // The new keys are created first, in the Party category with 'false', so that the
            // UPDATEs below have rows to write into.
            AddSetting("DefaultCertifiedMailApplicant", "", "Party", "false");
            AddSetting("DefaultRegularMailApplicant", "", "Party", "false");
            // Each UPDATE copies the old setting's current value into one new key. For example, if
            // ApplicantUsesDefaultMailSettings holds 'true', both new keys end up 'true' instead
            // of the 'false' they were created with. If no row has the old key, the subquery
            // yields NULL, and that NULL is what the UPDATE writes.
            string sSQL = @"update setting set SettingValue =(select settingvalue from setting where SettingKey='ApplicantUsesDefaultMailSettings') where SettingKey='DefaultCertifiedMailApplicant'
update setting set SettingValue =(select settingvalue from setting where SettingKey='ApplicantUsesDefaultMailSettings') where SettingKey='DefaultRegularMailApplicant'";
            ExecuteSQL(sSQL);
            // Only the description of the old key is changed; its row and value stay in place.
            UpdateSettingDescription("ApplicantUsesDefaultMailSettings", "Not Used Anymore: use DefaultCertifiedMailApplicant and DefaultRegularMailApplicant instead.");
            return true;
        }

        /// <summary>
        /// Adds the AppendReportImages setting in the Reports category with a value of 'false'. Its
        /// description says that when it is true, reports add to documents with the same
        /// description instead of creating new ones.
        /// </summary>
        public bool UpdateToVersion413()
        {
            AddSetting("AppendReportImages", "if true reports added to cases will not create new document, but append to existing documents with the same description", "Reports", "false");

            return true;
        }

        /// <summary>
        /// Registers the AddAndUpdatePartyLookup right with its display text and the flag true,
        /// through AddRight.
        /// </summary>
        public bool UpdateToVersion414()
        {
            AddRight(TaxDeed.Domain.Entities.RightConstants.AddAndUpdatePartyLookup, "Add And Update Party Lookup", true);

            return true;
        }

        /// <summary>
        /// Adds EnterNewCaseNumbers in the Case category as 'false'. Its description says that when
        /// it is true, the system does not generate case numbers.
        /// </summary>
        public bool UpdateToVersion415()
        {
            AddSetting("EnterNewCaseNumbers", "if true, system does not generate case numbers", "Case", "false");

            return true;
        }

        /// <summary>
        /// Adds AddNewPartyType in the Party category with the value 'interestedparty'. This is the
        /// party type its description says is used when new parties are added.
        /// </summary>
        public bool UpdateToVersion416()
        {
            AddSetting("AddNewPartyType", "Determines which party type is used when adding new parties", "Party", "interestedparty");

            return true;
        }

        /// <summary>
        /// Adds OnlineAuctionReviewPaymentsFirst in the Auction category as 'false'. Its
        /// description says that when it is true, online auction payments are not posted
        /// automatically.
        /// </summary>
        public bool UpdateToVersion417()
        {
            AddSetting("OnlineAuctionReviewPaymentsFirst", "If true, then online auction payments are not posted automatically", "Auction", "false");

            return true;
        }

        /// <summary>
        /// Adds DefaultNonLocalSheriffCertifiedMail in the Auction category with an empty
        /// description and the value 'false'.
        /// </summary>
        public bool UpdateToVersion418()
        {
            AddSetting("DefaultNonLocalSheriffCertifiedMail", "", "Auction", "false");

            return true;
        }

        /// <summary>
        /// Seeds a PartyType row with ProgramControl 'newowner', code 'no', sequence 14, marked
        /// active and not added with new cases.
        /// </summary>
        public bool UpdateToVersion419()
        {
            // The guard matches on ProgramControl, not on Code, so the row is skipped whenever any
            // party type already carries 'newowner'. Version 431 later targets this row by that
            // same ProgramControl value.
            string sSQL = @"

                        if not exists(select * from partytype where ProgramControl='newowner')
                        begin
                        INSERT INTO [dbo].[PartyType]
                                   ([Code]
                                   ,[Description]
                                   ,[Sequence]
                                   ,[ProgramControl]
                                   ,[Active]
                                   ,[CreateByUserId]
                                   ,[CreateDate]
                                   ,[ModifyByUserId]
                                   ,[ModifyDate]
                                   ,[AddWithNewCase])
                             VALUES
                                   ('no'
                                   ,'New Owner'
                                   ,14
                                   ,'newowner'
                                   ,1
                                   ,1
                                   ,getdate()
                                   ,1
                                   ,GETDATE()
                                   ,0)
                        end


                    ";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Redefines note.description as a nullable varchar(5000).
        /// </summary>
        public bool UpdateToVersion420()
        {
            // There is no existence check, because ALTER COLUMN to the same definition can simply
            // be run again.
            string sSQL = @"

                             alter table note alter column description varchar(5000) null
 
                          ";

            ExecuteSQL(sSQL);
            return true;
        }

        /// <summary>
        /// Adds two Auction settings, both 'false'. The first lets struck fees be added for
        /// auctions with no bid, and the second lets the Applicant party be copied as a new owner
        /// in that case. The second relies on the 'newowner' party type seeded in version 419.
        /// </summary>
        public bool UpdateToVersion421()
        {
            AddSetting("AddStruckFeesForNoBidAuctions", "If true, Struck fees will get added for no bid auction results", "Auction", "false");
            AddSetting("AddNewOwnerNoBidAuctions", "If true, Applicant party will be duplicated as new owner for no bid auction results", "Auction", "false");
            return true;
        }

        /// <summary>
        /// Adds a single DisburseCountyHeldToTaxCollector switch in the Finance category. The next
        /// step deletes it and replaces it with per-line switches.
        /// </summary>
        public bool UpdateToVersion422()
        {
            AddSetting("DisburseCountyHeldToTaxCollector", "If true, county held certificates will disburse lines 1-7 to Tax Collector instead of Applicant", "Finance", "false");
            return true;
        }
        /// <summary>
        /// Replaces the single county-held disbursement switch with one switch per certificate
        /// line, Line1 to Line7, plus one for the total certified. Each is added as 'false' in the
        /// Finance category.
        /// </summary>
        public bool UpdateToVersion423()
        {
            // Deleting first means any value set on the old key is discarded, not carried over;
            // each new per-line key starts at 'false'.
            DeleteSetting("DisburseCountyHeldToTaxCollector");
            AddSetting("DisburseCountyHeldLine1ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine2ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine3ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine4ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine5ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine6ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldLine7ToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            AddSetting("DisburseCountyHeldTotalCertifiedToTaxCollector", "If true, county held certificates will disburse this line to Tax Collector instead of Applicant", "Finance", "false");
            return true;
        }

        /// <summary>
        /// Adds ERecordNoSendCaseNumAndParcel in the Finance category as 'false'. Its description
        /// says that when it is true, the case number and ParcelID are withheld from the eRecord
        /// interface.
        /// </summary>
        public bool UpdateToVersion424()
        {
            AddSetting("ERecordNoSendCaseNumAndParcel", "If true, case # and ParcelID will not be passed to eRecord interface", "Finance", "false");
            return true;
        }
        /// <summary>
        /// Adds AllowSheriffBuildingPostings in the Finance category as 'false'; version 428 later
        /// deletes it.
        /// </summary>
        public bool UpdateToVersion425()
        {
            AddSetting("AllowSheriffBuildingPostings", "If true, # of buildings appears next to sheriff postings", "Finance", "false");
            return true;
        }
        /// <summary>
        /// Adds a Buildings int column to Case, with a description, through AddColumn. This step
        /// must run before 427, which writes into the column.
        /// </summary>
        public bool UpdateToVersion426()
        {
            AddColumn("Case", "Buildings", "int", "Number of Buildings Sheriff has to Post to", false);
            return true;
        }
        /// <summary>
        /// Sets Buildings to 1 on every case row, both existing and newly added, because the UPDATE
        /// has no WHERE clause.
        /// </summary>
        public bool UpdateToVersion427()
        {
            // The table name is bracketed because CASE is a reserved word in T-SQL.
            string sSQL = @"
                              update [case] set buildings=1
 
                          ";

            ExecuteSQL(sSQL);
            return true;
        }
        /// <summary>
        /// Removes the AllowSheriffBuildingPostings setting added in version 425. The
        /// Case.Buildings column and its values from 426 and 427 remain.
        /// </summary>
        public bool UpdateToVersion428()
        {
            DeleteSetting("AllowSheriffBuildingPostings");
            return true;
        }
        /// <summary>
        /// Adds DefaultRegularMail and DefaultCertifiedMail bit columns to PartyType. Version 430
        /// fills them from the existing settings.
        /// </summary>
        public bool UpdateToVersion429()
        {
            AddColumn("PartyType", "DefaultRegularMail", "bit", "Default Regular Mail Setting for this party type", false);
            AddColumn("PartyType", "DefaultCertifiedMail", "bit", "Default Certified Mail Setting for this party type", false);
            return true;
        }
        /// <summary>
        /// Fills the PartyType mail-default columns added in 429 from the current settings, so each
        /// party type carries its own default.
        /// </summary>
        public bool UpdateToVersion430()
        {
            // The UPDATEs run in order. First every row is set to 0. Next, rows whose
            // ProgramControl is NULL or outside the listed system types get the general defaults.
            // Last, the applicant row gets the applicant defaults that version 412 created. The
            // listed types other than applicant keep 0. The explicit "is null or" is needed
            // because NOT IN evaluates to unknown for a NULL ProgramControl, which would otherwise
            // skip those rows. For example, if GetDefaultRegularMail() is true and
            // DefaultCertifiedMailApplicant is false, the general rows get DefaultRegularMail = 1
            // and the applicant row gets DefaultCertifiedMail = 0.
            string sSQL = @"
                              update partytype set DefaultRegularMail=0, DefaultCertifiedMail=0

                              update PartyType set DefaultRegularMail = " + (Settings.GetDefaultRegularMail() ? 1 : 0).ToString() + @" where ProgramControl is null or  ProgramControl not in ('applicant', 'taxcollector', 'clerk', 'postoffice', 'newspaper', 'sheriff', 'buyer', 'bidder')

                              update PartyType set DefaultCertifiedMail = " + (Settings.GetDefaultCertifiedMail() ? 1 : 0).ToString() + @" where ProgramControl is null or ProgramControl not in ('applicant', 'taxcollector', 'clerk', 'postoffice', 'newspaper', 'sheriff', 'buyer', 'bidder')
 
                              update PartyType set DefaultRegularMail = " + (Settings.DefaultRegularMailApplicant ? 1 : 0).ToString() + @" where ProgramControl  in ('applicant')

                              update PartyType set DefaultCertifiedMail = " + (Settings.DefaultCertifiedMailApplicant ? 1 : 0).ToString() + @" where ProgramControl  in ('applicant')

                          ";

            // Each boolean has already been turned into the literal 1 or 0 in the text, so the
            // script that runs contains only constants.
            ExecuteSQL(sSQL);
            return true;
        }
        /// <summary>
        /// Clears both mail defaults on the 'newowner' party type. That type is not in version
        /// 430's list of system types, so 430 gave it the general defaults; this step sets it back
        /// to 0.
        /// </summary>
        public bool UpdateToVersion431()
        {
            string sSQL = @"
                              update partytype set DefaultRegularMail=0, DefaultCertifiedMail=0 where ProgramControl='newowner'

                            

                          ";

            ExecuteSQL(sSQL);
            return true;
        }
    }
}

/*
 * Schema upgrade steps that move the database from version 71 to 83. Each step is a public method
 * of the partial repository class that builds a T-SQL script and passes it to ExecuteSQL; version
 * 80 instead calls ImportFeeXMLFile. Methods that add columns first call DoesFieldExist and skip
 * their script when the column is already there, so running them again changes nothing. The steps
 * that create or drop tables have no such check and expect the schema exactly as the previous step
 * left it. Later steps alter tables that earlier ones create (72 and 77 rely on 71 and 75, 76 on
 * 75, 81 on 78), so the methods must run in ascending order.
 */
using System;
using System.Data.SqlClient;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
  public partial class DBChangesRepository : IDBChangesRepository
   {
        /// <summary>
        /// Creates the PartyLookup table, its column descriptions, defaults and two secondary
        /// indexes. Nothing checks whether the table exists first, so this step expects a database
        /// that has never had PartyLookup.
        /// </summary>
        public bool UpdateToVersion71()
        {
            // The script has no GO separators. Column defaults are added after the CREATE TABLE,
            // so any row inserted without Active or Business gets 0 rather than NULL. The
            // nonclustered indexes on PartyTypeId and PartyName serve lookups by type and by name.
            // The sp_addextendedproperty calls only store description metadata and do not change
            // behaviour.
            string TableUpgrade = @"
 
                 CREATE TABLE [dbo].[PartyLookup](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [Active] [bit] NULL,
	                [Code] [varchar](255) NULL,
	                [PartyTypeId] [bigint] NULL,
	                [PartyName] [varchar](255) NULL,
	                [CareOf] [varchar](255) NULL,
	                [Address1] [varchar](255) NULL,
	                [Address2] [varchar](255) NULL,
	                [City] [varchar](255) NULL,
	                [State] [varchar](255) NULL,
	                [Zip] [varchar](255) NULL,
	                [Country] [varchar](255) NULL,
	                [Phone] [varchar](255) NULL,
	                [Fax] [varchar](255) NULL,
	                [Email] [varchar](255) NULL,
	                [TaxNumber] [varchar](255) NULL,
	                [Business] [bit] NULL,
                 CONSTRAINT [PK_PartyLookup] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
                ) ON [PRIMARY]

 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Id'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Active' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Active'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to PartyType table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'PartyTypeId'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Careof' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'CareOf'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'country' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Country'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Phone' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Phone'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Fax' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Fax'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'EMail' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Email'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'SSN or Tax Number for Business' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'TaxNumber'
 

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Flag to indicate this is a business' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'PartyLookup', @level2type=N'COLUMN',@level2name=N'Business'
 

                ALTER TABLE [dbo].[PartyLookup] ADD  CONSTRAINT [DF_PartyLookup_Active]  DEFAULT ((0)) FOR [Active]
 

                ALTER TABLE [dbo].[PartyLookup] ADD  CONSTRAINT [DF_PartyLookup_Business]  DEFAULT ((0)) FOR [Business]
 

                CREATE NONCLUSTERED INDEX [IX_PartyLookup_PartyTypeId] ON [dbo].[PartyLookup] 
                (
	                [PartyTypeId] ASC
                )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]

                CREATE NONCLUSTERED INDEX [IX_PartyLookup_PartyName] ON [dbo].[PartyLookup] 
                (
	                [PartyName] ASC
                )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
 
                        ";
            // The whole script goes to ExecuteSQL in a single call.
            ExecuteSQL(TableUpgrade);
            // The method returns true once ExecuteSQL returns; nothing here checks what the script
            // did.
            return true;
        }

        /// <summary>
        /// Adds the create/modify audit columns to PartyLookup, which step 71 created.
        /// </summary>
        public bool UpdateToVersion72()
        {
            ////making sure user has not already run this scripting
            if (!DoesFieldExist("[PartyLookup]", "CreateByUserId"))
            {
                // CreateByUserId and CreateDate are NOT NULL with inline defaults, so SQL Server
                // fills existing rows with 0 and the current time as it adds them. ModifyByUserId
                // and ModifyDate are added as nullable columns and get their defaults only
                // afterwards, so existing rows keep NULL there. Only new inserts that omit them
                // get 0 and getdate(). For example, a row already present before the upgrade reads
                // CreateByUserId 0, CreateDate at upgrade time, ModifyByUserId NULL and ModifyDate
                // NULL.
                string TableUpgrade = @"
 
                 ALTER TABLE dbo.PartyLookup ADD
	                CreateByUserId bigint NOT NULL CONSTRAINT DF_PartyLookup_CreateByUserId DEFAULT ((0)),
	                CreateDate datetime NOT NULL CONSTRAINT DF_PartyLookup_CreateDate DEFAULT (getdate()),
	                ModifyByUserId bigint NULL,
	                ModifyDate datetime NULL
                              
                EXECUTE sp_addextendedproperty N'MS_Description',N'FK to User, indicates user that created the record.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'CreateByUserId'
                               
                EXECUTE sp_addextendedproperty N'MS_Description', N'Date/Time stamp record was inserted into table.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'CreateDate'
                              
                EXECUTE sp_addextendedproperty N'MS_Description', N'FK to User, indicates user that modified the record.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'ModifyByUserId'
                               
                EXECUTE sp_addextendedproperty N'MS_Description',N'Date/Time stamp record was modified.', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'ModifyDate'
                
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_ModifyByUserId DEFAULT ((0)) FOR ModifyByUserId
                
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_ModifyDate DEFAULT (getdate()) FOR ModifyDate
 
                        ";
                // Runs only when CreateByUserId is missing. The script is therefore treated as
                // all-or-nothing: a database that has CreateByUserId but lacks the other three
                // columns would be skipped.
                ExecuteSQL(TableUpgrade);
            }
            // Returns true whether the script ran or was skipped.
            return true;
        }

        /// <summary>
        /// Adds a nullable PartyLookupId column on Party, which links a party row to the table
        /// created in step 71.
        /// </summary>
        public bool UpdateToVersion73()
        {
            ////making sure user has not already run this scripting
            if (!DoesFieldExist("[Party]", "PartyLookupId"))
            {
                // The column is added nullable and its default is bound later, so existing Party
                // rows keep NULL. Only rows inserted later without a value get 0. Code that reads
                // this column must therefore treat both NULL and 0 as "no lookup".
                string TableUpgrade = @"
 
                        ALTER TABLE dbo.Party ADD
	                        PartyLookupId bigint NULL
                                            
                        EXECUTE sp_addextendedproperty N'MS_Description',N'FK to PartyLookup Table', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'PartyLookupId'
                        
                        ALTER TABLE dbo.Party ADD CONSTRAINT
	                        DF_Party_PartyLookupId DEFAULT 0 FOR PartyLookupId
 
                        ";
                // Runs only when DoesFieldExist reports no PartyLookupId on Party.
                ExecuteSQL(TableUpgrade);
            }
            return true;
        }
        
        /// <summary>
        /// Adds WindowsVersion to VersionInfo, guarded the same way as the other column additions.
        /// </summary>
        public bool UpdateToVersion74()
        {
            if (!DoesFieldExist("[VersionInfo]", "WindowsVersion"))
            {
                // The default is an empty string, but it is bound after the column is added.
                // Existing VersionInfo rows therefore hold NULL, and only new rows that omit the
                // column get ''.
                string TableUpgrade = @"
 
                        ALTER TABLE dbo.VersionInfo ADD
	                        WindowsVersion varchar(50) NULL
                                               
                        EXECUTE sp_addextendedproperty N'MS_Description', N'Minimum Required Windows Version', N'SCHEMA', N'dbo', N'TABLE', N'VersionInfo', N'COLUMN', N'WindowsVersion'
                        
                        ALTER TABLE dbo.VersionInfo ADD CONSTRAINT
	                        DF_VersionInfo_WindowsVersion DEFAULT '' FOR WindowsVersion
 
                        ";
                // Executed only on the first run; later runs find the column and skip it.
                ExecuteSQL(TableUpgrade);
            }
            return true;
        }
        
/// <summary>
/// Creates CaseAuctionDate, which holds one auction sale date and up to four advertising dates per
/// row, keyed to a case by CaseId. Like step 71, it does not check whether the table already
/// exists. Steps 76 and 77 both alter this table.
/// </summary>
public bool UpdateToVersion75() {
            // CreateByUserId and CreateDate are NOT NULL, so inserts depend on the defaults 0 and
            // getdate() when callers omit them. ModifyByUserId and ModifyDate also get defaults of
            // 0 and getdate(), so a fresh insert that omits them records a modify stamp equal to
            // the create time rather than NULL. The index on CaseId supports fetching the dates
            // for a case.
            string TableUpgrade = @"
 
                 CREATE TABLE [dbo].[CaseAuctionDate](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [CaseId] [bigint] NULL,
	                [AuctionSaleDate] [datetime] NULL,
	                [AdvertisingDate1] [datetime] NULL,
	                [AdvertisingDate2] [datetime] NULL,
	                [AdvertisingDate3] [datetime] NULL,
	                [AdvertisingDate4] [datetime] NULL,
	                [CreateByUserId] [bigint] NOT NULL,
	                [CreateDate] [datetime] NOT NULL,
	                [ModifyByUserId] [bigint] NULL,
	                [ModifyDate] [datetime] NULL,
                 CONSTRAINT [PK_CaseAuctionDate] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                ) ON [PRIMARY]

               

                ALTER TABLE [dbo].[CaseAuctionDate] ADD  CONSTRAINT [DF_CaseAuctionDate_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
                

                ALTER TABLE [dbo].[CaseAuctionDate] ADD  CONSTRAINT [DF_CaseAuctionDate_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
                

                ALTER TABLE [dbo].[CaseAuctionDate] ADD  CONSTRAINT [DF_CaseAuctionDate_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
               

                ALTER TABLE [dbo].[CaseAuctionDate] ADD  CONSTRAINT [DF_CaseAuctionDate_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'Id'
                
                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to Case Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'CaseId'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Auction Date' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'AuctionSaleDate'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'AdvertisingDate1' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'AdvertisingDate1'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'AdvertisingDate2' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'AdvertisingDate2'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'AdvertisingDate3' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'AdvertisingDate3'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'AdvertisingDate4' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'AdvertisingDate4'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
              

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'CreateDate'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
               

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseAuctionDate', @level2type=N'COLUMN',@level2name=N'ModifyDate'
               
                CREATE NONCLUSTERED INDEX [IX_CaseAuctionDate_CaseId] ON [dbo].[CaseAuctionDate]
                (
	                [CaseId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

 
                        ";
            // Sent as one script; the foreign key to Case is added separately in step 76.
            ExecuteSQL(TableUpgrade);
            return true;
        }
        /// <summary>
        /// Adds the foreign key from CaseAuctionDate.CaseId to Case.Id in a form that SQL Server
        /// does not enforce.
        /// </summary>
        public bool UpdateToVersion76()
        {
            // WITH NOCHECK skips validating rows that already exist. The following NOCHECK
            // CONSTRAINT then disables the key, so later inserts and updates are not checked
            // either. A CaseId with no matching Case row is therefore accepted. NOT FOR
            // REPLICATION means replication agents would also bypass the key if it were
            // re-enabled.
            string TableUpgrade = @"
 
                 ALTER TABLE dbo.CaseAuctionDate WITH NOCHECK ADD CONSTRAINT
	                FK_CaseAuctionDate_Case FOREIGN KEY
	                (
	                CaseId
	                ) REFERENCES dbo.[Case]
	                (
	                Id
	                ) ON UPDATE  NO ACTION 
	                 ON DELETE  NO ACTION 
	                 NOT FOR REPLICATION

                
                ALTER TABLE dbo.CaseAuctionDate
	                NOCHECK CONSTRAINT FK_CaseAuctionDate_Case
 
                        ";
            // No guard applies here; the script expects that FK_CaseAuctionDate_Case does not
            // exist yet.
            ExecuteSQL(TableUpgrade);
            return true;
        }
        /// <summary>
        /// Adds AuctionDateId to CaseAuctionDate, with its index, when the column is absent.
        /// </summary>
        public bool UpdateToVersion77()
        {
            // The existence check covers only the column. The index is created in the same script,
            // so both are added together or both skipped.
            if (!DoesFieldExist("[CaseAuctionDate]", "AuctionDateId"))
            {
                // As in the other column steps, the default of 0 applies only to later inserts,
                // and existing rows keep NULL. The nonclustered index supports finding case rows
                // by AuctionDateId.
                string TableUpgrade = @"
 
                        ALTER TABLE dbo.CaseAuctionDate ADD
	                          AuctionDateId bigint NULL
                                            
                        EXECUTE sp_addextendedproperty N'MS_Description', N'FK to AuctionDate Table', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'AuctionDateId'
                        
                        ALTER TABLE dbo.CaseAuctionDate ADD CONSTRAINT
	                        DF_CaseAuctionDate_AuctionDateId DEFAULT 0 FOR AuctionDateId
 
                        CREATE NONCLUSTERED INDEX [IX_CaseAuctionDate_AuctionDateId] ON [dbo].[CaseAuctionDate]
                                    (
	                                    [AuctionDateId] ASC
                                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

                        ";
                // Executed only when the column was missing.
                ExecuteSQL(TableUpgrade);
            }
            return true;
        }
        
        /// <summary>
        /// Creates CaseReceipt, which pairs a CaseId with a ReceiptId and carries the audit
        /// columns. Its foreign key to Case is added inside the same script, unlike
        /// CaseAuctionDate, which needed a separate step.
        /// </summary>
        public bool UpdateToVersion78()
        {
            // The key to Case is added WITH NOCHECK and then disabled, the same pattern as step
            // 76, so CaseId values are not enforced. ReceiptId has no foreign key at all, only an
            // index. The two indexes on CaseId and ReceiptId support lookups in either direction.
            // The table is created without an existence check.
            string TableUpgrade = @"
 
                 CREATE TABLE [dbo].[CaseReceipt](
	                    [Id] [bigint] IDENTITY(1,1) NOT NULL,
                        [CaseId] [bigint] NULL,
	                    [ReceiptId] [bigint] NULL,	                  
	                    [CreateByUserId] [bigint] NOT NULL,
	                    [CreateDate] [datetime] NOT NULL,
	                    [ModifyByUserId] [bigint] NULL,
	                    [ModifyDate] [datetime] NULL,
                     CONSTRAINT [PK_CaseReceipt] PRIMARY KEY CLUSTERED 
                    (
	                    [Id] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                    ) ON [PRIMARY]

                    

                    ALTER TABLE [dbo].[CaseReceipt] ADD  CONSTRAINT [DF_CaseReceipt_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
                    

                    ALTER TABLE [dbo].[CaseReceipt] ADD  CONSTRAINT [DF_CaseReceipt_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
                    

                    ALTER TABLE [dbo].[CaseReceipt] ADD  CONSTRAINT [DF_CaseReceipt_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
                    

                    ALTER TABLE [dbo].[CaseReceipt] ADD  CONSTRAINT [DF_CaseReceipt_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
                    

                    ALTER TABLE [dbo].[CaseReceipt]  WITH NOCHECK ADD  CONSTRAINT [FK_CaseReceipt_Case] FOREIGN KEY([CaseId])
                    REFERENCES [dbo].[Case] ([Id])
                    NOT FOR REPLICATION 
                    

                    ALTER TABLE [dbo].[CaseReceipt] NOCHECK CONSTRAINT [FK_CaseReceipt_Case]
                    

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'Id'
                    

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to Receipt Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'ReceiptId'
                   

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to Caser Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'CaseId'
                    

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
                   

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'CreateDate'
                    

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
                  

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceipt', @level2type=N'COLUMN',@level2name=N'ModifyDate'
                   

                    CREATE NONCLUSTERED INDEX [IX_CaseReceipt_caseid] ON [dbo].[CaseReceipt]
                    (
	                    [CaseId] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                   

                    CREATE NONCLUSTERED INDEX [IX_CaseReceipt_receiptid] ON [dbo].[CaseReceipt]
                    (
	                    [ReceiptId] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                    

 
                        ";
            // The table must exist before step 81 adds PartyId to it.
            ExecuteSQL(TableUpgrade);
            return true;
        }


        /// <summary>
        /// Drops the ReceiptCase table. Case-to-receipt links are held in CaseReceipt from step 78
        /// onward.
        /// </summary>
        public bool UpdateToVersion79()
        {
            // The plain DROP TABLE has no IF EXISTS, so this step expects ReceiptCase to be
            // present when it runs.
            string TableUpgrade = @"
 
                 Drop Table ReceiptCase
 
                        ";
            // Executed unconditionally.
            ExecuteSQL(TableUpgrade);
            return true;
        }

        /// <summary>
        /// This step runs no SQL of its own; it delegates entirely to ImportFeeXMLFile.
        /// </summary>
        public bool UpdateToVersion80()
        {

            // Passes the file name Update80.xml and the flag true. The method returns true as soon
            // as this call returns, so no result from the import reaches the caller.
            this.ImportFeeXMLFile("Update80.xml", true);
          
            return true;
        }
       
        /// <summary>
        /// Adds PartyId to CaseReceipt so that a receipt link can record a party.
        /// </summary>
        public bool UpdateToVersion81()
        {

            ////making sure user has not already run this scripting
            if (!DoesFieldExist("[CaseReceipt]", "PartyId"))
            {
                // The default of 0 binds after the column is added. CaseReceipt rows created
                // before this step keep NULL, and only later inserts that omit PartyId get 0.
                string TableUpgrade = @"
                              
                                ALTER TABLE dbo.CaseReceipt ADD
	                                PartyId bigint NULL
                                                            
                                EXECUTE sp_addextendedproperty N'MS_Description', N'FK to Party Table', N'SCHEMA', N'dbo', N'TABLE', N'CaseReceipt', N'COLUMN', N'PartyId'
                                
                                ALTER TABLE dbo.CaseReceipt ADD CONSTRAINT
	                                DF_CaseReceipt_PartyId DEFAULT 0 FOR PartyId
                              
                              ";
                // Skipped on reruns, once DoesFieldExist finds PartyId.
                ExecuteSQL(TableUpgrade);
            }
            return true;
        }
      

        /// <summary>
        /// Seeds the Locations setting. The guard sits inside the SQL itself rather than in a
        /// DoesFieldExist call.
        /// </summary>
        public bool UpdateToVersion82()
        {
            // IF NOT EXISTS on SettingKey makes the step safe to repeat: a second run inserts
            // nothing, and a Locations row already present keeps its value instead of being reset
            // to Main. The row is stamped with user id 1 for both create and modify, and with the
            // current time.
            string TableUpgrade = @"
 
                         IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'Locations')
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
                                       ('Locations'
                                       ,'Main'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Search')
                            END
 
                        ";
            // Always sent; the SQL's IF NOT EXISTS decides whether a row is inserted.
            ExecuteSQL(TableUpgrade);
            return true;
        }

        /// <summary>
        /// Adds a Location column to four tables: Closeout, Receipt, Case and ReceiptGL. Each table
        /// has its own DoesFieldExist check and script, so a database that already has the column
        /// on some tables gets it added only where it is missing. For example, if only Receipt has
        /// it, three scripts run.
        /// </summary>
        public bool UpdateToVersion83()
        {
            //Closeout
            ////making sure user has not already run this scripting
            if (!DoesFieldExist("[Closeout]", "Location"))
            {
                // The empty-string default binds after the nullable column is added, so existing
                // Closeout rows hold NULL and new rows that omit Location hold ''.
                string TableUpgrade = @"
                              
                                    ALTER TABLE dbo.Closeout ADD
	                                    Location varchar(255) NULL
                                   
                                    EXECUTE sp_addextendedproperty N'MS_Description', N'Location', N'SCHEMA', N'dbo', N'TABLE', N'Closeout', N'COLUMN', N'Location'
                                   
                                    ALTER TABLE dbo.Closeout ADD CONSTRAINT
	                                    DF_Closeout_Location DEFAULT '' FOR Location
                                     
                                                                
                              ";
                ExecuteSQL(TableUpgrade);
            }
            // Receipt
            if (!DoesFieldExist("[Receipt]", "Location"))
            {
                // This script is the same as the Closeout one, applied to Receipt.
                string TableUpgrade = @"
                              
                                    ALTER TABLE dbo.Receipt ADD
	                                    Location varchar(255) NULL
                                
                                    EXECUTE sp_addextendedproperty N'MS_Description', N'Location', N'SCHEMA', N'dbo', N'TABLE', N'Receipt', N'COLUMN', N'Location'
                                   
                                    ALTER TABLE dbo.Receipt ADD CONSTRAINT
	                                    DF_Receipt_Location DEFAULT '' FOR Location
                                     
                                                                
                              ";
                ExecuteSQL(TableUpgrade);
            }

            // Cases Location
            if (!DoesFieldExist("[Case]", "Location"))
            {
                // Case is bracketed because CASE is a reserved word in T-SQL. The same applies in
                // the DoesFieldExist argument, and the extended property names the table without
                // brackets.
                string TableUpgrade = @"
                              
                                    ALTER TABLE dbo.[Case] ADD
	                                    Location varchar(255) NULL
                             
                                    EXECUTE sp_addextendedproperty N'MS_Description',N'Location', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'Location'
                                    
                                    ALTER TABLE dbo.[Case] ADD CONSTRAINT
	                                    DF_Case_Location DEFAULT '' FOR Location
                                     
                                                                
                              ";
                ExecuteSQL(TableUpgrade);
            }
            
            ////ReceiptGL
            if (!DoesFieldExist("[ReceiptGL]", "Location"))
            {
                // This is the last of the four; existing ReceiptGL rows likewise keep NULL in
                // Location.
                string TableUpgrade = @"
                              
                                    ALTER TABLE dbo.ReceiptGL ADD
	                                    Location varchar(255) NULL
                            
                                    EXECUTE sp_addextendedproperty N'MS_Description', N'Location', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'Location'
                                   
                                    ALTER TABLE dbo.ReceiptGL ADD CONSTRAINT
	                                    DF_ReceiptGL_Location DEFAULT '' FOR Location
                                     
                                                                
                              ";
                ExecuteSQL(TableUpgrade);
            }
            // Returns true whichever of the four scripts ran.
            return true;
        }

    }
}

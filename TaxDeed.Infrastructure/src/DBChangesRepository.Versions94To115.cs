/*
 * Upgrades a SQL Server database schema and its seed data from version 93 through 115, one public
 * method per version step. Each method either builds a T-SQL script as a verbatim string and
 * passes it to ExecuteSQL, or passes an XML file name to ImportReportXMLFile. It then returns
 * true. No method catches an exception from those helpers, so a thrown exception is the only
 * failure signal. Steps depend on numeric order: 104 indexes the SheriffId column that 103 adds.
 * Some steps guard with DoesFieldExist or IF NOT EXISTS so a repeat run skips work; the rest
 * assume their objects are absent.
 */
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Entities;
using System.IO;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /*
         * Database update methods to upgrade between versions
         */
        #region Database Version Updates
        // update from 93 to 94
        public bool UpdateToVersion94()
        {
            // Creates two link tables of identical shape, CaseCheckRequestFee and CaseReceiptFee.
            // Each pairs a parent id (CaseCheckRequestId or CaseReceiptId) with a CaseFeeId and an
            // Amount, and adds the usual create and modify audit columns. For each table the
            // script adds column defaults, MS_Description extended properties, a foreign key to
            // the parent table and nonclustered indexes on both id columns. There is no existence
            // check, so the step expects neither table to exist yet. The parent tables
            // CaseCheckRequest and CaseReceipt must already exist, or the foreign key statements
            // fail.
            var strSql =
              @"
 
                 
                CREATE TABLE [dbo].[CaseCheckRequestFee](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [CaseCheckRequestId] [bigint] NULL,
	                [CaseFeeId] [bigint] NULL,
	                [Amount] [money] NULL,
	                [CreateByUserId] [bigint] NOT NULL,
	                [CreateDate] [datetime] NOT NULL,
	                [ModifyByUserId] [bigint] NULL,
	                [ModifyDate] [datetime] NULL,
                 CONSTRAINT [PK_CaseCheckRequestFee] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                ) ON [PRIMARY]

                

                ALTER TABLE [dbo].[CaseCheckRequestFee] ADD  CONSTRAINT [DF_CaseCheckRequestFee_Amount]  DEFAULT ('') FOR [Amount]
                

                ALTER TABLE [dbo].[CaseCheckRequestFee] ADD  CONSTRAINT [DF_CaseCheckRequestFee_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
                

                ALTER TABLE [dbo].[CaseCheckRequestFee] ADD  CONSTRAINT [DF_CaseCheckRequestFee_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
                

                ALTER TABLE [dbo].[CaseCheckRequestFee] ADD  CONSTRAINT [DF_CaseCheckRequestFee_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
                

                ALTER TABLE [dbo].[CaseCheckRequestFee] ADD  CONSTRAINT [DF_CaseCheckRequestFee_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'Id'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to CaseCheckRequest Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'CaseCheckRequestId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to CaseFee Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'CaseFeeId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Amount' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'Amount'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'CreateDate'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseCheckRequestFee', @level2type=N'COLUMN',@level2name=N'ModifyDate'
                
                    ALTER TABLE dbo.CaseCheckRequestFee WITH NOCHECK ADD CONSTRAINT
	                    FK_CaseCheckRequestFee_CaseCheckRequest FOREIGN KEY
	                    (
	                    CaseCheckRequestId
	                    ) REFERENCES dbo.CaseCheckRequest
	                    (
	                    Id
	                    ) ON UPDATE  NO ACTION 
	                     ON DELETE  NO ACTION 
	                     NOT FOR REPLICATION

                    
                    ALTER TABLE dbo.CaseCheckRequestFee
	                    NOCHECK CONSTRAINT FK_CaseCheckRequestFee_CaseCheckRequest  

                CREATE NONCLUSTERED INDEX [IX_CaseCheckRequestFee_CaseCheckRequestId] ON [dbo].[CaseCheckRequestFee]
                (
	                [CaseCheckRequestId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                

                CREATE NONCLUSTERED INDEX [IX_CaseCheckRequestFee_CaseFeeId] ON [dbo].[CaseCheckRequestFee]
                (
	                [CaseFeeId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                
 
                CREATE TABLE [dbo].[CaseReceiptFee](
	                [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                [CaseReceiptId] [bigint] NULL,
	                [CaseFeeId] [bigint] NULL,
	                [Amount] [money] NULL,
	                [CreateByUserId] [bigint] NOT NULL,
	                [CreateDate] [datetime] NOT NULL,
	                [ModifyByUserId] [bigint] NULL,
	                [ModifyDate] [datetime] NULL,
                 CONSTRAINT [PK_CaseReceiptFee] PRIMARY KEY CLUSTERED 
                (
	                [Id] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                ) ON [PRIMARY]
 
                ALTER TABLE [dbo].[CaseReceiptFee] ADD  CONSTRAINT [DF_CaseReceiptFee_Amount]  DEFAULT ('') FOR [Amount]
                

                ALTER TABLE [dbo].[CaseReceiptFee] ADD  CONSTRAINT [DF_CaseReceiptFee_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
                

                ALTER TABLE [dbo].[CaseReceiptFee] ADD  CONSTRAINT [DF_CaseReceiptFee_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
                

                ALTER TABLE [dbo].[CaseReceiptFee] ADD  CONSTRAINT [DF_CaseReceiptFee_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
                

                ALTER TABLE [dbo].[CaseReceiptFee] ADD  CONSTRAINT [DF_CaseReceiptFee_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
                 
                ALTER TABLE [dbo].[CaseReceiptFee]  WITH NOCHECK ADD  CONSTRAINT [FK_CaseReceiptFee_CaseReceipt] FOREIGN KEY([CaseReceiptId])
                REFERENCES [dbo].[CaseReceipt] ([Id]) ON UPDATE  NO ACTION 
	                     ON DELETE  NO ACTION 
                NOT FOR REPLICATION 
                

                ALTER TABLE [dbo].[CaseReceiptFee] NOCHECK CONSTRAINT [FK_CaseReceiptFee_CaseReceipt]
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'Id'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to CaseReceipt Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'CaseReceiptId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to CaseFee Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'CaseFeeId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Amount' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'Amount'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'CreateDate'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
                

                EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'CaseReceiptFee', @level2type=N'COLUMN',@level2name=N'ModifyDate'
                

                CREATE NONCLUSTERED INDEX [IX_CaseReceiptFee_CaseReceiptId] ON [dbo].[CaseReceiptFee]
                (
	                [CaseReceiptId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                

                CREATE NONCLUSTERED INDEX [IX_CaseReceiptFee_FeeId] ON [dbo].[CaseReceiptFee]
                (
	                [CaseFeeId] ASC
                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                

 
                        ";
            // In the script passed here, each foreign key is added WITH NOCHECK, so existing rows
            // are not validated. The NOCHECK CONSTRAINT statement after it then disables the key,
            // so later inserts and updates are not checked against the parent either. NOT FOR
            // REPLICATION excludes replication agents as well. CaseFeeId gets an index in both
            // tables but no foreign key. The getdate() defaults stamp CreateDate and ModifyDate,
            // and the 0 defaults fill the user id columns, whenever an insert leaves them out.
            ExecuteSQL(strSql);
            // Reached only after ExecuteSQL returns normally, so true here means just that no
            // exception was thrown.
            return true;
        }

        // update from 94 to 95
        public bool UpdateToVersion95()
        {
            // Adds nullable CheckNumber (varchar(255)) and CheckDate columns to CaseCheckRequest
            // and documents both with extended properties. Existing rows get NULL in both columns,
            // and no default is set, so new rows also stay NULL unless given values. There is no
            // existence check, so a database that already has CheckNumber makes the ALTER raise an
            // error instead of skipping.
            var strSql =
              @"
 
                    ALTER TABLE dbo.CaseCheckRequest ADD
	                    CheckNumber varchar(255) NULL,
	                    CheckDate datetime NULL
                                     
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Check Number Issued', N'SCHEMA', N'dbo', N'TABLE', N'CaseCheckRequest', N'COLUMN', N'CheckNumber'
                    
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Date Check was issued', N'SCHEMA', N'dbo', N'TABLE', N'CaseCheckRequest', N'COLUMN', N'CheckDate'
                     
 
                        ";
            // The ALTER and both sp_addextendedproperty calls travel in this one string. The
            // property calls name the new columns, so they only make sense after the ALTER has
            // added them.
            ExecuteSQL(strSql);
            return true;
        }
        // update from 95 to 96
        public bool UpdateToVersion96()
        {
            // Only CheckRequestId on ReceiptGL is probed. When DoesFieldExist reports it present,
            // the whole script, including its extended property, is skipped, which makes the step
            // safe to repeat.
            if (!DoesFieldExist("[ReceiptGL]", "CheckRequestId"))
            {
                // Adds a nullable bigint CheckRequestId to ReceiptGL with a description. No
                // foreign key, index or default is created, so existing and new rows hold NULL
                // until code writes a value.
                var strSql =
                  @"
 
                                ALTER TABLE dbo.ReceiptGL ADD
	                                CheckRequestId bigint NULL
                                                            
                                EXECUTE sp_addextendedproperty N'MS_Description',N'FK to CheckRequest Table', N'SCHEMA', N'dbo', N'TABLE', N'ReceiptGL', N'COLUMN', N'CheckRequestId'
                               
 
                        ";
                ExecuteSQL(strSql);
            }
            // Returned both after the ALTER runs and when the column already existed, so callers
            // cannot tell which path was taken.
            return true;
        }
        
        // update from 96 to 97
        public bool UpdateToVersion97()
        {
            // The guard tests only CashierByUserId. If that column exists, the other three columns
            // (CashierDate, VoidByUserId, VoidDate) are assumed present and nothing is added. A
            // database holding just some of the four is left as it is.
            if (!DoesFieldExist("[CheckRequest]", "CashierByUserId"))
            {
                // The defaults of 0 on CashierByUserId and VoidByUserId are attached after the
                // nullable columns already exist, and without WITH VALUES. They therefore fill
                // only rows inserted later without a value, while rows that existed before keep
                // NULL. As a result, readers of these columns can meet both NULL and 0 where no
                // user is recorded. CashierDate and VoidDate get no default at all.
                var strSql =
                  @"
 
                                ALTER TABLE dbo.CheckRequest ADD
	                                CashierByUserId bigint NULL,
	                                CashierDate datetime NULL,
	                                VoidByUserId bigint NULL,
	                                VoidDate datetime NULL
                               
                                
                                EXECUTE sp_addextendedproperty N'MS_Description', N'FK to User, indicates user that cashiered the receipt open for modifications.', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CashierByUserId'
                                                          
                                EXECUTE sp_addextendedproperty N'MS_Description',N'Date receipt was cashiered', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'CashierDate'
                             
                                EXECUTE sp_addextendedproperty N'MS_Description', N'FK to User, indicates user that voided the receipt.', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'VoidByUserId'
                              
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Date/time receipt was voided.', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'VoidDate'
                                
                                ALTER TABLE dbo.CheckRequest ADD CONSTRAINT
	                                DF_CheckRequest_CashierByUserId DEFAULT ((0)) FOR CashierByUserId
                                
                                ALTER TABLE dbo.CheckRequest ADD CONSTRAINT
	                                DF_CheckRequest_VoidByUserId DEFAULT ((0)) FOR VoidByUserId
                               
 
                        ";
                ExecuteSQL(strSql);
            }
            return true;
        }


        /// <summary>
        /// Version 98 adds a nullable PriorCashierDate datetime to CheckRequest, with a description
        /// and no default.
        /// </summary>
        public bool UpdateToVersion98()
        {
            // Guarded on the column itself, so a second run finds PriorCashierDate and does
            // nothing.
            if (!DoesFieldExist("[CheckRequest]", "PriorCashierDate"))
            {
                var strSql =
                  @"
 
                                ALTER TABLE dbo.CheckRequest ADD
	                                PriorCashierDate datetime NULL
                              
                                EXECUTE sp_addextendedproperty N'MS_Description', N'date receipt was last cashiered', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'PriorCashierDate'
                                 
                               
 
                        ";
                ExecuteSQL(strSql);
            }
            return true;
        }

        /// <summary>
        /// Seeds the Setting row CheckRequestPaymentType with value 'CheckRequest' in category
        /// Finance. The IF NOT EXISTS test looks at SettingKey alone, so an existing row with that
        /// key is left untouched even if its value differs, and a rerun adds no duplicate. Both
        /// user id columns are written as 1, and both dates as getdate() at run time.
        /// </summary>
        public bool UpdateToVersion99()
        {
            var strSql =
              @"
 
                             IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CheckRequestPaymentType')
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
                                           ('CheckRequestPaymentType'
                                           ,'CheckRequest'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        public bool UpdateToVersion100()
        {
            // Adds a nullable varchar(255) Location to CheckRequest, skipped when the column
            // already exists. The empty-string default applies only to rows inserted afterwards
            // without a Location; rows already present keep NULL because the constraint is added
            // after the column.
            if (!DoesFieldExist("[CheckRequest]", "Location"))
            {
                var strSql =
                  @"
 
                                ALTER TABLE dbo.CheckRequest ADD
	                                Location varchar(255) NULL
                                                                               
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Location', N'SCHEMA', N'dbo', N'TABLE', N'CheckRequest', N'COLUMN', N'Location'
                                
                                ALTER TABLE dbo.CheckRequest ADD CONSTRAINT
	                                DF_CheckRequest_Location DEFAULT ('') FOR Location                                 
                               
 
                        ";
                ExecuteSQL(strSql);
            }
            return true;
        }
        /// <summary>
        /// Adds a nullable bit AddWithNewCase to PartyType with a default of 0. Existing rows stay
        /// NULL, while new rows get 0 unless a value is supplied, so NULL and 0 both appear for
        /// unset rows. No existence check guards this step.
        /// </summary>
        public bool UpdateToVersion101()
        {
            var strSql =
              @"
 
                 ALTER TABLE dbo.PartyType ADD
	                AddWithNewCase bit NULL
  
                EXECUTE sp_addextendedproperty N'MS_Description', N'Add a document with this type when adding a new case', N'SCHEMA', N'dbo', N'TABLE', N'PartyType', N'COLUMN', N'AddWithNewCase'
 
                ALTER TABLE dbo.PartyType ADD CONSTRAINT
	                DF_PartyType_AddWithNewCase DEFAULT ((0)) FOR AddWithNewCase
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Adds the same AddWithNewCase bit and 0 default to PartyLookup. It is independent of the
        /// PartyType column from version 101, and the same NULL-for-old-rows behaviour applies.
        /// There is no guard, so it expects the column to be absent.
        /// </summary>
        public bool UpdateToVersion102()
        {
            var strSql =
              @"
 
                ALTER TABLE dbo.PartyLookup ADD
	                AddWithNewCase bit NULL
            
                EXECUTE sp_addextendedproperty N'MS_Description', N'Add a document with this type when adding a new case', N'SCHEMA', N'dbo', N'TABLE', N'PartyLookup', N'COLUMN', N'AddWithNewCase'
               
                ALTER TABLE dbo.PartyLookup ADD CONSTRAINT
	                DF_PartyLookup_AddWithNewCase DEFAULT ((0)) FOR AddWithNewCase
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Adds a nullable bigint SheriffId to Party with a description only. No foreign key,
        /// default or index is created here; version 104 adds the index. There is no existence
        /// check.
        /// </summary>
        public bool UpdateToVersion103()
        {
            var strSql =
              @"
 
                    ALTER TABLE dbo.Party ADD
	                    SheriffId bigint NULL
                 
                    EXECUTE sp_addextendedproperty N'MS_Description', N'FK to Sheriff Table', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'SheriffId'
                    
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Creates two nonclustered indexes on Party, one on PartyLookupId and one on SheriffId.
        /// The SheriffId index requires the column added by version 103, so this step cannot run
        /// before it. DROP_EXISTING = OFF means CREATE INDEX raises an error if an index with
        /// either name already exists. ONLINE = OFF builds each index offline, locking the table
        /// while it builds.
        /// </summary>
        public bool UpdateToVersion104()
        {
            var strSql =
              @"
 
                  CREATE NONCLUSTERED INDEX [IX_Party_PartyLookupId] ON [dbo].[Party]
                    (
	                    [PartyLookupId] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                    CREATE NONCLUSTERED INDEX [IX_Party_SheriffId] ON [dbo].[Party]
                    (
	                    [SheriffId] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Adds a nullable varchar(50) ProgramControl to ActionHeader, with a description and an
        /// empty-string default. Only rows inserted later pick up the default; existing rows keep
        /// NULL. No existence check guards it.
        /// </summary>
        public bool UpdateToVersion105()
        {
            var strSql =
              @"
 
                    ALTER TABLE dbo.ActionHeader ADD
	                    ProgramControl varchar(50) NULL
                                       
                    EXECUTE sp_addextendedproperty N'MS_Description', N'System defined control value.', N'SCHEMA', N'dbo', N'TABLE', N'ActionHeader', N'COLUMN', N'ProgramControl'
                   
                    ALTER TABLE dbo.ActionHeader ADD CONSTRAINT
	                    DF_ActionHeader_ProgramControl DEFAULT ('') FOR ProgramControl
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Copies each of two literal code values into ProgramControl on the fee rows whose code
        /// equals it, leaving every other row untouched. If no row carries a given code, that
        /// UPDATE changes nothing and raises no error. Running the step twice writes the same
        /// values again with no further change.
        /// </summary>
        public bool UpdateToVersion106()
        {
            var strSql =
              @"
 
                   update fee set programcontrol='dr513.10.1' where code='dr513.10.1'
                   update fee set programcontrol='dr513.8.1' where code='dr513.8.1'
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }


        /// <summary>
        /// Contains no SQL of its own: it passes the file name Update107.xml to ImportReportXMLFile
        /// and returns true once that call returns. Versions 110 and 113 repeat this pattern with
        /// their own file names.
        /// </summary>
        public bool UpdateToVersion107()
        {
            ImportReportXMLFile("Update107.xml");
            return true;
        }

        public bool UpdateToVersion108()
        {
            var strSql =
              @"
 
                 update versioninfo set windowsversion='1.0.0.0'
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }

        /// <summary>
        /// Seeds the NoAddressText setting in category Party with the text 'No Address On File'.
        /// The insert runs only when no row with that key exists, so a value already customised in
        /// the database is kept.
        /// </summary>
        public bool UpdateToVersion109()
        {
            var strSql =
              @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'NoAddressText')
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
                                           ('NoAddressText'
                                           ,'No Address On File'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Party')
                                END
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Imports Update110.xml through ImportReportXMLFile. It has no guard of its own, so
        /// whether a repeat import duplicates anything depends on that method.
        /// </summary>
        public bool UpdateToVersion110()
        {
            ImportReportXMLFile("Update110.xml");
            return true;
        }
        /// <summary>
        /// Seeds two Party settings, DefaultCertifiedMail and DefaultRegularMail, each stored as
        /// the text 'true'. Each insert has its own IF NOT EXISTS, so a key that is already present
        /// blocks only its own insert. For example, if only DefaultRegularMail exists, just
        /// DefaultCertifiedMail is added.
        /// </summary>
        public bool UpdateToVersion111()
        {
            var strSql =
               @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DefaultCertifiedMail')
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
                                           ('DefaultCertifiedMail'
                                           ,'true'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Party')
                                END

                     IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'DefaultRegularMail')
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
                                           ('DefaultRegularMail'
                                           ,'true'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Party')
                                END
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }

        /// <summary>
        /// Seeds the Finance setting AlwaysIncludeRedeemFee with the text 'true'. It is skipped
        /// when the key is already present, whatever value that row holds.
        /// </summary>
        public bool UpdateToVersion112()
        {
            var strSql =
               @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'AlwaysIncludeRedeemFee')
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
                                           ('AlwaysIncludeRedeemFee'
                                           ,'true'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        /// <summary>
        /// Imports Update113.xml through ImportReportXMLFile and then returns true, in the same way
        /// as versions 107 and 110.
        /// </summary>
        public bool UpdateToVersion113()
        {
            ImportReportXMLFile("Update113.xml");
            return true;
        }
        public bool UpdateToVersion114()
        {
            // Seeds four Web settings, the header and footer for the main page and for the detail
            // page, each with an empty value. Each key is sent in its own ExecuteSQL call behind
            // its own IF NOT EXISTS. If one call throws, the keys after it are never attempted,
            // and a later rerun adds only the keys still missing.
            var strSql =
               @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'WebMainPageHeader')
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
                                           ('WebMainPageHeader'
                                           ,''
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Web')
                                END
 
 
                        ";
            ExecuteSQL(strSql);

            // The same local is reassigned for each key. The previous script has already been
            // passed to ExecuteSQL, so overwriting it loses nothing.
            strSql =
               @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'WebMainPageFooter')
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
                                           ('WebMainPageFooter'
                                           ,''
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Web')
                                END
 
 
                        ";
            ExecuteSQL(strSql);

            // The detail-page header follows the same pattern: it is inserted with an empty value
            // only when absent, and an existing value is preserved.
            strSql =
              @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'WebDetailPageHeader')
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
                                           ('WebDetailPageHeader'
                                           ,''
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Web')
                                END
 
 
                        ";
            ExecuteSQL(strSql);

            // The last of the four keys. Once this call returns, all four Web settings exist,
            // either newly seeded or already there.
            strSql =
              @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'WebDetailPageFooter')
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
                                           ('WebDetailPageFooter'
                                           ,''
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Web')
                                END
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        public bool UpdateToVersion115()
        {
            // Seeds the Finance setting CheckRequestWarningForLowFunds with the text 'true' when
            // no row with that key exists. An existing row keeps its value.
            var strSql =
               @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'CheckRequestWarningForLowFunds')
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
                                           ('CheckRequestWarningForLowFunds'
                                           ,'true'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END
 
 
                        ";
            ExecuteSQL(strSql);
            return true;
        }
        #endregion
    }
}

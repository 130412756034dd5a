/*
 * Upgrades the tax deed database one version number at a time, and has helpers that build indexes
 * and per-table views. Steps that add columns first call DoesFieldExist and then pass a T-SQL
 * batch to ExecuteSQL. Steps that add rows guard the insert inside the SQL with IF NOT EXISTS.
 * Steps that change fees load every Fee through _dbContext, edit the matching entities and their
 * FeeDisbursements in memory, and persist them with _dbContext.Save. Fees are found by lower-cased
 * ProgramControl codes and disbursements by lower-cased VariableName, so later steps depend on
 * names that earlier ones wrote: version 17 reshapes the fee created in version 15 and references
 * dr513.11, which version 16 creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Builds and runs a CREATE NONCLUSTERED INDEX on dbo.tableName, with every key column
        /// ascending and optional INCLUDE columns. Example: tableName Case, columns A and B,
        /// include C and no indexName give the key list [A] ASC,[B] ASC, the clause INCLUDE ([C])
        /// and the name IX_Case_A_B_C. A null columnList throws as soon as the foreach starts. A
        /// null or empty includeList just leaves the INCLUDE clause out.
        /// </summary>
        public void AddIndex(string tableName, List<string> columnList, List<string> includeList = null, string indexName = "")
        {
            // sColumns collects the bracketed key columns separated by a comma and CRLF;
            // sIndexName joins the same names with underscores to build the generated index name.
            String sColumns = "";
            String sIndexName = "";
            foreach (String column in columnList)
            {
                // The separator goes in only before the second and later entries, so neither
                // string ever starts with a comma or an underscore.
                if (!sColumns.IsEmpty())
                {
                    sColumns = sColumns + ",\r\n";
                }
                sColumns = sColumns + "[" + column + "] ASC";

                if (!sIndexName.IsEmpty())
                {
                    sIndexName = sIndexName + "_";
                }
                sIndexName = sIndexName + column;
            }

            String sIncludes = "";
            if (includeList != null && includeList.Count > 0)
            {
                foreach (String column in includeList)
                {
                    if (!sIncludes.IsEmpty())
                    {
                        sIncludes = sIncludes + ",\r\n";
                    }
                    sIncludes = sIncludes + "[" + column + "]";

                    // Include columns are appended to the generated name after the key columns, so
                    // two indexes with the same keys but different includes get different default
                    // names.
                    if (!sIndexName.IsEmpty())
                    {
                        sIndexName = sIndexName + "_";
                    }
                    sIndexName = sIndexName + column;
                }
                // The clause is built only when at least one include column exists; otherwise
                // placeholder {2} in the script below expands to an empty string.
                sIncludes = "INCLUDE (" + sIncludes + ")";
            }
            // A caller-supplied name is kept as given; only an empty one is replaced by IX_, the
            // table name and the joined column names.
            if (indexName.IsEmpty())
            {
                indexName = "IX_" + tableName + "_" + sIndexName;
            }


            // Placeholders: {0} is the table, {1} the key list, {2} the INCLUDE clause and {3} the
            // index name. The sys.indexes test matches on the name only, so when an index of that
            // name already exists on the table nothing is changed, even if its columns differ, and
            // a repeated call does nothing.
            String SQL = string.Format(@"

                                IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'[dbo].[{0}]') AND name = N'{3}')
                                BEGIN

                                    CREATE NONCLUSTERED INDEX [{3}] ON [dbo].[{0}]
                                    (
	                                    {1}
                                    )

                                    {2} WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 
                                END

                         ", tableName, sColumns, sIncludes, indexName);

            ExecuteSQL(SQL);
        }


        /// <summary>
        /// Recreates, for each listed table, a view named tbl plus the table name that exposes the
        /// ID column a second time as &lt;Table&gt;ID, followed by every column of the table. For
        /// the Case table the view is [tblCase], whose first column is CaseID. A listed name with
        /// no base table in the database is not returned by the cursor query and gets no view.
        /// </summary>
        public bool UpdateTableViews()
        {

            // The cursor query is restricted to base tables, so a view that happens to carry one
            // of the listed names is never wrapped.
            String SQL=@"

                                DECLARE tables CURSOR FOR

                                SELECT TABLE_NAME
                                FROM INFORMATION_SCHEMA.TABLES
                                WHERE TABLE_NAME IN (
                                                    'ActionDetail',
                                                    'ActionHeader',
                                                    'AuctionDate',
                                                    'Audit',
                                                    'Case',
                                                    'CaseAuctionDate',
                                                    'CaseCheckRequest',
                                                    'CaseCheckRequestFee',
                                                    'CaseFee',
                                                    'CaseFeeDisbursement',
                                                    'CaseReceipt',
                                                    'CaseReceiptFee',
                                                    'CheckRequest',
                                                    'CheckRequestType',
                                                    'CheckRequestTypeFee',
                                                    'CloseOut',
                                                    'Document',
                                                    'DocumentImage',
                                                    'DocumentType',
                                                    'ERecord',
                                                    'Fee',
                                                    'FeeDisbursement',
                                                    'GLNumber',
                                                    'LogInfo',
                                                    'LookupList',
                                                    'MailNumber',
                                                    'Note',
                                                    'Party',
                                                    'PartyAddress',
                                                    'PartyLookup',
                                                    'PartyType',
                                                    'PaymentType',
                                                    'Receipt',
                                                    'ReceiptGL',
                                                    'ReceiptPayment',
                                                    'ReceiptType',
                                                    'ReceiptTypeFee',
                                                    'Report',
                                                    'ReportParameter',
                                                    'Right',
                                                    'Role',
                                                    'RoleRight',
                                                    'RoleUser',
                                                    'SequenceNumber',
                                                    'Setting',
                                                    'Sheriff',
                                                    'Status',
                                                    'Task',
                                                    'TaskType',
                                                    'TaxCollector',
                                                    'User',
                                                    'UserPreferences',
                                                    'VersionInfo',
                                                    'WorkStation',
                                                    'ZipCode'
                                                    )
                                                    AND TABLE_TYPE='BASE TABLE'
                     
                                DECLARE @TABLE_NAME VARCHAR(255)
                                DECLARE @SQL VARCHAR(MAX)
 
                                OPEN tables 
 
                                FETCH NEXT FROM tables INTO @TABLE_NAME
                                WHILE @@FETCH_STATUS=0
                                       BEGIN
                                              SET @SQL='IF EXISTS(SELECT * FROM sys.views WHERE Name = ''tbl' + @TABLE_NAME + ''')
                                                     DROP VIEW tbl' + @TABLE_NAME
                                              EXEC(@SQL)
                                                 --PRINT @SQL
                                              SET @SQL='CREATE VIEW  [tbl' + @TABLE_NAME + ']
                                                     AS
                                                     SELECT ID AS ' + @TABLE_NAME + 'ID, *
                                                     FROM [' + @TABLE_NAME + ']'
                                              EXEC(@SQL)
                                                 --PRINT(@SQL)
                                              FETCH NEXT FROM tables INTO @TABLE_NAME
                                       END
 
                                CLOSE tables
                                DEALLOCATE tables

                                ";
 
            // Each table's old view is dropped before CREATE VIEW, because SQL Server refuses to
            // create a view under a name already taken. Each statement runs in its own EXEC
            // because CREATE VIEW must be the first statement in its batch.
            ExecuteSQL(SQL);


            // Returns true in every case; nothing returned by ExecuteSQL is inspected here.
            return true;

        }

        /// <summary>
        /// Version 1 makes no change and returns true.
        /// </summary>
        public bool UpdateToVersion1()
        {
            return true;
        }


        public bool UpdateToVersion2()
        {
            // The whole batch is skipped when the column already exists, so running this step
            // again leaves the table as it is.
            if (!DoesFieldExist("PartyAddress", "ForeignMailFee"))
            {
                // The batch adds a nullable money column, then its MS_Description extended
                // property, then a default of 0. The property call needs the column to exist, so
                // it comes after the ALTER. Because the default is added as a separate constraint
                // after the column, SQL Server does not backfill it: rows already in PartyAddress
                // keep NULL in ForeignMailFee, and only later inserts that omit the column get 0.
                String SQL=@"
                              
                                ALTER TABLE dbo.PartyAddress ADD
	                                ForeignMailFee money NULL 
	                                                        
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Fee Amount for Foreign Mail', N'SCHEMA', N'dbo', N'TABLE', N'PartyAddress', N'COLUMN', N'ForeignMailFee'
                                                               
                                ALTER TABLE dbo.PartyAddress ADD CONSTRAINT
	                                DF_PartyAddress_ForeignMailFee DEFAULT 0 FOR ForeignMailFee
                                                             
                              ";

                ExecuteSQL(SQL);
            }

            return true;
        }



        public bool UpdateToVersion3()
        {
            // Same pattern as version 2, applied to SheriffFee on PartyAddress: nullable money,
            // described, with a default of 0 that applies to new rows only.
            if (!DoesFieldExist("PartyAddress", "SheriffFee"))
            {
                String SQL=@"
                              
                                ALTER TABLE dbo.PartyAddress ADD
	                                SheriffFee money NULL
                             
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Fee Amount for Sheriff Posting', N'SCHEMA', N'dbo', N'TABLE', N'PartyAddress', N'COLUMN', N'SheriffFee'
                                                                                           
                                ALTER TABLE dbo.PartyAddress ADD CONSTRAINT
	                                DF_PartyAddress_SheriffFee DEFAULT 0 FOR SheriffFee
                              
                              ";

                ExecuteSQL(SQL);
            }

            return true;
        }

        public bool UpdateToVersion4()
        {
            // CASE is a reserved word in T-SQL, so the table name is bracketed in the
            // DoesFieldExist argument and in both ALTER statements.
            if (!DoesFieldExist("[Case]", "SheriffFee"))
            {
                // sp_addextendedproperty takes the table name as a string value, not as an
                // identifier, so it is passed there as Case without brackets.
                String SQL=@"
                              
                                ALTER TABLE dbo.[Case] ADD
	                                SheriffFee money NULL
  
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Fee Amount for Sheriff Posting', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'SheriffFee'
                               
                                ALTER TABLE dbo.[Case] ADD CONSTRAINT
	                                DF_Case_SheriffFee DEFAULT 0 FOR SheriffFee
                              
                              ";

                ExecuteSQL(SQL);
            }

            return true;
        }



        public bool UpdateToVersion5()
        {
            // AdvertisingDates is an int count on Case with a default of 0; version 7 renames a
            // dr513.10 disbursement variable to this same name.
            if (!DoesFieldExist("[Case]", "AdvertisingDates"))
            {
                String SQL=@"
                              
                               ALTER TABLE dbo.[Case] ADD
	                                AdvertisingDates int NULL
  
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Number of Advertising dates for auction', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'AdvertisingDates'
                               
                                ALTER TABLE dbo.[Case] ADD CONSTRAINT
	                                DF_Case_AdvertisingDates DEFAULT 0 FOR AdvertisingDates
                              
                              ";

                ExecuteSQL(SQL);
            }

            return true;
        }

        public bool UpdateToVersion6()
        {
            if (!DoesFieldExist("[LogInfo]", "WorkstationName"))
            {
                // A varchar column with an empty-string default; as with the other defaults added
                // after their column, existing log rows stay NULL.
                String SQL=@"
                              
                               ALTER TABLE dbo.LogInfo ADD
	                                WorkstationName varchar(255) NULL
                                                          
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Computer Name', N'SCHEMA', N'dbo', N'TABLE', N'LogInfo', N'COLUMN', N'WorkstationName'
                                
                                ALTER TABLE dbo.LogInfo ADD CONSTRAINT
	                                DF_LogInfo_WorkstationName DEFAULT ('') FOR WorkstationName
                              
                              ";

                ExecuteSQL(SQL);
            }

            return true;
        }


        /// <summary>
        /// Rewrites variable names and Total formulas of the fees whose ProgramControl is dr513.10,
        /// dr513.12 or dr513.9, then sets DefaultCost on the sheriff row with Id 5 to
        /// iAdvertisingCost.
        /// </summary>
        public bool UpdateToVersion7()
        {

           
            // This is the value written to DefaultCost on the sheriff row at the end of the
            // method.
            int iAdvertisingCost = 42;
            
            //override existing fee commands to work with new sheriff fields.
            List<Fee> oFeeList = _dbContext.Fees.ToList();
            // Every fee is loaded and tested against each code in turn. ProgramControl and
            // VariableName are compared after NullSafeTrim and ToLower, and the literals are
            // lower-cased too, so DR513.10 and dr513.10 match alike.
            foreach (Fee fee in oFeeList)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.10")
                {
                    foreach (FeeDisbursement FeeDisbursement in fee.FeeDisbursements)
                    {
                        // The rename and the Total check are separate ifs, so a renamed row is
                        // never mistaken for Total. The rename fires only while the old name is
                        // still present, so a second run leaves AdvertisingDates alone, while the
                        // Total formula is rewritten on every run.
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "CurrentAdvertisingDates".ToLower())
                        {
                            FeeDisbursement.VariableName = "AdvertisingDates";
                        }
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "Total".ToLower())
                        {
                            // As written, three advertising dates give 62.50 * 3 = 187.50.
                            FeeDisbursement.FormulaFunction = "(62.50)*{AdvertisingDates}";
                        }
                    }
                    // Save runs once per matching fee, after all of that fee's disbursements have
                    // been edited.
                    _dbContext.Save();
                }

                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.12")
                {
                    foreach (FeeDisbursement FeeDisbursement in fee.FeeDisbursements)
                    {
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "LocalSheriffPosting".ToLower())
                        {
                            FeeDisbursement.VariableName = "SheriffPostingFees";
                        }
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "Total".ToLower())
                        {
                            // Total becomes just the SheriffPostingFees variable, replacing
                            // whatever formula it had before.
                            FeeDisbursement.FormulaFunction = "{SheriffPostingFees}";
                        }
                    }
                    _dbContext.Save();
                }

                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.9")
                {
                    // bAddedFields starts true and turns false when a ForeignMailFees disbursement
                    // already exists, which is the row a previous run of this step leaves behind;
                    // in that case the dr513.9 fee is not touched.
                    Boolean bAddedFields = true;
                    foreach (FeeDisbursement FeeDisbursement in fee.FeeDisbursements)
                    {
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "ForeignMailFees".ToLower())
                        {
                            bAddedFields = false;
                            break;
                        }
                    }
                    if (bAddedFields)
                    {
                        foreach (FeeDisbursement FeeDisbursement in fee.FeeDisbursements)
                        {
                            // The existing Total row is not deleted but turned into the
                            // ForeignMailFees input: its formula is blanked, it is left out of the
                            // total, it is not disbursed, it is hidden, and GLNumberId is set to
                            // 0.
                            if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "Total".ToLower())
                            {
                                FeeDisbursement.VariableName = "ForeignMailFees";
                                FeeDisbursement.FormulaFunction = "";
                                FeeDisbursement.AddToTotal = false;
                                FeeDisbursement.Disburse = false;
                                FeeDisbursement.ShowToUser = false;
                                FeeDisbursement.GLNumberId = 0;
                            }
                        }

                        // New rows are added only after the loop above has finished, so the
                        // collection is not changed while it is being enumerated. ForeignMail gets
                        // no formula; the new Total combines it with the other inputs.
                        FeeDisbursement oFeeDisbursement = FeeDisbursement.CreateNew();
                        oFeeDisbursement.VariableName = "ForeignMail";
                        oFeeDisbursement.CreateDate = DateTime.Now;
                        oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                        oFeeDisbursement.CreateByUserId = 1;
                        oFeeDisbursement.ModifyByUserId = 1;
                        fee.FeeDisbursements.Add(oFeeDisbursement);


                        oFeeDisbursement = FeeDisbursement.CreateNew();
                        oFeeDisbursement.VariableName = "Total";
                        // With RegularMail 10, CertifiedMail 2, ForeignMail 1 and ForeignMailFees
                        // 5, the formula reads 4.60 + 12.22 + 16.45 + 5 = 38.27.
                        oFeeDisbursement.FormulaFunction = "(0.46)*{RegularMail} + (6.11)*{CertifiedMail} + (16.45)*{ForeignMail} + {ForeignMailFees}";
                        oFeeDisbursement.AddToTotal = true;
                        oFeeDisbursement.Disburse = true;
                        oFeeDisbursement.ShowToUser = true;
                        oFeeDisbursement.GLNumberId = 88;
                        oFeeDisbursement.CreateDate = DateTime.Now;
                        oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                        oFeeDisbursement.CreateByUserId = 1;
                        oFeeDisbursement.ModifyByUserId = 1;
                        fee.FeeDisbursements.Add(oFeeDisbursement);

                        // Save runs only when rows were added, since otherwise nothing in this fee
                        // changed.
                        _dbContext.Save();
                    }
                }

            }
            

            //override advertising cost setting
            Sheriff oSheriff = _dbContext.Sheriffs.Where(s => s.Id == 5).FirstOrDefault();
            // FirstOrDefault above yields null when no sheriff has Id 5; then no cost is changed
            // and the step still returns true.
            if (oSheriff != null)
            {
                oSheriff.DefaultCost = iAdvertisingCost;
                _dbContext.Save();
            }

            return true;
        }


        public bool UpdateToVersion8()
        {
            // Country is a nullable varchar with no default constraint, so it stays NULL until a
            // value is written.
            if (!DoesFieldExist("[PartyAddress]", "Country"))
            {
                String SQL=@"
 
                        ALTER TABLE dbo.PartyAddress ADD
	                        Country varchar(255) NULL
                     
                        EXECUTE sp_addextendedproperty N'MS_Description', N'country', N'SCHEMA', N'dbo', N'TABLE', N'PartyAddress', N'COLUMN', N'Country'
                        

                        ";

                ExecuteSQL(SQL);
            }

            return true;
        }


        public bool UpdateToVersion9()
        {
            // CareOf also gets no default constraint, so both existing and new parties have NULL
            // until a value is supplied.
            if (!DoesFieldExist("[Party]", "CareOf"))
            {
                String SQL=@"
 
                        ALTER TABLE dbo.Party ADD
	                        CareOf varchar(255) NULL
                                      
                        EXECUTE sp_addextendedproperty N'MS_Description',N'Careof', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'CareOf'
                                         

                        ";

                ExecuteSQL(SQL);
            }

            return true;
        }



        public bool UpdateToVersion10()
        {

            // This step adds rows, not columns, so each insert is guarded inside the SQL by a
            // lookup on ProgramControl instead of by DoesFieldExist. A party type is inserted only
            // when no row with its ProgramControl exists. Both rows get Sequence 13 and user id 1,
            // with GETDATE() for both timestamps.
            String SQL = @"
 
                        if not exists(select * from PartyType where ProgramControl='witness')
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
                                   ,[ModifyDate])
                             VALUES
                                   ('WIT'
                                   ,'Witness'
                                   ,13
                                   ,'witness'
                                   ,1
                                   ,1
                                   ,GETDATE()
                                   ,1
                                   ,GETDATE())
                        end           
           
                        if not exists(select * from PartyType where ProgramControl='notary')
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
                                   ,[ModifyDate])
                             VALUES
                                   ('NOT'
                                   ,'Notary'
                                   ,13
                                   ,'notary'
                                   ,1
                                   ,1
                                   ,GETDATE()
                                   ,1
                                   ,GETDATE())           
                        end

                 
 
                        ";

            ExecuteSQL(SQL);

            return true;
        }


        public bool UpdateToVersion11()
        {

            // Adds a witness2 party type with the same guard and the same Sequence 13 as the two
            // types from version 10.
            String SQL = @"
 
                        if not exists(select * from PartyType where ProgramControl='witness2')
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
                                   ,[ModifyDate])
                             VALUES
                                   ('WIT2'
                                   ,'Witness2'
                                   ,13
                                   ,'witness2'
                                   ,1
                                   ,1
                                   ,GETDATE()
                                   ,1
                                   ,GETDATE())
                        end           
            

                 
 
                        ";

            ExecuteSQL(SQL);

            return true;
        }

        public bool UpdateToVersion12()
        {
            // A nullable datetime with no default; unlike the money columns, it gets no DEFAULT
            // constraint.
            if (!DoesFieldExist("[Case]", "CertificationDate"))
            {
                String SQL=@"
 
                        ALTER TABLE dbo.[Case] ADD
	                        CertificationDate datetime NULL
                                              
                        EXECUTE sp_addextendedproperty N'MS_Description', N'Date Tax Collector Certifies DR-513', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'CertificationDate'
                                         
 
                        ";

                ExecuteSQL(SQL);
            }

            return true;
        }
        public bool UpdateToVersion13()
        {
            // Same shape as version 12: a nullable datetime on Case, with a description but no
            // default.
            if (!DoesFieldExist("[Case]", "ReceivedDate"))
            {
                String SQL=@"
 
                        ALTER TABLE dbo.[Case] ADD
	                        ReceivedDate datetime NULL
            
                        EXECUTE sp_addextendedproperty N'MS_Description', N'Date DR-513 Received From Tax Collector', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'ReceivedDate'
                                         
 
                        ";

                ExecuteSQL(SQL);
            }

            return true;
        }
        
        public bool UpdateToVersion14()
        {
            // TotalCertified follows the money pattern, with a default of 0 that applies only to
            // rows inserted later.
            if (!DoesFieldExist("[Case]", "TotalCertified"))
            {
                String SQL=@"
 
                        ALTER TABLE dbo.[Case] ADD
	                        TotalCertified money NULL
                              
                        EXECUTE sp_addextendedproperty N'MS_Description', N'dr-513 line 7 minus line 6', N'SCHEMA', N'dbo', N'TABLE', N'Case', N'COLUMN', N'TotalCertified'
                       
                        ALTER TABLE dbo.[Case] ADD CONSTRAINT
	                        DF_Case_TotalCertified DEFAULT 0 FOR TotalCertified
                                         
 
                        ";

                ExecuteSQL(SQL);
            }

            return true;
        }

        /// <summary>
        /// Creates the dr513.13 fee once. The scan clears bAddFees as soon as any fee with that
        /// ProgramControl exists, and then nothing is added.
        /// </summary>
        public bool UpdateToVersion15()
        {
            List<Fee> oFeeList = _dbContext.Fees.ToList();
            Boolean bAddFees = true;
            foreach (Fee fee in oFeeList)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.13")
                {
                    bAddFees = false;
                    break;
                }
            }
            if (bAddFees)
            {
                // Sequence is not set here; version 17 later sets it to 13.
                Fee oFee = Fee.CreateNew();
                oFee.Code = "dr513.13";
                oFee.Description = "Interest";
                oFee.ProgramControl = "dr513.13";
                oFee.CreateDate = DateTime.Now;
                oFee.ModifyDate = oFee.CreateDate;
                oFee.CreateByUserId = 1;
                oFee.ModifyByUserId = 1;

                FeeDisbursement oFeeDisbursement = FeeDisbursement.CreateNew();
                // The rows named fee: plus a code are added with no formula. The Total formula
                // below refers to them in braces by exactly these names, so any change to one
                // spelling must be made to the other.
                oFeeDisbursement.VariableName = "fee:dr513.8";
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);

                oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "fee:dr513.9";
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);

                oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "fee:dr513.10";
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);


                oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "fee:dr513.12";
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);


                oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "MonthsFromApplicationDateToSaleDate";
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);


                oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "Total";
                // As written, fees summing to 200 and 6 months read 200 * .015 * 6 = 18.
                oFeeDisbursement.FormulaFunction = "({fee:dr513.8} + {fee:dr513.9} + {fee:dr513.10} + {fee:dr513.12}) * .015 * {MonthsFromApplicationDateToSaleDate}";
                oFeeDisbursement.AddToTotal = true;
                oFeeDisbursement.Disburse = true;
                oFeeDisbursement.ShowToUser = true;
                oFeeDisbursement.GLNumberId = 88;
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);

                // The new fee is added to the context with its six disbursements attached through
                // FeeDisbursements, and one Save stores all of them.
                _dbContext.Fees.Add(oFee);
                _dbContext.Save();
                
                
            }

            return true;
        }

        public bool UpdateToVersion16()
        {
            int FeeSequence = 11;
            List<Fee> oFeeList = _dbContext.Fees.ToList();
            Boolean bAddFees = true;
            foreach (Fee fee in oFeeList)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.11")
                {
                    bAddFees = false;
                    break;
                }
            }
            // Adds dr513.11 only when no fee has that ProgramControl yet. Its single Total row has
            // an empty FormulaFunction and is counted in the total, disbursed, shown and posted to
            // GLNumberId 88, like the Total rows written in versions 7 and 15.
            if (bAddFees)
            {
                Fee oFee = Fee.CreateNew();
                oFee.Code = "dr513.11";
                oFee.Description = "Clerk of Court Recording Fee for Certificate of Notice";
                oFee.ProgramControl = "dr513.11";
                oFee.Sequence = FeeSequence;
                oFee.CreateDate = DateTime.Now;
                oFee.ModifyDate = oFee.CreateDate;
                oFee.CreateByUserId = 1;
                oFee.ModifyByUserId = 1;

                FeeDisbursement oFeeDisbursement = FeeDisbursement.CreateNew();
                oFeeDisbursement.VariableName = "Total";
                oFeeDisbursement.FormulaFunction = "";
                oFeeDisbursement.AddToTotal = true;
                oFeeDisbursement.Disburse = true;
                oFeeDisbursement.ShowToUser = true;
                oFeeDisbursement.GLNumberId = 88;
                oFeeDisbursement.CreateDate = DateTime.Now;
                oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                oFeeDisbursement.CreateByUserId = 1;
                oFeeDisbursement.ModifyByUserId = 1;
                oFee.FeeDisbursements.Add(oFeeDisbursement);
                 
                _dbContext.Fees.Add(oFee);
                _dbContext.Save();
            }

            return true;
        }
        /// <summary>
        /// Reworks the dr513.13 fee from version 15 so its computation includes dr513.11 from
        /// version 16, and sets its Sequence to 13. Only the first fee with that code is changed,
        /// because the loop breaks after saving it; when no such fee exists, nothing happens.
        /// </summary>
        public bool UpdateToVersion17()
        {
            int FeeSequence=13;
            List<Fee> oFeeList = _dbContext.Fees.ToList();
            foreach (Fee fee in oFeeList)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.13")
                {
                    fee.Sequence = FeeSequence;
                    foreach (FeeDisbursement FeeDisbursement in fee.FeeDisbursements)
                    {
                        // The old Total row is kept but renamed to fee:dr513.11, which turns it
                        // into the input the new formula reads. It is also excluded from the
                        // total, from disbursement and from display, with GLNumberId 0.
                        if (FeeDisbursement.VariableName.NullSafeTrim().ToLower() == "total")
                        {
                            FeeDisbursement.VariableName = "fee:dr513.11";
                            FeeDisbursement.AddToTotal = false;
                            FeeDisbursement.Disburse = false;
                            FeeDisbursement.ShowToUser = false;
                            FeeDisbursement.GLNumberId = 0;
                        }
                    }

                    FeeDisbursement oFeeDisbursement = FeeDisbursement.CreateNew();
                    oFeeDisbursement.VariableName = "Total";
                    // The rate and months are the same as in version 15, now with dr513.11 in the
                    // sum: fees summing to 250 and 4 months read 0.015 * 4 * 250 = 15.
                    oFeeDisbursement.FormulaFunction = "(0.015) * {MonthsFromApplicationDateToSaleDate} * ({fee:dr513.8} + {fee:dr513.9} + {fee:dr513.10} + {fee:dr513.11} + {fee:dr513.12})";
                    oFeeDisbursement.AddToTotal = true;
                    oFeeDisbursement.Disburse = true;
                    oFeeDisbursement.ShowToUser = true;
                    oFeeDisbursement.GLNumberId = 88;
                    oFeeDisbursement.CreateDate = DateTime.Now;
                    oFeeDisbursement.ModifyDate = oFeeDisbursement.CreateDate;
                    oFeeDisbursement.CreateByUserId = 1;
                    oFeeDisbursement.ModifyByUserId = 1;
                    fee.FeeDisbursements.Add(oFeeDisbursement);

                    // Save happens before the break, so the renamed row, the new Total and the new
                    // Sequence are stored together.
                    _dbContext.Save();

                    break;
                    
                }

            }

            return true;
        }

        public bool UpdateToVersion18()
        {
            List<Fee> oFeeList = _dbContext.Fees.ToList();
            foreach (Fee fee in oFeeList)
            {
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.8")
                {
                    fee.Description = "  8.  Clerk of Court Statutory Fee for Processing Tax Deed";
                    _dbContext.Save();
                }
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.9")
                {
                    fee.Description = "  9.  Clerk of Court Certified Mail Charge";
                    _dbContext.Save();
                }
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.10")
                {
                    fee.Description = "10.  Clerk of Court Advertising Fee";
                    _dbContext.Save();
                }
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.11")
                {
                    fee.Description = "11.  Clerk of Court Recording Fee for Certificate of Notice";
                    // AddWithNewCase is switched on only here and for dr513.13; every other fee
                    // keeps whatever value it already has.
                    fee.AddWithNewCase = true;
                    _dbContext.Save();
                }
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.12")
                {
                    fee.Description = "12.  Sheriff's Fee";
                    _dbContext.Save();
                }
                if (fee.ProgramControl.NullSafeTrim().ToLower() == "dr513.13")
                {
                    fee.Description = "13.  Interest Computed by Clerk of Court Pursuant to Section 197.542,  F.S.";
                    fee.AddWithNewCase = true;
                    _dbContext.Save();
                }

            }
            return true;
        }

    }
}

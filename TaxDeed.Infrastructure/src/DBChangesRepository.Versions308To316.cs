/*
 * Brings the database schema and default settings forward through steps 308 to 316, each step
 * being a method that builds one T-SQL batch and hands it to ExecuteSQL. The column steps (308,
 * 309, 310, 312) first ask DoesFieldExist about a single column and skip their whole batch when it
 * reports true. The setting steps (311, 313 to 316) always call ExecuteSQL and rely on IF NOT
 * EXISTS inside the SQL, so running them again inserts nothing. Every step returns true once
 * ExecuteSQL returns, so a failure can only surface as an exception out of ExecuteSQL. The steps
 * share no state in C#; each works only through the database it changes.
 */
using System;
using System.Data.SqlClient;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Adds DirectNames and ReverseNames to ERecord. Only DirectNames is probed, so its
        /// presence stands for both columns, since the same batch creates both of them.
        /// </summary>
        public bool UpdateToVersion308()
        {
            //Add Direct and Reverse Names to the Erecord Table
            if (!DoesFieldExist("ERecord", "DirectNames"))
            {
                // Both columns are NULL, so existing ERecord rows need no default value. The
                // sp_addextendedproperty calls come after ALTER TABLE in the same batch because
                // each one attaches an MS_Description to a column that must already exist.
                string strSQL = @"
 
                 ALTER TABLE dbo.ERecord ADD
	                DirectNames varchar(MAX) NULL,
	                ReverseNames varchar(MAX) NULL
               
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'DirectNames', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'DirectNames'
                
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'ReverseNames', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'ReverseNames'
              
                
                        ";
                // Reached only when DoesFieldExist returned false. This keeps a rerun from
                // repeating ALTER TABLE ADD, which SQL Server rejects for a column name that is
                // already present.
                ExecuteSQL(strSQL);
            }

          
            // Returns true whether the columns were added or skipped, so a caller cannot tell a
            // skip from a change by the result.
            return true;
        }

        /// <summary>
        /// Adds a single nullable bigint DocumentId to ERecord, along with its description, and
        /// follows the same probe-then-alter pattern as step 308.
        /// </summary>
        public bool UpdateToVersion309()
        {
            //Add Erecord Id
            if (!DoesFieldExist("ERecord", "DocumentId"))
            {
                string strSQL = @"
 
                 ALTER TABLE dbo.ERecord ADD
	                DocumentId bigint NULL 
	                 
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'DocumentId', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'DocumentId'
                 
              
                
                        ";
                // Runs only if DocumentId was missing. Being nullable, the new column leaves
                // existing ERecord rows with NULL until something fills it.
                ExecuteSQL(strSQL);
            }


            return true;
        }

        /// <summary>
        /// Gives the Document table ERecordId and ERecordStatus. The probe on ERecordId alone
        /// decides whether both are added.
        /// </summary>
        public bool UpdateToVersion310()
        {
           
            //Add Erecord Id and Status to the Document Table
                       if (!DoesFieldExist("[Document]", "ERecordId"))
                       {
                           string strSQL = @"
 
                            ALTER TABLE dbo.[Document] ADD
	                            ERecordId bigint NULL,
	                            ERecordStatus varchar(50) NULL
                            
                            
                            EXECUTE sp_addextendedproperty N'MS_Description',N'ERecordId', N'SCHEMA', N'dbo', N'TABLE', N'Document', N'COLUMN', N'ERecordId'
                           
                             
                            EXECUTE sp_addextendedproperty N'MS_Description',N'ERecordStatus', N'SCHEMA', N'dbo', N'TABLE', N'Document', N'COLUMN', N'ERecordStatus'
                            
                
                        ";
                           // Executes the ALTER and both description calls as one batch, and only
                           // when ERecordId was not found.
                           ExecuteSQL(strSQL);
                       }
            
            return true;
        }

        /// <summary>
        /// Seeds the ERecordProvider setting. There is no C# guard here; the guard lives in the
        /// SQL.
        /// </summary>
        public bool UpdateToVersion311()
        {
            // Add Erecord Provider settting
                string strSQL = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordProvider')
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
                                       ('ERecordProvider'
                                       ,'StandardERecord'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')                                    
                    END 
                 
                
                        ";
                // The IF NOT EXISTS test is keyed on SettingKey alone. An existing ERecordProvider
                // row is left as is, whatever its value or Category. Only a missing key gets
                // StandardERecord, with user id 1 as both creator and modifier and getdate() for
                // both timestamps.
                ExecuteSQL(strSQL);
            

            return true;
        }

        public bool UpdateToVersion312()
        {
            //Add CrossRef and TransactionId to the ERecord Table
            if (!DoesFieldExist("ERecord", "CrossRefNum"))
            {
                string strSQL = @"
 
                 ALTER TABLE dbo.ERecord ADD
	                CrossRefNum varchar(1000) NULL,
	                TransactionId bigint NULL
                 
               
                EXECUTE sp_addextendedproperty N'MS_Description', N'Cross Ref String', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'CrossRefNum'
               
                
                EXECUTE sp_addextendedproperty N'MS_Description', N'TransactionId', N'SCHEMA', N'dbo', N'TABLE', N'ERecord', N'COLUMN', N'TransactionId'
               
                
                        ";
                ExecuteSQL(strSQL);
            }


            return true;
        }


        /// <summary>
        /// Seeds ERecordImageReplaceRule in the ERecord category with the same insert-if-missing
        /// pattern as step 311.
        /// </summary>
        public bool UpdateToVersion313()
        {
            // Add Erecord image replace rule setting
            string strSQL = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordImageReplaceRule')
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
                                       ('ERecordImageReplaceRule'
                                       ,'0'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')                                    
                    END 
                 
                
                        ";
            // SettingValue is given a quoted literal here, '0', just as in every insert in this
            // file. The value is therefore stored as text, and readers must parse it themselves.
            ExecuteSQL(strSQL);


            return true;
        }

        /// <summary>
        /// Seeds three settings in one batch, each under its own category: ERecord, OnlineAuction
        /// and Logging.
        /// </summary>
        public bool UpdateToVersion314()
        {
            // Add service active and logging type settings
            string strSQL = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordServiceActive')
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
                                       ('ERecordServiceActive'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')                                    
                    END 

            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnLineAuctionServiceActive')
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
                                       ('OnLineAuctionServiceActive'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction')                                    
                    END 
                 
             IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'LoggingType')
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
                                       ('LoggingType'
                                       ,'ALL'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Logging')                                    
                    END 
                 
                
                        ";
            // The three IF NOT EXISTS blocks are independent. For example, if ERecordServiceActive
            // already exists but the other two keys do not, only OnLineAuctionServiceActive and
            // LoggingType are inserted. Both service flags default to the text 'false', and
            // LoggingType defaults to 'ALL'.
            ExecuteSQL(strSQL);


            // Returns true even when all three keys were already present and nothing was inserted.
            return true;
        }

        /// <summary>
        /// Seeds the provider choice for the OnlineAuction category, the same category that step
        /// 314 used for its service flag.
        /// </summary>
        public bool UpdateToVersion315()
        {
            // Add Online auction provider setting
            string strSQL = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionProvider')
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
                                       ('OnlineAuctionProvider'
                                       ,'renretia'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction')                                    
                    END 

            
                 
                
                        ";
            // Inserts the provider default only when no row with the key OnlineAuctionProvider
            // exists. Any value already stored stays in place.
            ExecuteSQL(strSQL);


            return true;
        }

        /// <summary>
        /// Seeds the ERecordURL setting with a default endpoint address in the ERecord category.
        /// </summary>
        public bool UpdateToVersion316()
        {
            // Add Erecord URL setting
            string strSQL = @"
 
                    IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordURL')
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
                                       ('ERecordURL'
                                       ,'http://testcenter.vendor.example/erecord_wcf/mainmoduleservice.svc'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')                                    
                    END 

            
                 
                
                        ";
            // Because of the IF NOT EXISTS guard, an endpoint address already stored under
            // ERecordURL is kept, and rerunning this step never resets it to the default written
            // here.
            ExecuteSQL(strSQL);


            // As with the other steps, true means only that ExecuteSQL returned, not that a row
            // was inserted.
            return true;
        }
    }
}

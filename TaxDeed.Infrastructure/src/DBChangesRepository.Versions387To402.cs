/*
 * Database upgrade steps 387 through 402: each public method builds a T-SQL batch and passes it to
 * ExecuteSQL from the same partial class. Setting rows are inserted under IF NOT EXISTS guards,
 * and new columns are added only when DoesFieldExist reports them absent, so those parts can run
 * again without creating duplicates. The plain UPDATE and DELETE statements have no guard and
 * apply again on every run. Later steps depend on earlier ones: 392 and 393 need the HideFromWeb
 * column from 391, 398 needs the column from 397, and 399 and 402 use the 'Auction' category that
 * 394 moves 'OnlineAuction' rows into.
 */
using TaxDeed.Domain.Repositories;
using System.Linq;
using System.Data.SqlClient;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository:IDBChangesRepository
    {
        /// <summary>
        /// Seeds the full set of online auction source settings, covering one selector, the UNC
        /// share options and the FTP options, all under category 'OnlineAuction'.
        /// </summary>
        public bool UpdateToVersion387()
        {
            // Holds fifteen independent IF NOT EXISTS blocks, one per SettingKey, so a database
            // that already has some of these keys gets only the missing ones, and existing values
            // are left untouched. The defaults are stored as strings: OnlineAuctionSource is '2',
            // which its own Description maps to FTP; OnlineAuctionSourceUseUNCSecurity is 'false';
            // OnlineAuctionSourceFTPUsePassive is 'true'; every other key starts as ''.
            // CreateByUserId and ModifyByUserId are both 1, and both dates come from the server's
            // getdate() at insert time.
            string strSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSource')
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
                                       ('OnlineAuctionSource'
                                       ,'2'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','1=UNC Path, 2=FTP')     

                            end

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUseUNCSecurity')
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
                                       ('OnlineAuctionSourceUseUNCSecurity'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCUsername')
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
                                       ('OnlineAuctionSourceUNCUsername'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCPassword')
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
                                       ('OnlineAuctionSourceUNCPassword'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCDomain')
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
                                       ('OnlineAuctionSourceUNCDomain'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCPathtoSubmitCases')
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
                                       ('OnlineAuctionSourceUNCPathtoSubmitCases'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCPathtoReceiveAuctionResults')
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
                                       ('OnlineAuctionSourceUNCPathtoReceiveAuctionResults'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceUNCPathtoReceivePayments')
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
                                       ('OnlineAuctionSourceUNCPathtoReceivePayments'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPUsePassive')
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
                                       ('OnlineAuctionSourceFTPUsePassive'
                                       ,'true'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPUsername')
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
                                       ('OnlineAuctionSourceFTPUsername'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPPassword')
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
                                       ('OnlineAuctionSourceFTPPassword'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPURL')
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
                                       ('OnlineAuctionSourceFTPURL'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPFilePathToSubmitCases')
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
                                       ('OnlineAuctionSourceFTPFilePathToSubmitCases'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPFilePathToReceiveAuctionResults')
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
                                       ('OnlineAuctionSourceFTPFilePathToReceiveAuctionResults'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPFilePathToReceivePayments')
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
                                       ('OnlineAuctionSourceFTPFilePathToReceivePayments'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end
 
 
           

                        ";

            // Sends all fifteen blocks as one batch, so a single call covers the whole step.
            this.ExecuteSQL(strSQL);

            // Returns true unconditionally, so the result does not report which keys were actually
            // inserted.
            return true;
        }


        /// <summary>
        /// Adds a single empty OnlineAuctionSendStartDate setting, still under the 'OnlineAuction'
        /// category that step 394 later renames.
        /// </summary>
        public bool UpdateToVersion388()
        {
            // The guard makes the step repeatable. A second run finds the key and inserts nothing,
            // which keeps any value an operator has since entered.
            string strSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSendStartDate')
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
                                       ('OnlineAuctionSendStartDate'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','')     

                            end";

            // Runs the guarded insert as one batch.
            this.ExecuteSQL(strSQL);

            // Reports success whether or not a row was inserted.
            return true;
        }


        /// <summary>
        /// Adds the OnlineAuctionOutbox setting with an empty value. Its Description says it is
        /// meant to point at file backups of what was sent and received.
        /// </summary>
        public bool UpdateToVersion389()
        {
            // Uses the same IF NOT EXISTS pattern as the other setting inserts, so the step is
            // repeatable and does not overwrite an existing value.
            string strSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionOutbox')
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
                                       ('OnlineAuctionOutbox'
                                       ,''
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'OnlineAuction','file backups of what was sent and received')     

                            end";

            // Executes the guarded insert.
            this.ExecuteSQL(strSQL);

            // Returns true regardless of whether the key already existed.
            return true;
        }


        /// <summary>
        /// Removes the two payment-path settings that step 387 inserted, one for the UNC route and
        /// one for the FTP route.
        /// </summary>
        public bool UpdateToVersion390()
        {
            // The DELETE has no guard, and none is needed. When neither key is present it affects
            // zero rows, so running it again is harmless. Because 387 only inserts missing keys,
            // running 387 again after this step would bring both rows back.
            string strSQL = @"

                delete from setting where settingkey in ('OnlineAuctionSourceUNCPathtoReceivePayments','OnlineAuctionSourceFTPFilePathToReceivePayments')
                          ";

            // Runs the DELETE against the Setting table.
            this.ExecuteSQL(strSQL);

            // Returns true even when nothing was deleted.
            return true;
        }

        /// <summary>
        /// Adds a nullable bit column HideFromWeb to the Status table.
        /// </summary>
        public bool UpdateToVersion391()
        {
            // Skips the whole batch when the column already exists. Without this check, ALTER
            // TABLE ADD and sp_addextendedproperty would both fail on a second run, because the
            // column and its MS_Description property would already be there.
            if (!DoesFieldExist("Status", "HideFromWeb"))
            {
                // The column is added as NULL, so existing Status rows hold NULL until step 392
                // sets explicit values. sp_addextendedproperty attaches an MS_Description property
                // whose text is just the column name.
                string strSQL = @"
 
                    ALTER TABLE dbo.Status ADD
	                    HideFromWeb bit NULL
                    
              
                    EXECUTE sp_addextendedproperty N'MS_Description', N'HideFromWeb', N'SCHEMA', N'dbo', N'TABLE', N'Status', N'COLUMN', N'HideFromWeb'
                    
                
                        ";

                // Executes the ALTER and the property call together, only on the branch where the
                // column was missing.
                this.ExecuteSQL(strSQL);
            }

            // Returns true whether the column was added or already present.
            return true;
        }


        /// <summary>
        /// Gives every Status row a definite HideFromWeb value in place of the NULL left by step
        /// 391.
        /// </summary>
        public bool UpdateToVersion392()
        {
            // Order matters here. The first UPDATE sets every row to 0, then the second sets rows
            // whose programcontrol is 'new' to 1. For example, a 'new' row ends at 1 and all
            // others at 0. There is no guard, so each run resets any HideFromWeb value changed by
            // hand since.
            string strSQL = @"

                    update status set hidefromweb=0
                    update status set hidefromweb=1 where programcontrol='new'
 
                          ";

            // Runs both updates in one batch.
            this.ExecuteSQL(strSQL);

            // Returns true regardless of row counts.
            return true;
        }

        /// <summary>
        /// Adds an 'escrowdeposit' status row when none exists. The insert writes the HideFromWeb
        /// column, so step 391 must already have run.
        /// </summary>
        public bool UpdateToVersion393()
        {
            // The guard tests ProgramControl rather than Code, so an existing row with that
            // program control blocks the insert even if its Code differs. The new row has Active 0
            // and HideFromWeb 1, and it keeps that 1 because step 392 ran earlier and is not
            // repeated after it.
            string strSQL = @"

                      if not exists(select * from [STATUS] where ProgramControl='escrowdeposit')
                      begin
			                INSERT INTO [dbo].[Status]
					                   ([Code]
					                   ,[Description]
					                   ,[ProgramControl]
					                   ,[Active]
					                   ,[CreateByUserId]
					                   ,[CreateDate]
					                   ,[ModifyByUserId]
					                   ,[ModifyDate]
					                   ,[HideFromWeb])
				                 VALUES
					                   ('Escrow Deposit'
					                   ,'ESCROW DEPOSIT'
					                   ,'escrowdeposit'
					                   ,0
					                   ,1
					                   ,GETDATE()
					                   ,1
					                   ,GETDATE()
					                   ,1)

		                   END
 
                          ";

            // Runs the guarded insert.
            this.ExecuteSQL(strSQL);

            // Returns true whether or not the row was inserted.
            return true;
        }


        /// <summary>
        /// Moves every setting in the 'OnlineAuction' category, including those seeded by steps 387
        /// to 389, into 'Auction'.
        /// </summary>
        public bool UpdateToVersion394()
        {
            // There is no guard, but the UPDATE is repeatable: once no 'OnlineAuction' rows
            // remain, it affects nothing. Later steps such as 399 and 402 insert straight into
            // 'Auction' because of this rename.
            string strSQL = @"
                              update setting set category='Auction' where category='OnlineAuction'
 
                          ";

            // Executes the category rename.
            this.ExecuteSQL(strSQL);

            // Returns true regardless of how many rows changed.
            return true;
        }


        /// <summary>
        /// Gives uncategorised settings a default category.
        /// </summary>
        public bool UpdateToVersion395()
        {
            // isnull(category,'') treats NULL and empty string alike. A row with either value
            // becomes 'Case', while rows with any other category are left alone.
            string strSQL = @"
                              update setting set category='Case' where isnull(category,'')=''
 
                          ";

            // Executes the update.
            this.ExecuteSQL(strSQL);

            // Returns true whether or not any row matched.
            return true;
        }


        /// <summary>
        /// Adds OnlineAuctionCode to PaymentType and fills it from the existing code column.
        /// </summary>
        public bool UpdateToVersion396()
        {
            // The column check guards only the ALTER and the property call. The copy below runs on
            // every call.
            if (!DoesFieldExist("PaymentType", "OnlineAuctionCode"))
            {
                // Adds the column as a nullable varchar(255) with a MS_Description set to the
                // column name. Without the surrounding check, a second run would fail on the
                // existing column.
                string strSQL = @"
 
                    ALTER TABLE dbo.PaymentType ADD
	                    OnlineAuctionCode varchar(255) NULL
                   
                  
                    EXECUTE sp_addextendedproperty N'MS_Description', N'OnlineAuctionCode', N'SCHEMA', N'dbo', N'TABLE', N'PaymentType', N'COLUMN', N'OnlineAuctionCode'
                               

                   

                        ";

                // Runs the schema change, only when the column was missing.
                this.ExecuteSQL(strSQL);
            }

            // Copies code into onlineauctioncode for every row. For example, a row whose code is
            // 'X' ends with onlineauctioncode 'X'. Because this line sits outside the check, every
            // run overwrites any onlineauctioncode edited since.
            this.ExecuteSQL(@" update paymenttype set onlineauctioncode=code");

            // Returns true after both parts have run.
            return true;
        }


        /// <summary>
        /// Adds OnlineAuctionCode to the Status table. Unlike step 396, this step leaves the values
        /// to step 398.
        /// </summary>
        public bool UpdateToVersion397()
        {
            // Skips the batch when the column already exists, which keeps ALTER TABLE and
            // sp_addextendedproperty from failing on a second run.
            if (!DoesFieldExist("Status", "OnlineAuctionCode"))
            {
                // Adds the column as a nullable varchar(255), so rows hold NULL until step 398
                // fills them.
                string strSQL = @"
 
                    ALTER TABLE dbo.Status ADD
	                    OnlineAuctionCode varchar(255) NULL
                    
                   
                    EXECUTE sp_addextendedproperty N'MS_Description', N'OnlineAuctionCode', N'SCHEMA', N'dbo', N'TABLE', N'Status', N'COLUMN', N'OnlineAuctionCode'
                    
                
                        ";

                // Runs the schema change only on the branch where the column was missing.
                this.ExecuteSQL(strSQL);
            }

            // Returns true whether the column was added or already present.
            return true;
        }


        /// <summary>
        /// Fills the Status column added by step 397. That step must have run first, or this UPDATE
        /// names a column that does not exist.
        /// </summary>
        public bool UpdateToVersion398()
        {
            // Copies code into onlineauctioncode for every Status row, with no guard, so each run
            // overwrites values set since. A status with code 'Escrow Deposit' gets the same text.
            string strSQL = @"
                          update [status] set onlineauctioncode=code
 
                          ";

            // Executes the copy.
            this.ExecuteSQL(strSQL);

            // Returns true regardless of row counts.
            return true;
        }



        /// <summary>
        /// Adds the OnlineAuctionLookupBidderByInternalID setting with the default 'false', filed
        /// directly under 'Auction' because step 394 has already retired 'OnlineAuction'.
        /// </summary>
        public bool UpdateToVersion399()
        {
            // According to the Description text stored with it, 'true' selects the internal id and
            // 'false' selects the online auction cross-reference id. The guard keeps an existing
            // value unchanged.
            string strSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionLookupBidderByInternalID')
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
                                       ('OnlineAuctionLookupBidderByInternalID'
                                       ,'false'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','true=internal id, false=online auction cross ref id')     

                            end";

            // Runs the guarded insert.
            this.ExecuteSQL(strSQL);

            // Returns true whether or not the key already existed.
            return true;
        }

        /// <summary>
        /// Adds the OnlineAuctionSkip bit to PaymentType and sets it to 0 on every row.
        /// </summary>
        public bool UpdateToVersion400()
        {
            // The column check wraps only the ALTER and the property call, so a second run skips
            // the schema change but still runs the update below.
            if (!DoesFieldExist("PaymentType", "OnlineAuctionSkip"))
            {
                // Adds the column as nullable. Unlike the other new columns here, its
                // MS_Description carries a sentence, 'Skip processing this type of payment', not
                // just the column name.
                string strSQL = @"
 
                    ALTER TABLE dbo.PaymentType ADD
	                    OnlineAuctionSkip bit NULL
                   
                  
                    EXECUTE sp_addextendedproperty N'MS_Description', N'Skip processing this type of payment', N'SCHEMA', N'dbo', N'TABLE', N'PaymentType', N'COLUMN', N'OnlineAuctionSkip'
                
                        ";

                // Applies the schema change, only when the column was missing.
                this.ExecuteSQL(strSQL);
            }

            // Sets OnlineAuctionSkip to 0 for every row. Because this line sits outside the check,
            // each run clears any row that had been set to 1.
            this.ExecuteSQL(@"update paymenttype set OnlineAuctionSkip=0");

            // Returns true after the update.
            return true;
        }

        /// <summary>
        /// Adds the ERecordDirectNames and ERecordReverseNames columns to DocumentType and seeds
        /// them for document types flagged canerecord.
        /// </summary>
        public bool UpdateToVersion401()
        {
            // Checks only ERecordDirectNames, because this batch adds both columns together in one
            // ALTER statement.
            if (!DoesFieldExist("DocumentType", "ERecordDirectNames"))
            {
                // A single ALTER adds both nullable varchar(255) columns, followed by one
                // sp_addextendedproperty call for each column.
                string strSQL = @"
 
                   ALTER TABLE dbo.DocumentType ADD
	                    ERecordDirectNames varchar(255) NULL,
	                    ERecordReverseNames varchar(255) NULL
                    
                  
                    EXECUTE sp_addextendedproperty N'MS_Description', N'ERecordDirectNames', N'SCHEMA', N'dbo', N'TABLE', N'DocumentType', N'COLUMN', N'ERecordDirectNames'
                     
                     
                    EXECUTE sp_addextendedproperty N'MS_Description', N'ERecordReverseNames', N'SCHEMA', N'dbo', N'TABLE', N'DocumentType', N'COLUMN', N'ERecordReverseNames'
                                  
                        ";

                // Runs the combined schema change only when ERecordDirectNames was missing.
                this.ExecuteSQL(strSQL);
            }

            // Sets direct names to 'owner' and reverse names to 'bidder', but only where
            // canerecord=1, so other document types keep NULL in both columns. This line is not
            // guarded, so every run overwrites those two values on e-recordable types.
            this.ExecuteSQL(@"update DocumentType set ERecordDirectNames='owner', ERecordReverseNames='bidder' where canerecord=1");

            // Returns true after the seeding update.
            return true;
        }


        /// <summary>
        /// Adds the OnlineAuctionSourceFTPUseSSL setting with the default 'true' under the
        /// 'Auction' category, alongside the FTP settings that step 387 created and step 394
        /// recategorised.
        /// </summary>
        public bool UpdateToVersion402()
        {
            // The IF NOT EXISTS guard leaves an existing value in place, so running the step again
            // cannot switch the setting back to 'true'.
            string strSQL = @"
 
                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'OnlineAuctionSourceFTPUseSSL')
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
                                       ('OnlineAuctionSourceFTPUseSSL'
                                       ,'true'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'Auction','')     

                            end";

            // Executes the guarded insert.
            this.ExecuteSQL(strSQL);

            // Returns true whether or not the key was inserted.
            return true;
        }




    }
}

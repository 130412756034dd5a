/*
 * Database upgrade steps for versions 179 through 200, each a public method returning bool that
 * either builds one T-SQL batch and passes it to ExecuteSQL, or passes a numbered XML file name to
 * ImportFeeXMLFile. The steps must run in ascending order because later ones depend on earlier
 * ones: 181 fills the columns that 180 adds, 186 depends on the rows 185 deletes, and 187 links a
 * fee to the action header that 179 creates. Rows are found by their ActionName, Description or
 * programcontrol text rather than by fixed ids, so each batch looks up its keys into T-SQL
 * variables first. Most inserts are wrapped in IF NOT EXISTS and are skipped on a second run, but
 * the ALTER TABLE, the sequence shift and the plain updates are not guarded.
 */
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Configuration;
using System.Xml.Serialization;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates the 'Struck to Applicant' action with programcontrol 'strucktoapplicant' and
        /// links three fees to it in order: strucktotal at sequence 1, recording at 2 and
        /// docstampsdeed at 3.
        /// </summary>
        public bool UpdateToVersion179()
        {
            // The header insert is guarded by name, so @parent is read back afterwards and
            // resolves whether the row was just inserted or already existed. Each plain scalar
            // subquery assumes exactly one matching Fee row, because SQL Server raises an error
            // when such a subquery returns more than one row. The docstampsdeed lookup uses top 1
            // over active rows, so several docstampsdeed fees are tolerated. If no Fee row
            // matches, @fee is NULL, the FeeId=@fee test matches nothing, and the insert is
            // attempted.
            string sql = @"
 
                  declare @parent int
            declare @fee int

        
		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Struck to Applicant')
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
					   ('Struck to Applicant'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,1
					   ,'strucktoapplicant')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Struck to Applicant')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'recording')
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
				                   ,2
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

					   set @fee=(select  top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'docstampsdeed')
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
				                   ,3
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
                
                        ";

            // The whole string runs as a single batch with no GO separators, so @parent and @fee
            // stay in scope from their declaration to the last statement.
            ExecuteSQL(sql);

            // The return value is a constant true and says nothing about what the SQL did.
            return true;
        }

        /// <summary>
        /// Adds nullable Struck and NoBids bit columns to CaseAuctionDate and gives each an
        /// MS_Description extended property.
        /// </summary>
        public bool UpdateToVersion180()
        {
            // Nothing here checks whether the columns already exist, so this batch can only run
            // once per database. A second ALTER TABLE ... ADD of the same column, or a second
            // sp_addextendedproperty call for the same property, is rejected by SQL Server. Rows
            // that already exist hold NULL in both new columns until version 181 runs.
            string sql = @"
 
               ALTER TABLE dbo.CaseAuctionDate ADD
	                Struck bit NULL,
	                NoBids bit NULL
             
                EXECUTE sp_addextendedproperty N'MS_Description', N'Struck', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'Struck'
          
                EXECUTE sp_addextendedproperty N'MS_Description', N'NoBids', N'SCHEMA', N'dbo', N'TABLE', N'CaseAuctionDate', N'COLUMN', N'NoBids'
                 
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Gives the columns added in version 180 a value of 0, so code reading them sees false
        /// rather than NULL. This step must run after 180.
        /// </summary>
        public bool UpdateToVersion181()
        {
            // There is no WHERE clause, so every CaseAuctionDate row is reset to 0, including any
            // row whose flags were already set.
            string sql = @"
 
               update caseauctiondate set nobids=0,struck=0
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Puts the OmittedTaxes fee first in the 'Lands Available' action by shifting that
        /// action's existing fee lines down one place.
        /// </summary>
        public bool UpdateToVersion182()
        {
            // The shift runs before the guarded insert and is not guarded itself. For example,
            // lines at sequences 1, 2, 3 become 2, 3, 4, and OmittedTaxes then takes 1. On a
            // second run the shift happens again, moving OmittedTaxes to 2, and the insert is
            // skipped because the row already exists.
            string sql = @"
 
                 declare @parent int
            declare @fee int

        
		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Lands Available')

                
				update ActionDetail set Sequence=Sequence+1 where ActionId=@parent

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'OmittedTaxes')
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

					 
					 
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Passes the file name for this version and the flag true to ImportFeeXMLFile; steps 191
        /// and 193 to 198 follow the same pattern with their own file names.
        /// </summary>
        public bool UpdateToVersion183()
        {
            ImportFeeXMLFile("Update183.xml", true);

            return true;
        }

        /// <summary>
        /// Rewrites every CheckRequestTypeFee row whose payment amount type is 'basebid' to
        /// 'applicantpayout'.
        /// </summary>
        public bool UpdateToVersion184()
        {
            string sql = @"
 
                update checkrequesttypefee set paymentamounttype='applicantpayout' where paymentamounttype='basebid'
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Undoes version 184 and removes the strucktotal fee from every check request type.
        /// </summary>
        public bool UpdateToVersion185()
        {
            // The reverse update also catches rows that held 'applicantpayout' before version 184
            // ran. For example, such a row is left alone by 184 and is then turned into 'basebid'
            // here. The delete has no CheckRequestType filter, so it removes strucktotal lines
            // from every type.
            string sql = @"
 
                update checkrequesttypefee set paymentamounttype='basebid' where paymentamounttype='applicantpayout'
                
                delete from checkrequesttypefee where feeid=(select id from fee where programcontrol='strucktotal')

                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Links the strucktotal fee to the 'Surplus Funds' check request type at sequence 3 with
        /// payment amount type '0'.
        /// </summary>
        public bool UpdateToVersion186()
        {
            // Version 185 has just deleted all strucktotal lines, so on a database upgraded in
            // order the NOT EXISTS test passes and the line is created here under the 'Surplus
            // Funds' type only.
            string sql = @"
 
               
                    declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Surplus Funds')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'strucktotal')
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
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Adds the INDEX fee to three actions: 'After Auction' at sequence 6, 'Lands Available' at
        /// sequence 6 and 'Struck to Applicant' at sequence 4.
        /// </summary>
        public bool UpdateToVersion187()
        {
            // @fee is looked up once and reused by all three inserts, while @parent is reassigned
            // before each one. For 'Struck to Applicant', sequence 4 places INDEX after the three
            // lines that version 179 created at 1 to 3.
            string sql = @"
 
                declare @parent int
            declare @fee int

        
                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'INDEX')

		         set @parent = (select id FROM  ActionHeader WHERE ActionName = 'After Auction')
		         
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
				                   ,6
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

  set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Lands Available')
		         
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
				                   ,6
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

  set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Struck to Applicant')
		         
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
				                   ,4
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
        /// Adds the INDEX fee to three receipt types and moves each type's misc fee line to sit
        /// directly after INDEX.
        /// </summary>
        public bool UpdateToVersion188()
        {
            // Each pair is an insert followed by a renumbering of misc. 'Auction Payment' gets
            // INDEX at 9 and misc at 10. 'Struck to Applicant' and 'Lands Available' get INDEX at
            // 5 and misc at 6. The misc update is not guarded, but it sets a fixed value, so
            // running it again leaves the same result. If a type has no misc line, the update
            // changes zero rows. These lookups read the ReceiptType table, which is separate from
            // the ActionHeader rows with the same names.
            string sql = @"
 
                  declare @pt int
            declare @parent int
            declare @fee int

			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'INDEX')

			 set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')
			 		             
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
				                   ,9
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

					update ReceiptTypeFee set sequence=10 where ReceiptTypeId=@parent and FeeId=(select id from fee where programcontrol='misc')

					 set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Struck to Applicant')
			 		             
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
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

					update ReceiptTypeFee set sequence=6 where ReceiptTypeId=@parent and FeeId=(select id from fee where programcontrol='misc')

					 set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Lands Available')
			 		             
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
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

					update ReceiptTypeFee set sequence=6 where ReceiptTypeId=@parent and FeeId=(select id from fee where programcontrol='misc')
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        /// <summary>
        /// Links the INDEX fee to the 'Clerk Fee' check request type at sequence 7.
        /// </summary>
        public bool UpdateToVersion189()
        {
            string sql = @"
 
                declare @pt int
            declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'INDEX')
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
				               ,7
				               ,''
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
        /// Adds two Finance settings used when re-advertising, 'ReAdvertiseAutoPaymentType' = 'JE'
        /// and 'ReAdvertiseAutoPartyType' = 'clerk'.
        /// </summary>
        public bool UpdateToVersion190()
        {
            // Each insert is guarded by its key, so a value already stored for either key is kept
            // and not overwritten by these defaults.
            string sql = @"
 
                             IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ReAdvertiseAutoPaymentType')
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
                                           ('ReAdvertiseAutoPaymentType'
                                           ,'JE'
                                           ,1
                                           ,getdate()
                                           ,1
                                           ,getdate()
                                           ,'Finance')
                                END

                            IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ReAdvertiseAutoPartyType')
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
                                           ('ReAdvertiseAutoPartyType'
                                           ,'clerk'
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

        public bool UpdateToVersion191()
        {
            ImportFeeXMLFile("Update191.xml", true);

            return true;
        }

        /// <summary>
        /// Folds several fee disbursement variable names, such as 'Indexing', 'Doc Stamps' and the
        /// refund and over/short fee names, into the single name 'Total'.
        /// </summary>
        public bool UpdateToVersion192()
        {
            // After this runs the old names can no longer be told apart, so a later step cannot
            // split these rows by their earlier VariableName. Rows with any name outside the IN
            // list are not changed.
            string sql = @"
 
               update FeeDisbursement set VariableName='Total' where VariableName in ('Indexing','Doc Stamps','checkrefundfee','CASHREFUNDFEE','DAYOVERSHORTFEE','ESCROWDEPOSITREFUNDFEE','OVERPAYMENTFEE')
                
                        ";

            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion193()
        {
            ImportFeeXMLFile("Update193.xml", true);

            return true;
        }

        public bool UpdateToVersion194()
        {
            ImportFeeXMLFile("Update194.xml", true);

            return true;
        }

        public bool UpdateToVersion195()
        {
            ImportFeeXMLFile("Update195.xml", true);

            return true;
        }

        public bool UpdateToVersion196()
        {
            ImportFeeXMLFile("Update196.xml", true);

            return true;
        }

        public bool UpdateToVersion197()
        {
            ImportFeeXMLFile("Update197.xml", true);

            return true;
        }

        public bool UpdateToVersion198()
        {
            ImportFeeXMLFile("Update198.xml", true);

            return true;
        }

        /// <summary>
        /// Renames the action whose programcontrol is 'readvertise' to 'Re-Advertise Paid by
        /// Applicant'. It then adds a 'Re-Advertise Paid out of Deposit' action, with
        /// programcontrol 'readvertisedeposit', carrying fees dr513.8.2 at sequence 1 and
        /// dr513.10.2 at sequence 2.
        /// </summary>
        public bool UpdateToVersion199()
        {
            // The rename runs first and matches on ProgramControl, while the new header is checked
            // and looked up by ActionName. The two names differ, so the renamed row is never
            // mistaken for the new one.
            string sql = @"
 
                  update ActionHeader set actionname='Re-Advertise Paid by Applicant' where ProgramControl='readvertise'
                
        declare @parent int
            declare @fee int

        
		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Re-Advertise Paid out of Deposit')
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
					   ('Re-Advertise Paid out of Deposit'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,1
					   ,'readvertisedeposit')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Re-Advertise Paid out of Deposit')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.2')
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

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.2')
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
				                   ,2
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
        /// Links the same two fees used by the deposit re-advertise action to the 'Auction Deposit'
        /// receipt type, with dr513.8.2 at sequence 2 and dr513.10.2 at sequence 3.
        /// </summary>
        public bool UpdateToVersion200()
        {
            // @parent is resolved once and shared by both guarded inserts. Only @fee changes
            // between them, so each fee is checked against this receipt type alone and not against
            // any other type.
            string sql = @"
 
                declare @pt int
            declare @parent int
            declare @fee int

    set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Deposit')


			   set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.2')
					 		             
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
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())

	                end

  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.2')
					 		             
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
				                   ,3
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end
                
                        ";

            // As in the other steps, the batch runs in a single ExecuteSQL call and the method
            // returns true whatever the outcome.
            ExecuteSQL(sql);

            return true;
        }
    }
}

/*
 * Applies the database changes for versions 317 through 321, one method per version, as part of a
 * larger repository class. Each method builds a T-SQL batch as a string, passes it to ExecuteSQL
 * and returns true, and version 320 first asks DoesFieldExist whether its column is already there.
 * The ExecuteSQL and DoesFieldExist helpers come from elsewhere in the class. Version 320 adds the
 * Setting.Description column that version 321 writes into, so 320 must run before 321. Versions
 * 318, 319 and 320 guard their inserts or schema changes with existence checks, so a second run
 * changes nothing. Version 317 instead clears the GL number table and rebuilds it.
 */
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Rebuilds the GL number list and points each fee disbursement at its new entry. The
        /// delete empties GLNumber before the twelve guarded inserts, so on any run every "if not
        /// exists" check finds no row and all twelve rows are inserted fresh. The update that sets
        /// GLNumberId to 0 clears the GL number on three specific disbursements: the dr513.15 part
        /// of strucktotal and the two SubTotal parts of auctionregistryfee. The first update sends
        /// a 'Total' row of ESCROWDEPOSITREFUNDFEE to POST-SALE even when its GLNumberId is NULL or
        /// 0. Every other 'Total' row with no account stays unassigned unless a later update names
        /// its fee.
        /// </summary>
        public bool UpdateToVersion317()
        {
            // Order matters. The broad Total update to POST-SALE runs before the specific updates,
            // so those later updates override it for their fees. A Total row with a non-zero
            // account that no later update matches keeps POST-SALE. POST-SALE and RENRETIA FEE
            // share the same code but stay separate rows, found by Description. Each "set @x =
            // (select id ...)" expects exactly one row per Description. A duplicate Description
            // makes the subquery fail, and a missing one leaves the variable NULL. The opening
            // statements deactivate the opening bid fee and set defaultcost to 40 on every sheriff
            // row, with no filter.
            string dbChangesSQL = @"
 
                      update fee set active=0 where programcontrol='openingbidamount'
                
  update sheriff set defaultcost=40
  
   delete from GLNumber

if not exists(select * from glnumber where description='TAX DEED CLERK FEE')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('619-000-208-314.00'
				   ,'TAX DEED CLERK FEE'
				   ,'619-000-208-314.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='TAX DEED POSTAGE FEE')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('050-000-341-108.00'
				   ,'TAX DEED POSTAGE FEE'
				   ,'050-000-341-108.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='TAX DEED PRE-SALE')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-220-008.00'
				   ,'TAX DEED PRE-SALE'
				   ,'616-000-220-008.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='TAX DEED POST-SALE')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-220-004.00'
				   ,'TAX DEED POST-SALE'
				   ,'616-000-220-004.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end


if not exists(select * from glnumber where description='TAX DEED RENRETIA FEE')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-220-004.00'
				   ,'TAX DEED RENRETIA FEE'
				   ,'616-000-220-004.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='DEED DOC STAMPS')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-208-007.00'
				   ,'DEED DOC STAMPS'
				   ,'616-000-208-007.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='RECORDING GENERAL')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('050-000-341-109.00'
				   ,'RECORDING GENERAL'
				   ,'050-000-341-109.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='RECORDING PRMTF $1')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('130-000-341-109.00'
				   ,'RECORDING PRMTF $1'
				   ,'130-000-341-109.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='RECORDING PRMTF $1.90')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('129-000-341-111.00'
				   ,'RECORDING PRMTF $1.90'
				   ,'129-000-341-111.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='RECORDING FACC $0.10')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-208-157.00'
				   ,'RECORDING FACC $0.10'
				   ,'616-000-208-157.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='RECORDING BOCC $2')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('616-000-208-158.00'
				   ,'RECORDING BOCC $2'
				   ,'616-000-208-158.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end

if not exists(select * from glnumber where description='CASH OVER/SHORT')
begin

		INSERT INTO [dbo].[GLNumber]
				   ([Code]
				   ,[Description]
				   ,[GLNumber]
				   ,[Active]
				   ,[CreateByUserId]
				   ,[CreateDate]
				   ,[ModifyByUserId]
				   ,[ModifyDate])
			 VALUES
				   ('050-000-369-091.00'
				   ,'CASH OVER/SHORT'
				   ,'050-000-369-091.00'
				   ,1
				   ,1
				   ,GETDATE()
				   ,1
				   ,GETDATE())
end
 

declare @TaxDeedClerkFee int
declare @TaxDeedPostageFee int
declare @TaxDeedRenreTia int
declare @TaxDeedPreSale int
declare @TaxDeedPostSale int
declare @DeedDocStamps int
declare @RecordingGeneral int
declare @RecordingPRMTF1 int
declare @RecordingPRMTF190 int
declare @RecordingFACC int
declare @RecordingBOCC int
declare @CashOverShort int

set @TaxDeedClerkFee = (select id from GLNumber where Description='TAX DEED CLERK FEE')
set @TaxDeedPostageFee = (select id from GLNumber where Description='TAX DEED POSTAGE FEE')
set @TaxDeedRenreTia = (select id from GLNumber where Description='TAX DEED RENRETIA FEE')
set @TaxDeedPreSale = (select id from GLNumber where Description='TAX DEED PRE-SALE')
set @TaxDeedPostSale = (select id from GLNumber where Description='TAX DEED POST-SALE')
set @DeedDocStamps = (select id from GLNumber where Description='DEED DOC STAMPS')
set @RecordingGeneral = (select id from GLNumber where Description='RECORDING GENERAL')
set @RecordingPRMTF1 = (select id from GLNumber where Description='RECORDING PRMTF $1')
set @RecordingPRMTF190 = (select id from GLNumber where Description='RECORDING PRMTF $1.90')
set @RecordingFACC = (select id from GLNumber where Description='RECORDING FACC $0.10')
set @RecordingBOCC = (select id from GLNumber where Description='RECORDING BOCC $2')
set @CashOverShort = (select id from GLNumber where Description='CASH OVER/SHORT')

update FeeDisbursement set GLNumberId=@TaxDeedPostSale
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (  fd.VariableName='Total' and isnull(fd.GLNumberId,0)>0)
                  or (  fd.VariableName='Total' and f.ProgramControl='ESCROWDEPOSITREFUNDFEE')
                
			)


update FeeDisbursement set GLNumberId=0
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='strucktotal' and fd.VariableName='fee:dr513.15')
                 OR  (f.ProgramControl='auctionregistryfee' and fd.VariableName='SubTotal500')
				 OR  (f.ProgramControl='auctionregistryfee' and fd.VariableName='SubTotalAbove500')
			)


update FeeDisbursement set GLNumberId=@DeedDocStamps
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='DOCSTAMPSDEED' and fd.VariableName='Total'  )
                 
			)

			update FeeDisbursement set GLNumberId=@CashOverShort
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='DAYOVERSHORTFEE' and fd.VariableName='Total'  )
                 
			)

update FeeDisbursement set GLNumberId=@RecordingGeneral
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='INDEX' and fd.VariableName='Total')
                 OR  (f.ProgramControl='RECORDING' and fd.VariableName='Recording')
			 
			)

			update FeeDisbursement set GLNumberId=@RecordingPRMTF1
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='RECORDING' and fd.VariableName='Trust Fund')			 
			)

						update FeeDisbursement set GLNumberId=@RecordingPRMTF190
where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='RECORDING' and fd.VariableName='PRMTF')			 
			)

		update FeeDisbursement set GLNumberId=@RecordingFACC
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='RECORDING' and fd.VariableName='FACC')			 
			)

					update FeeDisbursement set GLNumberId=@RecordingBOCC
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='RECORDING' and fd.VariableName='BCC')			 
			)

							update FeeDisbursement set GLNumberId=@TaxDeedClerkFee
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='dr513.8' and fd.VariableName='Total')	
		     	 OR  (f.ProgramControl='dr513.8.1' and fd.VariableName='Total')			 
				 OR  (f.ProgramControl='dr513.8.2' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='AuctionClerkFee' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='auctionregistryfee' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='SurplusClerkFee' and fd.VariableName='Total')	
				 
			)

							update FeeDisbursement set GLNumberId=@TaxDeedPostageFee
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='dr513.9' and fd.VariableName='Total')	
		     	 OR  (f.ProgramControl='SurplusMailFee' and fd.VariableName='Total')			 
				 
				 
			)

					update FeeDisbursement set GLNumberId=@TaxDeedRenreTia
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='dr513.12.1' and fd.VariableName='Total')
			 	 OR  (f.ProgramControl='dr513.12.11' and fd.VariableName='Total')	
			 	 OR  (f.ProgramControl='dr513.12.12' and fd.VariableName='Total')				 
			)

			
					update FeeDisbursement set GLNumberId=@TaxDeedPreSale
			where id in (
			select fd.Id
			from             fee f
				  inner join FeeDisbursement fd  on f.id=fd.FeeId
			where 
			         (f.ProgramControl='dr513.10' and fd.VariableName='Total')
			 	 OR  (f.ProgramControl='dr513.10.1' and fd.VariableName='Total')	
			 	 OR  (f.ProgramControl='dr513.10.2' and fd.VariableName='Total')				 
				 OR  (f.ProgramControl='dr513.12' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='dr513.11' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='dr513.12.2' and fd.VariableName='Total')	
				 OR  (f.ProgramControl='dr513.12.99' and fd.VariableName='Total')	
			)




                        ";
            // The script is sent as a single string. The T-SQL variables declared partway through
            // therefore stay in scope for the updates that follow. Splitting the string after the
            // declare block would leave those updates referring to undeclared variables. Worked
            // case: a 'Total' row of fee dr513.9 that already has an account is first set to
            // POST-SALE, then reset by the postage update to TAX DEED POSTAGE FEE, and it keeps
            // that value.
            ExecuteSQL(dbChangesSQL);

            // Returns true once ExecuteSQL comes back. No count of affected rows is checked, so a
            // database with none of the named fees still reports success.
            return true;

        }

        /// <summary>
        /// Adds a single ERecord-category Setting row, but only when its key is missing. A rerun,
        /// or a database where the value has since been edited, leaves the existing row and its
        /// value untouched.
        /// </summary>
        public bool UpdateToVersion318()
        {
            // The NOT EXISTS test is on SettingKey alone. A row with that key but a different
            // Category or value still counts as present, and nothing is inserted. Both the creator
            // and the modifier are recorded as user id 1, and both dates come from the server
            // clock.
            string dbChangesSQL = @" 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordAgentPassword')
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
                                       ('ERecordAgentPassword'
                                       ,'TAX'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')          
                end
                
                        ";
            // Runs the guarded insert. It is one batch, so the existence check and the insert go
            // to the server together.
            ExecuteSQL(dbChangesSQL);

            // Reports success whether or not a row was actually inserted.
            return true;

        }

        /// <summary>
        /// Links the fee whose program control is dr513.11 to the 'Clerk Fee' check request type,
        /// at sequence position 5, unless that pairing already exists.
        /// </summary>
        public bool UpdateToVersion319()
        {
            // Each lookup expects exactly one matching row. Two matching rows make the scalar
            // subquery raise an error. With no matching row the variable is NULL, the equality
            // tests inside NOT EXISTS match nothing, and the insert runs with that NULL value.
            // PaymentAmountType is written as an empty string, and Sequence is fixed at 5 whatever
            // positions the type's other fees already hold.
            string dbChangesSQL = @"
 
                      declare @parent int
            declare @fee int

            

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Clerk Fee')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.11')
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
			                   ,5
			                   ,''
			                   ,1
			                   ,GETDATE()
			                   ,1
			                   ,GETDATE())
	            end
                
                        ";
            // Executes the lookup, the check and the insert as one batch, so the declared
            // variables are still in scope when the insert uses them.
            ExecuteSQL(dbChangesSQL);

            // Returns true after the batch runs, including when the link already existed and
            // nothing was inserted.
            return true;

        }

        /// <summary>
        /// Adds the nullable Description column to Setting. Version 321 depends on this column when
        /// it fills in setting descriptions.
        /// </summary>
        public bool UpdateToVersion320()
        {
            // On an existing column, the ALTER TABLE would fail. A second sp_addextendedproperty
            // for the same column would also fail. Skipping the whole batch when the column is
            // present lets this version run more than once without error.
            if (!DoesFieldExist("Setting", "Description"))
            {
                // The column is NULL-able, so rows already in Setting get NULL and no default
                // value is needed. The extended property records an MS_Description of
                // 'Description' on the new column.
                string dbChangesSQL = @" 
                ALTER TABLE dbo.Setting ADD
	                Description varchar(MAX) NULL
                                
                EXECUTE sp_addextendedproperty N'MS_Description', N'Description', N'SCHEMA', N'dbo', N'TABLE', N'Setting', N'COLUMN', N'Description'
                
                
                        ";
                // Runs only inside the guard, so the column and its extended property are added
                // together or not at all.
                ExecuteSQL(dbChangesSQL);
            }

            // Returns true on both paths: when the column was just added and when it was already
            // there.
            return true;
        }

        /// <summary>
        /// Writes help text into Setting.Description for a fixed set of keys and removes two keys
        /// entirely. It needs the column from version 320.
        /// </summary>
        public bool UpdateToVersion321()
        {
            // Each update matches a single SettingKey. A key that does not exist updates zero rows
            // without an error, and a rerun simply writes the same text again. The bracketed and
            // braced placeholders and the numbered option lists are stored exactly as written, as
            // plain text. The delete removes ReAdvertiseAutoPaymentType and
            // ReAdvertiseAutoPartyType wherever they exist and does nothing when they are already
            // gone.
            string dbChangesSQL = @" 
                update setting set description='If value = casenumber, then images stored as [rootpath]\[casenumber\[imageid].tiff, all other values store images as [rootpath]\[year]\[month]\[day]\[imageid].tiff' where settingkey='DocumentImagesFileStructure'

                update setting set description='number of months out to auto set auction date if autosetauctiondate setting is on' where settingkey='AuctionDateOffSet'
                
                update setting set description='variables to use = [parcelid],[parcelidnodash],[parcelidnodashordot],[taxcollectornumber]' where settingkey='PropertyAppraiserLink'

                update setting set description='variables to use = [parcelid],[parcelidnodash],[parcelidnodashordot],[taxcollectornumber]' where settingkey='TaxCollectorLink'

                update setting set description='variables to use = {2dyear},{4dyear},{1dseq},{2dseq},{3dseq},...{12dseq}' where settingkey='CaseNumberFormat'

                update setting set description='0 = aplpication date to sale date, 1 = cetified date to sale date, 2 = recevied date to sale date, 3 = fee date to sale date' where settingkey='ReAdvertisingFeeInterestMonthChoice'
 
                delete from setting where settingkey in ('ReAdvertiseAutoPaymentType','ReAdvertiseAutoPartyType')
 
                update setting set description='0=no picking date, 1=pick date with custom option always,3=pick date wo/custom always,2=pick date if have permissions with custom option, 4=pick date with permissions wo/custom' where settingkey='PickAccountingDate'
 
                update setting set description='only used when pickaccountdate=0, values: 1=always use todays date,2=use todays date when closeout reconcilled, else use original date' where settingkey='PostingRule'
        
                update setting set description='0=replace image, 1= append to image' where settingkey='ERecordImageReplaceRule'
        
                update setting set description='ALL, IMPORTANT, ERROR, NONE' where settingkey='LoggingType'
        

                        ";
            // Sends every update and the delete together as a single batch.
            ExecuteSQL(dbChangesSQL);

            // Returns true once the batch has been executed, however many setting keys actually
            // matched.
            return true;

        }
    }
}

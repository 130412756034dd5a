/*
 * Applies a run of numbered data upgrade steps to a SQL Server database, one public method per
 * version, all returning bool. Most steps build one T-SQL batch as a verbatim string and pass it
 * to ExecuteSQL. Two steps instead pass a file name to ImportFeeXMLFile. The methods share no C#
 * state and link only through the database rows they read and write: for example, both 350 and 351
 * attach the same fee codes to a check request type. Each step returns true once its helper call
 * returns, and none of them inspects a result from that helper.
 */
using System.Linq;

using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates a check request type described as 'Bidder Refund' and links thirteen fees to it.
        /// The fees are looked up by program control code and given sequence numbers 1 through 13
        /// in the order they appear in the script. Every insert is guarded by IF NOT EXISTS, so
        /// running the batch again adds no duplicate type or link rows.
        /// </summary>
        public bool UpdateToVersion350()
        {
            // Several steps in the batch depend on order. @pt is the id of the PartyType row whose
            // ProgramControl is 'bidder', and it becomes PartyTypeId on the new type. @parent is
            // read back by description after the guarded insert, so it finds the row whether it
            // was created just now or on an earlier run. @fee is reused for each fee: it is
            // reassigned and then checked against the (CheckRequestTypeId, FeeId) pair before each
            // insert. The DOCSTAMPSDEED lookup alone uses top 1 with active=1, so if several rows
            // share that code it takes a single active one. The audit columns get user id 1 and
            // getdate(), and PaymentAmountType is set to an empty string.
            string sql = @"
 
                      
            declare @pt int
            declare @parent int
            declare @fee int

            set @pt=(select id from PartyType where ProgramControl='bidder')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Bidder Refund')
                BEGIN
                        INSERT INTO [CheckRequestType]
                                    ([Description]
                                    ,[Sequence]
		                            ,[ProgramControl]
		                            ,[Active]
									,[AutoDisburse]
		                            ,[PartyTypeId]
                                    ,[CreateByUserId]
                                    ,[CreateDate]
                                    ,[ModifyByUserId]
                                    ,[ModifyDate]
                                    ,[IncludePaidFeesOnly])
                            VALUES
                                    ('Bidder Refund'
                                    ,11
		                            ,'bidderrefund'
		                            ,1
									,0
		                            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate()
                                    ,1)
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Bidder Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'bidcredit')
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
			               ,1
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctiondeposit')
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
			               ,2
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end


set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.2')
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
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.2')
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
			               ,4
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.12')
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

set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionpayment')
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
			               ,6
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
 
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'RECORDING')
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

set @fee=(select  top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'DOCSTAMPSDEED')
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
			               ,8
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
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
			               ,9
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'Misc')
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
			               ,10
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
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
			               ,11
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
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
			               ,12
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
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
			               ,13
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

                        ";
            // The whole script runs as one ExecuteSQL call, so all the DECLAREd variables stay in
            // scope from the first statement to the last.
            ExecuteSQL(sql);
            // The return value is fixed and does not depend on how many rows the batch inserted. A
            // run where every IF NOT EXISTS guard skips still returns true.
            return true;
        }
        /// <summary>
        /// Renames the 'Applicant Bill Refund' check request type to 'Applicant Refund' and links
        /// eight fees to it, using sequence numbers 10 through 17. These are strucktotal followed
        /// by seven of the codes that version 350 also links to 'Bidder Refund', so the two types
        /// end up sharing those fees under their own sequence numbers.
        /// </summary>
        public bool UpdateToVersion351()
        {
            // The batch looks up @parent by the old description before the UPDATE renames the row.
            // Every later insert then uses that captured id and not a fresh lookup by name. @pt is
            // declared but never assigned in this batch. Each fee link is guarded on the
            // (CheckRequestTypeId, FeeId) pair just as in version 350, and DOCSTAMPSDEED is again
            // chosen with top 1 among active rows.
            string sql = @"


  declare @pt int
            declare @parent int
            declare @fee int

           

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Applicant Bill Refund')

            update checkrequesttype set description='Applicant Refund' where id=@parent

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
			               ,10
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

 
 
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'RECORDING')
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
			               ,11
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end

set @fee=(select  top 1 id FROM  [Fee] WHERE active=1 and [programcontrol] = 'DOCSTAMPSDEED')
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
			               ,12
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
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
			               ,13
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'Misc')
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
			               ,14
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusClerkFee')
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
			               ,15
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'SurplusMailFee')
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
			               ,16
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end
set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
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
			               ,17
			               ,''
			               ,1
			               ,GETDATE()
			               ,1
			               ,GETDATE())
	            end


 
                          ";
            // All nine statements run as one ExecuteSQL batch, because they share @parent and
            // @fee.
            ExecuteSQL(sql);
            // Returns true once ExecuteSQL has returned, whatever number of rows the rename or the
            // inserts touched.
            return true;
        }
        /// <summary>
        /// Adds the 'ERecordPaymentType' setting with the value 'JE' in the 'ERecord' category, but
        /// only if no Setting row with that key exists yet.
        /// </summary>
        public bool UpdateToVersion352()
        {
            // The guard checks only the key. If the setting already exists with some other value,
            // the batch leaves that value unchanged and does not reset it to 'JE'. The audit
            // columns are filled with user id 1 and getdate(), following the pattern of versions
            // 350 and 351.
            string sql = @"
 
                  IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = 'ERecordPaymentType')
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
                                       ('ERecordPaymentType'
                                       ,'JE'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate()
                                       ,'ERecord')      

                  end";
            // The batch holds a single guarded insert, so a second run finds the key and changes
            // nothing.
            ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Unlike the SQL steps, this version runs no inline script. It passes the file name
        /// "Update353.xml" and true to ImportFeeXMLFile.
        /// </summary>
        public bool UpdateToVersion353()
        {
            // The meaning of the true argument is decided inside ImportFeeXMLFile and cannot be
            // seen from this call.
            ImportFeeXMLFile("Update353.xml", true);
            return true;
        }
        /// <summary>
        /// Works like version 353, but passes "Update354.xml" to ImportFeeXMLFile with the same
        /// true argument.
        /// </summary>
        public bool UpdateToVersion354()
        {
            // The method returns true as soon as ImportFeeXMLFile returns, and it reads no outcome
            // from the import.
            ImportFeeXMLFile("Update354.xml", true);
            return true;
        }

        /// <summary>
        /// Overwrites the description of the 'ERecordImageReplaceRule' setting. The new text lists
        /// 0, 1 and 2 as replace, append and create-new-document options for images.
        /// </summary>
        public bool UpdateToVersion355()
        {
            // Only the description column changes here; the setting's stored value is not touched.
            // If no row has that key, the UPDATE matches nothing and the batch still completes.
            string sql = @"

            update setting set description='0=replace images, 1= append images, 2=create new document to add images' where settingkey='ERecordImageReplaceRule'
                          ";
            // Running the step again writes the same text, so repeated runs leave the row
            // unchanged.
            ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Sets the 'AllowERecord' setting value to the string 'true'.
        /// </summary>
        public bool UpdateToVersion356()
        {
            // The UPDATE does not insert the row. If no Setting row has the key 'AllowERecord',
            // nothing changes and the step still reports true.
            string sql = @"

           update setting set settingvalue='true' where settingkey='AllowERecord'
                          ";
            // The batch is a single unconditional UPDATE, so running it again gives the same
            // stored value.
            ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Runs three unconditional updates in one batch. The first replaces the 'ERecordURL'
        /// setting value with a fixed address. The second sets active=0 on party types whose code
        /// is one of the four listed. The third sets active=0 on the party type described as 'Post
        /// Office'.
        /// </summary>
        public bool UpdateToVersion357()
        {
            // The statements touch separate rows and share no variables, so their order does not
            // change the result. Rows are only marked inactive and are never deleted, and no
            // statement sets active back to 1. Running the batch again writes the same values.
            string sql = @"

            update setting set settingvalue='http://testcenter.example/dalvaza_erecord_wcf/mainmoduleservice.svc/basic' where settingkey='ERecordURL'

            update partytype set active=0 where code in ('CO','LIEN','CH','WIT' )
            update partytype set active=0 where description='Post Office'

                          ";
            // The step returns true once ExecuteSQL returns, no matter how many party type rows
            // matched the filters.
            ExecuteSQL(sql);
            return true;
        }

    }
}

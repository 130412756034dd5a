/*
 * Applies the ordered database changes that move the schema and seed data through versions 434 to
 * 464, with one public method per step. Each step either calls shared helpers of the partial class
 * (AddRight, AddColumn, AddSetting, ImportFeeXMLFile) or hands a raw T-SQL batch to ExecuteSQL.
 * Every method returns true unconditionally, so the result itself carries no success information.
 * Later steps build on earlier ones: the TaxCollector view is rebuilt after its table gains
 * columns, the escrow refund rows inserted inactive in 440 are adjusted in 441 and 442, and the
 * CountyLogo setting from 451 is read by the functions created in 462 and 463.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;


namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {


        public bool UpdateToVersion434()
        {

            // Registers the right named by RightConstants.Admin_ZipCodes; the string argument is
            // its display text.
            AddRight(RightConstants.Admin_ZipCodes, "Admin ZipCodes", true);



            return true;
        }


        public bool UpdateToVersion435()
        {
            // Adds two money columns to TaxCollector. The view rebuilt in version 436 depends on
            // these columns already existing, so this step must run first.
            AddColumn("TaxCollector", "OutstandingTaxes", "money", "OutstandingTaxes", false);
            AddColumn("TaxCollector", "RedemptionFee", "money", "RedemptionFee", false);
            return true;
        }

        public bool UpdateToVersion436()
        {
            // CREATE VIEW must be the first statement in its batch, so it is wrapped in exec() to
            // run after the DROP in the same call. Because SQL Server binds a view's SELECT *
            // column list when the view is created, recreating TaxCollectorView is what makes the
            // columns added in 435 appear in it.
            string sql = @"

  DROP VIEW [dbo].[TaxCollectorView]

             exec('

                CREATE VIEW [dbo].[TaxCollectorView]
                AS
                SELECT        dbo.TaxCollector.*
                FROM            dbo.TaxCollector

                ')

                                  
               
 
                          ";
            ExecuteSQL(sql);



            return true;
        }


        public bool UpdateToVersion437()
        {

            // Adds three money columns to CheckRequest, named for the escrow balance before the
            // request, the amount applied and the balance after.
            AddColumn("CheckRequest", "EscrowBalanceBefore", "money", "EscrowBalanceBefore", false);
            AddColumn("CheckRequest", "EscrowAmountApplied", "money", "EscrowAmountApplied", false);
            AddColumn("CheckRequest", "EscrowBalanceAfter", "money", "EscrowBalanceAfter", false);


            return true;
        }

        public bool UpdateToVersion438()
        {

            // The fee import is driven entirely by the named XML file; the second argument is
            // passed as false, as in the AddColumn calls.
            ImportFeeXMLFile("Update438.xml", false);

            return true;
        }


        public bool UpdateToVersion439()
        {
            // Copies the GL number from the 'Total' disbursement of the ESCROWDEPOSITREFUNDFEE fee
            // onto the 'Total' disbursement of the ESCROWREFUNDFEE fee. The inner subqueries are
            // scalar, so each must yield a single row; if none matches, GLNumberId is set to NULL.
            string sql = @"
                
                       update FeeDisbursement set GLNumberId=(select GLNumberId from FeeDisbursement where VariableName='Total' and  feeid = ( select id from fee where ProgramControl='ESCROWDEPOSITREFUNDFEE'))
       where VariableName='Total' and  feeid = ( select id from fee where ProgramControl='ESCROWREFUNDFEE')
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion440()
        {
            // Wires the ESCROWREFUNDFEE fee into a new 'Escrow Refund' action and check request
            // type. Every insert is wrapped in IF NOT EXISTS, so rerunning the batch adds no
            // duplicate rows. Ids are looked up again after each guarded insert, so they resolve
            // whether the row was just created or already existed. @parent is reused, holding
            // first the ActionHeader id and then the CheckRequestType id, which is why its second
            // assignment must precede the CheckRequestTypeFee block.
            string sql = @"
                
                     declare @pt int
            declare @parent int
            declare @fee int


		   IF NOT EXISTS (SELECT 1 FROM  [ActionHeader] WHERE [ActionName] ='Escrow Refund')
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
					   ('Escrow Refund'
					   ,1
					   ,getdate()
					   ,1
					   ,getdate()
					   ,0
					   ,'escrowrefund')
			end

		                set @parent = (select id FROM  ActionHeader WHERE ActionName = 'Escrow Refund')

                  set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'ESCROWREFUNDFEE')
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
 




  

            set @pt=(select id from PartyType where ProgramControl='bidder')

            IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Escrow Refund')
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
                                    ,[ModifyDate],[IncludePaidFeesOnly])
                            VALUES
                                    ('Escrow Refund'
                                    ,13
						            ,'escrowrefund'
						            ,0
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate(),0)
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Escrow Refund')

           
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
				               ,'0'
				               ,1
				               ,GETDATE()
				               ,1
				               ,GETDATE())
	            end






                          ";
            // Both new header rows are inserted with Active = 0; version 441 then aligns their
            // active flag with the escrow deposit action.
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion441()
        {
            // Both updates read the active flag from the ActionHeader row whose ProgramControl is
            // 'escrowdeposit'. As a result, the refund action and the refund check request type
            // are switched on or off together with the deposit action.
            string sql = @"
                update ActionHeader set active =(select active from ActionHeader where ProgramControl='escrowdeposit') where ProgramControl='escrowrefund'
          update CheckRequestType set active =(select active from ActionHeader where ProgramControl='escrowdeposit') where ProgramControl='escrowrefund'
           
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion442()
        {
            // Replaces the '0' PaymentAmountType written in version 440 with an empty string for
            // every fee linked to the 'escrowrefund' check request type.
            string sql = @"
                update CheckRequestTypeFee set PaymentAmountType=''   where CheckRequestTypeId=(select id from CheckRequestType where ProgramControl='escrowrefund')
           
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion443()
        {
            // Seeds the 'EscrowCaseNumber' counter with SeqNumber and BigSeq both set to 1. This
            // row is the sequence referred to by the {4dseq} placeholder in the format setting
            // added next.
            string sql = @"
                
             INSERT INTO [dbo].[SequenceNumber]
           ([Code]
           ,[SeqNumber]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],BigSeq)
     VALUES
           ('EscrowCaseNumber'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),1)

		 
    
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion444()
        {




            // Adds the escrow case number format under the 'Case' group. Version 447 later
            // overwrites this value directly in the setting table, so the suffix written here does
            // not remain.
            AddSetting("escrowcasenumberformat", "case number format for escrow cases", "Case", "{4dyear}-{4dseq}ESCROW");



            return true;
        }

        public bool UpdateToVersion445()
        {
            // The insert runs only when no 'escrowdeposit' status exists. The following UPDATE
            // runs either way, so a newly inserted row and a pre-existing one both end up with
            // code and description 'ESCROW'. A status created here starts inactive and hidden from
            // the web.
            string sql = @"
                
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
 
            Update [Status] set description='ESCROW', code='ESCROW' where programcontrol='escrowdeposit'
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion446()
        {



            // Stored as the string "false", like the other flag settings in this range; the
            // description ties it to turning off generated escrow case numbers.
            AddSetting("EnterNewEscrowCaseNumbers", "if true, system does not generate escrow case numbers", "Case", "false");


            return true;
        }

        public bool UpdateToVersion447()
        {
            string sql = @"
                
              update setting set settingvalue='{4dyear}-{4dseq}ES' where settingkey='escrowcasenumberformat'
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion448()
        {
            string sql = @"
                
             update PartyType set [sequence]=14 where programcontrol='bidder'
 
                          ";
            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion449()
        {



            // Adds the auction reminder flag under the 'Auction' group, off by default.
            AddSetting("ShowAuctionDateReminder", "if true, a reminder message will show when receipting applicant bill", "Auction", "false");


            return true;
        }

        public bool UpdateToVersion450()
        {


            // Adds the override audit window flag under the 'Finance' group, off by default.
            AddSetting("ShowOverrideAuditWindow", "if true, override auti window will show even if user has permissions during certain actions.", "Finance", "false");


            return true;
        }


        public bool UpdateToVersion451()
        {


            // Creates the CountyLogo setting with an empty value; the functions created in 462 and
            // 463 read this key.
            AddSetting("CountyLogo", "Base64 Encoded Image of County Logo", "Reports", "");


            return true;
        }

        public bool UpdateToVersion452()
        {


            // Adds two rights in one step, one for changing the county logo stored in 451 and one
            // for uploading user signatures, which are read back by the function created in 464.
            AddRight(RightConstants.CountyLogo, "Right to be able to access the ability to change the county logo", true);

            AddRight(RightConstants.UserSignatureUpload, "Right to be able to access the ability to change the user signature stamp for different users", true);
            return true;
        }

        public bool UpdateToVersion453()
        {
            // Adds a ReportCategory column to Fee, FeeDisbursement and GLNumber. The bracketed and
            // unbracketed type spellings resolve to the same varchar(255) type.
            AddColumn("Fee", "ReportCategory", "[varchar](255)", "Report Category", false);
            AddColumn("FeeDisbursement", "ReportCategory", "[varchar](255)", "Report Category", false);
            AddColumn("GLNumber", "ReportCategory", "varchar(255)", "ReportCategory", false);

            return true;
        }

        public bool UpdateToVersion454()
        {
            // Creates LookupList with an identity clustered primary key and audit columns that
            // default to user 0 and the current date. The sp_addextendedproperty calls attach an
            // MS_Description to each column. They must run after CREATE TABLE in the same batch,
            // because each one names a column that must already exist.
            string sql = @"
                
            CREATE TABLE [dbo].[LookupList](
	            [Id] [bigint] IDENTITY(1,1) NOT NULL,
	            [ListName] [varchar](50) NULL,
	            [ListValue] [varchar](900) NULL,
	            [CreateByUserId] [bigint] NOT NULL CONSTRAINT [DF_LookupList_CreateByUserId]  DEFAULT ((0)),
	            [CreateDate] [datetime] NOT NULL CONSTRAINT [DF_LookupList_CreateDate]  DEFAULT (getdate()),
	            [ModifyByUserId] [bigint] NULL CONSTRAINT [DF_LookupList_ModifyByUserId]  DEFAULT ((0)),
	            [ModifyDate] [datetime] NULL CONSTRAINT [DF_LookupList_ModifyDate]  DEFAULT (getdate()),
	            [Description] [varchar](255) NULL,
	            [StringValue] [varchar](255) NULL,
	            [IntegerValue] [int] NULL,
	            [DateValue] [datetime] NULL,
	            [DisplayOrder] [int] NULL,
	            [Active] [bit] NULL,
             CONSTRAINT [PK_LookupList] PRIMARY KEY CLUSTERED 
            (
	            [Id] ASC
            )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
            ) ON [PRIMARY]



            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'Id'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'ListName' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'ListName'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'ListValue' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'ListValue'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'CreateByUserId'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'CreateDate'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'ModifyDate'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Description' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'Description'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'StringValue' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'StringValue'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'IntegerValue' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'IntegerValue'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'DateValue' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'DateValue'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'DisplayOrder' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'DisplayOrder'


            EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Active' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'LookupList', @level2type=N'COLUMN',@level2name=N'Active'

           
 
                          ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion455()
        {



            // Adds the right for the LookupList table; it follows version 454, which creates that
            // table.
            AddRight(RightConstants.Admin_LookupList, "Right to be able to access LookupList Table", true);


            return true;
        }

        public bool UpdateToVersion456()
        {
            // CREATE FUNCTION must begin its own batch, so the drop is done here and the create in
            // the next version. The type list covers scalar, inline table-valued, multi-statement
            // table-valued and CLR functions, so an existing object of any of these kinds is
            // dropped.
            string sql = @"
 
                          

                   IF EXISTS (SELECT *
           FROM   sys.objects
           WHERE  object_id = OBJECT_ID(N'[dbo].[fnStateDescription]')
                  AND type IN ( N'FN', N'IF', N'TF', N'FS', N'FT' ))
  DROP FUNCTION [dbo].[fnStateDescription]      
  

                        ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion457()
        {
            // Maps a two-letter code to an uppercase state or territory name through a single
            // CASE. An unknown code falls to ELSE and returns an empty string. A NULL code also
            // returns an empty string, because every equality test against NULL is not true.
            string sql = @"
 
                          
 

CREATE FUNCTION [dbo].[fnStateDescription] 
(
	 
	@StateCode varchar(2)
)
RETURNS varchar(255)
AS
BEGIN
 
	return CASE 
WHEN @StateCode = 'AK' THEN 'ALASKA'
WHEN @StateCode = 'AL' THEN 'ALABAMA'
WHEN @StateCode = 'AR' THEN 'ARKANSAS'
WHEN @StateCode = 'AS' THEN 'AMERICAN SAMOA'
WHEN @StateCode = 'AZ' THEN 'ARIZONA '
WHEN @StateCode = 'CA' THEN 'CALIFORNIA '
WHEN @StateCode = 'CO' THEN 'COLORADO '
WHEN @StateCode = 'CT' THEN 'CONNECTICUT'
WHEN @StateCode = 'DC' THEN 'DISTRICT OF COLUMBIA'
WHEN @StateCode = 'DE' THEN 'DELAWARE'
WHEN @StateCode = 'FL' THEN 'FLORIDA'
WHEN @StateCode = 'FM' THEN 'FEDERATED STATES OF MICRONESIA'
WHEN @StateCode = 'GA' THEN 'GEORGIA'
WHEN @StateCode = 'GU' THEN 'GUAM '
WHEN @StateCode = 'HI' THEN 'HAWAII'
WHEN @StateCode = 'IA' THEN 'IOWA'
WHEN @StateCode = 'ID' THEN 'IDAHO'
WHEN @StateCode = 'IL' THEN 'ILLINOIS'
WHEN @StateCode = 'IN' THEN 'INDIANA'
WHEN @StateCode = 'KS' THEN 'KANSAS'
WHEN @StateCode = 'KY' THEN 'KENTUCKY'
WHEN @StateCode = 'LA' THEN 'LOUISIANA'
WHEN @StateCode = 'MA' THEN 'MASSACHUSETTS'
WHEN @StateCode = 'MD' THEN 'MARYLAND'
WHEN @StateCode = 'ME' THEN 'MAINE'
WHEN @StateCode = 'MH' THEN 'MARSHALL ISLANDS'
WHEN @StateCode = 'MI' THEN 'MICHIGAN'
WHEN @StateCode = 'MN' THEN 'MINNESOTA'
WHEN @StateCode = 'MO' THEN 'MISSOURI'
WHEN @StateCode = 'MP' THEN 'NORTHERN MARIANA ISLANDS'
WHEN @StateCode = 'MS' THEN 'MISSISSIPPI'
WHEN @StateCode = 'MT' THEN 'MONTANA'
WHEN @StateCode = 'NC' THEN 'NORTH CAROLINA'
WHEN @StateCode = 'ND' THEN 'NORTH DAKOTA'
WHEN @StateCode = 'NE' THEN 'NEBRASKA'
WHEN @StateCode = 'NH' THEN 'NEW HAMPSHIRE'
WHEN @StateCode = 'NJ' THEN 'NEW JERSEY'
WHEN @StateCode = 'NM' THEN 'NEW MEXICO'
WHEN @StateCode = 'NV' THEN 'NEVADA'
WHEN @StateCode = 'NY' THEN 'NEW YORK'
WHEN @StateCode = 'OH' THEN 'OHIO'
WHEN @StateCode = 'OK' THEN 'OKLAHOMA'
WHEN @StateCode = 'OR' THEN 'OREGON'
WHEN @StateCode = 'PA' THEN 'PENNSYLVANIA'
WHEN @StateCode = 'PR' THEN 'PUERTO RICO'
WHEN @StateCode = 'RI' THEN 'RHODE ISLAND'
WHEN @StateCode = 'SC' THEN 'SOUTH CAROLINA'
WHEN @StateCode = 'SD' THEN 'SOUTH DAKOTA'
WHEN @StateCode = 'TN' THEN 'TENNESSEE'
WHEN @StateCode = 'TX' THEN 'TEXAS'
WHEN @StateCode = 'UT' THEN 'UTAH'
WHEN @StateCode = 'VA' THEN 'VIRGINIA '
WHEN @StateCode = 'VI' THEN 'VIRGIN ISLANDS'
WHEN @StateCode = 'VT' THEN 'VERMONT'
WHEN @StateCode = 'WA' THEN 'WASHINGTON'
WHEN @StateCode = 'WI' THEN 'WISCONSIN'
WHEN @StateCode = 'WV' THEN 'WEST VIRGINIA'
WHEN @StateCode = 'WY' THEN 'WYOMING'
ELSE '' END

END


                        ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion458()
        {
            // Drops fnFormatAddress if it exists, for the same batch reason as 456, so that 459
            // can create it fresh.
            string sql = @"
 
                          

                   IF EXISTS (SELECT *
           FROM   sys.objects
           WHERE  object_id = OBJECT_ID(N'[dbo].[fnFormatAddress]')
                  AND type IN ( N'FN', N'IF', N'TF', N'FS', N'FT' ))
  DROP FUNCTION [dbo].[fnFormatAddress]      
  

                        ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion459()
        {
            // Builds an address from its non-empty parts, using CRLF as the separator when
            // @MultiLine is 1 and ', ' when it is 0. For example, '12 Main St', NULL,
            // 'Springfield', 'IL', '62701' with @MultiLine 0 gives '12 Main St, Springfield, IL
            // 62701'. A city and zip with no state gives 'Springfield, 62701', and a state alone
            // with zip gives 'IL 62701'. Only 0 and 1 are matched: any other value leaves @CRLF
            // empty and reaches the ELSE branches, where Address2 replaces rather than appends.
            string sql = @"
 
                          
 
create FUNCTION [dbo].[fnFormatAddress] 
(
	@Address1 VARCHAR(MAX),
	@Address2 VARCHAR(MAX),
	@City VARCHAR(MAX),
	@State VARCHAR(50),
	@Zip VARCHAR(MAX),
	@MultiLine INT
)
RETURNS VARCHAR(MAX)
AS
BEGIN

	DECLARE @AddressOut VARCHAR(MAX) = ''
	DECLARE @CRLF AS VARCHAR(10) = ''

	IF @MultiLine = 1
		SET @CRLF = CHAR(13) + CHAR(10)

	-- Address1
	IF ISNULL(@Address1,'') <> '' 
		SET @AddressOut = @Address1

	-- Address 2
	IF ISNULL(@Address2,'') <> '' 
		BEGIN
		SET @AddressOut = 
			CASE
				WHEN @AddressOut <> '' AND @MultiLine = 1
					THEN @AddressOut + @CRLF + @Address2
				WHEN @AddressOut <> '' AND @MultiLine = 0
					THEN @AddressOut + ', ' + @Address2
				ELSE @Address2
			END
		END

	-- City, ST, Zip
	IF (ISNULL(@City,'') <> '' OR ISNULL(@State,'') <> '' OR ISNULL(@Zip,'') <> '')
	BEGIN 
		
		-- Single line vs Multi line
		SET @AddressOut = 
			CASE
				WHEN @AddressOut <> '' AND @MultiLine = 1
					THEN @AddressOut + @CRLF 
				WHEN @AddressOut <> '' AND @MultiLine = 0
					THEN @AddressOut + ', '
				ELSE @AddressOut
			END

		SET @AddressOut = @AddressOut + 
			CASE
				WHEN (ISNULL(@City,'') <> '' AND ISNULL(@State,'') <> '')
					THEN @City + ', ' + @State + ' ' + ISNULL(@Zip,'')
				WHEN (ISNULL(@City,'') <> '' AND ISNULL(@Zip,'') <> '')
					THEN @City + ', ' + @Zip
				WHEN (ISNULL(@City,'') <> '')
					THEN @City
				WHEN (ISNULL(@State,'') <> '')
					THEN @State + ' ' + ISNULL(@Zip,'')
				ELSE ISNULL(@Zip,'')
			END
		
	END

	RETURN @AddressOut
END


                        ";
            ExecuteSQL(sql);



            return true;
        }

        public bool UpdateToVersion460()
        {
            // Drops fnGetSettingAddress ahead of its re-creation in 461, following the same
            // drop-then-create split.
            string sql = @"
 
                          

                   IF EXISTS (SELECT *
           FROM   sys.objects
           WHERE  object_id = OBJECT_ID(N'[dbo].[fnGetSettingAddress]')
                  AND type IN ( N'FN', N'IF', N'TF', N'FS', N'FT' ))
  DROP FUNCTION [dbo].[fnGetSettingAddress]      
  

                        ";
            ExecuteSQL(sql);

            return true;
        }


        public bool UpdateToVersion461()
        {
            // This inline table-valued function always returns exactly one row, whose five columns
            // line up with the address parameters of fnFormatAddress. Each column reads the
            // setting whose key is the prefix plus a fixed suffix: for example, prefix 'Office'
            // reads 'OfficeAddress1'. A missing key gives NULL. NOLOCK allows uncommitted values
            // to be read, and TOP 1 without ORDER BY picks an unspecified row when a key is
            // duplicated.
            string sql = @"
 
 create FUNCTION [dbo].[fnGetSettingAddress] 
(
	@Prefix VARCHAR(50)
)
RETURNS TABLE
AS
RETURN
(
	SELECT
	Address1 = (SELECT TOP 1 (SettingValue) FROM Setting WITH(NOLOCK) WHERE SettingKey = @Prefix + 'Address1'),
	Address2 = (SELECT TOP 1 (SettingValue) FROM Setting WITH(NOLOCK) WHERE SettingKey = @Prefix + 'Address2'),
	City = (SELECT TOP 1 (SettingValue) FROM Setting WITH(NOLOCK) WHERE SettingKey = @Prefix + 'City'),
	State = (SELECT TOP 1 (SettingValue) FROM Setting WITH(NOLOCK) WHERE SettingKey = @Prefix + 'State'),
	Zip = (SELECT TOP 1 (SettingValue) FROM Setting WITH(NOLOCK) WHERE SettingKey = @Prefix + 'Zip')

)

                        ";
            ExecuteSQL(sql);

            return true;
        }


        public bool UpdateToVersion462()
        {
            // Returns the CountyLogo setting text as stored, or NULL when no such setting row
            // exists.
            string sql = @"
CREATE FUNCTION [dbo].[fnCountyLogoBase64] 
(	 
)
RETURNS varchar(max)
AS
BEGIN
	 
	DECLARE @return varchar(max)

    set @return =(
	              SELECT top 1
			      SettingValue as Base64EncodedFormat
       
				  FROM Setting 

		          WHERE Settingkey='CountyLogo'
				 )
				 	 
	RETURN @return

END
 
                          ";
            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion463()
        {
            // Decodes the stored CountyLogo text into binary by passing the column through
            // XQuery's xs:base64Binary constructor. The doubled quotes are C# verbatim-string
            // escapes and reach SQL as single double quotes around SettingValue.
            string sql = @"
CREATE FUNCTION [dbo].[fnCountyLogoBytes] 
(	 
)
RETURNS varbinary(max)
AS
BEGIN
	 
	DECLARE @return varbinary(max)

    set @return =(
	              SELECT top 1
			        CAST(N'' as xml).value('xs:base64Binary(sql:column(""SettingValue""))', 'varbinary(max)')  
       
				  FROM Setting 

		          WHERE Settingkey='CountyLogo'
				 )
				 	 
	RETURN @return

END

 
                          ";
            ExecuteSQL(sql);

            return true;
        }


        public bool UpdateToVersion464()
        {
            // Returns the 'UserSignatureImage' preference value for the given user id, or NULL
            // when that user has no such row. Unlike the logo functions, it reads UserPreferences
            // rather than Setting.
            string sql = @"

 CREATE FUNCTION [dbo].[fnUserSignatureBase64] 
(	 
   @UserID bigint
)
RETURNS varchar(max)
AS
BEGIN
	 
	DECLARE @return varchar(max)

    set @return =(
	             select top 1   SettingValue
			  	from UserPreferences 
				where SettingKey='UserSignatureImage' and  UserId=@UserID
				 )
				 	 
	RETURN @return

END
                          ";
            ExecuteSQL(sql);

            return true;
        }

    }
}

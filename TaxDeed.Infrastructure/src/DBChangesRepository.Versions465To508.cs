/*
 * Upgrades the database schema and seed data, one public method per version from 465 to 508, using
 * helper methods from the rest of the partial class. Each method runs raw T-SQL through ExecuteSQL
 * or calls helpers that add columns, indexes, settings, rights or XML imports. Every method
 * returns true without checking anything, except UpdateToVersion470, which passes on the result of
 * UpdateTableViews. The steps assume ascending version order: 479 edits a setting added by 477,
 * and several steps fill in a bit column that the step before them added. The table-creating
 * scripts check for the table first, so running them again skips the whole block.
 */
namespace TaxDeed.Infrastructure.Repositories
{
    using System.Linq;
    using System.Threading.Tasks;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain;
    using Repositories;
    using TaxDeed.Infrastructure.CrossCutting.Utilities;

    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Updates DBChanges when the database version
        /// changes.
        /// </summary>
        /// <returns>bool</returns>
        public bool UpdateToVersion465()
        {
            // Adds a scalar function that returns a user's stored signature image as raw bytes.
            // SettingValue holds base64 text, and the xs:base64Binary cast through an empty xml
            // value is the usual SQL Server way to decode base64 to varbinary. If the user has no
            // 'UserSignatureImage' row, the subquery is empty and the function returns NULL. If
            // several rows match, TOP 1 has no ORDER BY, so which row is used is not defined.
            // CREATE FUNCTION must be the first statement of its batch, so nothing may be placed
            // ahead of it in this string.
            string sql = @"

 CREATE FUNCTION [dbo].[fnUserSignatureBytes] 
(	 
   @UserID bigint
)
RETURNS varbinary(max)
AS
BEGIN
	 
	DECLARE @return varbinary(max)

    set @return =(
	             select top 1  CAST(N'' as xml).value('xs:base64Binary(sql:column(""SettingValue""))', 'varbinary(max)')   as UserSignature
			  	from UserPreferences 
				where SettingKey='UserSignatureImage' and  UserId=@UserID
				 )
				 	 
	RETURN @return

END
                          ";

            // The function is created without an existence check, so this statement runs the
            // CREATE as it stands.
            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion466()
        {
            // Adds a function that always returns NULL typed as varbinary(max). The WHERE 1=0
            // filter yields no rows from DocumentImage, so the scalar subquery is NULL. Its type
            // comes from the ImageBytes column.
            string sql = @"

CREATE FUNCTION [dbo].[fnEmptyBytes] 
(	 
)
RETURNS varbinary(max)
AS
BEGIN
	 
	DECLARE @return varbinary(max)

    set @return =(
	              (select top 1 ImageBytes from DocumentImage where 1=0) 
				 )
				 	 
	RETURN @return

END
 
                          ";

            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion467()
        {
            // Adds two bigint columns to LogInfo. The fourth argument repeats the column name and
            // the last flag is passed as false, as in the other calls of this form.
            AddColumn("LogInfo", "ReceiptId", "bigint", "ReceiptId", false);
            AddColumn("LogInfo", "CheckRequestId", "bigint", "CheckRequestId", false);
            return true;
        }
        public bool UpdateToVersion468()
        {
            // Adds a CaseId bigint column to LogInfo in the same way as the two columns of the
            // previous version.
            AddColumn("LogInfo", "CaseId", "bigint", "CaseId", false);
            return true;
        }
        public bool UpdateToVersion469()
        {
            // Adds a boolean-style setting whose default is the string "false". Settings are
            // stored as text, so readers parse the value.
            AddSetting("AddSheriffAddressesForPostings", "if true, then for each non-local sheriff posting, a sheriff address will be created", "Sheriff", "false");
            return true;
        }
        public bool UpdateToVersion470()
        {
            // The only step whose return value is not a constant. A false from UpdateTableViews is
            // handed back to the caller unchanged.
            return UpdateTableViews();
        }
        public bool UpdateToVersion471()
        {
            // Defaults to "true", so ledger balances are recalculated on case open unless this is
            // turned off.
            AddSetting("OpenCaseRefreshLedgerBalance", "if, true, will re-calc ledger balances when case is opened", "Finance", "true");
            return true;
        }
        public bool UpdateToVersion472()
        {
            // Creates the right first and then grants it to two roles. The grants name the right
            // by its constant, so they have to come after AddRight.
            AddRight(RightConstants.DeleteAndReplaceImage, "Delete and Replace Image", true);
            AddExistingRightToRole(RightConstants.DeleteAndReplaceImage, "Clerk");
            AddExistingRightToRole(RightConstants.DeleteAndReplaceImage, "Finance");
            return true;
        }
        public bool UpdateToVersion473()
        {
            // By the rule in its own description, the default of "0" lets only overpayments of
            // zero or less use the clerk-keep fee. In practice that leaves the behavior as it was
            // until the value is raised.
            AddSetting("OverPaymentClerkKeepCutoff", "If an OverPayment amount is less than or equal to this amount, then use Fee: OverPaymentAmountFeeClerkKeep instead of OverPaymentAmountFee", "Finance", "0");
            return true;
        }
        public bool UpdateToVersion474()
        {
            // Loads fee definitions from an XML file by name. The boolean argument is passed as
            // false.
            ImportFeeXMLFile("Update474.xml", false);
            return true;
        }
        public bool UpdateToVersion475()
        {
            // Seeds the 'Overpayment Refund' check request type and links it to the fee whose
            // program control is 'OVERPAYMENTFEEClerkKeep'. Both inserts are guarded, so a rerun
            // adds no duplicate rows. @pt stays 0 and becomes the PartyTypeId; user id 1 is
            // stamped as creator and modifier. @parent and @fee are looked up with scalar
            // subqueries, which raise an error if more than one row matches. If no fee has that
            // program control, @fee is NULL, the equality test in NOT EXISTS matches nothing, and
            // the insert runs with a NULL FeeId.
            string sql = @"
                
             declare @pt int
            declare @parent int
            declare @fee int

            set @pt=0

                 IF NOT EXISTS (SELECT 1 FROM   [CheckRequestType] WHERE [Description] = 'Overpayment Refund')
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
                                    ,[ModifyDate])
                            VALUES
                                    ('Overpayment Refund'
                                    ,12
						            ,'OverpaymentRefund'
						            ,1
									,0
						            ,@pt
                                    ,1
                                    ,getdate()
                                    ,1
                                    ,getdate())
                END

            set @parent = (select id FROM  [CheckRequestType] WHERE [Description] = 'Overpayment Refund')

            set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'OVERPAYMENTFEEClerkKeep')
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
 
                          ";

            // Runs the seeding script before the GL update below. Both scripts identify the
            // clerk-keep fee by the same program control.
            ExecuteSQL(sql);

            // Copies the GL number of the 'Total' disbursement row of fee 'dr513.8' onto the
            // 'Total' disbursement row of the clerk-keep fee. If the source row is missing, the
            // target GLNumberId becomes NULL. If either nested lookup returns more than one row,
            // SQL Server raises an error.
            ExecuteSQL(@"
                update feedisbursement set GLNumberId = (select GLNumberId from FeeDisbursement where VariableName = 'Total' and feeid = (select id from Fee where ProgramControl = 'dr513.8'))
                where VariableName = 'Total' and feeid = (select id from Fee where ProgramControl = 'OVERPAYMENTFEEClerkKeep')
                ");

            return true;
        }
        public bool UpdateToVersion476()
        {
            // Defaults to an empty code, meaning no default payment type is configured.
            AddSetting("DefaultPaymentTypeCode", "Code for the default payment type assigned when creating receipt payments", "Finance", "");
            return true;
        }
        public bool UpdateToVersion477()
        {
            // Starts at "0" with a three-way description. Version 479 later sets the value to "1"
            // and replaces this description with a two-way one.
            AddSetting("ReportGridPrintPreview", "0=do not show, 1= print grid, 2 = print grid version 2", "Reports", "0");
            return true;
        }
        public bool UpdateToVersion478()
        {
            // By the stored description, a value of 2.5 rounds to 2 and 3.5 rounds to 4 under "0"
            // (round half to even). Under "1" both round away from zero, giving 3 and 4.
            AddSetting("RoundingRule", "0=round to even (banker's rounding), 1= round away from zero", "Fees", "0");
            return true;
        }
        public bool UpdateToVersion479()
        {
            // Relies on the setting added in 477. Sites that kept the default now have print
            // preview and Excel export turned on.
            UpdateSettingValue("ReportGridPrintPreview", "1");
            UpdateSettingDescription("ReportGridPrintPreview", "0=no print preview or excel, 1= print preview and export to excel");
            return true;
        }
        public bool UpdateToVersion480()
        {
            // Adds a bit and a varchar(255) column to TaskType. The next version backfills the bit
            // column.
            AddColumn("TaskType", "AddUpdateWhenSaleDateChanges", "bit", "AddUpdateWhenSaleDateChanges", false);
            AddColumn("TaskType", "DueDateCalculation", "varchar(255)", "DueDateCalculation", false);
            return true;
        }
        public bool UpdateToVersion481()
        {
            // Rows that existed before 480 can hold NULL in the new bit column. Setting them to 0
            // lets them read as false. Rows already set are not touched.
            string sql = @"
                
           update tasktype set AddUpdateWhenSaleDateChanges=0 where AddUpdateWhenSaleDateChanges is null
 
                          ";

            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion482()
        {
            // Adds an index on Task.TaskDate, presumably for date-filtered task queries. The index
            // name is chosen by AddIndex.
            AddIndex("Task", "TaskDate");
            return true;
        }
        public bool UpdateToVersion483()
        {
            // Imports report definitions from the named XML file.
            ImportReportXMLFile("Update483.xml");
            return true;
        }
        public bool UpdateToVersion484()
        {
            // Adds three web image-viewing rights. None of them is granted to a role here, unlike
            // version 472.
            AddRight(RightConstants.WebViewOriginalImages, "Determines if user can view original images on the web", true);
            AddRight(RightConstants.WebViewHiddenImage, "Determines if user can view hidden images on the web", true);
            AddRight(RightConstants.WebViewImage, "Determines if user can view any images on the web", true);
            return true;
        }
        public bool UpdateToVersion485()
        {
            // Adds the client-side counterpart of the web right for viewing original images, again
            // without granting it to any role.
            AddRight(RightConstants.ViewOriginalImages, "Determines if user can view original images in the client", true);
            return true;
        }
        public bool UpdateToVersion486()
        {
            AddRight(RightConstants.RestoreOriginalImages, "Determines if user can restore original images", true);
            return true;
        }
        public bool UpdateToVersion487()
        {
            // Adds the three Document redaction columns with the last flag set to true, unlike
            // most AddColumn calls in this file. RedactId is bigint, the same type as Redact.Id in
            // the next version.
            AddColumn("Document", "RedactStatus", "int", "RedactStatus", true);
            AddColumn("Document", "RedactKey", "varchar(255)", "RedactKey", true);
            AddColumn("Document", "RedactId", "bigint", "RedactId", true);
            return true;
        }
        public bool UpdateToVersion488()
        {
            // Creates the Redact table only when INFORMATION_SCHEMA shows no dbo.Redact. The
            // ALTERs and extended properties sit inside the same BEGIN...END, so a rerun also
            // skips sp_addextendedproperty, which fails when a property already exists.
            // CreateByUserId is NOT NULL but defaults to 0, so inserts may leave it out.
            // RedactionStatus uses 0 for none, 1 for in process and 2 for complete. TEXTIMAGE_ON
            // places the varchar(max) columns on the same filegroup as the table.
            string sql = @"
                
           IF (
		NOT EXISTS (
			SELECT *
			FROM INFORMATION_SCHEMA.TABLES
			WHERE TABLE_SCHEMA = 'dbo'
				AND TABLE_NAME = 'Redact'
			)
		)
            BEGIN


CREATE TABLE [dbo].[Redact](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[SourceImagePath] [varchar](500) NULL,
	[DateSent] [datetime] NULL,
	[RedactionStatus] [int] NULL,
	[RedactedImagePath] [varchar](500) NULL,
	[DateReturned] [datetime] NULL,
	[LastImageCheck] [datetime] NULL,
	[LastCheckInformation] [varchar](200) NULL,
	[HasRedactions] [bit] NULL,
	[ErrorCode] [int] NULL,
	[ErrorInformation] [varchar](max) NULL,
	[RedactKey] [varchar](max) NULL,
	[CreateByUserId] [bigint] NOT NULL,
	[CreateDate] [datetime] NOT NULL,
	[ModifyByUserId] [bigint] NULL,
	[ModifyDate] [datetime] NULL,
 CONSTRAINT [PK_Redact] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
 

ALTER TABLE [dbo].[Redact] ADD  CONSTRAINT [DF_Redact_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

ALTER TABLE [dbo].[Redact] ADD  CONSTRAINT [DF_Redact_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

ALTER TABLE [dbo].[Redact] ADD  CONSTRAINT [DF_Redact_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

ALTER TABLE [dbo].[Redact] ADD  CONSTRAINT [DF_Redact_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'Id'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Source UNC Path of the Image Sent for redaction' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'SourceImagePath'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date stamp the image was sent for redaction' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'DateSent'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'0 - None, 1 - In Process, 2 - Complete' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'RedactionStatus'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Path of redacted image.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'RedactedImagePath'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date stamp redacted image was written back' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'DateReturned'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date stamp of the last time the image status was checked' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'LastImageCheck'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Last Check Information, statuses from Redaction calls' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'LastCheckInformation'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Does or does not have redactions according to rules engine' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'HasRedactions'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'The error code returned' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'ErrorCode'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Error information returned' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'ErrorInformation'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Unique identified used by redaction provider' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'RedactKey'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Redact', @level2type=N'COLUMN',@level2name=N'ModifyDate'
 




            END
 
                          ";

            // The whole guarded script goes through ExecuteSQL as one string.
            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion489()
        {
            // Adds a Redaction bit column to DocumentType. The next version replaces its NULLs
            // with 0.
            AddColumn("DocumentType", "Redaction", "bit", "Redaction", false);
            return true;
        }
        public bool UpdateToVersion490()
        {
            // Sets NULL Redaction values to 0 so that existing document types read as not
            // requiring redaction.
            string sql = @"
                
           update documenttype set Redaction=0 where Redaction is null
 
                          ";

            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion491()
        {
            // Both settings default to off: mode 0 never changes redact status on annotation, and
            // the menu item stays hidden while the value is "false".
            AddSetting("AutoSetRedactionStatus", "0 = do not auto set, 1 = set document to redacted when annotation is made, 2= prompt to set document redact status when annotation is made", "Redaction", "0");
            AddSetting("ShowSendToRedaction", "if true, a Send To Redaction Menu item appears along side the Annotation Menu items in the Image Viewer", "Redaction", "false");
            return true;
        }
        public bool UpdateToVersion492()
        {
            // Stores annotations as varchar(max) text on each DocumentImage row.
            AddColumn("DocumentImage", "Annotations", "varchar(max)", "Annotations", false);

            return true;
        }
        public bool UpdateToVersion493()
        {
            // Adds the right without granting it to any role.
            AddRight(RightConstants.MoveImages, "Move Images From one Document To Another", true);
            return true;
        }
        public bool UpdateToVersion494()
        {
            // The table name User is a reserved word in SQL Server, so the follow-up script
            // brackets it as [user].
            AddColumn("User", "ReadOnly", "bit", "ReadOnly", false);
            return true;
        }
        public bool UpdateToVersion495()
        {
            // Backfills NULL ReadOnly values with 0, so existing users are not read-only.
            string sql = @"
                
           update [user] set readonly=0 where readonly is null
 
                          ";

            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion496()
        {
            // Registers the redaction provider connection settings, all with empty defaults.
            // Several also have empty descriptions. An empty RedactionProvider leaves no provider
            // configured.
            AddSetting("RedactionProvider", "The redaction provider to interface with", "Redaction", "");
            AddSetting("RedactionProviderStartDate", "The start date to control sending items to the redaction provider", "Redaction", "");
            AddSetting("RedactionProviderEndpoint", "The redaction provider service endpoint", "Redaction", "");
            AddSetting("RedactionProviderSubscriberId", "", "Redaction", "");
            AddSetting("RedactionProviderUserId", "", "Redaction", "");
            AddSetting("RedactionProviderPassword", "", "Redaction", "");
            AddSetting("RedactionProviderMetadataUserId", "", "Redaction", "");
            AddSetting("RedactionProviderLocation", "", "Redaction", "");
            AddSetting("RedactionProviderUseValidation", "", "Redaction", "");
            return true;
        }
        public bool UpdateToVersion497()
        {
            // Defaults to "5". The description does not give a unit, so check the code that reads
            // it before changing the value.
            AddSetting("RedactionProviderSendDelay", "Control the delay from the last time a document and related images were modified to when the Redaction Service can send the document to the configured provider.", "Redaction", "5");
            return true;
        }
        public bool UpdateToVersion498()
        {
            // Adds the outgoing mail settings. Only the port ("25") and SSL flag ("false") get
            // non-empty defaults, so mail stays unconfigured until SMTPServer and the from address
            // are set.
            AddSetting("SMTPServer", "SMTPServer", "EMail", "");
            AddSetting("SMTPPort", "SMTPPort", "EMail", "25");
            AddSetting("SMTPUser", "SMTPUser", "EMail", "");
            AddSetting("SMTPPassword", "SMTPPassword", "EMail", "");
            AddSetting("SMTPEnableSsl", "SMTPEnableSsl", "EMail", "false");
            AddSetting("SMTPFromAddress", "SMTPFromAddress", "EMail", "");
            AddSetting("SMTPFromName", "SMTPFromName", "EMail", "");

            return true;
        }
        public bool UpdateToVersion499()
        {
            // Adds an NSF flag to receipt payments and GL lines, plus a ReverseId on GL lines. The
            // settings below choose which date an NSF reversal uses (0 disables it) and whether
            // agents must allow checks.
            AddColumn("ReceiptPayment", "NSF", "bit", "NSF", false);
            AddColumn("ReceiptGL", "NSF", "bit", "NSF", false);
            AddColumn("ReceiptGL", "ReverseId", "bigint", "ReverseId", false);

            AddSetting("NSFOption", "0 = No NSF option, 1 = allow NSF (orig date), 2 = allow NSF (todays date)", "Finance", "0");
            AddSetting("ValidateAgentsForBadChecks", "if true, then Agent.AllowChecks must be true in to accept checks as payments", "Finance", "false");
            return true;
        }
        public bool UpdateToVersion500()
        {
            // Adds the rights for marking and unmarking checks as NSF, again without any role
            // grants.
            AddRight(RightConstants.NSF, "NSF Checks", true);
            AddRight(RightConstants.UnNSF, "Un-NSF Checks", true);
            return true;
        }
        public bool UpdateToVersion501()
        {
            // Creates NoteType under the same existence guard as Redact, so its defaults and
            // extended properties are applied only once. Sequence and AddWithNewCase default to 0
            // for rows inserted without them. Some column descriptions here carry text about
            // ledger accounts and documents. They are stored as metadata and do not change any
            // behavior.
            string sql = @"
                
            IF (
		NOT EXISTS (
			SELECT *
			FROM INFORMATION_SCHEMA.TABLES
			WHERE TABLE_SCHEMA = 'dbo'
				AND TABLE_NAME = 'NoteType'
			)
		)
            BEGIN
CREATE TABLE [dbo].[NoteType](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[Code] [varchar](50) NULL,
	[Description] [varchar](255) NULL,
	[CreateByUserId] [bigint] NOT NULL,
	[CreateDate] [datetime] NOT NULL,
	[ModifyByUserId] [bigint] NULL,
	[ModifyDate] [datetime] NULL,
	[Sequence] [int] NULL,
	[AddWithNewCase] [bit] NULL,
 CONSTRAINT [PK_NoteType] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
 

ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]


ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]


ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]


ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]


ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_Sequence]  DEFAULT ((0)) FOR [Sequence]


ALTER TABLE [dbo].[NoteType] ADD  CONSTRAINT [DF_NoteType_AddWithNewCase]  DEFAULT ((0)) FOR [AddWithNewCase]


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'Id'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'User defined code for general ledger account.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'Code'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'User defined description for general ledger account.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'Description'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'CreateByUserId'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'CreateDate'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'ModifyDate'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Display Order of Documents within Case' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'Sequence'


EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Add a document with this type when adding a new case' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'NoteType', @level2type=N'COLUMN',@level2name=N'AddWithNewCase'

end


 
                          ";

            // Runs the guarded table script before adding the Note column below.
            ExecuteSQL(sql);

            // This AddColumn sits outside the SQL guard, so it runs whether or not NoteType
            // already existed.
            AddColumn("Note", "Sequence", "int", "Sequence", false);
            return true;
        }
        public bool UpdateToVersion502()
        {
            // NoteTypeId is bigint, matching NoteType.Id. The last flag is true, like the Document
            // redaction columns.
            AddColumn("Note", "NoteTypeId", "bigint", "NoteTypeId", true);
            // Adds an index on Note.NoteDate in the same way as the Task indexes.
            AddIndex("Note", "NoteDate");
            return true;
        }
        public bool UpdateToVersion503()
        {
            // Adds the right that covers note type administration.
            AddRight(RightConstants.Admin_NoteTypes, "Note Types", true);
            return true;
        }
        public bool UpdateToVersion504()
        {
            // Adds a second single-column index on Task, this time on Completed.
            AddIndex("Task", "Completed");
            return true;
        }
        public bool UpdateToVersion505()
        {
            // Adds the same PartyId bigint column to both Note and Task.
            AddColumn("Note", "PartyId", "bigint", "PartyId", true);
            AddColumn("Task", "PartyId", "bigint", "PartyId", true);
            return true;
        }
        public bool UpdateToVersion506()
        {
            // Adds AlertOnOpenCase to NoteType, a table that only exists after version 501. The
            // next version fills in its NULLs.
            AddColumn("NoteType", "AlertOnOpenCase", "bit", "AlertOnOpenCase", false);
            return true;
        }
        public bool UpdateToVersion507()
        {
            // Sets NULL AlertOnOpenCase values to 0, so existing note types raise no alert on case
            // open.
            string sql = @"
                
           update notetype set AlertOnOpenCase=0 where AlertOnOpenCase is null
 
                          ";

            ExecuteSQL(sql);
            return true;
        }
        public bool UpdateToVersion508()
        {
            // Stores the threshold as the text ".9". Code that reads it has to parse a decimal
            // value from that string.
            AddSetting("CutoffImageThreshold", "Image Stamping Atalasoft cutoff value", "Imaging", ".9");
            return true;
        }
    }
}

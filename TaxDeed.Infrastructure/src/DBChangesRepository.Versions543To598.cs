/*
 * A run of numbered schema and configuration upgrade steps for the tax deed database, one public
 * method per target version from 543 to 598, each returning true once its work is issued. Each
 * step either runs a raw T-SQL batch through ExecuteSQL or calls the shared helpers AddColumn,
 * AddIndex, AddSetting, AddRight and UpdateSettingValue. Several steps choose a setting default or
 * an update statement by comparing the configured county name, so the same version can leave
 * different data in different installations. Later steps depend on earlier ones: they update
 * columns, tables and settings that earlier versions created, so the versions must be applied in
 * ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates the Claim table with its indexes, audit defaults, case foreign key and column
        /// descriptions, returning true without inspecting anything the SQL call reports.
        /// </summary>
        public bool UpdateToVersion543()
        {
            // The whole batch sits inside one IF NOT EXISTS block, so on a database where Claim
            // already exists nothing runs, and the indexes, defaults, foreign key and extended
            // properties are created only together with the table. Because of this a rerun does
            // not fail on duplicate object names. The DEFAULT constraints of 0 and getdate() let
            // an insert omit the NOT NULL CreateByUserId and CreateDate columns. The foreign key
            // to Case is added WITH NOCHECK and then switched off with NOCHECK CONSTRAINT, so SQL
            // Server does not enforce it and a CaseId with no matching Case row is still accepted.
            var query = @"
                
  IF (
		NOT EXISTS (
			SELECT *
			FROM INFORMATION_SCHEMA.TABLES
			WHERE TABLE_SCHEMA = 'dbo'
				AND TABLE_NAME = 'Claim'
			)
		)
            BEGIN

         
CREATE TABLE [dbo].[Claim](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[CaseId] [bigint] NULL,
	[ReceivedDate] [datetime] NULL,
	[Description] [varchar](5000) NULL,
	[Amount] [money] NULL,
	[PartyId] [bigint] NULL,
	[ClaimStatusId] [bigint] NULL,
	[DecisionDate] [datetime] NULL,
	[CreateByUserId] [bigint] NOT NULL,
	[CreateDate] [datetime] NOT NULL,
	[ModifyByUserId] [bigint] NULL,
	[ModifyDate] [datetime] NULL,
 CONSTRAINT [PK_Claim] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
 

/****** Object:  Index [IX_Claim_Caseid]    Script Date: 3/7/2019 10:39:44 AM ******/
CREATE NONCLUSTERED INDEX [IX_Claim_Caseid] ON [dbo].[Claim]
(
	[CaseId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

/****** Object:  Index [IX_Claim_ClaimStatusId]    Script Date: 3/7/2019 10:39:44 AM ******/
CREATE NONCLUSTERED INDEX [IX_Claim_ClaimStatusId] ON [dbo].[Claim]
(
	[ClaimStatusId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

/****** Object:  Index [IX_Claim_DecisionDate]    Script Date: 3/7/2019 10:39:44 AM ******/
CREATE NONCLUSTERED INDEX [IX_Claim_DecisionDate] ON [dbo].[Claim]
(
	[DecisionDate] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

/****** Object:  Index [IX_Claim_PartyId]    Script Date: 3/7/2019 10:39:44 AM ******/
CREATE NONCLUSTERED INDEX [IX_Claim_PartyId] ON [dbo].[Claim]
(
	[PartyId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

/****** Object:  Index [IX_Claim_ReceivedDate]    Script Date: 3/7/2019 10:39:44 AM ******/
CREATE NONCLUSTERED INDEX [IX_Claim_ReceivedDate] ON [dbo].[Claim]
(
	[ReceivedDate] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
 

ALTER TABLE [dbo].[Claim] ADD  CONSTRAINT [DF_Claim_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

ALTER TABLE [dbo].[Claim] ADD  CONSTRAINT [DF_Claim_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

ALTER TABLE [dbo].[Claim] ADD  CONSTRAINT [DF_Claim_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

ALTER TABLE [dbo].[Claim] ADD  CONSTRAINT [DF_Claim_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 

ALTER TABLE [dbo].[Claim]  WITH NOCHECK ADD  CONSTRAINT [FK_Claim_Case] FOREIGN KEY([CaseId])
REFERENCES [dbo].[Case] ([Id])
NOT FOR REPLICATION 
 

ALTER TABLE [dbo].[Claim] NOCHECK CONSTRAINT [FK_Claim_Case]
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'Id'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'note date' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'ReceivedDate'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Description' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'Description'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'PartyId' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'PartyId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'Claim', @level2type=N'COLUMN',@level2name=N'ModifyDate'
 




            END



                          ";
            // The query is handed over as a single batch, so the existence check and every
            // statement inside BEGIN...END are evaluated together.
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion544()
        {
            // Registers the administration right for claim statuses with its display text; the
            // final true argument is passed through to AddRight unchanged.
            AddRight(RightConstants.Admin_ClaimStatuses, "Claim Statuses", true);
            return true;
        }

        public bool UpdateToVersion545()
        {
            // Seeds four claim statuses whose code, description and program control all carry the
            // same word, with user 1 and the current time in both audit pairs. The statements
            // carry no existence check of their own, so running this version twice inserts the
            // four rows again unless the table itself rejects duplicates.
            var query = @"
                
                   insert into claimstatus(code,description, programcontrol,createbyuserid,createdate,modifybyuserid,modifydate) values('Received','Received','received',1,getdate(),1,getdate())
insert into claimstatus(code,description, programcontrol,createbyuserid,createdate,modifybyuserid,modifydate) values('Approved','Approved','approved',1,getdate(),1,getdate())
insert into claimstatus(code,description, programcontrol,createbyuserid,createdate,modifybyuserid,modifydate) values('Rejected','Rejected','rejected',1,getdate(),1,getdate())
insert into claimstatus(code,description, programcontrol,createbyuserid,createdate,modifybyuserid,modifydate) values('Disbursed','Disbursed','disbursed',1,getdate(),1,getdate())



                          ";
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion546()
        {
            // Adds a nullable-length text column for the reason behind a claim decision, next to
            // the DecisionDate column created in version 543.
            AddColumn("Claim", "DecisionReason", "varchar(5000)", "DecisionReason", false);
            return true;
        }

        public bool UpdateToVersion547()
        {
            // Adds five surplus figures to Case: four money amounts plus the date they were last
            // worked out, so a reader can tell how old the stored amounts are.
            AddColumn("Case", "SurplusFundsToDisburse", "money", "SurplusFundsToDisburse", false);
            AddColumn("Case", "SurplusFees", "money", "SurplusFees", false);
            AddColumn("Case", "SurplusDisbursed", "money", "SurplusDisbursed", false);
            AddColumn("Case", "SurplusRemaining", "money", "SurplusRemaining", false);
            AddColumn("Case", "SurplusLastCalculatedDate", "datetime", "SurplusLastCalculatedDate", false);
            return true;
        }

        public bool UpdateToVersion548()
        {
            // Defaults to "true" in every county, so surplus fields are visible unless a county
            // turns them off.
            AddSetting("ShowSurplusFields", "if true, surplus fields will show on top of ledger and claims tabs", "Finance", "true");
            return true;
        }

        public bool UpdateToVersion549()
        {
            // Defaults to "false", keeping the newer surplus search active unless the setting is
            // switched on.
            AddSetting("ShowSurplusFieldsUseOldSurplusSearch", "if true, old surplus search is active instead of new surplus search so the old cases can be opened to populate the new surplus fields. Turn this off after all old cases have been opened.", "Search", "false");
            return true;
        }

        public bool UpdateToVersion550()
        {
            // Adds an integer sequence to PartyAddress; the column is only added here and no
            // existing rows are numbered by this step.
            AddColumn("PartyAddress", "Sequence", "int", "Sequence", false);
            return true;
        }

        public bool UpdateToVersion551()
        {
            // Defaults to "false", so the sequence column added in version 550 stays hidden in the
            // parties grids until enabled.
            AddSetting("ShowPartyAddressSequence", "if true, Party Address Sequence number assigned to each address (starting at 1 for each case) in case will show in parties grids.", "Party", "false");
            return true;
        }

        public bool UpdateToVersion552()
        {
            // Runs the version 526 step a second time, so whatever that step does is applied again
            // on databases that already passed version 526.
            UpdateToVersion526();
            return true;
        }

        public bool UpdateToVersion553()
        {
            // The visibility setting defaults to "true"; only when the county name matches "palm
            // beach" does it become "false".
            var defaultValue = "true";
            // Worked case: for "palm beach" this branch first sets ShowInSurplusDefault to "true"
            // and then adds ShowInSurplusVisible as "false". Every other county keeps
            // ShowInSurplusDefault untouched and gets ShowInSurplusVisible as "true".
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                UpdateSettingValue("ShowInSurplusDefault", "true");
                defaultValue = "false";
            }
            AddSetting("ShowInSurplusVisible", "if true, option to not show case in surplus funds list is visible on ledger screen, if not all cases show in surplus list search", "Surplus", defaultValue);
            return true;
        }

        public bool UpdateToVersion554()
        {
            // Adds a 1000-character note to each check request queue entry.
            AddColumn("CheckRequestQueue", "Note", "varchar(1000)", "Note", false);
            return true;
        }

        public bool UpdateToVersion555()
        {
            // Adds three extra name lines plus a care-of line to CheckRequest, each up to 255
            // characters.
            AddColumn("CheckRequest", "CheckNameLine2", "varchar(255)", "CheckNameLine2", false);
            AddColumn("CheckRequest", "CheckNameLine3", "varchar(255)", "CheckNameLine3", false);
            AddColumn("CheckRequest", "CheckNameLine4", "varchar(255)", "CheckNameLine4", false);
            AddColumn("CheckRequest", "CheckNameCareOf", "varchar(255)", "CheckNameCareOf", false);
            return true;
        }

        public bool UpdateToVersion556()
        {
            // Clears AddWithNewCase on every party lookup whose party type has program control
            // "accounting". The subquery uses "=", so it expects at most one such party type; if
            // several existed the statement would fail with a subquery error.
            var query = @"
                
 
      update partylookup set AddWithNewCase=0 where partytypeid=(select id from partytype where programcontrol='accounting')


                          ";
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion557()
        {
            // varchar(max) leaves the length of the document link list on a check request
            // unbounded.
            AddColumn("CheckRequest", "DocLinks", "varchar(max)", "DocLinks", false);
            return true;
        }

        public bool UpdateToVersion558()
        {
            // Adds seven new-owner columns to CaseAuctionDate; the name is widened again in
            // version 580.
            AddColumn("CaseAuctionDate", "NewOwnerName", "varchar(255)", "NewOwnerName", false);
            AddColumn("CaseAuctionDate", "NewOwnerPhone", "varchar(255)", "NewOwnerPhone", false);
            AddColumn("CaseAuctionDate", "NewOwnerAddress1", "varchar(255)", "NewOwnerAddress1", false);
            AddColumn("CaseAuctionDate", "NewOwnerAddress2", "varchar(255)", "NewOwnerAddress2", false);
            AddColumn("CaseAuctionDate", "NewOwnerCity", "varchar(255)", "NewOwnerCity", false);
            AddColumn("CaseAuctionDate", "NewOwnerState", "varchar(255)", "NewOwnerState", false);
            AddColumn("CaseAuctionDate", "NewOwnerZip", "varchar(255)", "NewOwnerZip", false);
            return true;
        }

        public bool UpdateToVersion559()
        {
            // Defaults to "false" and becomes "true" only for "palm beach", so other counties do
            // not see the new owner fields added in version 558.
            var defaultValue = "false";
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                defaultValue = "true";
            }
            AddSetting("ShowNewOwnerFieldsForAuction", "if true, new owner fields will show on auction screen, and if filled out a new owner party type will be created in addition to the bidder", "Auction", defaultValue);
            return true;
        }

        public bool UpdateToVersion560()
        {
            // For "palm beach", every party type described as "Certificate Holder" has its program
            // control overwritten with "certholder".
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                ExecuteSQL("update partytype set programcontrol='certholder' where description='Certificate Holder'");
            }
            else
            {
                // For other counties the isnull(programcontrol,'') test limits the update to rows
                // whose program control is null or blank, so a value already set is kept.
                ExecuteSQL("update partytype set programcontrol='certholder' where description='Certificate Holder' and isnull(programcontrol,'')=''");
            }
            return true;
        }

        public bool UpdateToVersion561()
        {
            // Gives TaskType a program control column of up to 255 characters.
            AddColumn("TaskType", "ProgramControl", "varchar(255)", "ProgramControl", false);
            return true;
        }

        public bool UpdateToVersion562()
        {
            // Replaces the endorsement text for the codes first, middle and last only. The text is
            // a template of bracketed parts, each pairing a label with a field such as
            // case.CaseNumber, and the last part adds a date format.
            var query = @"update endorsement set EndorsementText='[Case: ,case.CaseNumber] [Cert #:,case.CertificateNumber] [,misc.Date, MM/dd/yyyy hh:mm ttt]' where code in ('first','middle','last')";

            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion563()
        {
            // varchar(max) holds the deposit payment breakdown without a length limit; it pairs
            // with the AllowMultipleDepositPayments setting added next.
            AddColumn("CaseAuctionDate", "DepositPaymentBreakdown", "varchar(max)", "DepositPaymentBreakdown", false);
            return true;
        }

        public bool UpdateToVersion564()
        {
            // Defaults to "false", so a deposit uses one payment method unless the setting is
            // switched on.
            AddSetting("AllowMultipleDepositPayments", "if true, auction deposit can be made from several different payment methods", "Auction", "false");
            return true;
        }

        public bool UpdateToVersion565()
        {
            // Defaults to "false" and becomes "true" only for "palm beach".
            var defaultValue = "false";
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                defaultValue = "true";
            }
            AddSetting("ShowRecertifyButton", "if true, Recertify Fee Amount button is shown on dr513 tab", "Fee", defaultValue);
            return true;
        }

        public bool UpdateToVersion566()
        {
            // The reverse of the neighbouring steps: "true" everywhere except "palm beach", which
            // gets "false".
            var defaultValue = "true";
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                defaultValue = "false";
            }
            AddSetting("SetNewFeesToPreviousValues", "if true, fee actions that add fees will default new fees to existing paid fee values", "Fee", defaultValue);
            return true;
        }

        public bool UpdateToVersion567()
        {
            // Defaults to "false" and becomes "true" only for "palm beach"; the CompleteTask right
            // is registered for every county either way.
            var defaultValue = "false";
            if (Settings.GetCountyName().NullSafeTrimToLower() == "palm beach")
            {
                defaultValue = "true";
            }
            AddSetting("RequireCompleteTasksRight", "if true, CompleteTask right is needed to complete/un-complete tasks", "Tasks", defaultValue);
            // The constant's own string form is used as the right's display text.
            AddRight(RightConstants.CompleteTask, RightConstants.CompleteTask.ToString(),true);
            return true;
        }

        public bool UpdateToVersion568()
        {
            // The setting defaults to "false" in every county.
            var defaultValue = "false";
            AddSetting("AllowReviseAndVoidingItemsInApprovalQueue", "if true, CheckRequests that have not yet reached final approval can be revised/voided/un-voided ", "Finance", defaultValue);
            // Widens the approval comment to varchar(max) and declares it nullable in the same
            // statement.
            ExecuteSQL("alter table CheckRequestQueueApproval alter column Comment varchar(max) null");
            return true;
        }

        public bool UpdateToVersion569()
        {
            // Adds a bit flag to Endorsement; existing rows are not given a value here.
            AddColumn("Endorsement", "IsBarcode", "bit", "IsBarcode", false);
            return true;
        }

        public bool UpdateToVersion570()
        {
            // Creates the AccountingLink table only when it is missing, together with its audit
            // defaults and column descriptions inside the same guarded block. Unlike Claim it gets
            // no foreign keys, and its secondary indexes come in versions 571, 572 and 576 through
            // AddIndex.
            var query = @"
                
  IF (
		NOT EXISTS (
			SELECT *
			FROM INFORMATION_SCHEMA.TABLES
			WHERE TABLE_SCHEMA = 'dbo'
				AND TABLE_NAME = 'AccountingLink'
			)
		)
        BEGIN

 

        CREATE TABLE [dbo].[AccountingLink](
	        [Id] [bigint] IDENTITY(1,1) NOT NULL,
	        [VoucherId] [varchar](50) NULL,
	        [CheckId] [bigint] NULL,
	        [CheckAmount] [money] NULL,
	        [CheckNumber] [varchar](50) NULL,
	        [CheckIssueDate] [datetime] NULL,
	        [VoidFlag] [varchar](1) NULL,
	        [VoidDate] [datetime] NULL,
	        [VoidReason] [varchar](500) NULL,
	        [Processed] [bit] NULL,
	        [CreateByUserId] [bigint] NOT NULL,
	        [CreateDate] [datetime] NOT NULL,
	        [ModifyByUserId] [bigint] NULL,
	        [ModifyDate] [datetime] NULL,
         CONSTRAINT [PK_AccountingLink] PRIMARY KEY CLUSTERED 
        (
	        [Id] ASC
        )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
        ) ON [PRIMARY]


        ALTER TABLE [dbo].[AccountingLink] ADD  CONSTRAINT [DF_AccountingLink_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]


        ALTER TABLE [dbo].[AccountingLink] ADD  CONSTRAINT [DF_AccountingLink_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]


        ALTER TABLE [dbo].[AccountingLink] ADD  CONSTRAINT [DF_AccountingLink_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]


        ALTER TABLE [dbo].[AccountingLink] ADD  CONSTRAINT [DF_AccountingLink_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'Id'


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'(1) C = VOID Check    (2) Null, P, R = Update Check Number and Check  Issue Date   (3) Everything else = Do Nothing' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'VoidFlag'


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'CreateByUserId'


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'CreateDate'


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'


        EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'AccountingLink', @level2type=N'COLUMN',@level2name=N'ModifyDate'




        END



                          ";
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion571()
        {
            // Adds error tracking to AccountingLink and indexes the Processed flag, which only
            // exists once version 570 has created the table.
            AddColumn("AccountingLink", "ProcessError", "bit", "ProcessError", false);
            AddColumn("AccountingLink", "ProcessErrorText", "varchar(max)", "ProcessErrorText", false);
            AddIndex("AccountingLink", "Processed");
            return true;
        }

        public bool UpdateToVersion572()
        {
            // A separate step indexes the ProcessError column that version 571 added.
            AddIndex("AccountingLink", "ProcessError");
            return true;
        }

        public bool UpdateToVersion573()
        {
            // Registers AllowReviseAndVoidingItemsInApprovalQueue again, after version 568, this
            // time with new description text, alongside a service switch that defaults to "true".
            AddSetting("AllowReviseAndVoidingItemsInApprovalQueue", "if true, users can revise/void/un-void items in approval queue if they have rights.", "Finance", "false");
            AddSetting("OnLineAccountingServiceActive", "if true, turns accounting service on", "Finance", "true");
            return true;
        }

        public bool UpdateToVersion574()
        {
            // Every county gets only the check request type description as its note template,
            // except counties whose name starts with "okee".
            var defaultValue = "[,crt.Description]";
            // StartsWith matches by prefix, so any county name beginning with "okee" takes this
            // branch. That branch adds the sale date and advertising dates to the template and
            // sets ShowInSurplusVisible to "false", which works only because version 553 created
            // that setting earlier.
            if (Settings.GetCountyName().NullSafeTrimToLower().StartsWith("okee"))
            {
                defaultValue = "[,crt.Description] [for Sale Date: ,SaleDateFormatted] [Adv Dates: ,AdvertisingDatesComma]";
                UpdateSettingValue("ShowInSurplusVisible", "false");
            }
            AddSetting("CheckRequestNote", "This sets the default value for check request notes - variables can be used ex:[,crt.Description] [for Sale Date:,SaleDateFormatted] [Adv Dates:,AdvertisingDatesComma]", "Check Request", defaultValue);
            return true;
        }

        public bool UpdateToVersion575()
        {
            // Same county rule as version 574, applied to the receipt note template, which starts
            // from the receipt type description.
            var defaultValue = "[,rt.Description]";
            if (Settings.GetCountyName().NullSafeTrimToLower().StartsWith("okee"))
            {
                defaultValue = "[,rt.Description] [for Sale Date: ,SaleDateFormatted] [Adv Dates: ,AdvertisingDatesComma]";
            }
            AddSetting("ReceiptNote", "This sets the default value for receipt notes - variables can be used ex:[,rt.Description] [for Sale Date:,SaleDateFormatted] [Adv Dates:,AdvertisingDatesComma]", "Receipt", defaultValue);
            return true;
        }

        public bool UpdateToVersion576()
        {
            // Adds an index on AccountingLink.CheckId.
            AddIndex("AccountingLink", "CheckId");
            return true;
        }

        public bool UpdateToVersion577()
        {
            AddColumn("CheckRequestQueue", "CheckIssueDate", "datetime", "CheckIssueDate", false);
            return true;
        }

        public bool UpdateToVersion578()
        {
            // Adds a money threshold to CheckRequestType; version 584 later sets it to 0 on every
            // row.
            AddColumn("CheckRequestType", "MinAmountForApprovalQueue", "money", "MinAmountForApprovalQueue", false);
            return true;
        }

        public bool UpdateToVersion579()
        {
            // Adds nine optional accounting code fields to GLNumber, each a 255-character string.
            AddColumn("GLNumber", "AccountNumber", "varchar(255)", "AccountNumber", false);
            AddColumn("GLNumber", "FundNumber", "varchar(255)", "FundNumber", false);
            AddColumn("GLNumber", "CostCenter", "varchar(255)", "CostCenter", false);
            AddColumn("GLNumber", "Bars", "varchar(255)", "Bars", false);
            AddColumn("GLNumber", "Location", "varchar(255)", "Location", false);
            AddColumn("GLNumber", "RefNumber1", "varchar(255)", "RefNumber1", false);
            AddColumn("GLNumber", "RefNumber2", "varchar(255)", "RefNumber2", false);
            AddColumn("GLNumber", "RefNumber3", "varchar(255)", "RefNumber3", false);
            AddColumn("GLNumber", "RefNumber4", "varchar(255)", "RefNumber4", false);
            return true;
        }

        public bool UpdateToVersion580()
        {
            // Sets four name columns on two tables to varchar(900) in one batch.
            var query = @"
                
 
ALTER TABLE CaseAuctionDate ALTER COLUMN BidderName VARCHAR (900)
ALTER TABLE CaseAuctionDate ALTER COLUMN NewOwnerName VARCHAR (900)
ALTER TABLE Party ALTER COLUMN PartyName VARCHAR (900)
ALTER TABLE PartyLookup ALTER COLUMN PartyName VARCHAR (900)


                          ";
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion581()
        {

            // The prefix "palm" is broader than the exact "palm beach" match used elsewhere, so
            // any county name starting with "palm" gets "true".
            var defaultValue = "false";
            if (Settings.GetCountyName().NullSafeTrimToLower().StartsWith("palm"))
            {
                defaultValue = "true";
            }
            AddSetting("SynchFeeDatesForNewFees", "if true, newly added fees will have the feedate set to the value determined by setting: UpdateApplicantBillFeeDatesTrigger", "Finance", defaultValue);
            return true;
        }

        public bool UpdateToVersion582()
        {
            // Adds a bigint document type id to ERecord; no foreign key is declared here.
            AddColumn("ERecord", "DocumentTypeID", "bigint", "DocumentTypeID", false);
            return true;
        }

        public bool UpdateToVersion583()
        {
            // Adds the auto-approve range, the auto-deny flag and the approval day count to
            // CheckRequestType; version 584 fills them in.
            AddColumn("CheckRequestType", "AutoDenyWhenAmountLessThanAutoApprove", "bit", "AutoDenyWhenAmountLessThanAutoApprove", false);
            AddColumn("CheckRequestType", "AutoApproveMinAmount", "money", "AutoApproveMinAmount", false);
            AddColumn("CheckRequestType", "AutoApproveMaxAmount", "money", "AutoApproveMaxAmount", false);
            AddColumn("CheckRequestType", "ApprovalDays", "int", "ApprovalDays", false);
            return true;
        }

        public bool UpdateToVersion584()
        {
            // With no WHERE clause, every CheckRequestType row is reset to zero for the five
            // approval fields from versions 578 and 583, so those columns must exist before this
            // runs.
            var query = @"
                
                 update  CheckRequestType set MinAmountForApprovalQueue = 0,AutoDenyWhenAmountLessThanAutoApprove=0,ApprovalDays=0,AutoApproveMinAmount=0,AutoApproveMaxAmount=0

                          ";
            // For "palm beach" the same rows instead get 21 approval days and an auto-approve
            // range of 10.01 to 50, with the minimum queue amount and the auto-deny flag still 0.
            if (IsCounty("palm beach"))
            {
                query = @"
                
                 update  CheckRequestType set MinAmountForApprovalQueue = 0,AutoDenyWhenAmountLessThanAutoApprove=0,ApprovalDays=21,AutoApproveMinAmount=10.01,AutoApproveMaxAmount=50

                          ";
            }
            
            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion585()
        {
            // Registers the right to approve or deny checks before the approval day cutoff set in
            // version 584.
            AddRight(RightConstants.ApproveChecksBeforeApprovalDate, "Approve/Deny checks before approval cutoff days", true);
            return true;
        }
        public bool UpdateToVersion586()
        {
            // Adds a valid date to each queue entry and a bit that lets an entry bypass it.
            AddColumn("CheckRequestQueue", "ValidDate", "datetime", "ValidDate", false);
            AddColumn("CheckRequestQueue", "ByPassValidDate", "bit", "ByPassValidDate", false);
            return true;
        }
        public bool UpdateToVersion587()
        {

            // Defaults to "false" and becomes "true" for any county name starting with "palm".
            var defaultValue = "false";
            if (Settings.GetCountyName().NullSafeTrimToLower().StartsWith("palm"))
            {
                defaultValue = "true";
            }
            AddSetting("AutoSelectForeignMail", "if true, Foreign mail is checked as needed when country gets updated", "Finance", defaultValue);
            return true;
        }
        public bool UpdateToVersion588()
        {
            // The column is named OriginalCashierDate, while the description text passed alongside
            // it reads OriginalReceiptDate.
            AddColumn("Receipt", "OriginalCashierDate", "datetime", "OriginalReceiptDate", false);
            return true;
        }
        public bool UpdateToVersion589()
        {
            // Only "citrus" gets the list "bidder,buyer", which names two party type program
            // controls; other counties get no list.
            var defaultValue = "";
            if (IsCounty("citrus"))
            {
                defaultValue = "bidder,buyer";
            }
            AddSetting("PartyTypesToShowEscrowBalance", "Comma delimited list of party type program controls (ex: bidder,buyer) if populated will show Escrow Balance column on Case Parties Grid", "Finance", defaultValue);
            return true;
        }

        public bool UpdateToVersion590()
        {
            // Builds one index over TableName and TableId together on Audit, so lookups filtering
            // on both columns, or on TableName alone, can use it.
            AddIndex("Audit", new List<string>() { "TableName", "TableId" }, null, "");
            return true;
        }

        public bool UpdateToVersion591()
        {
            // varchar(900) matches the width chosen for the name columns in version 580.
            AddColumn("CheckRequestQueue", "TaxCertificateNumber", "varchar(900)", "TaxCertificateNumber", false);
            return true;
        }

        public bool UpdateToVersion592()
        {
            // Defaults to "false" and becomes "true" only for "duval".
            var defaultValue = "false";
            if (IsCounty("duval"))
            {
                defaultValue = "true";
            }
            AddSetting("ClearSheriffWhenVacantChecked", "if true, will uncheck Sheriff Posting on general tab when vacant is checked", "Finance", defaultValue);
            return true;
        }
        public bool UpdateToVersion593()
        {

            // Defaults to "false" in every county.
            AddSetting("AdjustmentsAffectCertifiedAmount", "Only set to true if interest should be calculated by amount per date assessed for tax collector certified amounts using adjustment fees", "Finance", "false");
            return true;
        }

        public bool UpdateToVersion594()
        {

            // Stored as the text "1000", like every other setting value passed to AddSetting.
            AddSetting("MaxSearchResults", "Maximum search results to return for all search types for windows and web searches", "Search", "1000");
            return true;
        }

        public bool UpdateToVersion595()
        {
            // Adds the StampImage flag to both DocumentType and Report; versions 596 and 597 then
            // give it a value.
            AddColumn("DocumentType", "StampImage", "bit", "StampImage", false);
            AddColumn("Report", "StampImage", "bit", "StampImage", false);
            return true;
        }

        public bool UpdateToVersion596()
        {
            // Sets StampImage to 0 on every row of both tables, so no row is left without a value
            // after version 595.
            var query = @"
                
                update documenttype set stampimage=0
              update report set stampimage=0



                          ";

            ExecuteSQL(query);
            return true;
        }

        public bool UpdateToVersion597()
        {
            // Runs after version 596, so when Settings.StampDocumentImagesOnAdd is true every row
            // of both tables is switched to 1. When it is false the zeros from version 596 stay in
            // place.
            if (Settings.StampDocumentImagesOnAdd)
            {
                var query = @"
                
                update documenttype set stampimage=1
              update report set stampimage=1



                          ";

                ExecuteSQL(query);
            }

            return true;
        }

        public bool UpdateToVersion598()
        {

            // Defaults to "false", so the case management service stays off until the setting is
            // changed.
            AddSetting("CaseManagementServiceActive", "if true, turns case management service on", "Service", "false");
            return true;
        }
    }
}

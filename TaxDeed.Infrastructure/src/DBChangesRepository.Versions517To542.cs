/*
 * Database migration steps numbered 517 through 542, each a public method that makes one group of
 * changes and returns true. Most steps call helpers of the partial repository class, such as
 * AddColumn, AddSetting, AddRight and ExecuteSQL. Some run raw T-SQL to fill nulls, replace stored
 * procedures or create a table. UpdateToVersion526 is the largest step: it finds or creates a
 * payment type, an accounting party type, a party lookup and a check request type through the EF
 * context and repositories, then stores the lookup id in a setting. Some steps rely on earlier
 * ones: 525 fills the BadCheck columns added by 524, and 533 fills the PostCount column added by
 * 531.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TaxDeed.Domain;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting;
using System.Xml.Serialization;

namespace TaxDeed.Infrastructure.Repositories
{
    // The holder of the DBchanges for the site

    public partial class DBChangesRepository : IDBChangesRepository
    {
        public bool UpdateToVersion517()
        {
            // Each AddColumn call in these steps passes the table, the column name, a SQL Server
            // type, the column name again and false.
            AddColumn("ApprovalLevel", "CheckRequestTypeId", "bigint", "CheckRequestTypeId", false);
            return true;
        }

        public bool UpdateToVersion518()
        {
            // The same CheckRequestTypeId column is added to CheckRequestQueue here as was added
            // to ApprovalLevel in the previous step.
            AddColumn("CheckRequestQueue", "CheckRequestTypeId", "bigint", "CheckRequestTypeId", false);
            return true;
        }

        public bool UpdateToVersion519()
        {
            AddColumn("CheckRequestQueue", "PostDate", "datetime", "PostDate", false);
            return true;
        }

        public bool UpdateToVersion520()
        {
            // The right is registered with its display text and true.
            AddRight(RightConstants.ApprovalQueueWorkspace, "Approval Queue Workspace", true);

            return true;
        }

        public bool UpdateToVersion521()
        {
            // The three columns use different SQL types, bigint, bit and varchar(900), so each
            // call carries its own type string.
            AddColumn("CheckRequestQueue", "CheckRequestNumber", "bigint", "CheckRequestNumber", false);
            AddColumn("CheckRequestQueue", "Denied", "bit", "Denied", false);
            AddColumn("CheckRequestQueue", "CaseNumber", "varchar(900)", "CaseNumber", false);

            return true;

        }

        public bool UpdateToVersion522()
        {
            // The setting is created in the Finance group with the string "false" as its value.
            AddSetting("EnforcePeopleSoftFieldLengths", "if true name and address lengths are resticted to peoplesoft field lengths.", "Finance", "false");
            return true;
        }

        public bool UpdateToVersion523()
        {
            // These four varchar(255) columns hold the extra name lines and the care-of line for a
            // check request.
            AddColumn("CheckRequestQueue", "CheckNameLine2", "varchar(255)", "CheckNameLine2", false);
            AddColumn("CheckRequestQueue", "CheckNameLine3", "varchar(255)", "CheckNameLine3", false);
            AddColumn("CheckRequestQueue", "CheckNameLine4", "varchar(255)", "CheckNameLine4", false);
            AddColumn("CheckRequestQueue", "CheckNameCareOf", "varchar(255)", "CheckNameCareOf", false);
            return true;
        }

        public bool UpdateToVersion524()
        {
            // The BadCheck bit column is added to both Party and PartyLookup so the two tables
            // carry the same flag.
            AddColumn("PartyLookup", "BadCheck", "bit", "BadCheck", false);
            AddColumn("Party", "BadCheck", "bit", "BadCheck", false);
            return true;
        }

        public bool UpdateToVersion525()
        {
            // The batch sets BadCheck to 0 only on rows where it is null, so rows already flagged
            // 1 or 0 keep their value and running it again changes nothing.
            string sql = @"
                
                  update Party set BadCheck=0 where BadCheck is null
                  update Partylookup set BadCheck=0 where BadCheck is null


                          ";
            // Both UPDATE statements go to the server as one batch in a single ExecuteSQL call.
            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion526()
        {

            // The new CheckRequestType columns are added first, because the copy made later from
            // the AuctionProceeds type is saved into this table.
            AddColumn("CheckRequestType", "AutoDenyWhenAmountLessThanAutoApprove", "bit", "AutoDenyWhenAmountLessThanAutoApprove", false);
            AddColumn("CheckRequestType", "AutoApproveMinAmount", "money", "AutoApproveMinAmount", false);
            AddColumn("CheckRequestType", "AutoApproveMaxAmount", "money", "AutoApproveMaxAmount", false);
            AddColumn("CheckRequestType", "ApprovalDays", "int", "ApprovalDays", false);
            AddColumn("CheckRequestType", "MinAmountForApprovalQueue", "money", "MinAmountForApprovalQueue", false);
            AddColumn("PartyLookup", "GLNumberId", "bigint", "GLNumberId", false);



            long paymentTypeApplicantDisbursementId = 0;
            // All payment types are loaded into memory, so the ProgramControl match runs in C#
            // through NullSafeTrimToLower and not in SQL.
            List<PaymentType> paymentTypeRecords = _dbContext.PaymentTypes.ToList();
            // The match ignores case and outer spaces: a stored ProgramControl of "
            // ApplicantDisbursement " trims and lowers to "applicantdisbursement" and matches. If
            // more than one row matches, the first row is used.
            PaymentType ptapplDiburse = paymentTypeRecords.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "applicantdisbursement");
            if (ptapplDiburse != null)
            {
                paymentTypeApplicantDisbursementId = ptapplDiburse.Id;
            }
            else
            {
                //add the record
                PaymentType paymentType = new PaymentType();
                paymentType.Active = true;
                paymentType.Code = "Applicant Disbursement";
                paymentType.Description = "Applicant Disbursement";
                paymentType.ProgramControl = "ApplicantDisbursement";
                paymentType.ReportCategory = "ApplicantDisbursement";
                paymentType.OnlineAuctionSkip = false;
                // The repository is built on the shared _dbContext and Init gets the logged-in
                // user id before Add, so the new row goes through the same context as the queries
                // in this method.
                PaymentTypeRepository repo = new PaymentTypeRepository(_dbContext);
                repo.Init(_loggedinUserId);
                repo.Add(paymentType);
                // The payment type is saved at once, before the party type steps below run.
                repo.UnitofWork.Save();

            }

            //find accounting party type
            long accountingPartyTypeID = 0;
            // The party types are loaded once and this one list serves both the accounting search
            // and the clerk search below. The clerk search therefore does not see a type created
            // in between, but it only looks for "clerk".
            List<PartyType> partyTypeRecords = _dbContext.PartyTypes.ToList();
            var accountingPartyType = partyTypeRecords.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "accounting");
            // A matched row whose Id is 0 or less counts as missing and leads to a new Accounting
            // type.
            if (accountingPartyType != null && accountingPartyType.Id > 0)
            {
                accountingPartyTypeID = accountingPartyType.Id;
            }
            else
            {
                PartyType newParty = new PartyType();
                newParty.Active = true;
                newParty.AddWithNewCase = false;
                newParty.DefaultCertifiedMail = false;
                newParty.DefaultRegularMail = false;
                newParty.Sequence = 0;
                newParty.Code = "Accounting";
                newParty.Description = "Accounting";
                newParty.ProgramControl = "Accounting";
                PartyTypeRepository apptypeRepo = new PartyTypeRepository(_dbContext);
                apptypeRepo.Init(_loggedinUserId);
                apptypeRepo.Add(newParty);
                // After this save, accountingPartyTypeID is set from newParty, so the party lookup
                // search below and any lookup or check request type copied below use the new type.
                apptypeRepo.UnitofWork.Save();
                accountingPartyTypeID = newParty.Id;


            }

            //find clerk party type
            long clerkPartyTypeID = 0;
            // No clerk type is created here. When none exists, clerkPartyTypeID stays 0 and the
            // copy below is skipped.
            var clerkPartyType = partyTypeRecords.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "clerk");
            if (clerkPartyType != null && clerkPartyType.Id > 0)
            {
                clerkPartyTypeID = clerkPartyType.Id;
            }

            //find default accounting party lookup, use clerk record if necessary
            var acctParty = _dbContext.PartyLookups.FirstOrDefault(t => t.PartyTypeId.HasValue && t.PartyTypeId.Value == accountingPartyTypeID);

            PartyLookup newAccountingPartyLookupRecord = null;
            // An existing accounting lookup is used as is, and its id later goes into the
            // ApplicantPayAuctionFromFundsPartyLookupId setting.
            if (acctParty != null && acctParty.Id > 0)
            {
                newAccountingPartyLookupRecord = acctParty;
            }
            
            //create party record if missing
            if (clerkPartyTypeID > 0)
            {
                // A copy is made only when there is a clerk type and no accounting lookup yet.
                // Otherwise newAccountingPartyLookupRecord keeps whatever was set above, which may
                // be null.
                if (acctParty == null || acctParty.Id <= 0)
                {
                    // Only a clerk lookup that is both Active and AddWithNewCase is taken as the
                    // source. If none qualifies, no accounting lookup is created and the setting
                    // below gets no id.
                    var clerkPartyLookupRecord = _dbContext.PartyLookups.FirstOrDefault(t => t.PartyTypeId.HasValue && t.PartyTypeId.Value == clerkPartyTypeID && t.Active.HasValue && t.Active.Value && t.AddWithNewCase.HasValue && t.AddWithNewCase.Value);
                    if (clerkPartyLookupRecord != null && clerkPartyLookupRecord.Id > 0)
                    {
                        //copy
                        newAccountingPartyLookupRecord = clerkPartyLookupRecord.CopyWithoutIDs();
                        // After CopyWithoutIDs, Code, PartyName and PartyTypeId are overwritten.
                        // This ties the new row to the accounting type instead of the clerk type.
                        newAccountingPartyLookupRecord.Code = "DISBURSEMENT";
                        newAccountingPartyLookupRecord.PartyName = "DISBURSEMENT USED FOR PURCHASE";
                        newAccountingPartyLookupRecord.PartyTypeId = accountingPartyTypeID;
                        PartyLookupRepository partylurepo = new PartyLookupRepository(_dbContext);
                        partylurepo.Init(_loggedinUserId);
                        partylurepo.Add(newAccountingPartyLookupRecord);
                        // Saving here gives the new lookup its Id before that Id is read for the
                        // settings at the end of the method.
                        partylurepo.UnitofWork.Save();

                    }
                }
            }

            //create check reuqest type
            //make sure we have the "DisbursmentUsedForPurchase" check request type
            //flipflops on including auctionproceeds or disbmirse used for purchase in name
            //first we look for one with either program control


            List<CheckRequestType> checkRequestTypeRecords = _dbContext.CheckRequestTypes.ToList();
            // The literal is passed through NullSafeTrimToLower too, so both sides of the
            // comparison are lowercase, for example "auctionproceeds" on each side.
            var authProceedsCkType = checkRequestTypeRecords.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "AuctionProceeds".NullSafeTrimToLower());
            CheckRequestType newDisbPurchaseRecord = null;

            // The program control text is spelled "DisbursmentUsedForPurchase". The search here,
            // the ProgramControl set on the copy and the setting value below all use this exact
            // spelling.
            var disbPurcCkType = checkRequestTypeRecords.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
            // A new type is created only when an AuctionProceeds type exists and no
            // DisbursmentUsedForPurchase type does. If both are missing, nothing is created, and
            // if both exist, nothing changes.
            if (authProceedsCkType != null && authProceedsCkType.Id > 0)
            {
                if (disbPurcCkType == null || disbPurcCkType.Id <= 0)
                {

                    //copy
                    newDisbPurchaseRecord = authProceedsCkType.CopyWithoutIDs();
                    newDisbPurchaseRecord.Description = "Disbursement Used for Purchase";
                    newDisbPurchaseRecord.ProgramControl = "DisbursmentUsedForPurchase";
                    newDisbPurchaseRecord.AutoDisburse = false;
                    newDisbPurchaseRecord.PartyTypeId = accountingPartyTypeID;
                    CheckRequestTypeRepository chkreqtypeRepo = new CheckRequestTypeRepository(_dbContext);
                    chkreqtypeRepo.Init(_loggedinUserId);
                    chkreqtypeRepo.Add(newDisbPurchaseRecord);
                    chkreqtypeRepo.UnitofWork.Save();


                }
            }

                    // The four ApplicantPayAuction settings go in one group. The payment type and
                    // check request type settings hold program control strings that match the
                    // records looked up or created above.
                    AddSetting("ApplicantPayAuctionFromFundsEnabled", "if true, ability to pay auction receipt from applicant payout is enabled", "ApplicantPayAuction", "false");
            AddSetting("ApplicantPayAuctionFromFundsPaymentType", "Program control for payment type used to pay ", "ApplicantPayAuction", "ApplicantDisbursement");
            // When no accounting lookup was found or copied, newAccountingPartyLookupRecord is
            // null, ?. gives null, and ?? falls back to the literal.
            AddSetting("ApplicantPayAuctionFromFundsPartyLookupId", "Party lookup id used to pay check request to for disbursement", "ApplicantPayAuction", newAccountingPartyLookupRecord?.Id.ToString() ?? "");
            // The lookup id is written again through UpdateSettingValue, so the setting holds the
            // id from this run and not only the value passed to AddSetting.
            UpdateSettingValue("ApplicantPayAuctionFromFundsPartyLookupId", newAccountingPartyLookupRecord?.Id.ToString() ?? "");
            AddSetting("ApplicantPayAuctionFromFundsCheckRequestType", "Program control for check request used for disbursement", "ApplicantPayAuction", "DisbursmentUsedForPurchase");
            return true;
        }

        public bool UpdateToVersion527()
        {
            // DocumentId is bigint, while the two LogExtra columns are free varchar(255) text.
            AddColumn("LogInfo", "DocumentId", "bigint", "DocumentId", false);
            AddColumn("LogInfo", "LogExtra1", "varchar(255)", "LogExtra1", false);
            AddColumn("LogInfo", "LogExtra2", "varchar(255)", "LogExtra2", false);
            return true;
        }

        public bool UpdateToVersion528()
        {
            AddRight(RightConstants.DeleteAndReplaceImageWithPrompt, "Delete and Replace Image with Prompt", true);
            AddRight(RightConstants.AddImage, "Insert or Append Image", true);
            AddRight(RightConstants.AddImageWithPrompt, "Insert or Append Image with Prompt", true);
            // The three new rights are added before any of them is granted. Each is then given to
            // the roles that already hold CaseDocumentImageManager.
            AddExistingRightToRolesWithOtherRight(RightConstants.DeleteAndReplaceImageWithPrompt, RightConstants.CaseDocumentImageManager);
            AddExistingRightToRolesWithOtherRight(RightConstants.AddImage, RightConstants.CaseDocumentImageManager);
            AddExistingRightToRolesWithOtherRight(RightConstants.AddImageWithPrompt, RightConstants.CaseDocumentImageManager);

            return true;
        }

        public bool UpdateToVersion529()
        {
            AddRight(RightConstants.MoveImagesWithPrompt, "Move Images From One Document To Another with Prompt", true);
            // Roles that hold MoveImages also get the new prompted version of that right.
            AddExistingRightToRolesWithOtherRight(RightConstants.MoveImagesWithPrompt, RightConstants.MoveImages);

            return true;
        }

        public bool UpdateToVersion530()
        {
            // The setting is created in the Finance group with the string "false".
            AddSetting("AutoImageReceiptOnPost", "if true receipts will auto image to case when they are posted.", "Finance", "false");
            return true;
        }

        public bool UpdateToVersion531()
        {
            // PostCount starts out null on existing receipts, and UpdateToVersion533 fills it in.
            AddColumn("Receipt", "PostCount", "int", "PostCount", false);
            return true;
        }

        public bool UpdateToVersion532()
        {
            // The description lists the allowed codes 0, 1 and 2, and "0" is the value passed in.
            AddSetting("ReceiptNumberFormat", "0=ReceiptNumber, 1=ReceiptNumber.PostedCount, 2=ReceiptNumber.Alpha (A after first revision, B after second, etc)", "Finance", "0");
            return true;
        }

        public bool UpdateToVersion533()
        {
            // The order of the two UPDATEs matters. A receipt with a null PostCount, an empty
            // status and ReceiptNumber 5 gets 0 from the first statement. It is then no longer
            // null, so the second statement skips it. Only receipts with a status and
            // ReceiptNumber above 0 get 1. Rows that match neither statement keep a null
            // PostCount.
            string sql = @"
                
             update receipt set postcount=0 where postcount is null and (status is null or status='')
              update receipt set postcount=1 where postcount is null and receiptnumber>0


                          ";
            ExecuteSQL(sql);
            return true;
        }

        public bool UpdateToVersion534()
        {
            // The report definitions are loaded from the file name given here.
            ImportReportXMLFile("Update534.xml");
            return true;
        }

        public bool UpdateToVersion535()
        {
            // Each procedure is dropped if it exists, because CREATE PROCEDURE fails when the name
            // is already in use. This lets the step run again.
            string sql = @"
                
                        IF EXISTS (SELECT *
                       FROM   sys.objects
                       WHERE  object_id = OBJECT_ID(N'[dbo].[ModifyUserRole]')
                              AND type IN ( N'P', N'X'))
                      DROP procedure [dbo].[ModifyUserRole]       
 
                          ";
            ExecuteSQL(sql);

            // Each drop and each create runs in its own ExecuteSQL call, because in SQL Server
            // CREATE PROCEDURE must be the first statement of its batch.
            sql = @"
                
                        IF EXISTS (SELECT *
                       FROM   sys.objects
                       WHERE  object_id = OBJECT_ID(N'[dbo].[DisableUser]')
                              AND type IN ( N'P', N'X'))
                      DROP procedure [dbo].[DisableUser]       
 
                          ";
            ExecuteSQL(sql);


            // ModifyUserRole raises error 16 and returns if the role name is unknown. Otherwise it
            // creates the user with the given hash, active and not read-only, or sets an existing
            // user active. It then adds the RoleUser link when @AddRole is 1, skipping a
            // duplicate, or deletes the link when it is 0. The user is made active in both cases.
            sql = @"
                
                        CREATE PROCEDURE [dbo].[ModifyUserRole]
	  @username varchar(50),
      @fullname varchar(255),
      @password varchar(255),
	  @Role     varchar(100),
	  @AddRole  bit  --pass 1 to addrole, 0 to remove role
AS

BEGIN
	-- SET NOCOUNT ON added to prevent extra result sets from
	-- interfering with SELECT statements.
	SET NOCOUNT ON;

	declare @roleid bigint = (select id from [role] where RoleName=@Role)

	if @roleid is null or  @roleid=0
	begin
	    declare @msg varchar(max) = 'Role: ' + @role + ' does not exist. The role must first be created in the app and rights assigned to it.'
		RAISERROR (@msg, 16,1)
		return               
    end

	if not exists(select * from [user] where UserName=@username)
	begin
		insert into [User] (UserName,FullName,PasswordHash, active,ReadOnly) values(@username,@fullname,@password,1,0)
	end
	else
	begin
	  update [user] set Active=1 where id = (select id from [user] where UserName=@username)
	end

	declare @userid bigint = (select id from [user] where UserName=@username)

	if @AddRole=1
	begin
		if not exists(select * from RoleUser where RoleId=@roleid and userid=@userid)
		begin
			insert into RoleUser(RoleId,UserId) values(@roleid,@userid)
		end
	end
	else
	begin
	  delete from RoleUser where RoleId=@roleid and UserId=@userid
	end



END     
 
                          ";
            ExecuteSQL(sql);

            // DisableUser raises error 16 for an unknown user name and otherwise sets Active to 0.
            // It deletes no rows and leaves role links in place.
            sql = @"
                
        create PROCEDURE [dbo].[DisableUser]
	  @username varchar(50) 
   
AS

BEGIN
	-- SET NOCOUNT ON added to prevent extra result sets from
	-- interfering with SELECT statements.
	SET NOCOUNT ON;

	 

	if not exists(select * from [user] where UserName=@username)
	begin
		  declare @msg varchar(max) = 'Username: ' + @username + ' does not exist.'
		RAISERROR (@msg, 16,1)
		return    
	end
	else
	begin
	  update [user] set Active=0 where id = (select id from [user] where UserName=@username)
	end
	 


END
 
                          ";
            ExecuteSQL(sql);

            return true;
        }

        public bool UpdateToVersion536()
        {
            // The setting is created in the Web group with the string "false".
            AddSetting("ShowCaptchaOnWeb", "if true, captcha is shown and required to perform search on web", "Web", "false");
            return true;
        }

        public bool UpdateToVersion537()
        {
            // The varchar(255) Hash column on DocumentImage is the stored value that the
            // CheckImageIntegrity setting in the next step refers to.
            this.AddColumn("DocumentImage", "Hash", "varchar(255)", "Hash", false);
            return true;

        }

        public bool UpdateToVersion538()
        {
            // The setting is created in the Image group with the string "false", which ties it to
            // the Hash column added in the previous step.
            AddSetting("CheckImageIntegrity", "if true, image integrity is checked against hash value on document image record.", "Image", "false");
            return true;
        }

        public bool UpdateToVersion539()
        {
            // The three e-record fields, including the password column, are added as plain
            // varchar(255) columns on DocumentType.
            this.AddColumn("DocumentType", "ErecordAgent", "varchar(255)", "ErecordAgent", false);
            this.AddColumn("DocumentType", "ErecordAgentPassword", "varchar(255)", "ErecordAgentPassword", false);
            this.AddColumn("DocumentType", "ErecordPaymentType", "varchar(255)", "ErecordPaymentType", false);
            return true;
        }

        public bool UpdateToVersion540()
        {
            this.AddColumn("DocumentType", "ErecordConsideration", "varchar(255)", "ErecordConsideration", false);
            return true;
        }

        public bool UpdateToVersion541()
        {
            // Note and Task each get a varchar(900) Memo column of the same size.
            AddColumn("Note", "Memo", "varchar(900)", "Memo", false);
            AddColumn("Task", "Memo", "varchar(900)", "Memo", false);
            return true;
        }

        public bool UpdateToVersion542()
        {
            // The whole script is inside IF NOT EXISTS on INFORMATION_SCHEMA.TABLES. When
            // ClaimStatus already exists, nothing runs: no table, no defaults and no extended
            // properties. Otherwise the script creates an identity key, defaults of 0 and
            // getdate() on the audit columns, and MS_Description text on each column.
            string sql = @"
                
  IF (
		NOT EXISTS (
			SELECT *
			FROM INFORMATION_SCHEMA.TABLES
			WHERE TABLE_SCHEMA = 'dbo'
				AND TABLE_NAME = 'ClaimStatus'
			)
		)
            BEGIN
 

CREATE TABLE [dbo].[ClaimStatus](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[Code] [varchar](50) NULL,
	[Description] [varchar](255) NULL,
	[programcontrol] [varchar](255) NULL,
	[CreateByUserId] [bigint] NOT NULL,
	[CreateDate] [datetime] NOT NULL,
	[ModifyByUserId] [bigint] NULL,
	[ModifyDate] [datetime] NULL,
 CONSTRAINT [PK_ClaimType] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
 

ALTER TABLE [dbo].[ClaimStatus] ADD  CONSTRAINT [DF_ClaimType_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

ALTER TABLE [dbo].[ClaimStatus] ADD  CONSTRAINT [DF_ClaimType_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

ALTER TABLE [dbo].[ClaimStatus] ADD  CONSTRAINT [DF_ClaimType_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

ALTER TABLE [dbo].[ClaimStatus] ADD  CONSTRAINT [DF_ClaimType_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'Id'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'User defined code for general ledger account.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'Code'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'User defined description for general ledger account.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'Description'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ClaimStatus', @level2type=N'COLUMN',@level2name=N'ModifyDate'
 



        

            END



                          ";
            // The check, CREATE TABLE, ALTERs and sp_addextendedproperty calls go to the server as
            // one batch, so the IF guards every statement after it.
            ExecuteSQL(sql);

            return true;
        }

    }
}

/*
 * Upgrade steps for database schema and configuration, one method per version from 599 to 638 plus
 * an unnumbered UpdateToVersionX, each of which returns true once its work is issued. The steps
 * share the partial class's helpers (AddSetting, UpdateSettingDescription, UpdateSettingValue,
 * AddColumn, AddIndex, AddRight and ExecuteSQL). Several defaults are picked through IsCounty, so
 * one step can seed different values on different installations. Some steps depend on earlier
 * ones: 600 and 602 fill in descriptions for settings that 599 created blank, 606 initialises the
 * columns that 605 adds, and 623 fills the column that 622 creates. The versions must therefore
 * run in ascending order.
 */
using System.Data.Entity;
using System.Linq;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using System;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Creates the tax collector import settings with an empty second argument, which is the
        /// description slot going by 600's calls. 600 and 602 fill those descriptions in later.
        /// </summary>
        public bool UpdateToVersion599()
        {

            AddSetting("TaxCollectorImagesUNCPath", "", "TaxCollectorImport", "");
            AddSetting("TaxCollectorArchiveUNCPath", "", "TaxCollectorImport", "");
            AddSetting("TaxCollectorFileNameDelimiter", "", "TaxCollectorImport", "_");
            // The default file-name pattern is made of placeholder tokens joined by the "_"
            // delimiter seeded just above, so the two settings have to agree.
            AddSetting("TaxCollectorFileFormats", "", "TaxCollectorImport", "{TaxCollectorNumber}_{DoctypeDescription}_{CertificationDate}_{Ignore}");
            AddSetting("TaxCollectorMonthsCheckToCreateNewCase", "", "TaxCollectorImport", "0");

            AddSetting("TaxCollectorImportStatusEmailList", "", "TaxCollectorImport", "");


            return true;
        }
        public bool UpdateToVersion600()
        {

            // The case number pattern is built from placeholder tokens: a two-digit year followed
            // by a four-digit sequence.
            AddSetting("TaxCollectorImportCaseNumberFormat", "Format of Tax Collector Case Number", "TaxCollectorImport", "{2dyear}{4dseq}");

            // These updates target the keys created in 599, so they only take effect if 599 has
            // already run.
            UpdateSettingDescription("TaxCollectorImagesUNCPath", "UNC of share to import images from");
            UpdateSettingDescription("TaxCollectorArchiveUNCPath", "UNC of share to archive imported images to");
            UpdateSettingDescription("TaxCollectorFileNameDelimiter", "Field delimiter used in imported file");
            UpdateSettingDescription("TaxCollectorMonthsCheckToCreateNewCase", "0=no check, otherwise number of numbers to check -if less last case found is used to import, if older than new case is created");
            UpdateSettingDescription("TaxCollectorImportStatusEmailList", "Email list used to notify when images get imported");


            return true;
        }
        public bool UpdateToVersion601()
        {
            AddSetting("MailIntegrationServiceActive", "if true, turns mail integration service on", "MailIntegration", "false");

            // Renames an existing setting row in place instead of adding a new one, so whatever
            // value the old key held carries over to the new key.
            ExecuteSQL(@"update setting set settingkey='TaxCollectorServiceActive', description='if true, turns tax collector service on' where settingkey='CaseManagementServiceActive'");


            return true;
        }
        public bool UpdateToVersion602()
        {

            UpdateSettingDescription("TaxCollectorFileFormats", "Describes fields incorporated into naming of tax collector image files to be imported");


            return true;
        }
        public bool UpdateToVersion603()
        {
            AddSetting("MailImportUNCPath", "UNC of share to import images from", "MailIntegration", "");

            AddSetting("MailArchiveUNCPath", "UNC of share to archive imported images to", "MailIntegration", "");

            AddSetting("MailExportUNCPath", "UNC of share to export images to", "MailIntegration", "");

            AddSetting("MailImportStatusEmailList", "Email list used to notify when images get imported", "MailIntegration", "");

            return true;
        }
        public bool UpdateToVersion604()
        {

            AddSetting("MailImportDeliveredMailSuffix", "Text to add to end of document type description for delivered mail", "MailIntegration", "Mail Delivered");


            return true;
        }
        public bool UpdateToVersion605()
        {


            // The four bit flags on Report and the MailNumber columns below are created here, but
            // the Report flags only get values in 606.
            AddColumn("Report", "MailIntegrationOncePerAuction", "bit", "MailIntegrationOncePerAuction", false);
            AddColumn("Report", "MailIntegrationRegularMail", "bit", "MailIntegrationRegularMail", false);
            AddColumn("Report", "MailIntegrationCertifiedMail", "bit", "MailIntegrationCertifiedMail", false);
            AddColumn("Report", "MailIntegrationForeignMail", "bit", "MailIntegrationForeignMail", false);
            AddColumn("MailNumber", "ReportID", "bigint", "ReportID", false);                   
            AddColumn("MailNumber", "SentToMailIntegration", "bit", "SentToMailIntegration", false);

            AddColumn("PartyLookup", "GLNumberId", "bigint", "GLNumberId", false);       


            return true;
        }
        public bool UpdateToVersion606()
        {
            // Sets every existing Report row's four new mail integration flags to 0 in one
            // statement with no WHERE clause, so no row keeps NULL in these columns.
            var s = @"
                
                 update Report set MailIntegrationOncePerAuction=0,MailIntegrationRegularMail=0,MailIntegrationCertifiedMail=0,MailIntegrationForeignMail=0


                          ";
            ExecuteSQL(s);
            return true;
        }
        public bool UpdateToVersion607()
        {

         
            // Only installations where IsCounty matches this county get their ERecordProvider
            // value switched. Every other installation keeps its current value.
            if (IsCounty("duval")) {             
                UpdateSettingValue("ERecordProvider", "acclaim");  
            }


            return true;
        }
        public bool UpdateToVersion608()
        {

            AddColumn("CheckRequestQueue", "Location", "varchar(255)", "Location", false);          
           

            return true;
        }


        public bool UpdateToVersion609()
        {
            // The setting defaults to "false" and becomes "true" only for the matched county. 612,
            // 615, 616 and 635 follow the same pattern.
            var from = "false";
            if (IsCounty("duval")) {              
                from = "true";                
            }

            AddSetting("UseFileLabel", "if true, File will be used in place of Case on various screens", "Case", from);



            return true;
        }
        public bool UpdateToVersion610()
        {

            AddSetting("DR513Line5Label", "Label shown on dr513 tab in case workspace", "Case", "5.    Tax Deed Application Fee");
            AddSetting("DR513Line16Label", "Label shown on dr513 tab in case workspace", "Case", "16.   Other Outstanding Certificates and Delinquent Taxes");


            return true;
        }
        public bool UpdateToVersion611()
        {

            // The right's enum name, via ToString, is used as its display text.
            AddRight(RightConstants.GlobalReportSearch, RightConstants.GlobalReportSearch.ToString(),true);

            return true;
        }
        public bool UpdateToVersion612()
        {
            var from = "false";
            if (IsCounty("duval")) {              
                from = "true";                
            }

            AddSetting("WaitForApplicantBillReceiptToSendToOnlineAuction", "if true, wait until applicant bill is receipt before sending cases to online auction provider.", "Auction", from);

            return true;
        }
        public bool UpdateToVersion613()
        {
            // Widens ReceiptName to VARCHAR(900) on both Receipt and CheckRequest in a single
            // batch, so the two columns stay the same length.
            var s = @"
                
 
    ALTER TABLE Receipt ALTER COLUMN ReceiptName VARCHAR (900)
    ALTER TABLE CheckRequest ALTER COLUMN ReceiptName VARCHAR (900)

                          ";
            ExecuteSQL(s);
            return true;
        }
        public bool UpdateToVersion614()
        {

            AddColumn("CheckRequestQueue", "ApprovedDate", "datetime", "ApprovedDate", false);
            AddColumn("CheckRequestQueue", "DeniedDate", "datetime", "DeniedDate", false);

            return true;
        }
        public bool UpdateToVersion615()
        {
            var from = "false";
            if (IsCounty("duval")) {
                from = "true";
            }

            AddSetting("DefaultSearchStatusToSale", "if true, status will default to Sale in searches that show the additional status column.", "Search", from);

            return true;
        }
        public bool UpdateToVersion616()
        {
            var from = "false";
            if (IsCounty("palm beach")) {
                from = "true";
            }

            AddSetting("PreventApprovedCheckRequestsFromBeingDeniedVodied", "if true, check requests that are fully approved cannot be denied or voided.", "Check Rquest", from);

            return true;
        }

        public bool UpdateToVersion617()
        {
            AddSetting("UseABCPDFToConvertPDFsToTiffs", "Convert pdf to tiff using library: 0 = Aspose library, 1 = abcpdf", "Image", "0");


            return true;
        }
        public bool UpdateToVersion618()
        {
            // The IF NOT EXISTS guard makes the seed idempotent: if a MiscCaseNumber row already
            // exists, it is left untouched and no duplicate is inserted.
            var s = @"
                
if not exists(select * from [SequenceNumber] where Code='MiscCaseNumber')
                      begin

             INSERT INTO [dbo].[SequenceNumber]
           ([Code]
           ,[SeqNumber]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate],BigSeq)
     VALUES
           ('MiscCaseNumber'
           ,1
           ,1
           ,GETDATE()
           ,1
           ,GETDATE(),1)
end
		 
    
 
                          ";
            ExecuteSQL(s);
            return true;
        }
        public bool UpdateToVersion619()
        {
            

            // The default pattern is a four-digit year, a dash, a four-digit sequence and the
            // literal suffix MC.
            AddSetting("MiscCasenumberFormat", "case number format for miscellaneous cases", "Case", "{4dyear}-{4dseq}MC");


            return true;
        }
        public bool UpdateToVersion620()
        {

            // Holds the literal 0 or 1 that is interpolated into the SQL below as the Active value
            // of the new status. It is 1 only for the matched county.
            var active = "0";
            if (IsCounty("duval"))
            {
                active = "1";
            }
            // The status is inserted only when no row with ProgramControl 'misc' exists, so the
            // step can run again without creating duplicates.
            var s = $@"
                
            if not exists(select * from [STATUS] where ProgramControl='misc')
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
									   ('MISC'
									   ,'MISC'
									   ,'misc'
									   ,{active}
									   ,1
									   ,GETDATE()
									   ,1
									   ,GETDATE()
									   ,1)

		                   END
 
            
 
                          ";
            ExecuteSQL(s);
            return true;
        }
        public bool UpdateToVersion621()
        {
            

            AddSetting("EnterNewMiscCaseNumbers", "if true, system does not generate miscellaneous case numbers", "Case", "false");


            return true;
        }
        public bool UpdateToVersion622() {



            // The description text records the codes 0 = normal, 1 = escrow and 2 = misc, and 623
            // relies on them.
            AddColumn("Case", "CaseType", "int", "Case Type 0 = normal, 1 = escrow, 2 = misc", true);


            return true;
        }
        public bool UpdateToVersion623()
        {

            // Two passes. The first sets every case to type 0, then cases whose number ends in
            // 'ES' become 1 (escrow), so a number such as 0001ES ends up as 1. No rows are set to
            // 2 here.
            var s = @"
                
                    update [case] set casetype=0

                    update [case] set casetype=1 where casenumber like '%ES'



                          ";
            ExecuteSQL(s);

            return true;
        }
        public bool UpdateToVersion624()
        {

            // The ledger-related default is inverted compared with other county steps: "true"
            // everywhere except the matched county, where it is "false". 625 does the same.
            var caseupdates = "true";
            if (IsCounty("duval"))
            {
                caseupdates = "false";
            }
            // Only the Ledger tab's default depends on the county. Every other tab's default is
            // fixed here.
            AddSetting("MiscGeneralTabVisible", "Determines tab visibility for misc case types",  "Misc", "false");
            AddSetting("MiscPartiesTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscDocumentsTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscNotesTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscDR513TabVisible", "Determines tab visibility for misc case types",  "Misc", "false");
            AddSetting("MiscTasksTabVisible", "Determines tab visibility for misc case types",  "Misc", "false");
            AddSetting("MiscFeesTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscReceiptsTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscCheckRequestsTabVisible", "Determines tab visibility for misc case types",  "Misc", "true");
            AddSetting("MiscLedgerTabVisible", "Determines tab visibility for misc case types",  "Misc", caseupdates);
            AddSetting("MiscClaimsTabVisible", "Determines tab visibility for misc case types",  "Misc", "false");


            return true;
        }
        public bool UpdateToVersion625()
        {

            var caseupdates = "true";
            if (IsCounty("duval"))
            {
                caseupdates = "false";
            }
            AddSetting("MiscCaseUpdatesLedgerBalance", "Determines if misc case types update ledger balance", "Misc", caseupdates);


            return true;
        }
        public bool UpdateToVersion626()
        {

            // Both alert settings share this single value, so they start out identical.
            var alert = "true";
           
            AddSetting("CheckForOverdueTasks", "Determines whether overduetasks check is done in the background (red flag that shows in upper right hand corner)", "Alert", alert);
            AddSetting("CheckForAuctionAlerts", "Determines whether auction alerts are checked for in the background, if false a new check for auction results button will appear on auction screen.", "Alert", alert);
            AddSetting("NumRecordsToCheckForAuctionResults", "Determines how many loginfo records to look at for auction results, more records will decrease performance.", "Alert", "400000");


            return true;
        }
        public bool UpdateToVersion627()
        {

            // 627 to 632 each add one single-column index on LogInfo, one column per version.
            AddIndex("LogInfo", "CaseId");              
          

            return true;
        }
        public bool UpdateToVersion628()
        {

            AddIndex("LogInfo", "DocumentId");              
          

            return true;
        }
        public bool UpdateToVersion629()
        {

            AddIndex("LogInfo", "ReceiptId");              
          

            return true;
        }
        public bool UpdateToVersion630()
        {

            AddIndex("LogInfo", "CheckRequestId");              
          

            return true;
        }
        public bool UpdateToVersion631()
        {

            AddIndex("LogInfo", "LogType");              
          

            return true;
        }
        public bool UpdateToVersion632()
        {

            AddIndex("LogInfo", "CreateByUserId");              
          

            return true;
        }
        public bool UpdateToVersion633()
        {

             AddColumn("ReceiptGL", "CloseOutId", "bigint", "CloseOutId", false);   
              

            return true;
        }
        public bool UpdateToVersion634()
        {            
            AddRight(RightConstants.UnReconcile, "UnReconcile", true);
            // The new UnReconcile right is passed together with CreateDeposits, which ties its
            // assignment to the roles linked with CreateDeposits.
            AddExistingRightToRolesWithOtherRight(RightConstants.UnReconcile, RightConstants.CreateDeposits);

            return true;
        }
        public bool UpdateToVersion635()
        {

            var from = "false";
            if (IsCounty("palm beach")) {
                from = "true";
            }

            // The description makes the two changes in this step work as a pair: the setting hides
            // surplus on the website, and the WebViewSurplus right added next is the exception
            // that lets it through.
            AddSetting("WebHideSurplus", "if true, website will not show surplus, unless user in connection file has right:WebViewSurplus", "Web", from);

            AddRight(RightConstants.WebViewSurplus, "Web can view surplus fields",true);
            return true;
        }
        public bool UpdateToVersion636()
        {

            // Buffer delay in seconds: 0 everywhere except the matched county, which gets 1.
            var delay = "0";
            if (IsCounty("palm beach")) {
                delay = "1";
            }

            AddSetting("ImageReceiptBuffer", "Buffer delay in seconds to wait for receipt report to get loaded before imaging into case", "Receipt", delay);

            AddRight(RightConstants.WebViewSurplus, "Web can view surplus fields", true);

            return true;
        }
        public bool UpdateToVersion637()
        {
            // The format is given as pattern letters, where D, L, B and YYYY are placeholders and
            // every other character is literal. The empty default means no formatting is applied.
            AddSetting("TaxCertificateNumberFormat", "Blank=no formatting.  D=digit, L=Letter, B=digit or Letter, YYYY = year, all others like - or # is treated as formatting.  Example LLLDDD-B-YYYY allows TAX123-A-2024 or ABC123-X-2023. DDDD-YYYY allows 1234-2024.", "Case", "");


            return true;
        }
        public bool UpdateToVersion638()
        {


            // The description says this value only applies when TaxCertificateNumberFormat
            // contains YYYY, so it works together with the setting added in 637.
            AddSetting("TaxCertificateNumberFormatRange", "When setting TaxCertificateNumberFormat contains YYYY. Indicates the 80% for valid year value", "Case", "5");


            return true;
        }

        public bool UpdateToVersionX()
        {

           var s = @"
                
 


 

                          ";
            ExecuteSQL(s);
            return true;
        }

    }
}

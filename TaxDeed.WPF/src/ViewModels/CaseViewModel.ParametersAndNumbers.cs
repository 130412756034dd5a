/*
 * Partial view-model logic for a single tax deed case. SetParameter either loads an existing case
 * or creates a new one, retrying creation on failure, and a new case can get automatic receipts
 * added and posted. Every assignment to SelectedCase runs one path: it records the case's tax
 * certificate number, raises change notifications for the tabs, clears the child selections and
 * marks the case as opened and active. Report commands save the case, switch to the Reports
 * workspace and publish an event naming the report. Prompt dialogs change the case, receipt and
 * check request numbers, and each applies its result in its Closed callback.
 */
using System;
 using System.Collections.Generic;
 using System.ComponentModel;
 using System.Linq;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Input;
 using System.Windows.Interactivity;
 using System.Windows.Threading;
 using TaxDeed.Domain.Entities;
 using TaxDeed.Domain;
 using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
 using TaxDeed.ServiceAgent;
 using TaxDeed.WPF.Events;
 using TaxDeed.WPF.Utility;
 using TaxDeed.WPF.Views;
 using TaxDeed.Application;
 using System.Windows.Forms;


 namespace TaxDeed.WPF.ViewModels
 {
	 public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged 
    {
        /// <summary>
        /// Entry point for navigation parameters; only the keys "open" and "new" do anything, and
        /// any other key is ignored. Both branches cast value by unboxing, so it must be a boxed
        /// long; an int or a null value throws when it is cast.
        /// </summary>
        public void SetParameter(string key, object value)
        {
            if (key == "open")
            {
                // The start and end log entries bracket the service call so its duration can be
                // matched to a case id.
                TraceLogging.LogInfo(string.Format("Open Case Start Id={0}", value == null ? null : value.ToString()));
                var dts = System.DateTime.Now;
                SelectedCase = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById((long) value);
                var dte = System.DateTime.Now;

                // Retrieve the elapsed time for logging.
                TimeSpan elapsedTime = dte.Subtract(dts);

                // The placeholders are out of argument order: {1} is milliseconds, {0} seconds and
                // {2} minutes. For example, 1500 ms elapsed logs "1500 Miliseconds (1.5 Seconds)
                // (0.025 Minutes)".
                var msg = string.Format(" Open Case Time: {1} Miliseconds  ({0} Seconds)  ({2} Minutes)", elapsedTime.TotalSeconds,elapsedTime.TotalMilliseconds,
                    elapsedTime.TotalMinutes);

                TraceLogging.LogInfo("Open Case End");
                TraceLogging.LogInfo(msg);

                // These checks run only after SelectedCase has been assigned, so they see the
                // loaded case.
                CheckToUpdateBadCheckFlag();
                CheckForAlerts();
            }
            else if (key == "new")
            {
               // Counts failed attempts. Creation is tried up to TimeDelay.DefaultNumberofRetries
               // + 1 times before the exception is rethrown.
               int cnt = 0;
                while (true)
                {
                    try
                    {
                        TraceLogging.LogInfo(string.Format("Create New Case Start Id={0}",
                            value == null ? null : value.ToString()));
                        var dts = System.DateTime.Now;

                        // Negative ids pick the kind of case: -3 creates a misc case and -2 an
                        // escrow case, both using Singleton.NewCaseNumber. Any other value,
                        // including null, creates a regular case.
                        if (value != null && (long)value == -3) //misc
                        {
                            SelectedCase = ServiceLocator.CaseManagementService.CreateNewMiscCase(Singleton.NewCaseNumber);
                        }
                        else if (value != null && (long)value == -2) //escrow
                        {
                            SelectedCase = ServiceLocator.CaseManagementService.CreateNewEscrowCase(Singleton.NewCaseNumber);
                        }
                        else if (Singleton.NewCaseNumber.IsEmpty())
                        {
                            SelectedCase = ServiceLocator.CaseManagementService.CreateNewCase();
                        }
                        else
                        {
                            SelectedCase = ServiceLocator.CaseManagementService.CreateNewCase(Singleton.NewCaseNumber);
                        }
                        var dte = System.DateTime.Now;

                        // Retrieve the elapsed time for logging.
                        TimeSpan elapsedTime = dte.Subtract(dts);

                        var msg = string.Format(" Create New Case Time: {1} Miliseconds  ({0} Seconds)  ({2} Minutes)",
                            elapsedTime.TotalSeconds, elapsedTime.TotalMilliseconds,
                            elapsedTime.TotalMinutes);

                        TraceLogging.LogInfo("Create New Case End");
                        TraceLogging.LogInfo(msg);
                        // Reached only when creation did not throw, and it ends the retry loop.
                        break;
                    }
                    catch (Exception e)
                    {
                        // Example: if DefaultNumberofRetries were 2, failures 1 and 2 raise cnt to
                        // 1 and 2 and call ProcessTimeDelay with that count. The third failure
                        // finds cnt == 2, not below 2, and throws "Failed After 2 Retries".
                        if (cnt < TimeDelay.DefaultNumberofRetries)
                        {
                            cnt++;
                            TimeDelay.ProcessTimeDelay(cnt);
                        }
                        else
                        {
                            // SelectedCase may still hold the case that was selected before this
                            // call, or the new case if it was assigned before the exception. The
                            // log names whichever is there.
                            if (SelectedCase != null)
                            {
                                TraceLogging.LogInfo("CaseViewModel.CreateNewCase: " + SelectedCase.CaseNumber +  " -  Exception=" + e.ToString());
                            }
                            else
                            {
                                TraceLogging.LogInfo("CaseViewModel.CreateNewCase:  Exception=" + e.ToString());
                            }


                            // The original exception is kept as InnerException, and its message is
                            // added to the new one.
                            throw new Exception("CaseViewModel.CreateNewCase - Failed After " + cnt + " Retries - " + e.Message, e);

                        }

                    }
                }

                // A non-zero count here means at least one attempt failed before one succeeded, so
                // the log records how many retries it took.
                if (cnt > 0)
                {
                     TraceLogging.LogInfo("CaseViewModel.CreateNewCase -  Succeeded After " + cnt + " Retries - " + SelectedCase.CaseNumber);
                }

                ServiceLocator.RecentCaseService.CaseOpened(_selectedCase.Id);
                // Auto receipts are added only on this "new" path, never when an existing case is
                // opened.
                CheckForAutoReceipts();

            }

        }

        /// <summary>
        /// Goes through the receipt types flagged AddAndPostOnNewCase (null counts as false) in
        /// Sequence order, where a null Sequence sorts as 0. Example: Sequences null, 2, 1 are
        /// processed as null, 1, 2.
        /// </summary>
        private void CheckForAutoReceipts()
        {

            foreach (var rt in ReceiptTypes.Where(t => t.AddAndPostOnNewCase.HasValue && t.AddAndPostOnNewCase.Value).OrderBy(t => t.Sequence.GetValueOrDefault()))
            {
                AddAndPostReceiptToCase(rt);
            }

             

        }

        /// <summary>
        /// Adds one receipt of the given type to the selected case, fills in the blank address
        /// fields and posts it. The payment uses the payment type named by the
        /// AutoReceiptPaymentType setting.
        /// </summary>
        private void AddAndPostReceiptToCase(ReceiptType rt)
        {
            // CompareValue is applied to both codes before they are compared. An unmatched code
            // leaves paytype null and the id 0.
            var paytype = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Code.CompareValue() == Setting.GetAutoReceiptPaymentType().CompareValue());
            var paytypeid = paytype != null ? paytype.Id : 0;
            // The check runs before AddReceipt, so a bad setting adds no receipt. Inside
            // CheckForAutoReceipts, the message appears once for each flagged receipt type.
            if (paytypeid == 0)
            {
                _messageBoxService.Show("AutoReceiptPaymentType Setting is Invalid", "Invalid Setup");
                return;
            }
            // The lines below read SelectedCaseReceipt and SelectedReceiptPayment, so they depend
            // on AddReceipt having set both to the new receipt.
            AddReceipt();
            SelectedCaseReceipt.Receipt.ReceiptTypeId = rt.Id;
            // Called after the type id is set, so any handling in ReceiptChanged sees the chosen
            // receipt type.
            ReceiptChanged(true);
            // Only empty fields get placeholder text; values already on the receipt are kept. The
            // state defaults to "FL".
            if (SelectedCaseReceipt.Receipt.ReceiptName.IsEmpty()) SelectedCaseReceipt.Receipt.ReceiptName= "(NAME)";
            if (SelectedCaseReceipt.Receipt.Address1.IsEmpty()) SelectedCaseReceipt.Receipt.Address1 = "(ADDRESS)";
            if (SelectedCaseReceipt.Receipt.City.IsEmpty()) SelectedCaseReceipt.Receipt.City = "(CITY)";
            if (SelectedCaseReceipt.Receipt.State.IsEmpty()) SelectedCaseReceipt.Receipt.State = "FL";
            if (SelectedCaseReceipt.Receipt.Zip.IsEmpty()) SelectedCaseReceipt.Receipt.Zip = "(ZIP)";
            
            SelectedReceiptPayment.PaymentTypeId = paytypeid;
            // The payment equals the total that TotalPaidForItems reports for this receipt, so the
            // posted receipt is paid in full by that measure.
            SelectedReceiptPayment.PaymentAmount = SelectedCase.TotalPaidForItems(SelectedCaseReceipt);
            PostReceipt();
        }

        /// <summary>
        /// Replaces the selected case's documents with a fixed set of sample documents, each made
        /// of TIFF pages from c:\TaxDeed\Documents\. Any documents already on the case are cleared
        /// first.
        /// </summary>
        private void AddDemoImages()
        {
            if (SelectedCase == null) return;
            SelectedCase.Documents.Clear();
            Document doc = null;

          

            // Each new Document starts a separate entry. The AddDemoImage calls that follow add
            // that document's pages in order.
            doc = new Document();
            AddDemoImage(doc, "TAX CERTIFICATE", "taxcertificate.1.tif");
           
            doc = new Document();
            AddDemoImage(doc, "TITLE SEARCH", "titlesearch.1.tif");
            AddDemoImage(doc, "TITLE SEARCH", "titlesearch.2.tif");
            AddDemoImage(doc, "TITLE SEARCH", "titlesearch.3.tif");
            AddDemoImage(doc, "TITLE SEARCH", "titlesearch.4.tif");

            doc = new Document();
            AddDemoImage(doc, "SUMMARY-TAX DEED", "summarytaxdeed.1.tif");
            AddDemoImage(doc, "SUMMARY-TAX DEED", "summarytaxdeed.2.tif");

            doc = new Document();
            AddDemoImage(doc, "PROPERTY APPRAISER JA SCREEN", "propertyappraiserjascreen.1.tif");

            doc = new Document();
            AddDemoImage(doc, "WARNINGS", "warnings.1.tif");

            doc = new Document();
            AddDemoImage(doc, "SHERIFF NOTICE", "sheriffsnotice.1.tif");
            AddDemoImage(doc, "SHERIFF NOTICE", "sheriffsnotice.2.tif");
            AddDemoImage(doc, "SHERIFF NOTICE", "sheriffsnotice.3.tif");
            AddDemoImage(doc, "SHERIFF NOTICE", "sheriffsnotice.4.tif");

            doc = new Document();
            AddDemoImage(doc, "CONTIGUOUS PARTIES", "contiguosparties.1.tif");

            doc = new Document();
            AddDemoImage(doc, "CLERKS CERTIFICATION", "clerkscertification.1.tif");

            doc = new Document();
            AddDemoImage(doc, "CERTIFIED MAIL-SLIP", "certifiedmailslip.1.tif");
            AddDemoImage(doc, "CERTIFIED MAIL-SLIP", "certifiedmailslip.2.tif");

            doc = new Document();
            AddDemoImage(doc, "UNCLAIMED MAIL", "unclaimedmail.1.tif");
            AddDemoImage(doc, "UNCLAIMED MAIL", "unclaimedmail.2.tif");

            doc = new Document();
            AddDemoImage(doc, "CERTIFIED MAIL - GREEN CARDS", "certifiedmailgreencards.1.tif");
            AddDemoImage(doc, "CERTIFIED MAIL - GREEN CARDS", "certifiedmailgreencards.2.tif");

            doc = new Document();
            AddDemoImage(doc, "SHERIFF RETURN POSTED", "sheriffreturnposted.1.tif");
            AddDemoImage(doc, "SHERIFF RETURN POSTED", "sheriffreturnposted.2.tif");
            AddDemoImage(doc, "SHERIFF RETURN POSTED", "sheriffreturnposted.3.tif");
            AddDemoImage(doc, "SHERIFF RETURN POSTED", "sheriffreturnposted.4.tif");
            AddDemoImage(doc, "SHERIFF RETURN POSTED", "sheriffreturnposted.5.tif");


            doc = new Document();
            AddDemoImage(doc, "ADVERTISING", "advertising.1.tif");

            doc = new Document();
            AddDemoImage(doc, "ADVERTISING PROOF", "advertisingproof.1.tif");
            AddDemoImage(doc, "ADVERTISING PROOF", "advertisingproof.2.tif");

            doc = new Document();
            AddDemoImage(doc, "UPDATED TITLE SEARCH", "updatedtitlesearch.1.tif");
            AddDemoImage(doc, "UPDATED TITLE SEARCH", "updatedtitlesearch.2.tif");

            doc = new Document();
            AddDemoImage(doc, "ADVERTISING AFFIDAVIT", "advertisingaffidavit.1.tif");

            doc = new Document();
            AddDemoImage(doc, "ADVERTISING INVOICE", "advertisinginvoice.1.tif");

            doc = new Document();
            AddDemoImage(doc, "MEMOS/TRANSFERS,ETC", "memo.1.tif");
            AddDemoImage(doc, "MEMOS/TRANSFERS,ETC", "memo.2.tif");


            doc = new Document();
            AddDemoImage(doc, "DAY OF SALE-INDIV", "dayofsaleindiv.1.tif");

            doc = new Document();
            AddDemoImage(doc, "TAX DEED", "taxdeed.1.tif");
            AddDemoImage(doc, "TAX DEED", "taxdeed.2.tif");
            AddDemoImage(doc, "TAX DEED", "taxdeed.3.tif");
            AddDemoImage(doc, "TAX DEED", "taxdeed.4.tif");

            doc = new Document();
            AddDemoImage(doc, "ABSTRACT", "abstract.1.tif");

            doc = new Document();
            AddDemoImage(doc, "ISSUANCE SHEET", "issuancesheet.1.tif");

            // Selects the first document added, the tax certificate.
            SelectedDocument = SelectedCase.Documents.ElementAt(0);
        }

        /// <summary>
        /// Adds one image to doc and attaches doc to the case the first time it is seen. It is
        /// called once per page, so the document-level fields are set again on every call.
        /// </summary>
        private void AddDemoImage(Document doc, string desc, string file)
        {
            DocumentImage img = null;
            // Sequence is taken from the number of documents on the case at the time of the call.
            doc.Sequence = SelectedCase.Documents.Count;

            // Expects a document type whose ProgramControl is exactly "misc". If there is none,
            // FirstOrDefault returns null and reading .Id throws a NullReferenceException.
            doc.DocumentTypeId = ServiceLocator.DocumentTypeService.GetAll().Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
            doc.Description = desc;

            img = new DocumentImage();
            // Marked dirty because the image content is set from a file here and has not been
            // stored yet.
            img.IsImageDirty = true;
            // The count is read before the Add below, so the pages are numbered from 1. The first
            // page of a document gets 1 and the fourth gets 4.
            img.ImageSequence = doc.DocumentImages.Count + 1;
            img.ImageType = "normal";
            img.ImageExtension = "tif";

            var imagePath =  @"c:\TaxDeed\Documents\" + file;
            ServiceLocator.ImageManagementService.UpdateImage(img, imagePath);
            doc.DocumentImages.Add(img);

            // Guards against adding the same Document again, since the first call for a document
            // already added it.
            if (!SelectedCase.Documents.Contains(doc))
            {
                SelectedCase.Documents.Add(doc);
            }
        }
        /// <summary>
        /// A new command object is built on every read of the property.
        /// </summary>
        public ICommand PrintCaseLabelCommand
        {
            get
            {
                return new SimpleDelegateCommand(PrintCaseLabel);
            }
        }

        /// <summary>
        /// Saves the case, switches to Reports, publishes a "caselabel" print request and then
        /// returns to the current case. IsBusy is cleared in finally even if Save or navigation
        /// throws, and the exception still propagates.
        /// </summary>
        private void PrintCaseLabel()
        {
            try
            {
                IsBusy = true;
                Save();
                NavigationController.NavigateToWorkspace(Workspace.Reports);
                
                GetEvent<PrintReport>().Publish("caselabel");
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {

                IsBusy = false;
            }
        }
        public ICommand ShowEscrowReportCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowEscrowReport);
            }
        }
        /// <summary>
        /// Opens the escrow party detail report for the selected party. The report is found by
        /// ProgramControl "escrowpartydetail", trimmed and compared in lower case.
        /// </summary>
        private void ShowEscrowReport()
        {
            if (SelectedParty == null)
            {
                _messageBoxService.Show("Party Not Selected", "Party Not Selected");
                return;
            }
            var rpt = ReportsViewModel.AllReportsCache.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "escrowpartydetail");
            // A report with Id 0 is treated the same as a missing one.
            if (rpt == null || rpt.Id == 0)
            {
                _messageBoxService.Show("Report not found, looking for report with programcontrol= escrowpartydetail", "Report Not Configured");
                return;
            }
            var param = "";
            // The lookup value is OnLineAuctionNumber unless the chosen parameter is a party
            // lookup id.
            var lookupid = SelectedParty.OnLineAuctionNumber;
            // Uses only the first parameter whose name does not contain "date", because the loop
            // always breaks after one pass. Example: parameters "StartDate" and "PartyLookupId"
            // give param "PartyLookupId" and the PartyLookupId as the value, where a null
            // PartyLookupId becomes "0". If every parameter mentions "date", param stays "".
            foreach (var t in rpt.ReportParameters.Where(t => !t.Parameter.NullSafeTrimToLower().Contains("date")))
            {
                param = t.Parameter;
                if (t.Parameter.NullSafeTrimToLower().Contains("partylookupid"))
                {
                    lookupid = SelectedParty.PartyLookupId.GetValueOrDefault().ToString();
                }
                break;
            }

            ShowReport(rpt.ProgramControl.NullSafeTrim(), param, lookupid);
        }


        public ICommand ShowDR513ReportCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowDR513Report);
            }
        }
        /// <summary>
        /// Saves, switches to Reports and asks it to open "dr513". Unlike PrintCaseLabel, it stays
        /// on the Reports workspace.
        /// </summary>
        private void ShowDR513Report()
        {
            try
            {
                IsBusy = true;
                Save();
                NavigationController.NavigateToWorkspace(Workspace.Reports);

                GetEvent<OpenReport>().Publish("dr513");
                
            }
            finally
            {

                IsBusy = false;
            }
        }
        public ICommand ShowApplicantBillReportCommand
        {
            get
            {
                return new DelegateCommand(ShowApplicantBillReport);
            }
        }
        /// <summary>
        /// Same sequence as ShowDR513Report for the "applicantbill" report, but the command is
        /// wrapped in DelegateCommand rather than SimpleDelegateCommand.
        /// </summary>
        private void ShowApplicantBillReport()
        {
            try
            {
                IsBusy = true;
                Save();
                NavigationController.NavigateToWorkspace(Workspace.Reports);
                
                GetEvent<OpenReport>().Publish("applicantbill");
                

            }
            finally
            {

                IsBusy = false;
            }
        }

        /// <summary>
        /// Shared path for reports that take one named parameter. The selected case's id is passed
        /// as a string alongside the parameter name and value.
        /// </summary>
        private void ShowReport(string programcontrol, string param, string value)
        {
            try
            {
                IsBusy = true;
                Save();
                NavigationController.NavigateToWorkspace(Workspace.Reports);
                GetEvent<OpenReportWithParms>().Publish(ReportParms.Create(programcontrol,param, value, SelectedCase.Id.ToString()));

            }
            finally
            {

                IsBusy = false;
            }
        }
        public ICommand ChangeCaseNumberCommand
        {
            get
            {
                return new SimpleDelegateCommand(ChangeCaseNumber);
            }
        }

        /// <summary>
        /// Requires the ChangeCaseNumber right. The prompt is shown with the current number as its
        /// default, and the change itself happens later in OnPromptClosedChangeCaseNumber.
        /// </summary>
        private void ChangeCaseNumber()
        {
            if (!HasPermision(RightConstants.ChangeCaseNumber, "Change Case Number", false))
            {
                return;
            }
            var dialogParameters = new Telerik.Windows.Controls.DialogParameters();
            // The label comes from the CaseLabel setting, so the prompt text follows whatever name
            // the case is configured to have.
            dialogParameters.Content = string.Format("Change {0} Number", Singleton.Setting.CaseLabel);
            dialogParameters.Closed = OnPromptClosedChangeCaseNumber;
            dialogParameters.Owner = System.Windows.Application.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            dialogParameters.DefaultPromptResultValue = SelectedCase.CaseNumber;
            Telerik.Windows.Controls.RadWindow.Prompt(dialogParameters);
        }

        private void OnPromptClosedChangeCaseNumber(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // A null or empty result, or the unchanged number, leaves the case alone. Any other
            // text, even whitespace, is stored exactly as entered.
            if (e.PromptResult != null && e.PromptResult != string.Empty && SelectedCase.CaseNumber != e.PromptResult)
            {
                SelectedCase.CaseNumber = e.PromptResult;
                // The case number is not saved here; only the bound header properties are
                // refreshed.
                UpdateCaseNumberAndStatus();
            }
        }
        /// <summary>
        /// Raises both derived properties because each is computed from SelectedCase and its
        /// StatusId, not stored.
        /// </summary>
        private void UpdateCaseNumberAndStatus()
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaseNumberAndStatus"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaseStatus"));
            }
        }

        /// <summary>
        /// Builds the header text as the trimmed case number, two spaces, then the status
        /// description. Example: "TD-0042" with status "Active" gives "TD-0042  Active"; with no
        /// matching status it gives "TD-0042  " with the trailing spaces.
        /// </summary>
        public string CaseNumberAndStatus
        {
            get
            {
                if (this.SelectedCase == null)
                {
                    return "";
                }

                string desc = "";
                Status st = null;
                // A null or non-positive StatusId skips the lookup, and an id missing from
                // Statuses also leaves desc empty.
                if (this.SelectedCase.StatusId.GetValueOrDefault() > 0)
                {
                    st = this.Statuses.FirstOrDefault(t => t.Id == this.SelectedCase.StatusId.GetValueOrDefault());
                }
                if (st != null)
                {
                    desc = st.Description;
                }

                return this.SelectedCase.CaseNumber.NullSafeTrim() + "  " + desc;
            }
        }
        /// <summary>
        /// Same status lookup as CaseNumberAndStatus, but returns only "Status:    " plus the
        /// description, or "" when there is no status.
        /// </summary>
        public string CaseStatus
        {
            get
            {
                if (this.SelectedCase == null)
                {
                    return "";
                }

                string desc = "";
                Status st = null;
                if (this.SelectedCase.StatusId.GetValueOrDefault() > 0)
                {
                    st = this.Statuses.FirstOrDefault(t => t.Id == this.SelectedCase.StatusId.GetValueOrDefault());
                }
                if (st != null)
                {
                    desc = "Status:    " + st.Description;
                }

                return desc;
            }
        }
        public ICommand ChangeReceiptNumberCommand
        {
            get
            {
                return new SimpleDelegateCommand(ChangeReceiptNumber);
            }
        }

        /// <summary>
        /// The selection is checked before the permission, so the missing-receipt message appears
        /// even for users without the right. The check uses the ChangeCaseNumber right.
        /// </summary>
        private void ChangeReceiptNumber()
        {
          
            if (this.SelectedCaseReceipt == null || this.SelectedCaseReceipt.Receipt == null )
            {
                _messageBoxService.Show("Receipt Not Selected", "Change Receipt Number");
                return;
            }

            if (!HasPermision(RightConstants.ChangeCaseNumber, "Change Receipt Number", false))
            {
                return;
            }


            var dialogParameters = new Telerik.Windows.Controls.DialogParameters();
            dialogParameters.Content = "Change Receipt Number";
            dialogParameters.Closed = OnPromptClosedChangeReceiptNumber;
            dialogParameters.Owner = System.Windows.Application.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            dialogParameters.DefaultPromptResultValue = SelectedCaseReceipt.Receipt.ReceiptNumber.ToString();
            Telerik.Windows.Controls.RadWindow.Prompt(dialogParameters);
        }

        /// <summary>
        /// Empty input is ignored. Otherwise the text must parse to a positive long, since a failed
        /// TryParse leaves num at 0. Example: "12a" and "-5" are rejected, and "1001" sets the
        /// receipt number to 1001.
        /// </summary>
        private void OnPromptClosedChangeReceiptNumber(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty )
            {
                long num = 0;
                long.TryParse(e.PromptResult, out num);
                if (num <= 0)
                {
                    _messageBoxService.Show("Invalid Receipt Number - Must Be Numeric.", "Change Receipt Number");
                    return;
                }
                SelectedCaseReceipt.Receipt.ReceiptNumber = num;
            }
        }

        public ICommand ChangeCheckRequestNumberCommand
        {
            get
            {
                return new SimpleDelegateCommand(ChangeCheckRequestNumber);
            }
        }

        /// <summary>
        /// Mirrors ChangeReceiptNumber for the selected check request, including the use of the
        /// ChangeCaseNumber right.
        /// </summary>
        private void ChangeCheckRequestNumber()
        {

            if (this.SelectedCaseCheckRequest == null || this.SelectedCaseCheckRequest.CheckRequest == null)
            {
                _messageBoxService.Show("Check Request Not Selected", "Change Check Request Number");
                return;
            }

            if (!HasPermision(RightConstants.ChangeCaseNumber, "Change Check Request Number", false))
            {
                return;
            }


            var dialogParameters = new Telerik.Windows.Controls.DialogParameters();
            dialogParameters.Content = "Change Check Request Number";
            dialogParameters.Closed = OnPromptClosedChangeCheckRequestNumber;
            dialogParameters.Owner = System.Windows.Application.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            dialogParameters.DefaultPromptResultValue = SelectedCaseCheckRequest.CheckRequest.CheckRequestNumber.ToString();
            Telerik.Windows.Controls.RadWindow.Prompt(dialogParameters);
        }

        /// <summary>
        /// Same validation as the receipt number: only a positive long is accepted, and zero,
        /// negative or non-numeric text shows a message.
        /// </summary>
        private void OnPromptClosedChangeCheckRequestNumber(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                long num = 0;
                long.TryParse(e.PromptResult, out num);
                if (num <= 0)
                {
                    _messageBoxService.Show("Invalid Check Request Number - Must Be Numeric.", "Change Check Request Number");
                    return;
                }
                SelectedCaseCheckRequest.CheckRequest.CheckRequestNumber = num;
            }
        }

        /// <summary>
        /// Every assignment, including reloads of the same case, runs the full sequence: record the
        /// certificate value, notify the bindings, fix the visible tab, clear the child selections
        /// and mark the case opened.
        /// </summary>
        public Case SelectedCase
        {
            get
            {
                return _selectedCase;
            }
            set
            {
                this._selectedCase = value;
                // A null case or a null certificate number is stored as an empty string.
                this.PreviousTaxCertificateValue = _selectedCase?.TaxCertificateNumber ?? string.Empty;
                // Keeps only the first value seen for each case id. Later assignments of the same
                // case, for example through ReLoad, do not overwrite it.
                if (_selectedCase != null && !TaxCertificateOriginalValue.ContainsKey(_selectedCase.Id))
                {
                    TaxCertificateOriginalValue.Add(_selectedCase.Id, PreviousTaxCertificateValue);
                }

                // Setting null raises no notifications, so bindings keep showing the previous
                // values.
                if (this.PropertyChanged != null && _selectedCase != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("GeneralTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PartiesTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DocumentsTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("NotesTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DR513TabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TasksTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FeesTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ReceiptsTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestsTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("LedgerTabVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ClaimsTabVisible"));

                    UpdateCaseNumberAndStatus();
                }

                // Runs even when the new value is null.
                ShowFirstVisibleTabIfNotVisible();

                if (_selectedCase != null)
                {
                    // The child selections belong to the previous case, so they are cleared before
                    // the new case is used.
                    SelectedNote = null;
                    SelectedTask = null;
                    SelectedParty = null;
                    SelectedDocument = null;
                    SelectedCaseFee = null;
                    SelectedCaseReceipt = null;
                    SelectedCaseCheckRequest = null;
                    SelectedClaim = null;
                }

                if (_selectedCase != null)
                {
                    CaseOpened(_selectedCase);
                    ServiceLocator.RecentCaseService.CaseOpened(_selectedCase.Id);
                    // Published through Singleton so code outside this view model can read which
                    // case is active.
                    Singleton.ActiveCaseId = _selectedCase.Id;
                    CheckToUpdateStatuses();
                }

            }
        }

        /// <summary>
        /// Re-fetches the selected case from the service while keeping each receipt's and check
        /// request's PartyId, keyed by record Id. Requires SelectedCase to be non-null.
        /// </summary>
        public void ReLoad()
        {
            TraceLogging.LogInfo("ReLoadCase",this.SelectedCase);
            try
            {
                // Both flags are cleared in finally, so a failed fetch does not leave the view
                // marked busy or reloading.
                _reloading = true;
                IsBusy = true;
                var id = SelectedCase.Id;

                //need to preserve part id in receipts/checkrequests because no record id if not saved

                Dictionary<long, long> rpts = new Dictionary<long, long>();
                Dictionary<long, long> chks = new Dictionary<long, long>();
                // Dictionary.Add throws on a duplicate key, so two receipts or two check requests
                // sharing an Id stop the reload before the fetch.
                foreach (var r in SelectedCase.CaseReceipts)
                {
                    rpts.Add(r.Id, r.PartyId.GetValueOrDefault());
                }

                foreach (var r in SelectedCase.CaseCheckRequests)
                {
                    chks.Add(r.Id, r.PartyId.GetValueOrDefault());
                }
               

                  // This assignment runs the whole SelectedCase setter, so the child selections
                  // are cleared and the case is recorded as opened again.
                  SelectedCase = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(id);

                  // Only records whose Id was present before the reload get their PartyId
                  // restored. Newly returned records keep the service's value.
                  foreach (var r in SelectedCase.CaseReceipts)
                  {
                      if (rpts.ContainsKey(r.Id))
                      {
                          r.PartyId = rpts[r.Id];
                      }
                  }
                  foreach (var r in SelectedCase.CaseCheckRequests)
                  {
                      if (chks.ContainsKey(r.Id))
                      {
                          r.PartyId = chks[r.Id];
                      }
                  }

                UpdateCaseNumberAndStatus();
            }

            finally
            {
                _reloading = false;
                IsBusy = false;
            }


        }

       
        /// <summary>
        /// Setting the index also publishes a ControlFocus event, casting the index to
        /// ControlFocusEnum, so the index values are meant to line up with that enum.
        /// </summary>
        public int TabIndex
        {
            get
            {
                return _tabIndex;
            }
            set
            {
                _tabIndex = value;
                // Both the notification and the focus event depend on PropertyChanged having a
                // subscriber. With no listeners, no focus event is published.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TabIndex"));
                   GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus((ControlFocusEnum) value,this));

                }
            }
        }

        /// <summary>
        /// Like the other command properties here, each read returns a new command wrapping the
        /// named method.
        /// </summary>
        public ICommand TabChangedCommand
        {
            get
            {
                return new SimpleDelegateCommand(TabChanged);
            }
        }

        public ICommand DocumentGridFocusedCommand
        {
            get
            {
                return new SimpleDelegateCommand(DocumentGridFocused);
            }
        }
       
       
 }
 }

/*
 * Manages the cases attached to the receipt being edited: it opens receipts, adds cases by number
 * or from a search, removes cases, saves them, runs per-case auto-disbursement and pays a short
 * receipt from applicant disbursement funds. Entity holds the loaded receipt with parallel Cases
 * and CaseReceipts lists, and SelectedReceipt, SelectedCase and SelectedCaseReceipt track the
 * current focus. Opening another receipt saves the current one first, then clears SelectedReceipt
 * and Entity before loading by id. Long operations set IsBusy, and nested calls only reset it when
 * they were the ones that set it. Reports are reached by saving, switching to the Reports
 * workspace and publishing an OpenReportWithParms event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Telerik.Windows.Controls;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Views;
using TaxDeed.Domain;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;

namespace TaxDeed.WPF.ViewModels
{
    #region Receipt View Model

    public partial class ReceiptViewModel : ViewModelBase , INotifyPropertyChanged
    {
        #region Command Bindings

        /// <summary>
        /// Opens the "receipts" report keyed by the id of the receipt behind SelectedCaseReceipt,
        /// so a case receipt must be selected.
        /// </summary>
        private void PrintReceipt()
        {
            ShowReport("receipts", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
        }



        /// <summary>
        /// A new DelegateCommand is built on each read, and its enabled state comes from
        /// IsReceiptSelected.
        /// </summary>
        public ICommand EndorseCheckCommand
        {
            get
            {
                return new DelegateCommand(
                    EndorseCheck,
                    IsReceiptSelected);
            }
        }

        /// <summary>
        /// Endorsement printing through Singleton.PrintEndorsements is tried first, and the
        /// EndorseCheck report is opened only when that call returns false.
        /// </summary>
        private void EndorseCheck()
        {
            if(!Singleton.PrintEndorsements(SelectedCase, SelectedCaseReceipt.Receipt))
            {
                ShowReport("EndorseCheck", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
            }
        }

        /// <summary>
        /// Saves before navigating, so the report works from stored data rather than pending edits.
        /// IsBusy is cleared in the finally block even if the save, navigation or publish throws.
        /// </summary>
        private void ShowReport(string programcontrol , string param , string value)
        {
            try {

                IsBusy = true;
                this.Save();
                NavigationController.NavigateToWorkspace(TaxDeed.WPF.Views.Workspace.Reports);

                // The report gets the report control name, one parameter name and value pair, and
                // the comma-separated ids of every case on the receipt.
                this.GetEvent<OpenReportWithParms>().Publish(ReportParms.Create(programcontrol, param, value , GetCaseIds()));
                
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Joins case ids in the order of Entity.Cases. For example, cases 12 and 40 give "12,40",
        /// and a receipt with no cases gives "". A comma is only added once result already holds an
        /// id, so there is no leading comma.
        /// </summary>
        private string GetCaseIds()
        {
            string result = "";
            
            foreach (Case item in this.Entity.Cases)
            {
                if (!result.IsEmpty()) { result += ","; }
                result += item.Id.ToString();
            }

            return result;
        }

        /// <summary>
        /// The value is always stored, but notifications are raised only when someone subscribes.
        /// The _selectingCaseReceipt flag is true only while the SelectedCaseReceipt notification
        /// runs and is cleared right after it.
        /// </summary>
        public Case SelectedCase
        {
            get { return _selectedCase; }
            set 
            {
                _selectedCase = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));

                    this._selectingCaseReceipt = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseReceipt"));
                    this._selectingCaseReceipt = false;
                }
            }
        }

        /// <summary>
        /// There is no can-execute guard, so receipt history is always available.
        /// </summary>
        public ICommand ReceiptHistoryCommand 
        {
            get
            {
                return new DelegateCommand(ReceiptHistory);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Display Receipt History 
        /// </summary>
        private void ReceiptHistory()
        {
            // A null result or a non-positive ReceiptID means nothing was chosen, and the current
            // receipt stays as it is.
            SearchReceiptParms Result = NavigationController.ShowSearchReceiptWindow();

            if (Result == null || Result.ReceiptID <= 0)
                return;

            // The current receipt is saved before Entity is cleared so its edits persist, and then
            // the chosen receipt is loaded by id.
            Save();
            this.SelectedReceipt = null;
            this.Entity = null;
            this.OpenReceipt(Result.ReceiptID);

        }


        public ICommand OpenReceiptCommand
        {
            get
            {
                return new DelegateCommand(OpenReceipt);
            }
        }

        /// <summary>
        /// The current receipt is saved and cleared before the prompt opens. If the prompt is
        /// cancelled or left empty, no receipt stays loaded.
        /// </summary>
        private void OpenReceipt()
        {
            Save();
            this.SelectedReceipt = null;
            this.Entity = null;
            LookupByReceipt();
           
        }


        /// <summary>
        /// RadWindow.Prompt hands its answer to OnPromptClosedReceiptNumber through the Closed
        /// callback, so the lookup continues there.
        /// </summary>
        private void LookupByReceipt()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Content = "Open Receipt by Receipt Number";
            parameters.Closed = OnPromptClosedReceiptNumber;
            parameters.Owner = System.Windows.Application.Current.MainWindow;
            parameters.Theme = new Expression_DarkTheme();

            RadWindow.Prompt(parameters);
        }

        /// <summary>
        /// Empty or null input is ignored. The text is parsed as Int64, and a failed parse leaves
        /// 0, so "A12" and "0" both get the numeric error while "1045" goes on.
        /// </summary>
        void OnPromptClosedReceiptNumber(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
            {

                string receiptnumber = e.PromptResult;
                Int64 receiptid = 0;

                Int64.TryParse(receiptnumber, out receiptid);

                if (receiptid == 0)
                {
                    base._messageBoxService.Show("Receipt Number must be numeric.", "Invlaid Receipt Number");
                    return;
                }
                
                // The typed value is a receipt number, not an id, so its existence is checked
                // first and it is then translated to the receipt id before loading.
                if (ServiceLocator.CaseManagementService.ReceiptExists(receiptid))
                {
                    this.OpenReceipt(ServiceLocator.CaseManagementService.GetReceiptIdByReceiptNumber(receiptid));
                }
                else
                {
                    base._messageBoxService.Show("Receipt Number Not Found.", "Receipt Number Not Found");
                }

            }
        }

        /// <summary>
        /// Reloads the current receipt from the service by its id, which replaces Entity.
        /// CurrentCaseLoaded is raised even when there was no saved receipt to reload.
        /// </summary>
        public void ReLoad()
        {
            TraceLogging.LogInfo("ReLoadReceipt", this.SelectedCase);

            try
            {
                IsBusy = true;
                if (this.Entity != null && this.Entity.Receipt != null && this.Entity.Receipt.Id > 0)
                    this.OpenReceipt(this.Entity.Receipt.Id);
                    
                if (PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
            }
            finally
            {
                IsBusy = false;
            }
        }
      
        /// <summary>
        /// Entity is replaced with the fully loaded receipt, and SelectedReceipt is pointed at that
        /// receipt so both refer to the same object.
        /// </summary>
        private void OpenReceipt(Int64 id)
        {
            try
            {
                IsBusy = true;
                this.Entity = ServiceLocator.CaseManagementService.GetFullLoadedReceipt(id);
                this.SelectedReceipt = this.Entity.Receipt;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand AddCaseCommand
        {
            get
            {
                // This command is enabled only when a receipt is selected.
                return new DelegateCommand(AddCase , IsReceiptSelected);
            }
        }

        private void AddCase()
        {
            // A null or 0 ReceiptTypeId stops the add before the case-number prompt appears.
            if (SelectedReceipt.ReceiptTypeId.GetValueOrDefault() == 0)
            {
                base._messageBoxService.Show("Please Select a Receipt Type", "Receipt Type Not Selected");
             
                return;
            }

            LookupByCase();
        }

        private void AddCase(Int64 id)
        {

           

            // wasBusy lets this run inside AddBySearchCases, which has already set IsBusy, without
            // clearing the busy state after each case. Only the caller that set IsBusy resets it,
            // and DoEvents lets the busy indicator draw before the service calls.
            var wasBusy = IsBusy;
            try
            {
                if (!wasBusy)
                {
                    IsBusy = true;
                    DoEvents();
                }

                // SelectedCase takes the freshly loaded case, raising its notifications, before
                // the duplicate check. A case whose Id is already in Entity.Cases returns here
                // without creating a CaseReceipt.
                SelectedCase = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(id);

                foreach (Case item in Entity.Cases)
                {
                    if (item.Id == SelectedCase.Id)
                    {//case already exists on the receipt
                        return;
                    }
                }
                
                // A CaseReceipt linking the case to SelectedReceipt is created. The case and its
                // CaseReceipt are added to the two Entity lists together, and the balance and
                // party fields are then recomputed.
                SelectedCaseReceipt = ServiceLocator.CaseManagementService.CreateCaseReceipt(SelectedCase, SelectedReceipt);

                Entity.Cases.Add(SelectedCase);
                Entity.CaseReceipts.Add(SelectedCaseReceipt);

                this.UpdateReceiptBalanceAmounts();
                this.UpdateReceiptParty();


                // Raising Entity and HasNoCases refreshes the bindings, and HasNoCases now reads
                // false.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                }

                // CaseId is stamped onto the CaseReceipt before it is persisted through
                // CaseReceiptService.Modify.
                SelectedCaseReceipt.CaseId = SelectedCase.Id;

                ServiceLocator.CaseReceiptService.Modify(SelectedCaseReceipt);
                SelectedCaseReceipt.CaseObject.UpdateDBCopy();

            }
            finally
            {
                
                if (!wasBusy)
                    IsBusy = false;
            }



        }

        /// <summary>
        /// Uses the same prompt pattern as the receipt lookup, and the answer goes to
        /// OnPromptClosedCaseNumber.
        /// </summary>
        private void LookupByCase()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Content = "Add Case by Case Number";
            parameters.Closed = OnPromptClosedCaseNumber;
            parameters.Owner = System.Windows.Application.Current.MainWindow;
            parameters.Theme = new Expression_DarkTheme();

            RadWindow.Prompt(parameters);
        }

        /// <summary>
        /// Empty input is ignored. The search runs first with FormatCaseNumberForSearch on, and if
        /// that finds nothing it runs again with the text exactly as typed.
        /// </summary>
        void OnPromptClosedCaseNumber(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
            {

                string casenumber = e.PromptResult;

                SearchFilter filter = new SearchFilter();
                
                filter.SearchType = SearchTypeEnum.CaseNumber;
                filter.CaseNumber = casenumber;
                filter.FormatCaseNumberForSearch = true;

                try
                {
                    IsBusy = true;

                    List<SearchResult> searchResults = ServiceLocator.SearchService.GetSearchResults(filter);

                    if (searchResults.Count == 0)
                    {
                        filter.CaseNumber = casenumber;
                        filter.FormatCaseNumberForSearch = false;

                        searchResults = ServiceLocator.SearchService.GetSearchResults(filter);

                        if (searchResults.Count == 0)
                        {
                            // IsBusy is cleared before the blocking Windows Forms message box, so
                            // the busy overlay does not sit behind it.
                            IsBusy = false;
                            System.Windows.Forms.MessageBox.Show("Cannot open Case, Case Number was not found.", "Invalid Case Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            return;
                        }
                    }

                    // Exactly one match is required. This duplicate check is here so the user is
                    // told about it, because AddCase skips duplicates silently.
                    if (searchResults.Count == 1)
                    {
                        foreach (Case item in Entity.Cases)
                        {
                            if (item.Id == searchResults[0].CaseId)
                            {//case already exists on the receipt
                                base._messageBoxService.Show("Case Already Exists on Receipt", "Cannot Add");
                                return;
                            }
                        }

                        this.AddCase(searchResults[0].CaseId);
                    }
                    else
                    {
                        base._messageBoxService.Show("More than one case was returned, please be more specific", "Multiple Cases Returned");
                    }

                }
                finally { IsBusy = false; }
            }
        }

        /// <summary>
        /// Guard for DeleteCaseCommand: both CanPost and IsCaseReceiptSelected must hold.
        /// </summary>
        public Boolean IsCaseReceiptSelectedAndCanPost()
        {
            return (this.CanPost() && this.IsCaseReceiptSelected());
        }

        /// <summary>
        /// Returns false when there is no Entity or no Cases list. It returns true only when the
        /// list is empty and CanEditReceipt is true, so an empty, non-editable receipt also gives
        /// false.
        /// </summary>
        public Boolean HasNoCases
        {
            get
            {
                if (Entity == null) { return false; }
                if (Entity.Cases == null) { return false; }

                return Entity.Cases.Count == 0 && this.CanEditReceipt;
            }
        }

        public ICommand DeleteCaseCommand
        {
            get
            {
                return new DelegateCommand(DeleteCase, IsCaseReceiptSelectedAndCanPost);
            }
        }

        /// <summary>
        /// The CaseReceipt is removed from its case's own list and deleted through the service
        /// inside the busy section. The Entity lists are trimmed afterwards, and that step is
        /// reached only if the delete did not throw.
        /// </summary>
        void DeleteCase()
        {
           
            if (SelectedCaseReceipt == null) return;

            var wasBusy = IsBusy;
        
            try
            {
                if (!wasBusy)
                {
                    IsBusy = true;
                
                }
                // DoEvents runs even when the caller already owns IsBusy.
                DoEvents();

                    SelectedCaseReceipt.CaseObject.CaseReceipts.Remove(SelectedCaseReceipt);

                    ServiceLocator.CaseReceiptService.Delete(SelectedCaseReceipt);
                    


            }
            finally
            {
                if (!wasBusy)
                    IsBusy = false;
            }

            // The case and its CaseReceipt are removed from both Entity lists so they stay paired,
            // and the receipt balance is then recomputed without the removed case.
            Entity.Cases.Remove(SelectedCaseReceipt.CaseObject);
            Entity.CaseReceipts.Remove(SelectedCaseReceipt);

            this.UpdateReceiptBalanceAmounts();

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
            }
        }

        /// <summary>
        /// Updates the receipt party.
        /// </summary>
        /// <param name="caseReceipt">The case receipt.</param>
        /// <param name="caseItem">The case item.</param>
        void UpdateReceiptParty(CaseReceipt caseReceipt , Case caseItem)
        {

            // Runs only when PartyId is above 0. The last party on the case with that Id is used,
            // and an Id with no match leaves the receipt unchanged.
            if (caseReceipt.PartyId.GetValueOrDefault(0) > 0)
            {
                var party = caseItem.Parties.LastOrDefault(t => t.Id == caseReceipt.PartyId.GetValueOrDefault(0));

                if (party != null)
                {
                    // Name and first-address fields are trimmed and upper-cased, so " main st "
                    // becomes "MAIN ST". PartyLookupId becomes 0 when the party has none.
                    caseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();

                    caseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                }
            }

            
        }

        public ICommand AddBySearchCasesCommand
        {
            get
            {
                // This command is enabled only when a receipt is selected.
                return new DelegateCommand(AddBySearchCases, IsReceiptSelected);
            }
        }

        /// <summary>
        /// Retrieves cases from a search
        /// </summary>
        #region AddBySearchCases command
        void AddBySearchCases()
        {
            // Uses the same receipt-type guard as AddCase: no type means no search window.
            if (SelectedReceipt.ReceiptTypeId.GetValueOrDefault() == 0)
            {
                base._messageBoxService.Show("Please Select a Receipt Type", "Receipt Type Not Selected");
                return;
            }

            SelectCasesParms parms = NavigationController.ShowSelectCasesWindow();

            List<SearchResult> Result = null;

            // A closed window gives null parms or null Results, and nothing is added.
            if (parms != null)
                Result = parms.Results;

            if (Result == null) 
                return;

            // Only rows marked Selected are kept, in the order they came back.
            List<long> selectedCases = new List<long>();

            foreach (SearchResult result in Result)
            {
                if (result.Selected)
                {
                    selectedCases.Add(result.CaseId);
                }
            }

            // IsBusy is set before the loop so each AddCase sees wasBusy true and leaves it on.
            // Progress reads, for example, "Adding 2 of 5". A case already on the receipt, or one
            // listed twice, is skipped by AddCase.
            try
            {
                long i = 0;
                long t = 0;

                t = selectedCases.Count;
                IsBusy = true;
                foreach (var item in selectedCases)
                {
                    i = i + 1;
                    this.ProcessingMessage = "Adding " + i + " of " + t;
                    DoEvents();

                    this.AddCase(item);
                       
                }
            }
            finally { IsBusy = false; }

        }
        #endregion 

        #region Database

        /// <summary>
        /// Runs per-case check-request work for the GL operation in entity, showing "Finalize :
        /// &lt;case number label&gt; i of t" for each case. Posting runs only when the receipt type
        /// allows auto-disbursement, and only if the receipt was never cashiered before or
        /// AutoDisburseEvenIfPriorPosted is set. Void and unvoid ignore that receipt-type setting.
        /// </summary>
        void AutoDisburse(ReceiptPostParams entity)
        {
            Int64 i = 0;
            Int64 t = entity.Cases.Count;

            // A null ReceiptTypeId is looked up as 0.
            var rt = TaxDeed.ServiceAgent.ServiceLocator.ReceiptTypeService.ById(entity.Receipt.ReceiptTypeId.GetValueOrDefault());
            
            if (!rt.DoNotAutoDisburseCheckRequests.GetValueOrDefault() && entity.GLOperation == ReceiptGLOperation.Posting)
            {
                if (!entity.Receipt.PriorCashierDate.HasValue || entity.AutoDisburseEvenIfPriorPosted)
                {
                    i = 0;
                    foreach (Case caseItem in entity.Cases)
                    {
                        i++;

                        entity.RaiseMessage("Finalize : " + Singleton.Setting.CaseNumberLabel + " " + i.ToString() + " of " + t.ToString());

                        try
                        {
                            // UseFastAutoDisburseCall is true only for the length of this case's
                            // service call, and the finally block resets it even when the call
                            // throws.
                            caseItem.UseFastAutoDisburseCall = true;

                            ServiceLocator.CaseManagementService.AutoDisburseCheckRequests(caseItem, entity.Receipt.Id, entity.PostDateOverride);

                        }
                        finally { caseItem.UseFastAutoDisburseCall = false; }
                    }

                    // Each branch that processes cases ends with a single Save.
                    Save();
                }
            }

            if (entity.GLOperation == ReceiptGLOperation.VoidReceipt)
            {
                i = 0;

                foreach (Case caseItem in entity.Cases)
                {
                    i++;

                    entity.RaiseMessage("Finalize : " + Singleton.Setting.CaseNumberLabel + " " + i.ToString() + " of " + t.ToString());

                    try 
			        {	        
			            caseItem.UseFastAutoDisburseCall = true;

                        ServiceLocator.CaseManagementService.VoidAutoDisburseCheckRequests(caseItem, entity.Receipt.Id, entity.PostDateOverride);
			        }
			        finally{caseItem.UseFastAutoDisburseCall = false;}
                }

                Save();
            }

            if (entity.GLOperation == ReceiptGLOperation.UnVoidReceipt)
            {
                i = 0;

                foreach (Case caseItem in entity.Cases)
                {
                    i++;

                    entity.RaiseMessage("Finalize : " + Singleton.Setting.CaseNumberLabel + " " + i.ToString() + " of " + t.ToString());

                    try 
			        {	        
			            caseItem.UseFastAutoDisburseCall = true;

                        ServiceLocator.CaseManagementService.UnVoidAutoDisburseCheckRequests(caseItem, entity.Receipt.Id, entity.PostDateOverride);
			        }
			        finally{caseItem.UseFastAutoDisburseCall = false;}
                }

                Save();
            }

        }

        /// <summary>
        /// Does nothing without both Entity and SelectedReceipt. Otherwise it writes the receipt
        /// first, then saves each case reached through CaseReceipts with progress such as "Saving 3
        /// of 7", then calls CheckToReloadCase.
        /// </summary>
        public void SaveCases()
        {

            if (Entity == null || SelectedReceipt == null)
                return;

            try
            {



                IsBusy = true;
                DoEvents();

                ServiceLocator.ReceiptService.Modify(SelectedReceipt);

                Int64 i = 0;
                Int64 t = 0;


                if (Entity != null)
                    if (Entity.CaseReceipts != null)
                    {
                        t = Entity.CaseReceipts.Count;
                    }

                foreach (CaseReceipt item in Entity.CaseReceipts)
                {
                    i = i + 1;
                    this.ProcessingMessage = "Saving " + i + " of " + t;
                    DoEvents();
                    
                    ServiceLocator.CaseManagementService.Save(item.CaseObject);
                    
                }


                CheckToReloadCase();


                
           
            }
            finally { IsBusy = false; }
        }

        #endregion 

        #endregion

        public ICommand ReceiptChangedCommand
        {
            get
            {
                // Bound to receipt edits so the UI re-reads ApplicantPayAuctionFromFundsEnabled.
                return new DelegateCommand(ReceiptChanged);
            }
        }

        void ReceiptChanged()
        {
            PropertyChanged(this, new PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
        }

        /// <summary>
        /// True only when the global setting is on, a case receipt with a receipt is selected, and
        /// that receipt has no CashierDate and no PriorCashierDate. Its receipt type's
        /// ProgramControl must also match "BuyerAuctionPayment" or "landsavailable", with both
        /// sides passed through NullSafeTrimToLower.
        /// </summary>
        public Boolean ApplicantPayAuctionFromFundsEnabled
        {
            get
            {

                if (!Singleton.Setting.ApplicantPayAuctionFromFundsEnabled)
                    return false;

                if (this.SelectedCaseReceipt == null || this.SelectedCaseReceipt.Receipt == null)
                    return false;

                if (this.SelectedCaseReceipt?.Receipt?.CashierDate != null || this.SelectedCaseReceipt?.Receipt?.PriorCashierDate != null)
                    return false;

                // A null ReceiptTypeId makes this comparison false, so the getter returns false.
                if (this.SelectedCaseReceipt?.Receipt.ReceiptTypeId > 0)
                {
                    var rt = this.ReceiptTypes.FirstOrDefault(t => t.Id == this.SelectedCaseReceipt?.Receipt.ReceiptTypeId);

                    if (rt?.ProgramControl?.NullSafeTrimToLower() == "BuyerAuctionPayment".NullSafeTrimToLower() || rt?.ProgramControl?.NullSafeTrimToLower() == "landsavailable".NullSafeTrimToLower()) return true;
                }

                return false;

            }
        }

        public ObservableCollection<CheckRequestType> CheckRequestTypes
        {
            get
            {
                // Loaded once on first read with active types only, sorted by Sequence (null
                // counts as 0) and then by Description. The cached list is kept until the setter
                // replaces it.
                if (_CheckRequestTypes == null)
                {
                    _CheckRequestTypes = new ObservableCollection<CheckRequestType>
                    (ServiceLocator.CheckRequestTypeService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Sequence.GetValueOrDefault()).ThenBy(t => t.Description));
                }
                return _CheckRequestTypes;
            }
            set
            {
                _CheckRequestTypes = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
            }
        }

        #region ApplicantPayAuctionFromFunds

        public ICommand PayApplicantPayAuctionFromFundsCommand
        {
            get
            {
                return new DelegateCommand(PayApplicantPayAuctionFromFundsForAllCases);
            }
        }

        /// <summary>
        /// Stops with a message if the payment type, the "DisbursmentUsedForPurchase" check request
        /// type or the party lookup named in settings is missing. It goes ahead only when the
        /// receipt balance is negative and the user confirms.
        /// </summary>
        void PayApplicantPayAuctionFromFundsForAllCases()
        {
            PaymentType pt = PaymentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());

            if (pt == null || pt.Id == 0)
            {
                base._messageBoxService.Show("Payment Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            CheckRequestType crt = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());

            if (crt == null || crt.Id == 0)
            {
                base._messageBoxService.Show("Check Request Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            PartyLookup pl = Singleton.PartyLookups.FirstOrDefault(t => t.Id == Singleton.Setting.ApplicantPayAuctionFromFundsPartyLookupId);

            if (pl == null || pl.Id == 0)
            {
                base._messageBoxService.Show("Party Lookup for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            decimal balance = ReceiptBalanceDecimal;

            // A balance of -250 goes on, while 0 or any positive balance counts as already paid.
            if (balance >= 0)
            {
                base._messageBoxService.Show("The required payment amount is already met.", "Payment Not Needed");
                return;
            }

            if (base._messageBoxService.Show("Are you sure you want to pay this receipt using funds for the Applicant Disbursement?", "Confirm Action", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                return;

            // Each CaseReceipt becomes SelectedCaseReceipt in turn so
            // PayApplicantPayAuctionFromFunds works on it. The selection is left on the last one.
            foreach (CaseReceipt cr in Entity.CaseReceipts)
            {
                this.SelectedCaseReceipt = cr;
                this.PayApplicantPayAuctionFromFunds();
            }
            
        }

        #endregion 

        /// <summary>
        /// Exposes the Setting flag of the same name so views can bind to it.
        /// </summary>
        public bool EnforcePeopleSoftFieldLengths
        {
            get { return Setting.EnforcePeopleSoftFieldLengths; }
        }
    }
    #endregion
}

/*
 * Runs the case screen's user commands: performing case actions, reacting to status changes,
 * assigning or clearing an auction date, listing auction date and mail number history, and posting
 * surplus clerk check requests. The work goes through ServiceLocator services acting on
 * SelectedCase, and the screen is then refreshed through UpdateCaseFees, UpdateCaseNumberAndStatus
 * and a "FeeList" PropertyChanged notice. UpdateAuctionDate keeps batch state in _auctionBatchMode
 * and _batchAuctionParms. In batch mode the first answer to a re-advertising prompt is stored and
 * reused for later cases, and the case is saved when the call ends. Each command property builds a
 * new DelegateCommand on every read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;
using System.Linq;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Opens the action picker and performs the chosen action on the case. Fees are
        /// recalculated and the fee list is refreshed whether or not an action was chosen.
        /// </summary>
        private void AddAction()
        {
            var parms = new SelectActionHeaderParams();
            parms = NavigationController.ShowSelectActionHeaderWindow();
            // ActionSet false means no action was confirmed, so nothing is performed. IsBusy is
            // still cleared in the finally block if PerformAction throws.
            if (parms.ActionSet)
            {
                try
                {
                    IsBusy = true;
                    DoEvents();
                    ServiceLocator.CaseManagementService.PerformAction(SelectedCase, parms.Action);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            UpdateCaseFees();
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
            // The auto-receipt offer is made only when the action's program control is
            // "readvertisedeposit", the case has a deposit receipt without re-advertising fees,
            // and the user answers Yes. The receipt is then added with a rate of 0.
            if (parms.Action != null)
            {
                if (parms.Action.ProgramControl
                .CompareValue() == "readvertisedeposit" &&
                SelectedCase.GetFirstDepositReceiptWithoutReadvertisingFees() != null &&
                 _messageBoxService.Show(
                     "Do you wish to Auto-Receipt From Deposit Amount?",
                     "Auto Receipt From Deposit",
                     MessageboxService.GenericMessageBoxButton.YesNo) ==
                 MessageboxService.GenericMessageBoxResult.Yes)
                {
                    AutoAddReAdReceipt(0);
                }
            }
        }
        public ICommand StatusChangedCommand { get { return new DelegateCommand(StatusChanged); } }
        /// <summary>
        /// Reacts to a status change on the selected case and does nothing when no case is
        /// selected. A redeemed case gets the "dr513.19.2" fee if it lacks one, plus a tax
        /// collector party. A lands-available case also gets a tax collector party.
        /// </summary>
        private void StatusChanged()
        {
            if (SelectedCase == null)
            {
                return;
            }

            if (ServiceLocator.CaseManagementService.IsCaseRedeemed(SelectedCase))
            {
                // An id of zero or less means the case has no fee with this program control yet,
                // so the fee is added only once.
                if (SelectedCase.GetCaseFeeIdByProgramControl("dr513.19.2") <= 0)
                {
                    Fee feeA = ServiceLocator.FeeService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "dr513.19.2");
                    // If no fee with this program control is defined, the method returns here. It
                    // then skips AddTaxCollector and all of the refresh calls below.
                    if (feeA == null)
                    {
                        return;
                    }

                    CaseFee cfA = CaseFee.CreateNew();
                    cfA.FeeId = feeA.Id;
                    // The fee is checked by the calculation service before it is attached, so it
                    // joins the case with its computed values.
                    ServiceLocator.FeeCalculationService.CheckCaseFee(cfA);
                    SelectedCase.AddFee(cfA);
                }

                AddTaxCollector();
            }

            // When a case is both redeemed and lands-available, AddTaxCollector runs twice. The
            // second call finds the party added by the first, so no duplicate is created.
            if (ServiceLocator.CaseManagementService.IsCaseLandsAvailable(SelectedCase))
            {
                AddTaxCollector();
            }
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
            UpdateCaseFees();
            UpdateCaseNumberAndStatus();
            SelectedCase.UpdateCaseAuctionStatus();
        }

        /// <summary>
        /// Ensures the case has exactly one tax collector party when that party type exists, and
        /// does nothing when it doesn't. An existing party of that type stops the method from
        /// adding anything.
        /// </summary>
        private void AddTaxCollector()
        {
            PartyType ptA = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "taxcollector");
            if (ptA != null)
            {
                bool pFoundA = false;
                foreach (Party parA in SelectedCase.Parties)
                {
                    if (parA.PartyTypeId.GetValueOrDefault() == ptA.Id)
                    {
                        pFoundA = true;
                        break;
                    }
                }

                if (!pFoundA)
                {
                    // Only the first lookup entry of the tax collector type is copied, because the
                    // loop breaks after one pass. Text fields are trimmed and upper-cased, and a
                    // single matching PartyAddress is attached.
                    foreach (PartyLookup pltA in ServiceLocator.PartyLookupService.GetAllAndUpdateDBCopy().Where(t => t.PartyTypeId.GetValueOrDefault() == ptA.Id))
                    {
                        Party newPartyA = Party.CreateNew();
                        SelectedCase.Parties.Add(newPartyA);
                        newPartyA.PartyTypeId = pltA.PartyTypeId;
                        newPartyA.PartyLookupId = pltA.Id;
                        newPartyA.Address1 = pltA.Address1.NullSafeTrim().ToUpper();
                        newPartyA.Address2 = pltA.Address2.NullSafeTrim().ToUpper();
                        newPartyA.Business = pltA.Business;
                        newPartyA.CareOf = pltA.CareOf.NullSafeTrim().ToUpper();
                        newPartyA.City = pltA.City.NullSafeTrim().ToUpper();
                        newPartyA.Email = pltA.Email.NullSafeTrim().ToUpper();
                        newPartyA.Fax = pltA.Fax;
                        newPartyA.PartyName = pltA.PartyName.NullSafeTrim().ToUpper();
                        newPartyA.Phone = pltA.Phone;
                        newPartyA.State = pltA.State.NullSafeTrim().ToUpper();
                        newPartyA.TaxNumber = pltA.TaxNumber;
                        newPartyA.OnLineAuctionNumber = pltA.OnLineAuctionNumber;
                        newPartyA.Zip = pltA.Zip;
                        newPartyA.BadCheck = pltA.BadCheck;

                        PartyAddress pnaA = PartyAddress.CreateNew(SelectedCase);
                        newPartyA.PartyAddresses.Add(pnaA);

                        pnaA.Address1 = pltA.Address1.NullSafeTrim().ToUpper(); ;
                        pnaA.Address2 = pltA.Address2.NullSafeTrim().ToUpper(); ;
                        pnaA.City = pltA.City.NullSafeTrim().ToUpper(); ;
                        pnaA.State = pltA.State.NullSafeTrim().ToUpper(); ;
                        pnaA.Zip = pltA.Zip.NullSafeTrim().ToUpper(); ;
                        pnaA.Country = pltA.Country;
                        pFoundA = true;
                        break;
                    }

                    // With no lookup entry to copy, a blank tax collector party is added with one
                    // empty address, so the case still has the role filled.
                    if (!pFoundA)
                    {
                        Party newPartyA = Party.CreateNew();
                        newPartyA.PartyName = "";
                        newPartyA.PartyTypeId = ptA.Id;
                        SelectedCase.Parties.Add(newPartyA);

                        PartyAddress pnaA = PartyAddress.CreateNew(SelectedCase);
                        newPartyA.PartyAddresses.Add(pnaA);
                    }
                }
            }
        }

        public ICommand AuctionDateHistoryCommand { get { return new DelegateCommand(AuctionDateHistory); } }
        private void AuctionDateHistory()
        {
            var parms = new AuctionDateHistoryParams();
            parms.CaseItem = SelectedCase;
            var result = NavigationController.ShowAuctionDateHistoryWindow(parms);
        }

        public ICommand ShowMailNumberCommand { get { return new DelegateCommand(ShowMailNumber); } }
        /// <summary>
        /// Mail numbers are loaded into the selected address before the window opens, so the window
        /// shows them. Without a selected address the command does nothing.
        /// </summary>
        private void ShowMailNumber()
        {
            if (SelectedPartyAddress == null)
            {
                return;
            }
            ServiceLocator.CaseManagementService.LoadMailNumbers(SelectedPartyAddress);

            var parms = new MailNumberViewModelParams();
            parms.PartyAddress = SelectedPartyAddress;
            var result = NavigationController.ShowMailNumberWindow(parms);
        }

        public ICommand SetAuctionDateCommand { get { return new SimpleDelegateCommand(SetAuctionDate); } }
        /// <summary>
        /// Preselects the case's current auction date, using 0 when there is none, and offers a
        /// Clear option. The dialog's returned parameters go straight to UpdateAuctionDate.
        /// </summary>
        private void SetAuctionDate()
        {
            var parms = new SelectAuctionDateParams();
            parms.AuctionInId = SelectedCase.AuctionDateId ?? 0;
            parms.CaseItem = SelectedCase;
            parms.ClearVisible = true;
            parms.Message = "Set the Auction Date for this Case:";
            parms = NavigationController.ShowSelectAuctionDateWindow(parms);
            UpdateAuctionDate(parms);
        }

        /// <summary>
        /// Applies a chosen or cleared auction date to SelectedCase. Batch callers pass parms with
        /// BatchMode set, and the parms object is kept so answers recorded on it carry over to
        /// later calls. When both ClearDate and DateSet are true, the clear runs first and the new
        /// date then overwrites it.
        /// </summary>
        public void UpdateAuctionDate(SelectAuctionDateParams parms)
        {
            try
            {
                _auctionBatchMode = parms.BatchMode;
                _batchAuctionParms = parms;

                if (parms.ClearDate)
                {
                    SelectedCase.SaleDate = null;
                    SelectedCase.AuctionDateId = 0;
                    SelectedCase.AdvertisingDates = 0;
                }
                if (parms.DateSet)
                {
                    // This is computed before AuctionDateId is overwritten, so it is true only
                    // when the case already had an auction date (a reassignment) and has at least
                    // one receipt.
                    bool addDeposit =
                        (SelectedCase.AuctionDateId ?? 0) > 0 &&
                        SelectedCase.CaseReceipts.Count > 0; //No Receipts = No Deposits

                    // A missing sale date is stored as DateTime.MinValue rather than null.
                    SelectedCase.SaleDate = parms.Date.AuctionSaleDate ?? DateTime.MinValue;
                    SelectedCase.AuctionDateId = parms.Date.Id;

                    // Counts how many of the four advertising dates are set, treating null and
                    // MinValue as unset. For example, with only dates 1 and 3 set,
                    // AdvertisingDates becomes 2.
                    SelectedCase.AdvertisingDates = 0;
                    if ((parms.Date.AdvertisingDate1 ?? DateTime.MinValue) != DateTime.MinValue)
                    {
                        SelectedCase.AdvertisingDates = SelectedCase.AdvertisingDates + 1;
                    }
                    if ((parms.Date.AdvertisingDate2 ?? DateTime.MinValue) != DateTime.MinValue)
                    {
                        SelectedCase.AdvertisingDates = SelectedCase.AdvertisingDates + 1;
                    }
                    if ((parms.Date.AdvertisingDate3 ?? DateTime.MinValue) != DateTime.MinValue)
                    {
                        SelectedCase.AdvertisingDates = SelectedCase.AdvertisingDates + 1;
                    }
                    if ((parms.Date.AdvertisingDate4 ?? DateTime.MinValue) != DateTime.MinValue)
                    {
                        SelectedCase.AdvertisingDates = SelectedCase.AdvertisingDates + 1;
                    }

                    SelectedCase.AddCaseAuctionDate(parms.Date);
                    if (addDeposit)
                    {
                        bool addReAdReceipt = false;
                        decimal adRate = 0;

                        // There are two paths. With no deposit receipt lacking re-advertising
                        // fees, the user is asked about fees only when the case has no deposits
                        // and the "dr513.10.1" fee total is zero. Otherwise the user is asked
                        // about adding fees and auto-receipting from the deposit.
                        if (SelectedCase.GetFirstDepositReceiptWithoutReadvertisingFees() == null)
                        {
                            if (SelectedCase.Deposits == 0 && SelectedCase.TotalFee("dr513.10.1") == 0)
                            {
                                // In batch mode, a stored true answer skips the prompt. A stored
                                // false or null still shows the message box.
                                if (_auctionBatchMode && (_batchAuctionParms.AskToAddReAddFees ?? false))
                                {
                                    addReAdReceipt = true;
                                }
                                else
                                {
                                    addReAdReceipt =
                                        _messageBoxService.Show(
                                         "Do you wish to Add Re-Advertising Fees?",
                                         "Add Re-Advertising Fees",
                                         MessageboxService.GenericMessageBoxButton.YesNo) ==
                                     MessageboxService.GenericMessageBoxResult.Yes;
                                }
                                // Only the first answer of a batch is recorded, because a value
                                // that is already stored is never replaced.
                                if (_auctionBatchMode)
                                {
                                    if (_batchAuctionParms.AskToAddReAddFees == null)
                                    {
                                        _batchAuctionParms.AskToAddReAddFees = addReAdReceipt;
                                    }
                                }
                            }

                        }
                        else
                        {
                            if (_auctionBatchMode && (_batchAuctionParms.AskToAddReAddFees ?? false))
                            {
                                addReAdReceipt = true;
                            }
                            else
                            {
                                addReAdReceipt =
                                    _messageBoxService.Show(
                                     "Do you wish to Add Re-Advertising Fees And Auto-Receipt From Deposit Amount?",
                                     "Add Re-Advertising Fees And Receipt",
                                     MessageboxService.GenericMessageBoxButton.YesNo) ==
                                 MessageboxService.GenericMessageBoxResult.Yes;
                            }
                            // When the setting asks for an ad rate, a batch that already answered
                            // yes reuses ReAdvertisingRate, and otherwise the rate is requested. A
                            // rate of 0 cancels the receipt, and that outcome is what gets stored
                            // for the batch.
                            if (Setting.GetPromptForAdRateWhenPayingFromDeposit())
                            {
                                if (_auctionBatchMode && (_batchAuctionParms.AskToAddReAddDepositFees ?? false))
                                {
                                    adRate = _batchAuctionParms.ReAdvertisingRate;
                                }
                                else
                                {
                                    adRate = GetAdvertisingRate();
                                }
                                if (adRate == 0)
                                {
                                    addReAdReceipt = false;
                                }
                                if (_auctionBatchMode)
                                {
                                    if (_batchAuctionParms.AskToAddReAddDepositFees == null)
                                    {
                                        _batchAuctionParms.AskToAddReAddDepositFees = addReAdReceipt;
                                    }
                                }
                            }
                        }
                        // Cases without deposits get the plain re-advertise action, and cases with
                        // deposits get the deposit variant. Only the deposit case is
                        // auto-receipted, using adRate, which stays 0 when no rate prompt was
                        // made.
                        if (addReAdReceipt)
                        {
                            if (SelectedCase.Deposits == 0)
                            {
                                ServiceLocator.CaseManagementService.PerformAction(SelectedCase, ActionProgramControls.ReAdvertise);
                            }
                            else
                            {
                                ServiceLocator.CaseManagementService.PerformAction(SelectedCase, ActionProgramControls.ReAdvertiseDeposit);
                            }

                            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));

                            if (SelectedCase.Deposits > 0)
                            {
                                AutoAddReAdReceipt(adRate);
                            }
                        }
                    }
                    // Any newly set date moves the case to Advertising, whatever was decided about
                    // re-advertising fees.
                    ServiceLocator.CaseManagementService.SetCaseStatus(SelectedCase, StatusProgramControl.Advertising);

                    // Fees with program control "dr513.19.1" take the auction sale date as their
                    // fee date. A null sale date gives the default DateTime.
                    foreach (var fee in SelectedCase.CaseFees)
                    {
                        switch (fee.ProgramControl.CompareValue())
                        {
                            case "dr513.19.1":
                                fee.FeeDate = parms.Date.AuctionSaleDate.GetValueOrDefault();
                                break;
                        }
                    }
                }
                // These refreshes also run after a clear-only call or a cancelled dialog.
                UpdateCaseFees();
                UpdateCaseNumberAndStatus();
                UpdateTasks();
            }
            finally
            {
                // The batch save runs even when an exception is thrown above. The flag is then
                // reset, so every call has to set BatchMode again through parms.
                if (_auctionBatchMode)
                {
                    Save();
                }
                _auctionBatchMode = false;
            }
        }

        /// <summary>
        /// For each task type flagged to follow sale date changes, the first open task of that type
        /// is reused, or a new one is appended. Its due date is then recomputed from SaleDate.
        /// Completed tasks are never touched.
        /// </summary>
        private void UpdateTasks()
        {
            foreach (TaskType tt in Singleton.TaskTypes.Where(t => t.AddUpdateWhenSaleDateChanges ?? false))
            {
                Task taskA = SelectedCase.Tasks.FirstOrDefault(t => !t.Completed.GetValueOrDefault() && t.TaskTypeId.GetValueOrDefault() == tt.Id);
                if (taskA == null || taskA.TaskTypeId.GetValueOrDefault() != tt.Id)
                {
                    taskA = new Task();
                    taskA.Description = tt.Description;
                    taskA.TaskTypeId = tt.Id;
                    taskA.Completed = false;
                    taskA.CreateDate = DateTime.Now;
                    // The sequence continues after the current task count. For example, a case
                    // with 3 tasks gets a new task with Sequence 4.
                    taskA.Sequence = SelectedCase.Tasks.Count + 1;
                    SelectedCase.Tasks.Add(taskA);
                }
                if (!taskA.Completed.GetValueOrDefault())
                {
                    taskA.SetDueDate(tt, SelectedCase.SaleDate);
                }
            }
        }

        public ICommand ChangeShowFeeTotalsCommand { get { return new DelegateCommand(ChangeShowFeeTotals); } }
        private void ChangeShowFeeTotals()
        {
            ShowFeeTotals = !ShowFeeTotals;
        }

        /// <summary>
        /// The setter raises ShowFeeTotals so the bound view updates. The null check covers the
        /// case where nothing has subscribed yet.
        /// </summary>
        public bool ShowFeeTotals
        {
            get
            {
                return _showFeeTotals;
            }
            set
            {
                _showFeeTotals = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowFeeTotals"));
                }
            }
        }

        public ICommand AutoDisburseSuplusClerkFeesCommand { get { return new DelegateCommand(AutoDisburseSuplusClerkFees); } }
        private void AutoDisburseSuplusClerkFees()
        {
            AutoDisburseSuplusClerkFees(true);
        }

        /// <summary>
        /// With check true, the sums run over the surplus fees. The method stops with a message
        /// when nothing is owed to a check request, or when any surplus amount is still unpaid. For
        /// example, amounts of 50 and 25 toward check requests with 0 left to disburse give a
        /// deposit of 75, and the method proceeds.
        /// </summary>
        private void AutoDisburseSuplusClerkFees(bool check)
        {
            if (check)
            {
                decimal deposit = 0;
                decimal amountLeftToDisburse = 0;

                foreach (CaseFee fee in SelectedCase.CaseFees.Where(t => t.Surplus.GetValueOrDefault()))
                {
                    if (fee.Surplus ?? false)
                    {
                        deposit += fee.AmountLeftToDisburseToCheckRequest(true);
                        amountLeftToDisburse += fee.AmountLeftToDisburse(true);
                    }
                }
                if (deposit <= 0)
                {
                    _messageBoxService.Show("There are no surplus fees that need to be disbursed.", "Nothing Found to Disburse");
                    return;
                }
                if (amountLeftToDisburse > 0)
                {
                    _messageBoxService.Show("Surplus fees need to be paid before they can be disbursed.", "Nothing Found to Disburse");
                    return;
                }
            }
            TraceLogging.LogInfo("AutoDisburseSuplusClerkFees - Start", SelectedCase);
            var parms = new CheckRequestPostParms();
            parms.CheckRequest = new CheckRequest();
            // ContinuePost decides whether posting goes ahead. An overridden post date replaces
            // the check request's request date before the service call.
            if (ContinuePost(parms))
            {

                if (parms.PostDateOverride.Overriden)
                {
                    parms.CheckRequest.RequestDate = parms.PostDateOverride.PostDate;
                }
                try
                {
                    IsBusy = true;
                    DoEvents();


                    ServiceLocator.CaseManagementService.AutoDisburseSurplusClerkFeeCheckRequests(SelectedCase, parms.PostDateOverride);


                    // Each fee is notified after disbursing so its paid and disbursed totals
                    // refresh. IsBusy and the end log entry are handled in finally, so they happen
                    // even when the service throws.
                    foreach (CaseFee cf in SelectedCase.CaseFees)
                    {
                        cf.OnTotalFeesPaidDisbursed();
                    }


                    return;
                }
                finally
                {
                    IsBusy = false;
                    TraceLogging.LogInfo("AutoDisburseSuplusClerkFees - End", SelectedCase);
                }
            }
        }
        public ICommand AddSurplusClerkTenFeeCommand { get { return new DelegateCommand(AddSurplusClerkTenFee); } }

        /// <summary>
        /// Posts a fixed check request of 10 to the case's clerk party.
        /// </summary>
        private void AddSurplusClerkTenFee()
        {
            int deposit = 10;

            var clerkTypeID = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(x => x.ProgramControl.CompareValue() == "clerk").Id;
            var clerkParty = SelectedCase.Parties.FirstOrDefault(t => t.PartyTypeId.GetValueOrDefault() == clerkTypeID);
            if (clerkParty == null)
            {
                _messageBoxService.Show("There is no clerk party on this case.", "No Clerk Party");
                return;
            }

            {
                // The assignments that follow write to SelectedCaseCheckRequest, so they rely on
                // AddCheckRequest leaving it pointing at the new request.
                AddCheckRequest();
                // Requires a surplusfunds check request type and a clerk party type, each read
                // through .Id directly; a case with no clerk party gets no check request.
                SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId = ServiceLocator.CheckRequestTypeService.GetAll()
                    .FirstOrDefault(t => t.ProgramControl.CompareValue() == "surplusfunds").Id;
                SelectedCaseCheckRequest.Amount = deposit;

                SelectedCaseCheckRequest.PartyId = clerkParty.Id;
            }

            // The party details are updated before posting, so the posted request carries the
            // clerk party set above.
            UpdateCheckRequestParty();
            PostCheckRequest();

        }

        /// <summary>
        /// Builds a new command on each read, wrapping AutoReviseReceiptForSurplusFunds.
        /// </summary>
        public ICommand AutoReviseReceiptForSurplusFundsCommand { get { return new DelegateCommand(AutoReviseReceiptForSurplusFunds); } }
    }
}

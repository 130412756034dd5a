namespace TaxDeed.WPF.ViewModels
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Domain.Entities;
    using Domain.Entities.Custom;
    using Events;


    using ServiceAgent;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;
    using Utility;
    using Views;
    using Retriever = Domain.Entities.Setting.Retriever;

    #endregion

    /// <summary>
    /// View model for the case list view
    /// </summary>
    public class CaseListViewModel : ViewModelBase, INotifyPropertyChanged
    {
       

        /// <summary>
        /// Backing field for IsBusy
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// List of recent cases that will be used by the view model
        /// </summary>
        private ObservableCollection<RecentCaseDetail> _recentCases;

        /// <summary>
        /// retriever instance to provide access to the system parameters
        /// </summary>
        private Retriever _retriever;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Notify when the property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Constructor for case list view model
        /// </summary>
        public CaseListViewModel()
        {
                // Events are subscribed only at run time, so the designer does not reach the event
                // aggregator.
                if (!NavigationController.IsInDesignMode)
                {
                    SubscribeToEvents();
                }
        }


        /// <summary>
        /// Subscribes the to events.
        /// </summary>
        public void SubscribeToEvents()
        {
            // These handlers stay attached until UnSubscribeToEvents runs. A view model that is
            // dropped without that call keeps receiving CreateNewCase and lookup events.
            GetEvent<CreateNewCase>().Subscribe(NewCase);
            // Other screens can ask this view model to open a case by id through this event.
            GetEvent<LookupAndOpenCaseFromDetails>().Subscribe(OpenCase);
        }

        /// <summary>
        /// Unsubscribes to events.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            // This must remove the same handlers that SubscribeToEvents added, so both methods
            // change together.
            GetEvent<CreateNewCase>().Unsubscribe(NewCase);
            GetEvent<LookupAndOpenCaseFromDetails>().Unsubscribe(OpenCase);
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.  Set this
        /// to turn on and off any long running icon and set the mouse icon
        /// to busy
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        /// <summary>
        /// Gets or sets a list of recent cases.
        /// </summary>
        /// <value>The recent cases.</value>
        public ObservableCollection<RecentCaseDetail> RecentCases
        {
            get
            {
                // The recent cases are fetched once, on first read. Later changes reach the view
                // only when the property is set again.
                if (_recentCases == null)
                    _recentCases = new ObservableCollection<RecentCaseDetail>(ServiceLocator.RecentCaseService.GetRecentCases());
                return _recentCases;
            }
            set
            {
                _recentCases = value;
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("RecentCases"));
            }
        }

        /// <summary>
        /// Gets the new case command.
        /// </summary>
        /// <value>The new case command.</value>
        public ICommand NewCaseCommand
        {
            // Each read returns a new command instance, so any command state is not kept between
            // bindings.
            get { return new SimpleDelegateCommand(NewCase); }
        }

        /// <summary>
        /// Prompt the user to enter a case number
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        private void NewCase(bool value)
        {
            // The flag from the CreateNewCase event is ignored. A new regular case follows the
            // same setting-driven path as the button.
            NewCase();
        }





        /// <summary>
        /// use handle to settings in Retriever
        /// </summary>
        private Retriever Setting
        {
            get
            {
                // All settings are loaded once and kept for the life of this view model. A setting
                // changed afterwards, such as whether to prompt for case numbers, is not seen
                // until a new instance is built.
                if (_retriever == null)
                    _retriever = new Retriever(ServiceLocator.SettingService.GetAll());
                return _retriever;
            }
        }


        /// <summary>
        /// Gets the new escrow case command.
        /// </summary>
        /// <value>The new escrow case command.</value>
        public ICommand NewEscrowCaseCommand
        {
            get { return new SimpleDelegateCommand(NewEscrowCase); }
        }

        /// <summary>
        /// Create a new escrow case, prompting for a number when the setting requires it
        /// </summary>
        private void NewEscrowCase()
        {
            // When the setting is on, the escrow number comes from the user; otherwise it is left
            // for the case detail screen.
            if (!Setting.EnterNewEscrowCaseNumbers)
                NewEscrowCaseNoPrompt();
            else
                NewEscrowCasePromptForNumber();
        }


        /// <summary>
        /// Gets the new misc case command.
        /// </summary>
        /// <value>The new misc case command.</value>
        public ICommand NewMiscCaseCommand
        {
            get { return new SimpleDelegateCommand(NewMiscCase); }
        }

        /// <summary>
        /// Create a new misc case, prompting for a number when the setting requires it
        /// </summary>
        private void NewMiscCase()
        {
            // The misc case setting is separate from the escrow and regular case settings.
            if (!Setting.EnterNewMiscCaseNumbers)
                NewMiscCaseNoPrompt();
            else
                NewMiscCasePromptForNumber();
        }



        /// <summary>
        /// Create a new case.
        /// </summary>
        private void NewCase()
        {
            // EnterNewCaseNumbers decides between prompting for a number and automatic numbering
            // for regular cases.
            if (!Setting.EnterNewCaseNumbers)
                NewCaseNoPrompt();
            else
                NewCasePromptForNumber();
        }


        /// <summary>
        /// give us a hook for whether our user can do escrow cases
        /// </summary>
        public bool CanEscrowCase
        {
            get
            {
                // Escrow creation is allowed only when a status whose program control compares
                // equal to "escrowdeposit" exists, has an Id above zero, and is marked Active. A
                // null Active counts as false.
                var escrowStatus = ServiceLocator.StatusService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "escrowdeposit");
                if (escrowStatus != null && escrowStatus.Id > 0) return escrowStatus.Active.GetValueOrDefault();
                return false;
            }
        }

        /// <summary>
        /// give us a hook for whether our user can do misc cases
        /// </summary>
        public bool CanMiscCase
        {
            get
            {
                // The same rule applies as for escrow, using the "misc" status. All statuses are
                // fetched on every read of this property.
                var miscStatus = ServiceLocator.StatusService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "misc");
                if (miscStatus != null && miscStatus.Id > 0) return miscStatus.Active.GetValueOrDefault();
                return false;
            }
        }


        /// <summary>
        /// new misc case no prompt.
        /// </summary>
        private void NewMiscCaseNoPrompt()
        {
            IsBusy = true;
            try
            {
                // The number is cleared before the open request is published. Otherwise a number
                // left from an earlier prompted creation would be applied to this automatically
                // numbered case.
                Singleton.NewCaseNumber = "";
                // The workspace is navigated to before publishing, so the case detail view is in
                // place to receive the OpenCase event.
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                // -3 on the OpenCase event requests a new misc case; existing cases are opened
                // with their own id.
                GetEvent<OpenCase>().Publish(-3);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// new escrow case no prompt.
        /// </summary>
        private void NewEscrowCaseNoPrompt()
        {
            IsBusy = true;
            try
            {
                Singleton.NewCaseNumber = "";
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                // -2 on the OpenCase event requests a new escrow case.
                GetEvent<OpenCase>().Publish(-2);
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// new case no prompt.
        /// </summary>
        private void NewCaseNoPrompt()
        {
            IsBusy = true;
            try
            {
                Singleton.NewCaseNumber = "";
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                // -1 on the OpenCase event requests a new regular case. The same value is
                // published after a prompted number is accepted.
                GetEvent<OpenCase>().Publish(-1);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// New case prompt for number.
        /// </summary>
        private void NewCasePromptForNumber()
        {
            // The prompt wording uses the configured case label. For example, "Case" gives "Enter
            // Case Number For New Case".
            var promptParameters = new DialogParameters
                {
                    Content = string.Format("Enter {0} Number For New {0}", Singleton.Setting.CaseLabel),
                    Closed =
                        OnPromptNewCasePromptForNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            // The prompt is shown without waiting. Creation continues in the Closed handler.
            RadWindow.Prompt(promptParameters);
        }

        /// <summary>
        /// Raises the -event for prompt new case prompt for number.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptNewCasePromptForNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing: no search, no navigation and no message.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var caseNumber = e.PromptResult;
                // FormatCaseNumberForSearch makes the search compare the formatted form. Unlike
                // the case number lookup, a duplicate stored unformatted is not checked here.
                var filter = new SearchFilter { SearchType = SearchTypeEnum.CaseNumber, CaseNumber = caseNumber, FormatCaseNumberForSearch = true };
                try
                {
                    IsBusy = true;
                    // The search runs on the UI thread, so the screen waits for it to finish.
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    // The typed number is searched in its formatted form before it is used. A new
                    // case is created only when no case already has that number; any match shows a
                    // message instead, and the prompt is not reopened.
                    if (results.Count == 0)
                    {
                        // The entered number must be stored before navigating and publishing, so
                        // the case detail screen can take it up when it handles the -1 open
                        // request.
                        Singleton.NewCaseNumber = caseNumber;
                        NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                        GetEvent<OpenCase>().Publish(-1);
                    }
                    else
                        _messageBoxService.Show(string.Format("A {0} Already Exists with this {0} Number: ", Singleton.Setting.CaseLabel) + caseNumber +
                                                   ", please enter a different Number", string.Format("{0} Already Exists", Singleton.Setting.CaseLabel));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }


        /// <summary>
        /// New escrow case prompt for number.
        /// </summary>
        private void NewEscrowCasePromptForNumber()
        {
            var promptParameters = new DialogParameters
                {
                    Content = string.Format("Enter {0} Number For New Escrow {0}", Singleton.Setting.CaseLabel),
                    Closed =
                        OnPromptNewEscrowCasePromptForNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            RadWindow.Prompt(promptParameters);
        }

        /// <summary>
        /// Raises the -event for prompt new escrow case prompt for number.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptNewEscrowCasePromptForNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var caseNumber = e.PromptResult;
                var filter = new SearchFilter { SearchType = SearchTypeEnum.CaseNumber, CaseNumber = caseNumber, FormatCaseNumberForSearch = true };
                try
                {
                    IsBusy = true;
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    if (results.Count == 0)
                    {
                        Singleton.NewCaseNumber = caseNumber;
                        NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                        // -2 marks the new case as escrow, matching the unprompted escrow path.
                        GetEvent<OpenCase>().Publish(-2);
                    }
                    else
                        _messageBoxService.Show(string.Format("A {0} Already Exists with this {0} Number: ", Singleton.Setting.CaseLabel) + caseNumber +
                                                   ", please enter a different Number", string.Format("{0} Already Exists", Singleton.Setting.CaseLabel));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// New misc case prompt for number.
        /// </summary>
        private void NewMiscCasePromptForNumber()
        {
            var promptParameters = new DialogParameters
                {
                    Content = string.Format("Enter {0} Number For New Misc {0}", Singleton.Setting.CaseLabel),
                    Closed =
                        OnPromptNewMiscCasePromptForNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            RadWindow.Prompt(promptParameters);
        }

        /// <summary>
        /// Raises the -event for prompt new misc case prompt for number.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptNewMiscCasePromptForNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var caseNumber = e.PromptResult;
                var filter = new SearchFilter { SearchType = SearchTypeEnum.CaseNumber, CaseNumber = caseNumber, FormatCaseNumberForSearch = true };
                try
                {
                    IsBusy = true;
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    if (results.Count == 0)
                    {
                        Singleton.NewCaseNumber = caseNumber;
                        NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                        // -3 marks the new case as misc, matching the unprompted misc path.
                        GetEvent<OpenCase>().Publish(-3);
                    }
                    else
                        _messageBoxService.Show(string.Format("A {0} Already Exists with this {0} Number: ", Singleton.Setting.CaseLabel) + caseNumber +
                                                   ", please enter a different Number", string.Format("{0} Already Exists", Singleton.Setting.CaseLabel));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }


        /// <summary>
        /// Gets the open case command.
        /// </summary>
        /// <value>The open case command.</value>
        public ICommand OpenCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCase); }
        }

        /// <summary>
        /// Opens the case.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void OpenCase(object parameter)
        {
            IsBusy = true;
            try
            {
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                // The command parameter must be a boxed long case id. Any other boxed type, such
                // as an int, makes this unboxing cast throw.
                GetEvent<OpenCase>().Publish((long)parameter);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Gets the lookup by case ID command.
        /// </summary>
        /// <value>The lookup by case ID command.</value>
        public ICommand LookupByCaseIdCommand
        {
            get { return new SimpleDelegateCommand(LookupByCaseId); }
        }

        /// <summary>
        /// Lookup case ID using dialog prompt
        /// </summary>
        private void LookupByCaseId()
        {
            var promptParameters = new DialogParameters
                {
                    Content = "Open Case by Case Number",
                    Closed =
                        OnPromptClosedCaseNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            // The result is handled in OnPromptClosedCaseNumber once the dialog closes.
            RadWindow.Prompt(promptParameters);
        }
        /// <summary>
        /// Gets the lookup by tax certificate number command.
        /// </summary>
        /// <value>The lookup by tax certificate number command.</value>
        public ICommand LookupByTaxCertificateNumberCommand
        {
            get { return new SimpleDelegateCommand(LookupByTaxCertificateNumber); }
        }

        /// <summary>
        /// Lookup case by tax certificate number using dialog prompt
        /// </summary>
        private void LookupByTaxCertificateNumber()
        {
            var promptParameters = new DialogParameters
                {
                    Content = "Open Case by Tax Certificate Number",
                    Closed = OnPromptClosedTaxCertificateNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            RadWindow.Prompt(promptParameters);
        }
        /// <summary>
        /// Gets the lookup by tax collector number command.
        /// </summary>
        /// <value>The lookup by tax collector number command.</value>
        public ICommand LookupByTaxCollectorNumberCommand
        {
            get { return new SimpleDelegateCommand(LookupByTaxCollectorNumber); }
        }

        /// <summary>
        /// Lookup case by tax collector number using dialog prompt
        /// </summary>
        private void LookupByTaxCollectorNumber()
        {
            var promptParameters = new DialogParameters
                {
                    Content = "Open Case by Tax Collector Number",
                    Closed = OnPromptClosedTaxCollectorNumber,
                    Owner = Application.Current.MainWindow,
                    Theme = new Expression_DarkTheme()
                };

            RadWindow.Prompt(promptParameters);
        }

             
        /// <summary>
        /// Opens a case up by the case ID
        /// </summary>
        /// <param name="Id">The id.</param>
        private void OpenCase(long Id)
        {
            try
            {
                IsBusy = true;
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                // The workspace is navigated to before publishing, so the detail view is ready to
                // load the id.
                GetEvent<OpenCase>().Publish(Id);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// called when the lookup prompt is closed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptClosedCaseNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var caseNumber = e.PromptResult;
                var filter = new SearchFilter { SearchType = SearchTypeEnum.CaseNumber, CaseNumber = caseNumber, FormatCaseNumberForSearch = true };
                try
                {
                    IsBusy = true;
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    // No match on the formatted number does not end the lookup. The search is
                    // retried with the number exactly as typed, so a case stored in either form is
                    // still found before the user is told it does not exist.
                    if (results.Count == 0) // allow switched formatted / unformatted to see if you get the case this way
                    {
                        filter.FormatCaseNumberForSearch = false;
                        filter.CaseNumber = caseNumber;
                        results = ServiceLocator.SearchService.GetSearchResults(filter);
                        if (results.Count == 0)
                        {
                            // IsBusy is cleared before the modal message box, so the busy cursor
                            // does not stay on while the box waits for the user. The finally block
                            // clears it again on return, which is harmless.
                            IsBusy = false;
                            System.Windows.Forms.MessageBox.Show(@"Cannot open Case, Case Number was not found.", @"Invalid Case Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            return;
                        }
                    }
                    // Exactly one match opens that case directly. Two or more matches, from either
                    // search form, go to the Search workspace with the typed number, so the user
                    // can pick among them.
                    if (results.Count == 1)
                        OpenCase(results[0].CaseId);
                    else
                    {
                        NavigationController.NavigateToWorkspace(Workspace.Search);
                        GetEvent<OpenSearchForCaseNumber>().Publish(caseNumber);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// called when the lookup prompt for tax certificate number is closed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptClosedTaxCertificateNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var taxCertificateNumber = e.PromptResult;
                // Certificate numbers get a single search with no formatted/unformatted retry,
                // unlike case numbers.
                var filter = new SearchFilter
                {
                    SearchType = SearchTypeEnum.TaxCertificateNumber,
                    CertificateNumber = taxCertificateNumber
                };

                try
                {
                    IsBusy = true;
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    // IsBusy is cleared before the modal box so the busy cursor is not shown while
                    // the user reads it.
                    if (results.Count == 0)
                    {
                        IsBusy = false;
                        System.Windows.Forms.MessageBox.Show(@"Cannot open Case, the Case for a given Tax Certificate Number was not found.", @"Invalid Tax Certificate Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }
                    // A single match opens directly. Several matches go to the Search workspace
                    // seeded with the certificate number.
                    if (results.Count == 1)
                        OpenCase(results[0].CaseId);
                    else
                    {
                        NavigationController.NavigateToWorkspace(Workspace.Search);
                        GetEvent<OpenSearchForTaxCertificate>().Publish(taxCertificateNumber);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// called when the lookup prompt for tax collector is closed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WindowClosedEventArgs"/> instance containing the event data.</param>
        private void OnPromptClosedTaxCollectorNumber(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or blank prompt does nothing.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var taxCollectorNumber = e.PromptResult;
                // Collector numbers also get a single search with no retry.
                var filter = new SearchFilter
                {
                    SearchType = SearchTypeEnum.TaxCollectorNumber,
                    TaxCollectorNumber = taxCollectorNumber
                };

                try
                {
                    IsBusy = true; 
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);

                    if (results.Count == 0)
                    {
                        IsBusy = false;
                        System.Windows.Forms.MessageBox.Show(@"Cannot open Case, the Case for a given Tax Collector Number was not found.", @"Invalid Tax Collector Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }
                    // A single match opens directly. Several matches go to the Search workspace
                    // seeded with the collector number.
                    if (results.Count == 1)
                        OpenCase(results[0].CaseId);
                    else
                    {
                        NavigationController.NavigateToWorkspace(Workspace.Search);
                        GetEvent<OpenSearchForTaxCollectorNumber>().Publish(taxCollectorNumber);
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

   
        /// <summary>
        /// Show the payment receipt / pay request view
        /// </summary>
        public ICommand ShowReceiptCommand
        {
            get { return new SimpleDelegateCommand(ShowReceipt); }
        }

        /// <summary>
        /// Show the receipt
        /// </summary>
        private void ShowReceipt()
        {
            // The Receipt, CheckRequest, Auction and Home commands only switch workspace and carry
            // no case id.
            NavigationController.NavigateToWorkspace(Workspace.Receipt);
        }

        /// <summary>
        /// Show the check request view
        /// </summary>
        public ICommand ShowCheckRequestCommand
        {
            get { return new SimpleDelegateCommand(ShowCheckRequest); }
        }

        /// <summary>
        /// Show the check request
        /// </summary>
        private void ShowCheckRequest()
        {
            NavigationController.NavigateToWorkspace(Workspace.CheckRequest);
        }


        /// <summary>
        /// Show the auction screen
        /// </summary>
        public ICommand ShowAuctionCommand
        {
            get { return new SimpleDelegateCommand(ShowAuction); }
        }

        /// <summary>
        /// Show the auction screen
        /// </summary>
        private void ShowAuction()
        {
            NavigationController.NavigateToWorkspace(Workspace.Auction);
        }


        /// <summary>
        /// Gets the show home command.
        /// </summary>
        /// <value>The show home command.</value>
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        /// <summary>
        /// Shows the home.
        /// </summary>
        public void ShowHome()
        {
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }


        /// <summary>
        /// Gets the show menu command.
        /// </summary>
        /// <value>The show menu command.</value>
        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        /// <summary>
        /// Shows the menu.
        /// </summary>
        public void ShowMenu()
        {
            NavigationController.ShowNavigationMenu();
        }

        /// <summary>
        /// Gets the open current case command.
        /// </summary>
        /// <value>The open current case command.</value>
        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        /// <summary>
        /// Opens the current case.
        /// </summary>
        public void OpenCurrentCase()
        {
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        
        /// <summary>
        /// If case has been loaded, this should always be visable.  Determined by whether the
        /// controller has a CurrentCase object.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            // This is read only when bound. Nothing here raises a change for it, so the view sees
            // a newly loaded case only on rebinding.
            get { return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The Cases label
        /// </summary>
        public string CasesLabel
        {
            // An "s" is appended to the label. For example, "Case" gives "Cases".
            get { return string.Format("{0}s",Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// The Recent Cases List Label
        /// </summary>
        public string RecentCaseListLabel
        {
            get { return string.Format("Recent {0} List", Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// the Open Case label
        /// </summary>
        public string OpenCaseLabel
        {
            get { return string.Format("Open TaxDeed {0}", Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// Lookup By Case label
        /// </summary>
        public string LookupByCaseLabel
        {
            get { return string.Format("Lookup by {0} Number", Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// Create Case Label
        /// </summary>
        public string CreateCaseLabel
        {
            get { return string.Format("Create Tax Deed {0}", Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// Create Escrow Case Label
        /// </summary>
        public string CreateEscrowCaseLabel
        {
            get { return string.Format("Create Escrow {0}", Singleton.Setting.CaseLabel); }
        }

        /// <summary>
        /// Create Misc Case Label
        /// </summary>
        public string CreateMiscCaseLabel
        {
            get { return string.Format("Create Misc {0}", Singleton.Setting.CaseLabel); }
        }
    }
}

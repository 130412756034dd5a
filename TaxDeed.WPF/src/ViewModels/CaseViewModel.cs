/*
 * Case-screen view model that reacts to event-aggregator messages. It opens a case by id, adds tif
 * or pdf files to the case as document images, applies OCR text, copies parties from another case,
 * duplicates owners as occupants, and checks bad-check flags and note alerts. A browse list comes
 * from either search results or a report DataTable. OpenSearchCases or OpenReportCases picks the
 * source, stores the list and index, and calls OpenSelectedCase, which saves the current case and
 * opens the id at SelectedIndex. The navigation commands only move SelectedIndex and call
 * OpenSelectedCase again. The constructor subscribes to the events, and UnSubscribeToEvents must
 * remove the same handlers.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Controls;
using TaxDeed.WPF.ClientServices;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : TaxDeed.WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        #region Case Navigation
        private bool _isBusy;
        /// <summary>
        /// Raised by the property setters in this part of the class. IsBusy checks it for null
        /// first; SelectedIndex, CaseNavigation and CaseNavigationVisible invoke it directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Flag to determine if case search result records
        /// are loaded as the navigation list for the
        /// selected case.
        /// </summary>
        private bool _openedSearchCases = false;

        /// <summary>
        /// Flag to determine if case data table
        /// records are loaded as the navigation list for the
        /// selected case.
        /// </summary>
        private bool _openedReportCases = false;

        /// <summary>
        /// List of searched cases for next and previous
        /// buttons navigation.
        /// </summary>
        private List<SearchResult> _searchResults = null;

        /// <summary>
        /// Report cases for next and previous
        /// buttons navigation.
        /// </summary>
        private DataTable _dataTable = null;
        /// <summary>
        /// Case to copy parites from
        /// </summary>
        private long _caseToCopyPartiesFrom = 0;

        /// <summary>
        /// To determine if the parties are being copied
        /// </summary>
        private bool _duplicatingParties = false;

        /// <summary>
        /// Currently open case.
        /// </summary>
        private Case _selectedCase;

        /// <summary>
        /// True only while OpenSelectedCase runs; its finally block resets it, so an exception
        /// while opening does not leave it set.
        /// </summary>
        private bool _reloading;
        private int _tabIndex;
        private bool _fixedImageScollIssue;
        private ObservableCollection<User> _users;
        private ObservableCollection<PaymentType> _paymentTypes;
        private ObservableCollection<PaymentType> _paymentTypesAll;
        private ObservableCollection<ReceiptType> _ReceiptTypes;
        private ObservableCollection<CheckRequestType> _CheckRequestTypes;
        private TaxDeed.Domain.Entities.Setting.Retriever _retriever;
        private bool _checkingMailFees;
        private bool _updatingCaseFees;
        private ObservableCollection<Sheriff> _sheriffs;
        private ObservableCollection<GLNumber> _GLNumbers;
        private ObservableCollection<Fee> _fees;
        private bool _selectingCaseFee;
        private CaseFee _selectedCaseFee;
        private Note _selectedNote;
        private ObservableCollection<ClaimStatus> _claimStatuses;
        private Claim _selectedClaim;
        private TaxDeed.Domain.Entities.Task _selectedTask;
        private bool _completingTask;
        private PartyAddress _selectedPartyAddress;
        private bool _addressBeingSelected;
        private bool _selectingParty;
        private Party _selectedParty;
        private TaxDeed.WPF.ImageViewer.ImageViewModel _imageViewModel;
        private Document _selectedDocument;
        private bool _importing;
        /// <summary>
        /// _timerAction holds the work the timer runs when it fires. FindCaseToDuplicateParties
        /// sets it to BringInCaseParties before calling Timer.Start, so the copy runs later rather
        /// than inside the prompt's Closed handler.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private Action _timerAction;
        private DocumentImageSaveProps _diProps;
        private long? _miscDocID;
        private ObservableCollection<PartyType> _partyTypes;
        private ObservableCollection<Status> _statuses;
        private ObservableCollection<Country> _countries;
        private ObservableCollection<string> _states;
        private bool _newCase;
        private bool _navigatingToCaseList;
        private long _caseListCaseToOpen;
        private bool _auctionBatchMode;
        private SelectAuctionDateParams _batchAuctionParms;
        private bool _showFeeTotals;
        private decimal _advertisingRate;
        private Visibility _propLinkVisible;
        private Visibility _taxLinkVisible;
        private CaseCheckRequest _selectedCaseCheckRequest;
        private bool _selectingCaseCheckRequest;
        private bool _postingCheckRequst;
        private CaseReceipt _selectedCaseReceipt;
        private bool _selectingCaseReceipt;
        private bool _selectingReceiptPayment;
        private ReceiptPayment _selectedReceiptPayment;
        private bool _updatingPayment;
        private CaseReceiptFee _selectedCaseReceiptFee;
        private CaseCheckRequestFee _selectedCaseCheckRequestFee;
        private bool _postingReceipt;
        private PostDateOverride _lastDateOverrideUsed;

        public string PreviousTaxCertificateValue = string.Empty;
        private string _lookupDoc = "";
        private bool _documentsCanBeShown = true;
        private bool _showSummaryFees = true;
        private List<RightConstants> _sessionRights = new List<RightConstants>();

        public CaseViewModel()
        {
            // Event subscriptions, service calls and window handling are skipped in the designer,
            // which leaves an empty view model there.
            if (!NavigationController.IsInDesignMode)
            {
                SubscribeToEvents();
                // Approval levels come from the service once for each view model that is built,
                // not again on each case.
                CheckRequest.ApprovalLevels = ServiceLocator.ApprovalLevelService.GetAll();
                // Both link visibilities follow the Singleton flags: true gives Visible and false
                // gives Collapsed, which removes the link from layout.
                TaxLinkVisible = Singleton.TaxLinkVisible ? Visibility.Visible : Visibility.Collapsed;
                PropLinkVisible = Singleton.PropLinkVisible ? Visibility.Visible : Visibility.Collapsed;
                ShowSummaryFees = TaxDeed.WPF.Properties.Settings.Default.ShowSummaryFees;
                NavigationController.CloseDocumentWindow(false);
            }
        }

        /// <summary>
        /// Each event is routed to a handler in this class. UnSubscribeToEvents must list exactly
        /// the same pairs, or the view model keeps receiving events after teardown.
        /// </summary>
        public void SubscribeToEvents()
        {
            this.GetEvent<OpenCase>().Subscribe(OpenCase);
            this.GetEvent<OpenReportCases>().Subscribe(OpenReportCases);
            this.GetEvent<OpenSearchCases>().Subscribe(OpenSearchCases);
            this.GetEvent<Closing>().Subscribe(Closing);
            this.GetEvent<ShowBusy>().Subscribe(ShowBusy);
            this.GetEvent<OCRLegal>().Subscribe(OCRLegal);
            this.GetEvent<OCRParcelID>().Subscribe(OCRParcelID);
            this.GetEvent<AddDocToCase>().Subscribe(AddDocToCase);
            this.GetEvent<DocumentsCanBeShown>().Subscribe(DocsCanBeShown);
            this.GetEvent<UpdateAuctionDateEvent>().Subscribe(UpdateAuctionDate);
        }

        /// <summary>
        /// Mirrors SubscribeToEvents one for one. An event added there must also be removed here.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            this.GetEvent<OpenCase>().Unsubscribe(OpenCase);
            this.GetEvent<OpenReportCases>().Unsubscribe(OpenReportCases);
            this.GetEvent<OpenSearchCases>().Unsubscribe(OpenSearchCases);
            this.GetEvent<Closing>().Unsubscribe(Closing);
            this.GetEvent<ShowBusy>().Unsubscribe(ShowBusy);
            this.GetEvent<OCRLegal>().Unsubscribe(OCRLegal);
            this.GetEvent<OCRParcelID>().Unsubscribe(OCRParcelID);
            this.GetEvent<AddDocToCase>().Unsubscribe(AddDocToCase);
            this.GetEvent<DocumentsCanBeShown>().Unsubscribe(DocsCanBeShown);
            this.GetEvent<UpdateAuctionDateEvent>().Unsubscribe(UpdateAuctionDate);
        }

        /// <summary>
        /// Adds a tif or pdf file to the case as a document.
        /// The file parameter holds the path and the description
        /// separated by a semicolon.
        /// </summary>
        private void AddDocToCase(AddDocToCaseParams parms)
        {
            // parms.File must hold at least one semicolon. For example, "C:\scan.pdf;Deed" gives
            // path "C:\scan.pdf" and description "Deed". Text after a second semicolon is ignored,
            // and a value with no semicolon makes the [1] index throw.
            string file = parms.File;
            bool stamp = parms.Stamp;
            string path = file.Split(';')[0];
            string description = file.Split(';')[1];
            bool addDocument = true;
            byte[] imageBytes;

            // reuse a document with the same description
            if (Setting.AppendReportImages)
            {
                // Documents are matched on their CompareValue forms, and the first match wins. Its
                // description is still overwritten below, so the incoming spelling replaces the
                // stored one.
                foreach (Document document in SelectedCase.Documents)
                {
                    if (StringExtensions.CompareValue(document.Description) == StringExtensions.CompareValue(description))
                    {
                        SelectedDocument = document;
                        addDocument = false;
                        break;
                    }
                }
            }

            if (addDocument)
            {
                AddDocument(true);
            }
            // Set after either branch, so both a reused document and a newly added one end up with
            // the description taken from the file parameter.
            SelectedDocument.Description = description;

            imageBytes = null;
            // The extension match ignores case: ".TIF" or ".PDF" are handled like their
            // lower-case forms.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".tiff":
                case ".tif":
                    imageBytes = File.ReadAllBytes(path);
                    break;
                case ".pdf":
                    imageBytes = PDFConverter.GetTifFromPDF(File.ReadAllBytes(path));
                    break;
                // Any other extension shows a message and leaves imageBytes null. The document
                // chosen above still keeps the description and is saved, but no pages are added.
                default:
                    imageBytes = null;
                    _messageBoxService.Show("Unsupported File Extension: " + Path.GetExtension(path), "Unsupported File Extension");
                    break;
            }

            if (imageBytes != null)
            {
                // A multipage tif, or a pdf converted to tif, is split into one byte array per
                // page. Each page becomes its own image on the selected document. On a reused
                // document they are added to the images it already holds.
                List<byte[]> pages = Tiff.ToSinglePages(imageBytes);
                foreach (byte[] page in pages)
                {
                    var image = SelectedDocument.CreateNewImage();
                    image.SetImageBytes(page, GetSaveProps());
                }
            }

            if (stamp)
            {
                // Assigns the backing field directly, so the stamped document replaces the
                // selected one without going through the SelectedDocument setter.
                _selectedDocument = ServiceLocator.ImageManagementService.StampDocumentImage(SelectedCase, _selectedDocument, -1);
            }

            // The image viewer's collection is pointed at the document only when
            // _fixedImageScollIssue is set. The viewer's case is always refreshed.
            if (_fixedImageScollIssue)
            {
                ImageViewModel.ImageCollection = _selectedDocument;
            }
            ImageViewModel.Case = SelectedCase;
            Save();
        }

        private void ShowBusy(bool value)
        {
            IsBusy = value;
        }

        private void OCRLegal(string legal)
        {
            // OCR text is trimmed and upper-cased before it replaces the case value. The view then
            // switches to the General tab so the user sees the result.
            SelectedCase.FullLegal = legal.NullSafeTrim().ToUpper();
            TabIndex = (int)TabIndexEnum.General;
        }

        private void OCRParcelID(string parcelID)
        {
            SelectedCase.ParcelID = parcelID.NullSafeTrim().ToUpper();
            TabIndex = (int)TabIndexEnum.General;
        }

        private void Closing(bool value)
        {
            // The event's bool value is ignored; the open case is saved whenever Closing is
            // published.
            Save();
        }

        private void CaseOpened(Case value)
        {
            // Republishes the opened case on the aggregator's CaseOpened event for other
            // listeners.
            this.GetEvent<TaxDeed.WPF.Events.CaseOpened>().Publish(value);
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // The field is set even when nobody listens; the notification is raised only when
                // a handler is attached.
                _isBusy = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        /// <summary>
        /// Currently selected index from data row collection.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// Property to allow SelectedIndex and other
        /// properties to be accessed outside the view model.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedIndex"));
            }
        }

        /// <summary>
        /// Navigation value ex.: 1 of 500.
        /// </summary>
        private string _caseNavigation = string.Empty;

        /// <summary>
        /// Property for case navigation.
        /// </summary>
        public string CaseNavigation
        {
            get { return _caseNavigation; }
            set
            {
                _caseNavigation = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CaseNavigation"));
            }
        }

        // Visibility of grid containing the CaseNavigation,
        // CaseCount, buttons for the Next, Prev, First, Last
        // cases.
        private Visibility _caseNavigationVisible = Visibility.Collapsed;

        /// <summary>
        /// Property to expose the case navigation visibility.
        /// </summary>
        public Visibility CaseNavigationVisible
        {
            get { return _caseNavigationVisible; }
            set
            {
                _caseNavigationVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CaseNavigationVisible"));
            }
        }

        /// <summary>
        /// Open case by the id parameter.
        /// </summary>
        /// <param name="Id">Case Id to open.</param>
        private void OpenCase(long Id)
        {
            // Ids -1, -2 and -3 each request a new case, and each passes its own negative id to
            // SetParameter. Any other id, including 0 or other negatives, goes down the "open"
            // path.
            TraceLogging.LogInfo("OpenCase Id=" + Id);
            // if id is negative then a new
            // case was requested.
            if (Id == -1)
            {
                TraceLogging.LogInfo("NewCase");
                // open a case with no data
                SetParameter("new", Id);
            }
            else if (Id == -2)
            {
                TraceLogging.LogInfo("NewCase");
                // open a case with no data
                SetParameter("new", Id);
            }
            else if (Id == -3)
            {
                TraceLogging.LogInfo("NewCase");
                // open a case with no data
                SetParameter("new", Id);
            }
            else
            {
                SetParameter("open", Id);
            }
            TraceLogging.LogInfo("OpenCase CaseOpened", SelectedCase);
        }
        #endregion

        #region  Lookups

        public ICommand LookupByCaseToDuplicatePariesCommand
        {
            get { return new DelegateCommand(LookupByCaseToDuplicateParies); }
        }

        private void LookupByCaseToDuplicateParies()
        {
            // Copying is refused once the case has any receipt or check request, because
            // BringInCaseParties clears all parties before copying.
            if (SelectedCase.CaseReceipts.Count > 0 ||
                SelectedCase.CaseCheckRequests.Count > 0)
            {
                _messageBoxService.Show("Cannot bring in Parties from other Case - This Case already has Receipts or Check Requests.", "Cannot bring in Parties from other Case");
                return;
            }

            // The prompt does not block; the case number arrives later in
            // FindCaseToDuplicateParties through the Closed handler.
            var dialogParameters = new DialogParameters();
            dialogParameters.Content = "Enter Case Number to Bring In Parties From";
            dialogParameters.Closed += FindCaseToDuplicateParties;
            dialogParameters.Owner = System.Windows.Application.Current.MainWindow;
            dialogParameters.Theme = new Expression_DarkTheme(); 
            RadWindow.Prompt(dialogParameters);
        }
        private void FindCaseToDuplicateParties(object sender, WindowClosedEventArgs e)
        {
            // Cancelling or leaving the prompt empty gives a null or empty result, and then
            // nothing happens.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                var caseNumber = e.PromptResult;

                SearchFilter filter = new SearchFilter();
                filter.SearchType = SearchTypeEnum.CaseNumber;
                filter.CaseNumber = caseNumber;
                // The entered text is formatted as a case number before searching, so the user
                // need not type the stored format exactly.
                filter.FormatCaseNumberForSearch = true;
                
                try
                {
                    IsBusy = true;
                    var results = ServiceLocator.SearchService.GetSearchResults(filter);
                    
                    // no results
                    if (results.Count == 0)
                    {
                        IsBusy = false;
                        System.Windows.Forms.MessageBox.Show("Case Number was not found.", "Invalid Case Number", 
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        // This early return still runs the finally block, which sets IsBusy to
                        // false a second time without harm.
                        return;
                    }

                    // case found
                    else if (results.Count == 1)
                    {
                        // Exactly one match is required. Its id is kept in _caseToCopyPartiesFrom
                        // until the timer runs BringInCaseParties.
                        _caseToCopyPartiesFrom = results[0].CaseId;
                        _timerAction = BringInCaseParties;
                        Timer.Start();
                    }
                    else
                    {
                        _messageBoxService.Show("More than one case was returned, please be more specific", "Multiple Cases Returned");
                    }
                }
                finally
                {
                    // Resets the busy flag on every path, including a failed search.
                    IsBusy = false;
                }
            }
        }
        private void BringInCaseParties()
        {
            // Loads the source case with its parties before anything on the current case is
            // changed.
            var copyCase = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(_caseToCopyPartiesFrom);

            // Save current case so new parties can be saved to 
            // SelectedCase object
            this.Save();

            // Remove any current parties added to the 
            // SelectedCase object
            SelectedCase.Parties.Clear();

            // _duplicatingParties is true for the whole copy loop and is cleared both after the
            // loop and in finally, so an exception cannot leave it set.
            try
            {
                _duplicatingParties = true;
                foreach (Party party in copyCase.Parties)
                {
                    this.DuplicateParty(party, false, true);
                }

                _duplicatingParties = false;
                // Parties with a SheriffId come out of the copied set; AddSheriffsIfNeeded then
                // adds sheriffs for this case. They are gathered into a separate list first,
                // because removing from SelectedCase.Parties while enumerating it would throw
                // InvalidOperationException.
                var removePartyList = new List<Party>();
                foreach (var party in SelectedCase.Parties)
                {
                    if (party.SheriffId.GetValueOrDefault() > 0)
                    {
                        removePartyList.Add(party);
                    }

                }

                foreach (var party in removePartyList)
                {
                    SelectedCase.Parties.Remove(party);
                }
                AddSheriffsIfNeeded();

            }
            finally
            {
                _duplicatingParties = false;
            }
        }

        public ICommand DuplicateOwnersAsOccupantsCommand
        {
            get { return new DelegateCommand(DuplicateOwnersAsOccupants); }
        }
        private void DuplicateOwnersAsOccupants()
        {
            if (SelectedParty == null || SelectedCase == null)
            {
                return;
            }

            // A PartyTypeForOccupant of zero means no occupant party type is set up, so nothing
            // can be duplicated into it.
            if (SelectedCase.PartyTypeForOccupant == 0)
            {
                _messageBoxService.Show("Occupant Party Type needs to exits in order to continue", "Occupant Party Type Does Not Exist");
                return;
            }

            // Works as an "any occupants?" test. The first matching party triggers one
            // confirmation. No returns, and Yes breaks out, so the question is never asked twice.
            foreach (Party item in SelectedCase.Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForOccupant))
            {
                if (_messageBoxService.Show("There already appears to be Occupants on this case, do you want to continue duplicating Owners as Occupants?", "Confirm Duplicate",
                    MessageboxService.GenericMessageBoxButton.YesNo, null) ==
                    TaxDeed.WPF.ClientServices.MessageboxService.GenericMessageBoxResult.No)
                {
                    return;
                }
                break;
            }
            try
            {
                IsBusy = true;
                _duplicatingParties = true;
                // ToList takes a snapshot of the owners first, so any parties the duplication adds
                // are not picked up again by this same loop.
                var currentParties = SelectedCase.Parties.Where(t => t.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForOwner).ToList();

                foreach (var party in currentParties)
                {
                    DuplicateParty(party, true, false);
                }
            }
            finally
            {
                _duplicatingParties = false;
                IsBusy = false;
            }
        }
        #endregion

        #region Open Case Logic
        /// <summary>
        /// Opens case depending on the last search
        /// or search by data table.
        /// </summary>
        private void OpenSelectedCase()
        {
            try
            {
                _reloading = true;
                // The case being left is saved before the next one loads, so moving through the
                // list does not drop edits.
                if (SelectedCase != null)
                {
                    Save();
                }

                if (_openedSearchCases)
                {
                    // The check is the same as SelectedIndex < Count. For example, with 500
                    // results and SelectedIndex 0 it opens the first id and shows "1 of 500".
                    if (_searchResults != null && _searchResults.Count() >= SelectedIndex + 1)
                    {
                        OpenCase(_searchResults[SelectedIndex].CaseId);

                        CaseNavigation = (SelectedIndex + 1).ToString() + " of " + CaseCount().ToString();
                        
                    }
                    // The navigation bar is made visible only for lists of two or more. This
                    // method never collapses it again.
                    if (_searchResults != null && _searchResults.Count > 1)
                    {
                        CaseNavigationVisible = Visibility.Visible;
                    }

                    
                }

                if (_openedReportCases)
                {

                    if (_dataTable != null)
                    {
                        int columnIndex = 0;
                        // find the position of the caseid column.
                        foreach (DataColumn item in  _dataTable.Columns)
                        {
                            if (item.ColumnName.NullSafeTrim().ToLower() == "caseid")
                            {
                                var row = _dataTable.Rows[SelectedIndex];
                                var value = row[columnIndex];
                                long id = 0;
                                // A value that does not parse as a long leaves id at 0, and the
                                // case then opens with id 0.
                                long.TryParse(value.ToString(), out id);
                                OpenCase(id);
                                CaseNavigation = (SelectedIndex + 1).ToString() + " of " + CaseCount().ToString();
                                break;
                            }
                            ++columnIndex;
                        }
                                
                               
                    }
                    if ( _dataTable != null && _dataTable.Rows.Count > 1)
                    {
                        CaseNavigationVisible = Visibility.Visible;
                    }
                }
            }
            finally
            {
                _reloading = false;
            }
        }

        /// <summary>
        /// Returns the case count for either search results
        /// or data table.
        /// </summary>
        /// <returns>Case count.</returns>
        private int CaseCount()
        {
            // Only the active source counts, so a leftover list from the other source has no
            // effect. With no source loaded the count is 0, which disables every navigation
            // command.
            if (_openedSearchCases && _searchResults != null)
            {
                return _searchResults.Count;
            }
            if (_openedReportCases && _dataTable != null)
            {
                return _dataTable.Rows.Count;
            }

            return 0;
        }

        /// <summary>
        /// Each command getter builds a new DelegateCommand on every access, pairing the action
        /// with its CanExecute method.
        /// </summary>
        public ICommand OpenNextCaseCommand
        {
            get { return new DelegateCommand(OpenNextCase, OpenNextCaseCanExecute); }
        }

        public ICommand OpenPrevCaseCommand
        {
            get { return new DelegateCommand(OpenPrevCase, OpenPrevCaseCanExecute); }
        }

        public ICommand OpenFirstCaseCommand
        {
            get { return new DelegateCommand(OpenFirstCase, OpenFirstCaseCanExecute); }
        }

        public ICommand OpenLastCaseCommand
        {
            get { return new DelegateCommand(OpenLastCase, OpenLastCaseCanExecute); }
        }

        public ICommand OpenChooseCaseCommand
        {
            get { return new DelegateCommand(OpenChooseCase, OpenChooseCaseCanExecute); }
        }

        public bool OpenNextCaseCanExecute()
        {
            // True while a later item exists. With 500 cases, index 498 gives 499 < 500 (true) and
            // index 499 gives 500 < 500 (false).
            return SelectedIndex + 1 < CaseCount();
        }

        private void OpenNextCase()
        {
            // Repeats the CanExecute test so a direct call at the last item does nothing.
            if(SelectedIndex + 1 >= CaseCount())
            {
                return;
            }

            SelectedIndex++;
            OpenSelectedCase();
        }

        public bool OpenPrevCaseCanExecute()
        {
            return SelectedIndex > 0;
        }

        private void OpenPrevCase()
        {
            if(SelectedIndex == 0)
            {
                return;
            }

            SelectedIndex--;
            OpenSelectedCase();
        }

        public bool OpenFirstCaseCanExecute()
        {
            // First and Prev share the same rule: enabled whenever the current item is not already
            // the first.
            return SelectedIndex > 0;
        }

        private void OpenFirstCase()
        {
            if(CaseCount() == 0)
            {
                return;
            }

            SelectedIndex = 0;
            OpenSelectedCase();
        }

        public bool OpenLastCaseCanExecute()
        {
            // Disabled for a single case and when the last item is already shown. For example,
            // with 3 cases it is enabled at index 0 or 1 and disabled at index 2.
            return CaseCount() > 1 && (SelectedIndex + 1) < CaseCount();
        }

        private void OpenLastCase()
        {
            if(CaseCount() == 0)
            {
                return;
            }

            SelectedIndex = CaseCount() - 1;
            OpenSelectedCase();
        }

        public bool OpenChooseCaseCanExecute()
        {
            // Jumping by number is offered only when the list has at least two items.
            return CaseCount() > 1;
        }

        private void OpenChooseCase()
        {
            var dialogParameters = new DialogParameters();
            dialogParameters.Content = "Navigate to Item #";
            dialogParameters.Closed += OnPromptChangeCaseSelection;
            dialogParameters.Owner = System.Windows.Application.Current.MainWindow;
            dialogParameters.Theme = new Expression_DarkTheme();
            RadWindow.Prompt(dialogParameters);
        }

        private void OnPromptChangeCaseSelection(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                int requestedIndex = 0;
                // The user enters a 1-based number. Text that does not parse leaves 0, which fails
                // the range check and shows the message. For example, "3" of 10 sets SelectedIndex
                // to 2 and opens the third case.
                int.TryParse(e.PromptResult, out requestedIndex);
                if (requestedIndex < 1 || requestedIndex > CaseCount())
                {
                    _messageBoxService.Show("Item # must be between 1 and " + CaseCount(), "Invalid Item Number", MessageboxService.GenericMessageBoxButton.Ok, null);
                    return;
                }
                SelectedIndex = requestedIndex - 1;
                OpenSelectedCase();
            }
        }


        #endregion

        #region Open Report And Search Cases
        private void OpenReportCases(OpenReportCasesPayload payload)
        {
            // The two source flags are always set as a pair, so CaseCount and OpenSelectedCase
            // read only the data table. An older search list stays in its field but is ignored.
            _openedReportCases = true;
            _openedSearchCases = false;
            _dataTable = payload.Data;
            // The payload index is 0-based, matching SelectedIndex, and picks the row to open
            // first.
            SelectedIndex = payload.Index;
            OpenSelectedCase();
        }
        private void OpenSearchCases(OpenSearchCasesPayload payload)
        {
            _openedSearchCases = true;
            _openedReportCases = false;
            _searchResults = payload.Data;
            SelectedIndex = payload.Index;
            OpenSelectedCase();
        }
        #endregion

        /// <summary>
        /// Updates the bad check flag of the case parties
        /// from their party lookups.
        /// </summary>
        private void CheckToUpdateBadCheckFlag()
        {
            // Only parties linked to a party lookup are checked. Null flags on either side count
            // as false when compared, and a lookup id missing from Singleton.PartyLookups is
            // skipped.
            foreach (var party in SelectedCase.Parties.Where(t => t.PartyLookupId.GetValueOrDefault() > 0))
            {
                var partyLookup = Singleton.PartyLookups.FirstOrDefault(t => t.Id == party.PartyLookupId.GetValueOrDefault());
                
                if (partyLookup != null && partyLookup.Id > 0)
                {
                    if (partyLookup.BadCheck.GetValueOrDefault() != party.BadCheck.GetValueOrDefault())
                    {
                        // Copies the lookup's flag, which may be null, onto the party and logs
                        // each change with the party id and name.
                        party.BadCheck = partyLookup.BadCheck;
                        TraceLogging.LogInfo(string.Format("Updated Bad Check Flag for Party ({0}) {1}", party.Id, party.PartyName));
                    }
                }
            }
        }
        /// <summary>
        /// Checks the case for alerts.
        /// </summary>
        private void CheckForAlerts()
        {
            string alertMessage = "";

            int noteCount = 0;
            // One line is added for each alerting note, not each note type. Two notes of the same
            // alerting type therefore list that type's description twice.
            foreach (Note note in SelectedCase.Notes.Where(t=>t.NoteTypeId.GetValueOrDefault() > 0))
            {
                var noteType = Singleton.NoteTypes.FirstOrDefault(t => t.Id == note.NoteTypeId.GetValueOrDefault());
                if (noteType != null && noteType.Id > 0)
                {
                    if (noteType.AlertOnOpenCase.GetValueOrDefault())
                    {
                        noteCount++;
                        alertMessage = alertMessage + noteType.Description.NullSafeTrim() + "\n";
                    }
                }
            }
            // The header is singular for one note and plural for more. With a CaseLabel of "Case",
            // one note gives "This Case contains the Case Note:" followed by the description.
            if (noteCount == 1)
            {
                alertMessage = string.Format("This {0} contains the {1} Note:", Singleton.Setting.CaseLabel, Singleton.Setting.CaseLabel) + "\n" + alertMessage;
            }
            else if (noteCount > 1)
            {
                alertMessage = string.Format("This {0} contains the {1} Notes:", Singleton.Setting.CaseLabel, Singleton.Setting.CaseLabel) + "\n" + alertMessage;
            }
            // The message box appears only when at least one note's type has AlertOnOpenCase set.
            if (noteCount > 0)
            {
                _messageBoxService.Show(alertMessage, string.Format("{0} Note Alert", Singleton.Setting.CaseLabel));
            }
        }
    }
}

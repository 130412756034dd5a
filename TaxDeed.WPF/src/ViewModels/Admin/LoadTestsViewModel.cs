/*
 * Runs performance, load and stress tests against the service layer from a WPF admin screen, all
 * on the UI thread, and records each outcome as a LoadTest row inserted at the top of LoadTests.
 * StartTests checks the inputs, may ask for a permission override, adds a start marker row, then
 * calls PerformTest either NumberofTests times or until EndDate, optionally after waiting for
 * StartDate. Each wait or test pumps the dispatcher through DoEvents, so a StopTests click can set
 * _stopTests, which the loops check after every step. Load-test rows carry the created case's id,
 * which OpenCase uses to navigate to that case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;

namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary>
    /// View model for the load-test admin screen; every setter raises PropertyChanged itself, and
    /// all test work runs synchronously on the dispatcher thread.
    /// </summary>
    public class LoadTestsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                // Bound to the busy indicator; StartTests sets it before running tests and clears
                // it on normal completion, and StopTests clears it on a user stop.
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        /// <summary>
        /// Each read of this and the other SimpleDelegateCommand properties builds a new command
        /// object; only TestPromptCommand is cached.
        /// </summary>
        public ICommand ViewAdminCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewAdmin);
            }
        }

        private void ViewAdmin()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowHome);
            }
        }
        public void ShowHome()
        {
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }


        public ICommand ShowMenuCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowMenu);
            }
        }
        public void ShowMenu()
        {
            NavigationController.ShowNavigationMenu();
        }

        /// <summary>
        /// StartNow and StartLater form a radio pair: each setter writes the other's backing field
        /// directly and raises both notifications, so the two are always opposites and only one
        /// start branch in StartTests runs.
        /// </summary>
        private bool _startNow = true;
        public bool StartNow
        {
            get { return _startNow; }
            set
            {
                _startNow = value;
                // Writes the field, not the StartLater property, so choosing StartNow does not
                // reset StartDate or EndDate.
                _startLater = !_startNow;
                PropertyChanged(this, new PropertyChangedEventArgs("StartNow"));
                PropertyChanged(this, new PropertyChangedEventArgs("StartLater"));
            }
        }
        private bool _startLater;
        public bool StartLater
        {
            get { return _startLater; }
            set
            {
                _startLater = value;
                _startNow = !_startLater;
                // Choosing either value of StartLater resets the window to begin now and end five
                // minutes later; set at 10:00, StartDate becomes 10:00 and EndDate 10:05.
                StartDate = DateTime.Now;
                EndDate = StartDate.AddMinutes(5);
                PropertyChanged(this, new PropertyChangedEventArgs("StartNow"));
                PropertyChanged(this, new PropertyChangedEventArgs("StartLater"));
            }
        }

        private bool _endNow = true;
        /// <summary>
        /// Mirror of the StartNow/StartLater pair for the end condition: EndNow means run a fixed
        /// count, EndLater means run until EndDate.
        /// </summary>
        public bool EndNow
        {
            get { return _endNow; }
            set
            {
                _endNow = value;
                _endLater = !_endNow;
                PropertyChanged(this, new PropertyChangedEventArgs("EndLater"));
                PropertyChanged(this, new PropertyChangedEventArgs("EndNow"));
            }
        }
        private bool _endLater;
        public bool EndLater
        {
            get { return _endLater; }
            set
            {
                _endLater = value;
                _endNow = !_endLater;
                // Like StartLater, this resets both StartDate and EndDate, so a start time picked
                // earlier is replaced by the current time.
                StartDate = DateTime.Now;
                EndDate = StartDate.AddMinutes(5);
                PropertyChanged(this, new PropertyChangedEventArgs("EndLater"));
                PropertyChanged(this, new PropertyChangedEventArgs("EndNow"));
            }
        }

        private DateTime _startDate = System.DateTime.Now;
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("StartDate"));
            }
        }
        /// <summary>
        /// DateTime.MinValue marks an end date that was never set.
        /// </summary>
        private DateTime _endDate = DateTime.MinValue;
        public DateTime EndDate
        {
            get
            {
                // On first read the end date is derived as StartDate plus five minutes and stored
                // without raising PropertyChanged; with StartDate at 09:00 the getter returns
                // 09:05.
                if (_endDate == DateTime.MinValue)
                {
                    _endDate = _startDate.AddMinutes(5);
                }
                return _endDate;
            }
            set
            {
                _endDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("EndDate"));
            }
        }

        /// <summary>
        /// Iteration count used only when EndNow is chosen; StartTests rejects values below 1.
        /// </summary>
        private long _numberofTests = 10;

        public long NumberofTests
        {
            get
            {
                return _numberofTests;
            }
            set
            {
                _numberofTests = value;
                PropertyChanged(this, new PropertyChangedEventArgs("NumberofTests"));
            }
        }

        /// <summary>
        /// The three test-kind flags decide which branches PerformTest may pick; StartTests refuses
        /// to run when all three are false.
        /// </summary>
        private bool _peformanceTest = true;

        public bool PerformanceTest
        {
            get
            {
                return _peformanceTest;
            }
            set
            {
                _peformanceTest = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PerformanceTest"));
            }
        }

        private bool _loadTest = true;

        public bool LoadTest
        {
            get
            {
                return _loadTest;
            }
            set
            {
                _loadTest = value;
                PropertyChanged(this, new PropertyChangedEventArgs("LoadTest"));
            }
        }

        private bool _stressTest = true;

        public bool StressTest
        {
            get
            {
                return _stressTest;
            }
            set
            {
                _stressTest = value;
                PropertyChanged(this, new PropertyChangedEventArgs("StressTest"));
            }
        }

        private bool _randomizeDocInOrder = true;

        public bool RandomizeDocsInOrder
        {
            get
            {
                return _randomizeDocInOrder;
            }
            set
            {
                _randomizeDocInOrder = value;
                PropertyChanged(this, new PropertyChangedEventArgs("RandomizeDocsInOrder"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private ICommand _testPromptCommand;

        /// <summary>
        /// Created on first access and cached, unlike the other commands, which are rebuilt on each
        /// read.
        /// </summary>
        public ICommand TestPromptCommand
        {
            get
            {
                if (_testPromptCommand == null)
                {
                    _testPromptCommand = new DelegateCommand(PromptToRunTest);
                }
                return _testPromptCommand;
            }
        }

        private void PromptToRunTest()
        {
            // Shows a text prompt and hands its result to OnPromptClosed when the window closes.
            RadWindow.Prompt("Enter Name of Test To Run:", this.OnPromptClosed);
        }

        void OnPromptClosed(object sender, WindowClosedEventArgs e)
        {
            // A null or empty result, or one that trims to nothing, ends the handler without
            // further action.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                string testName = e.PromptResult.NullSafeTrim();
                if (testName.IsEmpty()) return;

                // The trimmed name is lower-cased before matching, so "WCF" and "wcf" reach the
                // same case.
                switch (testName.ToLower())
                {
                    case "wcf":
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Cleared at the start of each run and set by StopTests; the run loops read it after every
        /// test or wait cycle.
        /// </summary>
        private bool _stopTests = false;

        public ICommand StopTestsCommand
        {
            get
            {
                return new SimpleDelegateCommand(StopTests);
            }
        }
        /// <summary>
        /// This command can run during a test run only because the loops call DoEvents, which lets
        /// the dispatcher process the button click while StartTests is still executing.
        /// </summary>
        private void StopTests()
        {
            _stopTests = true;
            // Clearing IsBusy here covers the user-stop path, since StartTests returns early
            // through StopTheTests without resetting it.
            this.IsBusy = false;
        }

        public ICommand OpenCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCase);
            }
        }
        private void OpenCase()
        {
            // Only load-test rows set CaseId, so start/stop markers and performance or stress rows
            // are ignored here.
            if (SelectedLoadTest == null || SelectedLoadTest.CaseId == 0)
            {
                return;
            }
            // Switches to the case detail workspace, then publishes the selected case id through
            // the OpenCase event.
            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
            GetEvent<OpenCase>().Publish(SelectedLoadTest.CaseId);
        }

        private LoadTest _selectedLoadTest;

        public LoadTest SelectedLoadTest
        {
            get { return _selectedLoadTest; }
            set
            {
                _selectedLoadTest = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedLoadTest"));
            }
        }

        private ObservableCollection<LoadTest> _loadTests;

        /// <summary>
        /// Created lazily so bindings never see null; new rows are always inserted at index 0, so
        /// the grid reads newest first.
        /// </summary>
        public ObservableCollection<LoadTest> LoadTests
        {
            get
            {
                if (_loadTests == null)
                {
                    _loadTests = new ObservableCollection<LoadTest>();
                }
                return _loadTests;
            }
            set
            {
                _loadTests = value;
                PropertyChanged(this, new PropertyChangedEventArgs("LoadTests"));
            }
        }

        public ICommand StartTestsCommand
        {
            get
            {
                return new SimpleDelegateCommand(StartTests);
            }
        }
        private void StartTests()
        {
            if (NumberofTests == 8675309)
            {
                throw new Exception("Jenny!");
            }
            // Reset before validation so a stop from an earlier run does not end this one
            // immediately.
            _stopTests = false;
            // Rejects zero and negative counts; the check runs even when EndLater makes the count
            // irrelevant.
            if (NumberofTests < 1)
            {
                _messageBoxService.Show("Please enter a valid number of tests to perform.", "Invalid Number Specified");
                return;
            }

            if (!PerformanceTest && !LoadTest && !StressTest)
            {
                _messageBoxService.Show("Please select at least one test to perform.", "No Tests Selected");
                return;
            }

            // Only the load test creates cases, so the CreateNewCase permission is checked only
            // when that test is enabled.
            if (LoadTest)
            {
                OverrideParams op = null;
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.CreateNewCase) == false)
                {
                    op = new OverrideParams();
                    op.Permissions = RightConstants.CreateNewCase.ToString();
                    op.Prompt = "Create Case Load Test";
                    NavigationController.ShowOverrideWindow(op);
                    // OverrideSucceeded is read as soon as ShowOverrideWindow returns; a false
                    // value aborts before any marker row is added or IsBusy changes.
                    if (op.OverrideSucceeded == false)
                    {
                        return;
                    }
                }
            }

            LoadTest test = null;
            test = new LoadTest();
            // Number is the row count plus one, so numbers rise with each row even though rows go
            // on top; with three rows present this marker gets Number 4.
            test.Number = this.LoadTests.Count + 1;
            test.GetTime();
            test.Test = "Tests Started";
            test.Result = "";
            LoadTests.Insert(0, test);

            // From here the loops run on the dispatcher thread, relying on DoEvents inside
            // PerformTest and the wait loop to keep the window responsive.
            this.IsBusy = true;
            {
                if (StartNow)
                {
                    if (EndNow)
                    {
                        // StartNow with EndNow: runs exactly NumberofTests tests, checking the
                        // stop flag after each one.
                        for (Int64 i = 0; i < NumberofTests; i++)
                        {
                            PerformTest();
                            if (_stopTests)
                            {
                                StopTheTests();
                                return;
                            }
                        }
                    }
                    else //End Later
                    {
                        // StartNow with EndLater: a do-while, so at least one test runs even if
                        // EndDate has already passed; the clock is checked only between tests, so
                        // the last test can finish after EndDate.
                        do
                        {
                            PerformTest();
                            if (_stopTests)
                            {
                                StopTheTests();
                                return;
                            }
                        }
                        while (DateTime.Now < EndDate);
                    }
                }

                // Because StartNow and StartLater are always opposites, exactly one of the two
                // start branches runs.
                if (StartLater)
                {
                    // Waits for StartDate by pumping the dispatcher in a loop rather than
                    // sleeping, so the stop command stays clickable while waiting.
                    do
                    {
                        DoEvents();
                        if (_stopTests)
                        {
                            StopTheTests();
                            return;
                        }
                    }
                    while (DateTime.Now < StartDate);

                    if (EndNow)
                    {
                        // StartLater with EndNow: after the wait, runs the fixed count exactly as
                        // in the immediate case.
                        for (Int64 i = 0; i < NumberofTests; i++)
                        {
                            PerformTest();
                            if (_stopTests)
                            {
                                StopTheTests();
                                return;
                            }
                        }
                    }
                    else //End Later
                    {
                        // StartLater with EndLater: runs from StartDate until EndDate, again at
                        // least once.
                        do
                        {
                            PerformTest();
                            if (_stopTests)
                            {
                                StopTheTests();
                                return;
                            }
                        }
                        while (DateTime.Now < EndDate);
                    }
                }

            }
            // Normal completion adds a stop marker with an empty Result; a user stop instead goes
            // through StopTheTests, whose Result explains the stop.
            test = null;
            test = new LoadTest();
            test.Number = this.LoadTests.Count + 1;
            test.GetTime();
            test.Test = "Tests Stopped";
            test.Result = "";
            LoadTests.Insert(0, test);
            this.IsBusy = false;
        }

        /// <summary>
        /// Adds only the user-stop marker row; IsBusy was already cleared by StopTests.
        /// </summary>
        private void StopTheTests()
        {
            LoadTest test = null;
            test = new LoadTest();
            test.Number = this.LoadTests.Count + 1;
            test.GetTime();
            test.Test = "Tests Stopped";
            test.Result = "Tests Stopped By User";
            LoadTests.Insert(0, test);
        }



        public static void DoEvents()
        {
            // Synchronously queues an empty delegate at Background priority; the dispatcher first
            // handles pending higher-priority work such as input and rendering, then returns,
            // which lets the UI repaint and process clicks between tests.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }


        /// <summary>
        /// Runs one randomly chosen enabled test, then pumps the dispatcher once.
        /// </summary>
        public void PerformTest()
        {
            Random rand = new Random(DateTime.Now.Millisecond);
            bool performed = false;
            do
            {
                // Next(1, 4) returns 1, 2 or 3; a draw whose test kind is disabled is retried, so
                // this loop needs at least one flag set, which StartTests guarantees before
                // calling.
                switch (rand.Next(1, 4))
                {
                    case 1:
                        if (PerformanceTest)
                        {
                            PerformPerformanceTest();
                            performed = true;
                        }
                        break;
                    case 2:
                        if (LoadTest)
                        {
                            PerformLoadTest();
                            performed = true;
                        }
                        break;
                    case 3:
                        if (StressTest)
                        {
                            PerformStressTest();
                            performed = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            while (performed == false);
            // Lets the new result row render and a pending stop click run before the caller checks
            // _stopTests.
            DoEvents();
        }


        /// <summary>
        /// Times a single applicant search and logs it as a stress-test row.
        /// </summary>
        private void PerformStressTest()
        {
            SearchFilter search = new SearchFilter();
            search.SearchType = SearchTypeEnum.Applicant;
            Random rand = new Random(DateTime.Now.Millisecond);
            int randIndex = rand.Next(1, 27);
            // Next(1, 27) gives 1 to 26, and adding 64 maps that onto the capital letters; 1
            // becomes 'A' and 26 becomes 'Z'.
            char theChar = (char)(64 + randIndex);
            search.Applicant = theChar.ToString();

            // The search is capped at 1000 records.
            search.MaxRecords = 1000;
            // Only the search service call falls between the two timestamps; building the filter
            // and the row are not timed.
            DateTime endStart = DateTime.Now;
            List<SearchResult> results = ServiceLocator.SearchService.GetSearchResults(search);
            DateTime endEnd = DateTime.Now;
            TimeSpan span = endEnd.Subtract(endStart);
            // Placeholder {1} is the total milliseconds and {0} is TimeSpan.Seconds, the 0–59
            // seconds component of the elapsed time.
            string time = string.Format("  TOTAL Time: {1} Miliseconds  ({0} Seconds)", span.Seconds, span.TotalMilliseconds);
            LoadTest test = null;
            test = new LoadTest();
            test.Number = this.LoadTests.Count + 1;
            test.GetTime();
            test.Test = "Stress Test";
            test.Result = "Searched Applicant: " + search.Applicant + time;
            LoadTests.Insert(0, test);
        }


        /// <summary>
        /// Builds a party name as an upper-cased surname, a comma and one random capital letter.
        /// </summary>
        public string GetCommonName()
        {
            // The array has 51 slots with slot 0 left null; Next(1, 51) returns 1 to 50, so only
            // filled slots are picked.
            string[] commonNames = new string[51];
            commonNames[1] = "Smith";
            commonNames[2] = "Johnson";
            commonNames[3] = "Williams";
            commonNames[4] = "Jones";
            commonNames[5] = "Brown";
            commonNames[6] = "Davis";
            commonNames[7] = "Miller";
            commonNames[8] = "Wilson";
            commonNames[9] = "Moore";
            commonNames[10] = "Taylor";
            commonNames[11] = "Anderson";
            commonNames[12] = "Thomas";
            commonNames[13] = "Jackson";
            commonNames[14] = "White";
            commonNames[15] = "Harris";
            commonNames[16] = "Martin";
            commonNames[17] = "Thompson";
            commonNames[18] = "Garcia";
            commonNames[19] = "Martinez";
            commonNames[20] = "Robinson";
            commonNames[21] = "Clark";
            commonNames[22] = "Rodriguez";
            commonNames[23] = "Lewis";
            commonNames[24] = "Lee";
            commonNames[25] = "Walker";
            commonNames[26] = "Hall";
            commonNames[27] = "Allen";
            commonNames[28] = "Young";
            commonNames[29] = "Hernandez";
            commonNames[30] = "King";
            commonNames[31] = "Wright";
            commonNames[32] = "Lopez";
            commonNames[33] = "Hill";
            commonNames[34] = "Scott";
            commonNames[35] = "Green";
            commonNames[36] = "Adams";
            commonNames[37] = "Baker";
            commonNames[38] = "Gonzalez";
            commonNames[39] = "Nelson";
            commonNames[40] = "Carter";
            commonNames[41] = "Mitchell";
            commonNames[42] = "Perez";
            commonNames[43] = "Roberts";
            commonNames[44] = "Turner";
            commonNames[45] = "Phillips";
            commonNames[46] = "Campbell";
            commonNames[47] = "Parker";
            commonNames[48] = "Evans";
            commonNames[49] = "Edwards";
            commonNames[50] = "Collins";
            // One Random instance supplies both the surname index and the letter.
            Random rand = new Random(DateTime.Now.Millisecond);
            string commonname = commonNames[rand.Next(1, 51)].ToUpper();

            int randIndex = rand.Next(1, 27);
            char theChar = (char)(64 + randIndex);

            return commonname + "," + theChar.ToString();
        }

        /// <summary>
        /// Measures the time to download the lookup lists and every report file; the downloaded
        /// data is discarded and only the elapsed time is logged.
        /// </summary>
        private void PerformPerformanceTest()
        {
            {
                DateTime endStart = DateTime.Now;

                //Do the test
                List<Fee> fees = ServiceLocator.FeeService.GetAll();
                List<Sheriff> sheriffs = ServiceLocator.SheriffService.GetAll();
                List<Setting> settings = ServiceLocator.SettingService.GetAll();
                byte[] report = null;
                // Report files are fetched one after another, so the measured time grows with the
                // number of reports; report ends up holding only the last file.
                foreach (Report rep in ServiceLocator.ReportService.GetAll())
                {
                    report = ServiceLocator.ReportRunnerService.GetReportFile(rep);
                }

                //End the test
                DateTime endEnd = DateTime.Now;
                TimeSpan span = endEnd.Subtract(endStart);
                string time = string.Format("  Time: {1} Miliseconds  ({0} Seconds)", span.Seconds, span.TotalMilliseconds);
                LoadTest test = null;
                test = new LoadTest();
                test.Number = this.LoadTests.Count + 1;
                test.GetTime();
                test.Test = "Performance Test";
                test.Result = "Download Lookup Tables and Reports " + time;
                LoadTests.Insert(0, test);
            }
        }
        /// <summary>
        /// Creates a case with retries, fills and saves it with two parties, posts a check receipt
        /// against it, and logs the elapsed time with the case id.
        /// </summary>
        private void PerformLoadTest()
        {
            int baseBid = 1234;
            TraceLogging.LogInfo("##########    PerformLoadTest   ###############");
            DateTime endStart = DateTime.Now;

            //Do the test
            int retryCount = 0;
            Case c = null;
            // Assigned on every call; it sets the retry limit before the loop reads it.
            TimeDelay.DefaultNumberofRetries = 20;
            // Each failed CreateNewCase waits through TimeDelay.ProcessTimeDelay with the attempt
            // number and tries again; with the limit of 20 there are at most 21 attempts before
            // giving up.
            while (true)
            {
                try
                {
                    c = ServiceLocator.CaseManagementService.CreateNewCase();
                }
                catch (Exception ex)
                {
                    {
                        if (retryCount < TimeDelay.DefaultNumberofRetries)
                        {
                            retryCount++;
                            TimeDelay.ProcessTimeDelay(retryCount);
                            continue;
                        }
                        if (c == null)
                        {
                            TraceLogging.LogInfo("LoadTests.CreateNewCase: {case null}  -  Exception=" + ex.ToString());
                        }
                        else
                        {
                            TraceLogging.LogInfo("LoadTests.CreateNewCase: " + c.CaseNumber + " -  Exception=" + ex.ToString());
                        }

                        // After the retries run out, the wrapped exception propagates out through
                        // PerformTest and StartTests, so the run ends without a closing marker row
                        // and IsBusy is left true.
                        throw new Exception("LoadTests.CreateNewCase Failed After " + retryCount + " Retries: " + ex.Message, ex);
                    }
                }
                break;
            }
            if (retryCount > 0)
            {
                // Logged only when at least one retry was needed.
                TraceLogging.LogInfo("LoadTests.CreateNewCase -  Succeeded After " + retryCount + " Retries - " + c.CaseNumber);
            }

            //Now let's modify the case
            c.TaxCertificateNumber = GetRandomNumber();
            c.TaxCollectorNumber = GetRandomNumber();
            c.ParcelID = GetRandomNumber();
            // Needs a status whose ProgramControl is "new"; if none exists, FirstOrDefault returns
            // null and reading Id throws.
            c.StatusId = ServiceLocator.StatusService.GetAll().Where(t => t.ProgramControl == "new").FirstOrDefault().Id;
            c.SaleDate = DateTime.Now;
            c.BaseBid = baseBid;

            //Let's create a Primary Applicant and a Owner Party
            Party party = null;
            party = Party.CreateNew();
            // Party types are looked up by ProgramControl "applicant" and "owner", with the same
            // null rule as the status lookup.
            party.PartyTypeId = ServiceLocator.PartyTypeService.GetAll().Where(t => t.ProgramControl == "applicant").FirstOrDefault().Id;
            party.PartyName = GetCommonName();
            c.Parties.Add(party);
            // The variable is reused, so after this line party refers to the owner, and the
            // receipt below is made out to the owner.
            party = Party.CreateNew();
            party.PartyTypeId = ServiceLocator.PartyTypeService.GetAll().Where(t => t.ProgramControl == "owner").FirstOrDefault().Id;
            party.PartyName = GetCommonName();
            c.Parties.Add(party);

            //Now Save it
            ServiceLocator.CaseManagementService.Save(c);

            //Get the receipt types
            long receiptTypeRefund = ServiceLocator.ReceiptTypeService.GetAll().Where(t => t.ProgramControl.CompareValue() == "applicantbill").FirstOrDefault().Id;

            //Get the likely payment type
            long paymentType = ServiceLocator.PaymentTypeService.GetAll().Where(t => t.ProgramControl.CompareValue() == "check").FirstOrDefault().Id;

            //Now from the case, create a receipt and a payment and post it
            Receipt receipt = ServiceLocator.CaseManagementService.CreateReceipt();
            // The receipt type is the one whose ProgramControl compares as "applicantbill", and
            // the payment type is the one that compares as "check".
            receipt.ReceiptTypeId = receiptTypeRefund;
            // The case receipt links the saved case with the new receipt; its party, name and
            // address fields are filled in below.
            CaseReceipt cr = ServiceLocator.CaseManagementService.CreateCaseReceipt(c, receipt);
            cr.PartyId = party.Id;
            cr.Receipt.ReceiptName = party.PartyName;
            cr.Receipt.Address1 = "100 Apple St";
            cr.Receipt.Address2 = "";
            cr.Receipt.City = "Orlando";
            cr.Receipt.State = "FL";
            cr.Receipt.Zip = "33948";
            // A null PartyLookupId becomes 0.
            cr.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
            ReceiptPayment pay = ReceiptPayment.CreateNew();
            // The single payment is for the case's applicantbill amount.
            pay.PaymentAmount = c.applicantbill;
            pay.PaymentTypeId = paymentType;
            receipt.ReceiptPayments.Add(pay);

            ReceiptPostParams p = new ReceiptPostParams();
            // Location and logged-in user come from the cached settings retriever, not from the
            // current session.
            p.Location = Setting.GetOnlineAuctionLocation();
            p.Receipt = receipt;
            p.LoggedInUser = Setting.GetOnlineAuctionCashierUserID();

            p.GLOperation = TaxDeed.Domain.Entities.ReceiptGLOperation.Deposit;
            p.Cases.Add(c);
            p.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            retryCount = 0;
            p.CheckForAuctionDepositReceipt = true;
            // Posts the receipt for this one case as a deposit; any exception propagates and ends
            // the run.
            ServiceLocator.CaseManagementService.ProcessReceipt(p);


            //End the test
            DateTime endEnd = DateTime.Now;
            TimeSpan span = endEnd.Subtract(endStart);
            // The seconds figure adds minutes times 60 to the seconds component, so an elapsed
            // time of 1 minute 5 seconds shows 65.
            string time = string.Format("  Time: {1} Miliseconds  ({0} Seconds)", (span.Seconds + (span.Minutes * 60)), span.TotalMilliseconds);
            LoadTest test = null;
            test = new LoadTest();
            test.Number = this.LoadTests.Count + 1;
            test.GetTime();
            test.Test = "Load Test";
            // The row stores CaseId so OpenCase can navigate to the created case.
            test.Result = Singleton.Setting.CaseNumberLabel + ": " + c.Id.ToString() + "  Create Time " + time;
            test.CaseId = c.Id;
            LoadTests.Insert(0, test);
        }

        private TaxDeed.Domain.Entities.Setting.Retriever _retriever;
        /// <summary>
        /// Built from SettingService.GetAll on first use and cached for the life of the view model,
        /// so settings changed later are not seen.
        /// </summary>
        private TaxDeed.Domain.Entities.Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new TaxDeed.Domain.Entities.Setting.Retriever(ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }

        /// <summary>
        /// Incremented on every call and added to the seed, so calls made within the same
        /// millisecond still get different seeds.
        /// </summary>
        int _offset = 0;
        public string GetRandomNumber()
        {
            _offset++;
            Random rand = new Random(DateTime.Now.Millisecond + _offset);
            // Next(1000, 10000000) returns a value from 1000 to 9,999,999, returned as text for
            // the certificate, collector and parcel fields.
            return rand.Next(1000, 10000000).ToString();
        }


        public ICommand OpenCurrentCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCurrentCase);
            }
        }
        public void OpenCurrentCase()
        {
            // Navigates to the CurrentCase workspace.
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        public System.Windows.Visibility CurrentCaseLoaded
        {
            get
            {
                // Shows the current-case control only while the navigation controller reports a
                // loaded case; the value is computed on every read.
                if (NavigationController.CurrentCaseLoaded == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }


        public string CreateCaseLabel
        {
            get
            {
                // Built from the configured case label; with a label of "Case" this reads "Create
                // Case Load Test", and CaseIDLabel gives "CaseID".
                return string.Format("Create {0} Load Test", Singleton.Setting.CaseLabel);
            }
        }
        public string CaseIDLabel
        {
            get
            {
                return string.Format("{0}ID", Singleton.Setting.CaseLabel);
            }
        }


    }




    /// <summary>
    /// One row in the results grid: a sequence number, a formatted timestamp, the test kind, a
    /// result text and, for load tests only, a case id.
    /// </summary>
    public class LoadTest
    {
        public void GetTime()
        {
            _time = DateTime.Now;
            // Formats as month/day/year with a 12-hour clock, milliseconds and an AM/PM
            // designator.
            Time = _time.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
        }

        /// <summary>
        /// Same as GetTime but stamps a given time instead of the current one.
        /// </summary>
        public void SetTime(DateTime time)
        {
            _time = time;
            Time = _time.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
        }
        private DateTime _time { get; set; }

        public Int64 Number { get; set; }
        public string Time { get; set; }
        public string Test { get; set; }
        public string Result { get; set; }
        public Int64 CaseId { get; set; }

    }

}

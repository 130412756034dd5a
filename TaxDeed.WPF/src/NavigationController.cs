/*
 * Acts as the static hub of the WPF client's main window. It builds or reuses the user control for
 * a workspace, checks the user's rights, puts the control into the main window's content holder,
 * and opens the client's modal dialogs. Seven primary workspaces keep one view each in class-level
 * fields and reload its view model when reused. Other workspaces get a fresh view on each visit,
 * and the previous instance is found in a keyed list so its event subscriptions can be removed.
 * When a right is missing, an override dialog opens with a params object, and the caller then
 * reads OverrideSucceeded from that object. Each dialog pair stores the window in a static field:
 * Show blocks in ShowDialog and returns the params, and the matching Close closes the window and
 * clears the field.
 */
using Microsoft.Practices.Prism.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Views;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.ViewModels;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.ClientServices.Container;
using Microsoft.Win32;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF
{
    /// <summary>
    /// All state here is static and shared by the whole process. The methods create and change WPF
    /// windows and controls, so they belong on the UI thread, and navigation relies on the main
    /// window being a TaxDeed.WPF.MainWindow whose DataContext is a MainViewModel.
    /// </summary>
    public static class NavigationController
    {
        /// <summary>
        /// Records every control shown, keyed by the workspace enum name, and is created on the
        /// first navigation. Entries for non-cached workspaces are removed when that workspace is
        /// visited again. Entries for the seven cached workspaces are only ever appended, so one
        /// key can appear several times, and Find returns the earliest match. Clear does not touch
        /// this list.
        /// </summary>
        private static List<KeyValuePair<string, UserControl>> _controls;

        public static List<RightConstants> _sessionRights =new List<RightConstants>();

        #region Class Level Fields
        /// <summary>
        /// Each field holds the single cached view for a primary workspace. Null means it has not
        /// been built yet or was dropped by Clear. The getters below fill these fields, except
        /// _currentCase, which only the CaseDetail navigation assigns.
        /// </summary>
        private static UserControl _search;
        private static UserControl _reports;
        private static UserControl _accounting;
        private static UserControl _currentCase;
        private static UserControl _receipts;
        private static UserControl _checkRequest;
        private static UserControl _auction;
        #endregion

        #region Workspace Navigation

        /// <summary>
        /// Builds the search view on first use and afterwards returns the same instance unchanged.
        /// Unlike the other getters it does no reload, so the search screen keeps its state between
        /// visits.
        /// </summary>
        public static UserControl GetSearch()
        {
            if (_search == null)
            {
                _search = new SearchView();
            }
            return _search;
        }

        /// <summary>
        /// When the SkipReportScreenCache setting is true, the cached reports view is unsubscribed
        /// and discarded, so every call builds a new ReportsView. When the setting is false, the
        /// first view is kept and returned on every later call.
        /// </summary>
        public static UserControl GetReports()
        {
            if (Properties.Settings.Default.SkipReportScreenCache)
            {
                if (_reports != null)
                {
                    // The old view is unsubscribed before being dropped so that it stops reacting
                    // to events it subscribed to. A view that does not implement IUnSubscribe is
                    // simply dropped.
                    var subscriber = _reports as IUnSubscribe;
                    if (subscriber != null)
                    {
                        subscriber.RemoveEvents();
                    }
                }
                _reports = null;
            }

            if (_reports == null)
            {
                _reports = new ReportsView();
            }
            return _reports;
        }

        /// <summary>
        /// On reuse, ReLoad runs on the existing view model before the view is returned, so the
        /// screen shows fresh data. On the first call a new view is built instead and nothing is
        /// reloaded.
        /// </summary>
        public static UserControl GetReceipts()
        {
            if (_receipts != null)
            {
                var view = _receipts as ReceiptView;
                // Direct cast: the cached view's DataContext must be a ReceiptViewModel, or this
                // throws an InvalidCastException.
                var viewModel = (ReceiptViewModel)view.DataContext;
                viewModel.ReLoad();
            }
            if (_receipts == null)
            {
                _receipts = new ReceiptView();
            }
            return _receipts;
        }

        /// <summary>
        /// Follows the same pattern as GetReceipts: a cached view is reloaded through its
        /// CheckRequestViewModel, and a new CheckRequestView is built on the first call.
        /// </summary>
        public static UserControl GetCheckRequest()
        {
            if (_checkRequest != null)
            {
                var view = _checkRequest as CheckRequestView;
                var viewModel = (CheckRequestViewModel)view.DataContext;
                viewModel.ReLoad();
            }
            if (_checkRequest == null)
            {
                _checkRequest = new CheckRequestView();
            }
            return _checkRequest;
        }

        /// <summary>
        /// Follows the same reuse-and-reload pattern for the auction workspace, which needs an
        /// AuctionViewModel as the DataContext of the cached view.
        /// </summary>
        public static UserControl GetAuctionView()
        {
            if (_auction != null)
            {
                var view = _auction as AuctionView;
                var viewModel = (AuctionViewModel)view.DataContext;
                viewModel.ReLoad();
            }
            if (_auction == null)
            {
                _auction = new AuctionView();
            }
            return _auction;
        }

        /// <summary>
        /// Follows the same reuse-and-reload pattern for the accounting workspace. After Clear, the
        /// next call builds a new AccountingView without reloading anything.
        /// </summary>
        public static UserControl GetAccounting()
        {
            if (_accounting != null)
            {
                var view = _accounting as AccountingView;
                var viewModel = (AccountingViewModel)view.DataContext;
                viewModel.ReLoad();
            }
            if (_accounting == null)
            {
                _accounting = new AccountingView();
            }
            return _accounting;
        }

        /// <summary>
        /// Never builds a view. It returns whatever the most recent CaseDetail navigation stored,
        /// and it reloads that view only when Singleton.NeedToReloadCase is set.
        /// </summary>
        public static UserControl GetCurrentCase()
        {
            if (Singleton.NeedToReloadCase)
            {
                var view = _currentCase as CaseView;
                var viewModel = (CaseViewModel)view.DataContext;
                viewModel.ReLoad();
                // The flag is reset after the reload, so each request for a reload is served once.
                // For example, if the flag is set and CurrentCase is opened twice, the first visit
                // reloads and the second returns the view as it is.
                Singleton.NeedToReloadCase = false;
            }
            return _currentCase;
        }

        /// <summary>
        /// Unsubscribes and nulls each of the seven cached views, so the next getter call builds a
        /// new one. After this, CurrentCaseLoaded is false and GetCurrentCase returns null until
        /// CaseDetail runs again. Open dialogs and the navigation history are left alone.
        /// </summary>
        public static void Clear()
        {
            if (_accounting != null)
            {
                var subscriber = _accounting as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _accounting = null;

            if (_currentCase != null)
            {
                var subscriber = _currentCase as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _currentCase = null;

            if (_reports != null)
            {
                var subscriber = _reports as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _reports = null;

            if (_search != null)
            {
                var subscriber = _search as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _search = null;

            if (_receipts != null)
            {
                var subscriber = _receipts as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _receipts = null;

            if (_checkRequest != null)
            {
                var subscriber = _checkRequest as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _checkRequest = null;

            if (_auction != null)
            {
                var subscriber = _auction as IUnSubscribe;
                if (subscriber != null)
                {
                    subscriber.RemoveEvents();
                }
            }
            _auction = null;
        }

        /// <summary>
        /// True from the first CaseDetail navigation until the next Clear. It reflects only whether
        /// a case view object exists, not which case that view shows.
        /// </summary>
        public static bool CurrentCaseLoaded
        {
            get
            {
                return _currentCase != null;
            }
        }

        /// <summary>
        /// Returns true at once when the permission service grants the right. Otherwise it blocks
        /// on a modal override dialog that names the right and shows the description, and the
        /// result is whether that override succeeded.
        /// </summary>
        public static bool HasPermission(RightConstants right,string rightDescription)
        {
            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
            if (!permissionService.DoesHavePermission(right))
            {
                // This params object goes to the dialog, and OverrideSucceeded is read from the
                // same object after ShowDialog returns, so the dialog's result comes back through
                // it rather than through a return value.
                var parms = new OverrideParams();
                parms.Permissions= right.ToString();
                parms.Prompt = rightDescription;
                ShowOverrideWindow(parms);
                if (!parms.OverrideSucceeded)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses two rights. A user who holds noPromtPermission passes without a dialog, but a
        /// silent log entry is still written. Anyone else gets the override dialog for
        /// promptPermission. For example, ShowSplitJoinDocsWindow passes MoveImages,
        /// MoveImagesWithPrompt, the text "Imaging" as extra2 and the case id.
        /// </summary>
        public static bool HasPermission(RightConstants noPromtPermission,RightConstants promptPermission, string prompt,string extra2="" , long caseID=0, long documentID=0)
        {
            // The params are filled before the check so that the dialog and the silent log receive
            // the same details: permission name, prompt (also copied to Extra1), case and document
            // ids, and Extra2.
            var parms = new OverrideParams();
            parms.Permissions = promptPermission.ToString();
            parms.Prompt = prompt;
            parms.CaseId = caseID;
            parms.DocumentId = documentID;
            parms.Extra1 = prompt;
            parms.Extra2 = extra2;
            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
            if (!permissionService.DoesHavePermission(noPromtPermission))
            {
                ShowOverrideWindow(parms);
                if (!parms.OverrideSucceeded)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // Holders of the no-prompt right still go through OverrideViewModel.Log, labelled
                // Silent Log, with the same params; the method then returns true.
                OverrideViewModel.Log(parms, "Silent Log","");
                return true;
            }          
        }

        /// <summary>
        /// These two properties keep a history two steps deep. They shift at the start of every
        /// navigation attempt, before the permission check, so a request that is denied or that
        /// shows nothing still counts as the last workspace.
        /// </summary>
        public static Workspace LastWorkspaceNavigatedTo { get; set; }
        public static Workspace NextToLastWorkspaceNavigatedTo { get; set; }

        /// <summary>
        /// Guards against re-entry. A navigation request that arrives while another is in progress
        /// is logged and then ignored, for example one raised while an override dialog is open or
        /// while a view is being built.
        /// </summary>
        static bool _navigating = false;
        /// <summary>
        /// Goes to the previous workspace, but CaseDetail maps to CurrentCase so the cached case
        /// view is shown instead of a new one. Example: Search, then CaseDetail, then Reports;
        /// going back opens CurrentCase. Going back again returns to Reports, because GoBack itself
        /// shifts the history.
        /// </summary>
        public static void GoBack()
        {
            if (NextToLastWorkspaceNavigatedTo==Workspace.CaseDetail)
            {
                NavigateToWorkspace(Workspace.CurrentCase);
            }
            else
            {
                NavigateToWorkspace(NextToLastWorkspaceNavigatedTo);
            }
        }
        /// <summary>
        /// Shows a workspace in these steps: log, take the guard, shift the history, drop the
        /// earlier instance of a non-cached workspace, check the right, get the control, swap it
        /// into the main window, hide the navigation menu and record the control. A denied right
        /// returns early and leaves the current screen in place.
        /// </summary>
        public static void NavigateToWorkspace(Workspace workspace)
        {
            // Logging comes before the guard check, so requests that are later ignored still show
            // up in the trace.
            TraceLogging.LogInfo("NavigateToWorkspace: " + workspace.ToString());
            if (_navigating)
            {
                return;
            }
            _navigating = true;

            try
            {
                NextToLastWorkspaceNavigatedTo = LastWorkspaceNavigatedTo;
                LastWorkspaceNavigatedTo = workspace;

                // Created lazily, so the list exists only after the first navigation.
                if (_controls == null)
                {
                    _controls = new List<KeyValuePair<string, UserControl>>();
                }
                UserControl usercontrol = null;
                // Passed to MainViewModel.HomeMenuSize. Every case in the second switch sets it to
                // 0, so 40 remains only for a workspace value that matches no case there.
                int rightmargin = 40;

                // The seven cached workspaces skip this step because their views are reused. For
                // any other workspace, the control shown on the previous visit is unsubscribed and
                // removed from the list before a new one is built.
                switch (workspace)
                {
                    case Workspace.Search:
                    case Workspace.Reports:
                    case Workspace.Accounting:
                    case Workspace.CurrentCase:
                    case Workspace.Receipt:
                    case Workspace.CheckRequest:
                    case Workspace.Auction: break;
                    default:
                        {
                            // List.Find returns a default pair with a null Value when no key
                            // matches, which is why the test below checks Value and not the pair
                            // itself.
                            var entry = _controls.Find(x => x.Key == workspace.ToString());
                            if (entry.Value != null)
                            {
                                var subscriber = entry.Value as IUnSubscribe;
                                if (subscriber != null)
                                {
                                    subscriber.RemoveEvents();
                                }
                                _controls.Remove(entry);
                            }
                        }
                        break;
                }


                // Each case gates entry with the permission service or HasPermission and then
                // picks the control. A return here leaves the screen unchanged, and the finally
                // block still releases the guard.
                switch (workspace)
                {
                    case Workspace.Accounting:
                        {
                            // This inline check does the same thing as HasPermission with
                            // AccountingWorkspace and the prompt "Accounting Workspace": if the
                            // right is missing, the override dialog decides.
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.AccountingWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.AccountingWorkspace.ToString();
                                parms.Prompt = "Accounting Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            // A reused accounting view has its view model reloaded inside
                            // GetAccounting before it is displayed.
                            usercontrol = GetAccounting();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.AdministrationWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.AdministrationWorkspace.ToString();
                                parms.Prompt = "Administration Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            // A new administration view is built on every visit; the previous one
                            // was unsubscribed and removed by the first switch.
                            usercontrol = new TaxDeed.WPF.Views.AdministrationView();
                            rightmargin = 0;
                        }
                        break;
                    // From here on, each admin screen calls the two-argument HasPermission with
                    // its own right and prompt, then builds a new view. The right passed here is
                    // what decides access, whatever the workspace is called.
                    case Workspace.Admin_CheckRequestType:
                        {
                            if (!HasPermission(RightConstants.Admin_CheckRequests, "Admin Check Requests"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.CheckRequestTypeView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_DocumentTypes:
                        {
                            if (!HasPermission(RightConstants.Admin_DocumentType, "Admin Document Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.DocumentTypesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_PartyType:
                        {
                            if (!HasPermission(RightConstants.Admin_PartyTypes, "Admin Party Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.PartyTypesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_ZipCode:
                        {
                            if (!HasPermission(RightConstants.Admin_ZipCodes, "Admin ZipCodes"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ZipCodesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_LookupList:
                        {
                            if (!HasPermission(RightConstants.Admin_LookupList, "Admin Lookup Lists"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.LookupListView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_PartyLookup:
                        {
                            if (!HasPermission(RightConstants.Admin_PartyLookups, "Admin Party Lookups"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.PartyLookupsView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_ReceiptType:
                        {
                            if (!HasPermission(RightConstants.Admin_ReceiptTypes, "Admin Receipt Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ReceiptTypeView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Reports:
                        {
                            if (!HasPermission(RightConstants.Admin_Reports, "Admin Reports"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ManageReportsView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_SequenceNumbers:
                        {
                            if (!HasPermission(RightConstants.Admin_SequenceNumbers, "Admin Sequence Numbers"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.SequenceNumbersView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Sheriffs:
                        {
                            if (!HasPermission(RightConstants.Admin_Sheriffs, "Admin Sheriffs"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.SheriffsView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Statuses:
                        {
                            if (!HasPermission(RightConstants.Admin_Statuses, "Admin Statuses"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.StatusView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_LoadTests:
                        {
                            if (!HasPermission(RightConstants.Admin_LoadTests, "Admin Load Tests"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.LoadTestView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Users:
                        {
                            if (!HasPermission(RightConstants.Admin_Users, "Admin Users"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.UsersView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Rights:
                        {
                            if (!HasPermission(RightConstants.Admin_Rights, "Admin Rights"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.RightsView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Roles:
                        {
                            if (!HasPermission(RightConstants.Admin_Roles, "Admin Roles"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.RolesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Fees:
                        {
                            if (!HasPermission(RightConstants.Admin_Fees, "Admin Fees"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.FeesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_GLNumbers:
                        {
                            if (!HasPermission(RightConstants.Admin_GLNumbers, "Admin GL Numbers"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.GLNumbersView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_PaymentTypes:
                        {
                            if (!HasPermission(RightConstants.Admin_PaymentTypes, "Admin Payment Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.PaymentTypesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Settings:
                        {
                            if (!HasPermission(RightConstants.Admin_Settings, "Admin Settings"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.SettingsView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_TaskType:
                        {
                            if (!HasPermission(RightConstants.Admin_TaskTypes, "Admin Task Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.TaskTypeView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_NoteType:
                        {
                            if (!HasPermission(RightConstants.Admin_ClaimStatuses, "Admin Note Types"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.NoteTypeView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_ClaimStatus:
                        {
                            if (!HasPermission(RightConstants.Admin_ClaimStatuses, "Admin Claim Statuses"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ClaimStatusView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_Endorsement:
                        {
                            if (!HasPermission(RightConstants.Admin_Endorsements, "Admin Endorsements"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.EndorsementView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_ApprovalLevel:
                        {
                            if (!HasPermission(RightConstants.Admin_ApprovalLevels, "Admin Approval Levels"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ApprovalLevelView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_AuctionDates:
                        {
                            if (!HasPermission(RightConstants.Admin_AuctionDates, "Admin Auction Dates"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.AuctionDatesView();
                            rightmargin = 0;
                        }
                        break;
                    case Workspace.Admin_ActionHeader:
                        {
                            if (!HasPermission(RightConstants.Admin_FeeActions, "Admin Fee Actions"))
                            {
                                return;
                            }
                            usercontrol = new TaxDeed.WPF.Views.Admin.ActionHeaderView();
                            rightmargin = 0;
                        }
                        break;

                    // Builds a new case view and makes it the cached current case, which later
                    // CurrentCase visits reuse. The previous case view stored under this key was
                    // unsubscribed by the first switch. The placeholder case list added below is
                    // replaced like any other non-cached entry once Cases is opened.
                    case Workspace.CaseDetail:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.CaseWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.CaseWorkspace.ToString();
                                parms.Prompt = "Case Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            usercontrol = new TaxDeed.WPF.Views.CaseView();
                            _currentCase = usercontrol;
                            // New Case and Lookup By Case Number on the case screen publish events
                            // that the case list's view model handles, so a case list is kept
                            // under the Cases key even when that workspace was never opened.
                            if (_controls.Find(x => x.Key == Workspace.Cases.ToString()).Value == null)
                                _controls.Add(new KeyValuePair<string, UserControl>(Workspace.Cases.ToString(), new TaxDeed.WPF.Views.CaseListView()));
                            rightmargin = 0;
                            break;
                        }
                    // A cached receipt view is reloaded inside GetReceipts, so reopening the
                    // workspace refreshes its data.
                    case Workspace.Receipt:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.ReceiptWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.ReceiptWorkspace.ToString();
                                parms.Prompt = "Receipt Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            usercontrol = GetReceipts();
                            rightmargin = 0;
                            break;
                        }
                    // The check request workspace has its own right, and its cached view is
                    // reloaded by GetCheckRequest.
                    case Workspace.CheckRequest:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.CheckRequestWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.CheckRequestWorkspace.ToString();
                                parms.Prompt = "Check Request Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            usercontrol = GetCheckRequest();
                            rightmargin = 0;
                            break;
                        }
                    // The auction workspace is gated by AuctionWorkspace, and GetAuctionView
                    // reloads the cached view on reuse.
                    case Workspace.Auction:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.AuctionWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.AuctionWorkspace.ToString();
                                parms.Prompt = "Auction Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            usercontrol = GetAuctionView();
                            rightmargin = 0;
                            break;
                        }
                    // Shares the CaseWorkspace right with CaseDetail and Cases, but it reuses the
                    // cached case view instead of building one.
                    case Workspace.CurrentCase:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.CaseWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.CaseWorkspace.ToString();
                                parms.Prompt = "Case Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }
                            // Runs only after the permission check passes. It publishes the active
                            // case id, turned into a string, so that subscribers to
                            // SetReportsToActiveCase hear about the case before its view is
                            // displayed.
                            GetEvent<SetReportsToActiveCase>()
                                .Publish(Singleton.ActiveCaseId.ToString());
                            usercontrol = GetCurrentCase();
                            rightmargin = 0;
                            break;
                        }
                    // The case list is rebuilt on every visit. Any earlier list under the Cases
                    // key, including the placeholder added by CaseDetail, was already unsubscribed
                    // and removed.
                    case Workspace.Cases:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.CaseWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.CaseWorkspace.ToString();
                                parms.Prompt = "Case Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }

                            usercontrol = new TaxDeed.WPF.Views.CaseListView();
                            rightmargin = 0;
                            break;
                        }
                    // Home has no permission check and gets a new view each time.
                    case Workspace.Home:
                        {
                            usercontrol = new TaxDeed.WPF.Views.HomeView();
                            rightmargin = 0;
                            break;
                        }
                    case Workspace.Preferences:
                        {
                            // When Singleton.AllowPreferencesView is true, the
                            // PreferencesWorkspace check and its override dialog are skipped
                            // entirely.
                            if (!Singleton.AllowPreferencesView)
                            {
                                var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                                if (!permissionService.DoesHavePermission(RightConstants.PreferencesWorkspace))
                                {
                                    var parms = new OverrideParams();
                                    parms.Permissions = RightConstants.PreferencesWorkspace.ToString();
                                    parms.Prompt = "Preferences Workspace";
                                    ShowOverrideWindow(parms);
                                    if (!parms.OverrideSucceeded)
                                    {
                                        return;
                                    }
                                }
                            }
                            usercontrol = new TaxDeed.WPF.Views.PreferencesView();
                            rightmargin = 0;
                            break;
                        }
                    case Workspace.Reports:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.ReportsWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.ReportsWorkspace.ToString();
                                parms.Prompt = "Reports Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }

                            // GetReports follows the SkipReportScreenCache setting, so this may be
                            // a new view or the cached one.
                            usercontrol = GetReports();
                            rightmargin = 0;
                            break;
                        }
                    case Workspace.Search:
                        {
                            var permissionService = TaxDeed.ServiceAgent.ServiceLocator.PermissionService;
                            if (!permissionService.DoesHavePermission(RightConstants.SearchWorkspace))
                            {
                                var parms = new OverrideParams();
                                parms.Permissions = RightConstants.SearchWorkspace.ToString();
                                parms.Prompt = "Search Workspace";
                                ShowOverrideWindow(parms);
                                if (!parms.OverrideSucceeded)
                                {
                                    return;
                                }
                            }

                            // Search returns its cached view without a reload, so filters and
                            // results stay as the user left them.
                            usercontrol = GetSearch();
                            rightmargin = 0;
                            break;
                        }
                }

                (App.Current.MainWindow as TaxDeed.WPF.MainWindow).ContentHolder.Children.Clear();
                (App.Current.MainWindow as TaxDeed.WPF.MainWindow).ContentHolder.Children.Add(usercontrol);
                (App.Current.MainWindow as TaxDeed.WPF.MainWindow).MainMenu.Background = usercontrol.Background;
                ((TaxDeed.WPF.ViewModels.MainViewModel)(App.Current.MainWindow as TaxDeed.WPF.MainWindow).DataContext).HomeMenuSize = rightmargin;
                // The content holder now holds only the new control, and the main menu has taken
                // that control's background. Collapsing the navigation menu means that opening a
                // workspace also closes the menu made visible by ShowNavigationMenu.
                HideNavigationMenu();

                // The control is recorded only after it is displayed, so a denied or
                // early-returning request adds nothing. For cached workspaces this appends one
                // more entry on each visit.
                _controls.Add(new KeyValuePair<string, UserControl>(workspace.ToString(), usercontrol));
            }
            finally { _navigating = false; }
        }

        /// <summary>
        /// Requires at least one completed navigation, since it reads Children[0] of the content
        /// holder. Navigation clears the holder before adding, so that child is the current
        /// workspace control, and the menu takes its background before becoming visible.
        /// </summary>
        public static void ShowNavigationMenu()
        {
            var workspaceView = (App.Current.MainWindow as TaxDeed.WPF.MainWindow).ContentHolder.Children[0] as UserControl;
            (App.Current.MainWindow as TaxDeed.WPF.MainWindow).MainMenu.Background = workspaceView.Background;
            ((TaxDeed.WPF.ViewModels.MainViewModel)(App.Current.MainWindow as TaxDeed.WPF.MainWindow).DataContext).MenuVisible = Visibility.Visible;
        }

        /// <summary>
        /// Only changes the MenuVisible binding on the main view model; the content holder is left
        /// as it is.
        /// </summary>
        public static void HideNavigationMenu()
        {
            ((TaxDeed.WPF.ViewModels.MainViewModel)(App.Current.MainWindow as TaxDeed.WPF.MainWindow).DataContext).MenuVisible = Visibility.Collapsed;
        }

        #endregion Workspace Navigation

        #region Override
        /// <summary>
        /// Holds the override dialog while it is open so that CloseOverrideWindow can reach it.
        /// Each call to ShowOverrideWindow replaces it with a new window.
        /// </summary>
        static OverrideView _overrideView = null;
        /// <summary>
        /// Blocks until the dialog closes and then returns the same params object it was given.
        /// Callers read the outcome, such as OverrideSucceeded, from that object.
        /// </summary>
        public static OverrideParams ShowOverrideWindow(OverrideParams parms)
        {

            _overrideView = new OverrideView();
            ((OverrideViewModel)_overrideView.DataContext).Parms = parms;
            _overrideView.ShowDialog();

            return parms;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so this has to run while the dialog is open.
        /// The field is cleared afterwards, so a second call without a new Show dereferences null.
        /// </summary>
        public static void CloseOverrideWindow()
        {
            _overrideView.Close();
            _overrideView = null;
        }
        #endregion

        #region ReportExport

        static ReportExport _reportExportView = null;

        /// <summary>
        /// Opens the report export dialog modally. Nothing is passed in or returned, so any result
        /// stays inside the dialog.
        /// </summary>
        public static void ShowReportExportWindow()
        {
            _reportExportView = new ReportExport();
            _reportExportView.ShowDialog();
        }

        /// <summary>
        /// Closes the report export dialog and forgets it; this requires a window opened by
        /// ShowReportExportWindow that is still open.
        /// </summary>
        public static void CloseReportExportWindow()
        {
            _reportExportView.Close();
            _reportExportView = null;
        }
        #endregion

        #region Report Import

        static ReportImport _reportImportView = null;

        /// <summary>
        /// Opens the report import dialog modally, with no params in or out.
        /// </summary>
        public static void ShowReportImportWindow()
        {
            _reportImportView = new ReportImport();
            _reportImportView.ShowDialog();
        }

        /// <summary>
        /// Closes and forgets the report import dialog under the same rule: the field must not be
        /// null.
        /// </summary>
        public static void CloseReportImportWindow()
        {
            _reportImportView.Close();
            _reportImportView = null;
        }
        #endregion

        #region FeeExport

        static FeeExport _feeExportView = null;

        /// <summary>
        /// Opens the fee export dialog modally; it takes no params and returns none.
        /// </summary>
        public static void ShowFeeExportWindow()
        {
            _feeExportView = new FeeExport();
            _feeExportView.ShowDialog();
        }

        /// <summary>
        /// Closes the fee export dialog and clears the field, so the next Show builds a new window.
        /// </summary>
        public static void CloseFeeExportWindow()
        {
            _feeExportView.Close();
            _feeExportView = null;
        }
        #endregion

        #region Fee Import

        static FeeImport _feeImportView = null;

        /// <summary>
        /// Opens the fee import dialog modally, with no params in or out.
        /// </summary>
        public static void ShowFeeImportWindow()
        {
            _feeImportView = new FeeImport();
            _feeImportView.ShowDialog();
        }

        /// <summary>
        /// Closes and forgets the fee import dialog.
        /// </summary>
        public static void CloseFeeImportWindow()
        {
            _feeImportView.Close();
            _feeImportView = null;
        }
        #endregion


        #region SelectCases

        static SelectCasesView _selectCasesView = null;
        /// <summary>
        /// Creates the params object itself instead of taking one, hands it to the view model, and
        /// returns it after the dialog closes so that callers can read what was chosen.
        /// </summary>
        public static SelectCasesParms ShowSelectCasesWindow()
        {
            _selectCasesView = new SelectCasesView();
            SelectCasesParms parms = new SelectCasesParms();
            ((SelectCasesViewModel)_selectCasesView.DataContext).Parms = parms;
            _selectCasesView.ShowDialog();
            if (parms == null)
            {
                return null;
            }
            else
            {
                return parms;
            }
        }

        public static void CloseSelectCasesWindow()
        {
            _selectCasesView.Close();
            _selectCasesView = null;
        }
        #endregion

        #region SelectAuctionDate

        static SelectAuctionDateView _selectAuctionDateView = null;

        /// <summary>
        /// Uses the caller's params object, which the dialog's view model receives, and returns
        /// that same object once the dialog closes.
        /// </summary>
        public static SelectAuctionDateParams ShowSelectAuctionDateWindow(SelectAuctionDateParams parms)
        {
            _selectAuctionDateView = new SelectAuctionDateView();
            ((SelectionAuctionDateViewModel)_selectAuctionDateView.DataContext).Parms = parms;
            _selectAuctionDateView.ShowDialog();

            return parms;
        }

        public static void CloseSelectAuctionDateWindow()
        {
            _selectAuctionDateView.Close();
            _selectAuctionDateView = null;
        }
        #endregion

        #region SelectActionHeader

        static SelectActionHeaderView _selectActionHeaderView = null;

        /// <summary>
        /// Like the cases picker, this builds a new params object for each call and returns it
        /// after the modal dialog closes.
        /// </summary>
        public static SelectActionHeaderParams ShowSelectActionHeaderWindow()
        {
            SelectActionHeaderParams parms = new SelectActionHeaderParams();
            _selectActionHeaderView = new SelectActionHeaderView();
            ((TaxDeed.WPF.ViewModels.SelectActionHeaderViewModel)_selectActionHeaderView.DataContext).Parms = parms;
            _selectActionHeaderView.ShowDialog();

            return parms;
        }

        public static void CloseSelectActionHeaderWindow()
        {
            _selectActionHeaderView.Close();
            _selectActionHeaderView = null;
        }
        #endregion

        #region SelectParty

        static SelectPartyView _selectPartyView = null;

        /// <summary>
        /// The caller's SelectPartyParams goes to the view model and comes back, holding whatever
        /// the dialog left in it.
        /// </summary>
        public static SelectPartyParams ShowSelectPartyWindow(SelectPartyParams parms)
        {
            _selectPartyView = new SelectPartyView();
            ((SelectPartyViewModel)_selectPartyView.DataContext).Parms = parms;
            _selectPartyView.ShowDialog();

            return parms;
        }

        public static void CloseSelectPartyWindow()
        {
            _selectPartyView.Close();
            _selectPartyView = null;
        }
        #endregion

        #region AuctionDateHistory

        static AuctionDateHistoryView _auctionDateHistoryView =null;

        /// <summary>
        /// Shows the auction date history modally for the given params and returns the same object.
        /// </summary>
        public static AuctionDateHistoryParams ShowAuctionDateHistoryWindow(AuctionDateHistoryParams parms)
        {
            _auctionDateHistoryView = new AuctionDateHistoryView();
            ((AuctionDateHistoryViewModel)_auctionDateHistoryView.DataContext).Parms = parms;
            _auctionDateHistoryView.ShowDialog();

            return parms;
        } 

        public static void CloseAuctionDateHistoryWindow()
        {
            _auctionDateHistoryView.Close();
            _auctionDateHistoryView = null;
        }
        #endregion

        #region Search Receipts

        static SearchReceiptView _searchReceiptView = null;
        /// <summary>
        /// A new SearchReceiptParms is made for each search, so no earlier criteria carry over
        /// between calls.
        /// </summary>
        public static SearchReceiptParms ShowSearchReceiptWindow()
        {
            
            SearchReceiptParms parms = new SearchReceiptParms();
            _searchReceiptView = new SearchReceiptView();
            ((SearchReceiptViewModel)_searchReceiptView.DataContext).Parms = parms;
            _searchReceiptView.ShowDialog();
            return parms;
        }

        public static void CloseSearchReceiptWindow()
        {
            _searchReceiptView.Close();
            _searchReceiptView = null;
        }
        #endregion

        #region Search Check Requests

        static SearchCheckRequestView _searchCheckRequestView = null;
        /// <summary>
        /// Like the receipt search, this uses a new SearchCheckRequestParms for each call, returned
        /// after the dialog closes.
        /// </summary>
        public static SearchCheckRequestParms ShowSearchCheckRequestWindow()
        {

            SearchCheckRequestParms parms = new SearchCheckRequestParms();
            _searchCheckRequestView = new SearchCheckRequestView();
            ((SearchCheckRequestViewModel)_searchCheckRequestView.DataContext).Parms = parms;
            _searchCheckRequestView.ShowDialog();
            return parms;
        }

        public static void CloseSearchCheckRequestWindow()
        {
            _searchCheckRequestView.Close();
            _searchCheckRequestView = null;
        }
        #endregion

        #region SelectGLDate

        static SelectGLDateView _selectGLDateView = null;

        /// <summary>
        /// Shows the GL date picker modally for the caller's params and returns them.
        /// </summary>
        public static SelectGLDateParams ShowSelectGLDateWindow(SelectGLDateParams parms)
        {
            _selectGLDateView = new SelectGLDateView();
            ((SelectGLDateViewModel)_selectGLDateView.DataContext).Parms = parms;
            _selectGLDateView.ShowDialog();

            return parms;
        }

        public static void CloseSelectGLDateWindow()
        {
            _selectGLDateView.Close();
            _selectGLDateView = null;
        }
        #endregion

        #region E-Record

        static ERecordView _erecordView = null;

        /// <summary>
        /// Shows the e-record dialog modally for the caller's ERecParms and returns them unchanged
        /// in identity.
        /// </summary>
        public static ERecParms ShowERecordWindow(ERecParms parms)
        {
            _erecordView = new ERecordView();
            ((ERecordViewModel)_erecordView.DataContext).Parms = parms;
            _erecordView.ShowDialog();

            return parms;
        }

        public static void CloseERecordWindow()
        {
            _erecordView.Close();
            _erecordView = null;
        }

        #endregion

        #region MailNumber

        static MailNumberView _mailNumberView = null;

        /// <summary>
        /// Shows the mail number dialog modally for the caller's params and returns the same
        /// object.
        /// </summary>
        public static MailNumberViewModelParams ShowMailNumberWindow(MailNumberViewModelParams parms)
        {
            _mailNumberView = new MailNumberView();
            ((MailNumberViewModel)_mailNumberView.DataContext).Parms = parms;
            _mailNumberView.ShowDialog();

            return parms;
        }

        public static void CloseMailNumberWindow()
        {
            _mailNumberView.Close();
            _mailNumberView = null;
        }

        #endregion

        #region ChangeAuctionDate

        static ChangeAuctionDateView _changeAuctionDateView = null;

        /// <summary>
        /// Shows the auction date change dialog modally for the caller's params and returns the
        /// same object.
        /// </summary>
        public static ChangeAuctionDateViewModelParams ShowChangeAuctionDateWindow(ChangeAuctionDateViewModelParams parms)
        {
            _changeAuctionDateView = new ChangeAuctionDateView();
            ((ChangeAuctionDateViewModel)_changeAuctionDateView.DataContext).Parms = parms;
            _changeAuctionDateView.ShowDialog();

            return parms;
        }

        public static void CloseChangeAuctionDateWindow()
        {
            _changeAuctionDateView.Close();
            _changeAuctionDateView = null;
        }
        #endregion

        #region ChangePassword

        static ChangePasswordWindow _changePasswordWindow = null;

        /// <summary>
        /// Shows the password change window modally for the caller's params and returns the same
        /// object.
        /// </summary>
        public static ChangePasswordParms ShowChangePasswordWindow(ChangePasswordParms parms)
        {
            _changePasswordWindow = new ChangePasswordWindow();
            ((ChangePasswordViewModel)_changePasswordWindow.DataContext).Parms = parms;
            _changePasswordWindow.ShowDialog();

            return parms;
        }

        public static void CloseChangePasswordWindow()
        {
             _changePasswordWindow.Close();
             _changePasswordWindow = null;
        }
        #endregion

        #region SelectNote

        static SelectNoteWindow _selectNoteWindow = null;

        /// <summary>
        /// The note picker is modal; the selection comes back through the same SelectNoteParms
        /// object.
        /// </summary>
        public static SelectNoteParms ShowSelectNoteWindow(SelectNoteParms parms)
        {
            _selectNoteWindow = new SelectNoteWindow();
            ((SelectNoteViewModel)_selectNoteWindow.DataContext).Parms = parms;
            _selectNoteWindow.ShowDialog();

            return parms;
        }

        public static void CloseSelectNoteWindow()
        {
            _selectNoteWindow.Close();
            _selectNoteWindow = null;
        }
        #endregion

        #region SelectTask

        static SelectTaskWindow _selectTaskWindow = null;

        /// <summary>
        /// The task picker follows the same modal params round trip as the note picker.
        /// </summary>
        public static SelectTaskParms ShowSelectTaskWindow(SelectTaskParms parms)
        {
            _selectTaskWindow = new SelectTaskWindow();
            ((SelectTaskViewModel)_selectTaskWindow.DataContext).Parms = parms;
            _selectTaskWindow.ShowDialog();

            return parms;
        }

        public static void CloseSelectTaskWindow()
        {
            _selectTaskWindow.Close();
            _selectTaskWindow = null;
        }
        #endregion

        #region SelectDocument

        static SelectDocumentWindow _selectDocumentWindow = null;

        /// <summary>
        /// The document picker follows the same modal params round trip.
        /// </summary>
        public static SelectDocumentParms ShowSelectDocumentWindow(SelectDocumentParms parms)
        {
            _selectDocumentWindow = new SelectDocumentWindow();
            ((SelectDocumentViewModel)_selectDocumentWindow.DataContext).Parms = parms;
            _selectDocumentWindow.ShowDialog();

            return parms;
        }

        public static void CloseSelectDocumentWindow()
        {
            _selectDocumentWindow.Close();
            _selectDocumentWindow = null;
        }
        #endregion

        #region Documents

        /// <summary>
        /// There are two slots: one for the modeless document window and one for the modal
        /// selected-document window, so both can be open together.
        /// </summary>
        static DocumentWindow _documentWindow = null;
        static DocumentWindow _selectedDocumentWindow = null;
        /// <summary>
        /// ShowSelected picks the mode. A modal window replaces any earlier selected window, is set
        /// up and then blocks. A modeless window is allowed only once at a time; while one exists,
        /// the call returns null without touching it.
        /// </summary>
        public static DocumentParms ShowDocumentWindow(DocumentParms parms)
        {
            if (parms.ShowSelected)
            {
                if (_selectedDocumentWindow != null)
                {
                    _selectedDocumentWindow.Close();
                    _selectedDocumentWindow = null;
                }
                _selectedDocumentWindow = new DocumentWindow();
                ((DocumentViewModel)_selectedDocumentWindow.DataContext).Parms = parms;
                // Setup has to happen before ShowDialog, because ShowDialog does not return until
                // the window closes.
                _selectedDocumentWindow.LoadPosition();
                _selectedDocumentWindow.ShowThumbnails();
                _selectedDocumentWindow.ShowSelected(parms.ShowSelected, parms.CanEditSelected);
                _selectedDocumentWindow.ShowDialog();
            }
            else
            {
                if (_documentWindow != null)
                {
                    // Callers must handle a null result. The slot frees up only through
                    // CloseDocumentWindow or NullDocumentWindow, and both publish
                    // DocumentsCanBeShown.
                    return null;
                }
                _documentWindow = new DocumentWindow();
                ((DocumentViewModel)_documentWindow.DataContext).Parms = parms;
                // Show does not block, so setup can run after the window is displayed, and the
                // method returns right away with the window still open.
                _documentWindow.Show();
                _documentWindow.LoadPosition();
                _documentWindow.ShowThumbnails();
                _documentWindow.ShowSelected(parms.ShowSelected, parms.CanEditSelected);
            }

            return parms;
        }

        /// <summary>
        /// Closes the window selected by the flag, and does nothing if that slot is already empty.
        /// Closing the modeless window also publishes DocumentsCanBeShown with true, so listeners
        /// know a new one may be opened.
        /// </summary>
        public static void CloseDocumentWindow(bool showingSelected=false)
        {
            if (showingSelected)
            {
                if (_selectedDocumentWindow != null)
                {
                    _selectedDocumentWindow.Close();
                }
                _selectedDocumentWindow = null;
            }
            else
            {
                if (_documentWindow != null)
                {
                    _documentWindow.Close();
                }
                _documentWindow = null;
                GetEvent<TaxDeed.WPF.Events.DocumentsCanBeShown>().Publish(true);
            }
        }
        /// <summary>
        /// Clears the modeless slot without calling Close, then publishes DocumentsCanBeShown, so
        /// ShowDocumentWindow will accept a new request.
        /// </summary>
        public static void NullDocumentWindow()
        {
            _documentWindow = null;
                GetEvent<TaxDeed.WPF.Events.DocumentsCanBeShown>().Publish(true);
        }
        #endregion

        #region SplitJoinDocs

        static SplitJoinDocsWindow _splitJoinDocsWindow = null;

        public static SplitJoinDocsParms ShowSplitJoinDocsWindow(SplitJoinDocsParms parms)
        {
            // The case id is 0 when CaseItem or its Id is null. If the check fails, the params
            // come back unchanged and no window opens.
            if (!HasPermission(RightConstants.MoveImages, RightConstants.MoveImagesWithPrompt, "Move Images from one Document to Another", "Imaging",parms.CaseItem?.Id??0))
            {
                return parms;
            }
            _splitJoinDocsWindow = new SplitJoinDocsWindow();
            ((SplitJoinDocsViewModel)_splitJoinDocsWindow.DataContext).Parms = parms;
            _splitJoinDocsWindow.ShowDialog();

            return parms;
        }

        /// <summary>
        /// Safe to call when no split or join window is open: the null check skips Close and the
        /// field is cleared in any case.
        /// </summary>
        public static void CloseSplitJoinDocsWindow()
        {
            if (_splitJoinDocsWindow != null)
            {
                _splitJoinDocsWindow.Close();
            }
            _splitJoinDocsWindow = null;
        }
        #endregion

        #region ApprovalQueue

        static ApprovalQueueWindow _approvalQueueView = null;

        /// <summary>
        /// A failed check returns inparms, which may be null. Otherwise the caller's params, or a
        /// new object when none was given, go to the dialog and come back.
        /// </summary>
        public static ApprovalQueueParms ShowApprovalQueueWindow(ApprovalQueueParms inparms = null)
        {
            if (!HasPermission(RightConstants.ApprovalQueueWorkspace, "Approval Queue Workspace"))   
            {
                //  This should never happen since they cant choose the queue if they dont have the permission.
                return inparms;
            }
            var parms = inparms??new ApprovalQueueParms();

            _approvalQueueView = new ApprovalQueueWindow();
            ((ApprovalQueueViewModel)_approvalQueueView.DataContext).Parms = parms;
            _approvalQueueView.ShowDialog();

            return parms;
        }

        public static void CloseApprovalQueueWindow()
        {
            _approvalQueueView.Close();
            _approvalQueueView = null;
        }
        #endregion

        #region Accounting Links
        static AccountingLinksView _accountingLinksView = null;
        /// <summary>
        /// Unlike the approval queue, this has no permission check; missing params are replaced by
        /// a new AccountLinkParms.
        /// </summary>
        public static AccountLinkParms ShowAccountingLinksWindow(AccountLinkParms inparms = null)
        {
            var parms = inparms ?? new AccountLinkParms();

            _accountingLinksView = new AccountingLinksView();
            ((AccountingLinksViewModel)_accountingLinksView.DataContext).Parms = parms;
            _accountingLinksView.ShowDialog();

            return parms;
        }

        public static void CloseAccountingLinksWindow()
        {
            _accountingLinksView.Close();
            _accountingLinksView = null;
        }
        #endregion

        #region CheckRequestQueueDetail

        static CheckRequestQueueDetailWindow _checkRequestQueueDetailView = null;

        /// <summary>
        /// Gated by the same ApprovalQueueWorkspace right as the approval queue, with the same
        /// fallback for missing params.
        /// </summary>
        public static CheckRequestQueueDetailViewModelParams ShowCheckRequestQueueDetailWindow(CheckRequestQueueDetailViewModelParams inparms = null)
        {
            if (!HasPermission(RightConstants.ApprovalQueueWorkspace, "Approval Queue Workspace"))
            {
                //  This should never happen since they cant choose the queue if they dont have the permission.
                return inparms;
            }
            var parms = inparms ?? new CheckRequestQueueDetailViewModelParams();

            _checkRequestQueueDetailView = new CheckRequestQueueDetailWindow();
            ((CheckRequestQueueDetailViewModel)_checkRequestQueueDetailView.DataContext).Parms = parms;
            _checkRequestQueueDetailView.ShowDialog();

            // After the dialog closes, the queue and the check request each get
            // OnFieldSizeInfoChange. Either may be null, in which case that call is skipped.
            parms?.CheckRequestQueue?.OnFieldSizeInfoChange();
            parms?.CheckRequest?.OnFieldSizeInfoChange();

            return parms;
        }

        public static void CloseCheckRequestQueueDetailWindow()
        {
            _checkRequestQueueDetailView.Close();
            _checkRequestQueueDetailView = null;
        }
        #endregion

        #region GetDateView

        static GetDateView _getDateView = null;

        /// <summary>
        /// Shows the date prompt modally for the caller's params and returns the same object.
        /// </summary>
        public static GetDateParms ShowGetDateView(GetDateParms parms)
        {
            _getDateView = new GetDateView();
            ((GetDateViewModel)_getDateView.DataContext).Parms = parms;
            _getDateView.ShowDialog();

            return parms;
        }

        public static void CloseGetDateView()
        {
            _getDateView.Close();
            _getDateView = null;
        }
        #endregion

        #region Utility

        /// <summary>
        /// Returns true whenever no main window is set, so code running before the application
        /// assigns one is treated as design time. Otherwise it asks WPF's DesignerProperties about
        /// the main window.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                if (System.Windows.Application.Current.MainWindow == null)
                {
                    return true;
                }
                return DesignerProperties.GetIsInDesignMode(System.Windows.Application.Current.MainWindow);
            }
        }

        #endregion Utility                       

        #region Eventing
        /// <summary>
        /// Resolved from the service container on every access; this class does not cache it.
        /// </summary>
        public static IEventAggregator EventAggregator
        {
            get
            {
                return GetService<IEventAggregator>();
            }
        }


        /// <summary>
        /// A shortcut to the aggregator's GetEvent, which returns the shared event instance for T,
        /// so publishers and subscribers of the same type meet.
        /// </summary>
        public static T GetEvent<T>() where T : Microsoft.Practices.Prism.Events.EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }
        /// <summary>
        /// All lookups go through ServiceContainer.Instance; this class keeps no service references
        /// of its own.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            return TaxDeed.WPF.ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }
        #endregion

        #region AuditReport
        /// <summary>
        /// The audit window is owned by the main window, so WPF keeps it above its owner. No field
        /// keeps it, so there is no matching Close method here.
        /// </summary>
        public static void ShowAuditWindow(Dictionary<string, List<long>> tables, string header)
        {
            Views.AuditWindowView auditWindowView = new Views.AuditWindowView(tables, header);
            auditWindowView.Owner = TaxDeed.WPF.MainWindow.GetInstance();
            auditWindowView.ShowDialog();

          
        }

        #endregion AuditReport

 
        #region Show Case OverRide View
        static ShowOverridesView _showOverideView = null;
        /// <summary>
        /// The filter is set through the view model's Filter property rather than Parms, and
        /// nothing is returned. The window stays in the field after ShowDialog returns.
        /// </summary>
        public static void ShowOverrideView(LoginfoFilter parms)
        {
            _showOverideView = new Views.ShowOverridesView();
            ((ShowOverridesViewModel)_showOverideView.DataContext).Filter = parms;
            _showOverideView.ShowDialog();
        }

        #endregion Show Case OverRide View
    }

}

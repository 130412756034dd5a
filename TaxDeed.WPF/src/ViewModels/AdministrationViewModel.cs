/*
 * Backs the administration screen with bindable commands, most of which wrap a private handler
 * that asks NavigationController to switch the main area to one admin workspace. The security
 * entry is the one command that checks a right before acting; without that right it shows an
 * override window and continues only if the override succeeds, and HasPermision does the same
 * check but returns the outcome as a bool. IsBusy raises this class's own PropertyChanged event.
 * OpenCurrentCase sets IsBusy and pumps the dispatcher before a possibly slow navigation, so a
 * busy indicator can appear. CurrentCaseLoaded turns the navigation controller's loaded flag into
 * a Visibility for bindings.
 */
using System.Collections.Generic;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ViewModels.Admin;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Windows;

namespace TaxDeed.WPF.ViewModels
{
    public class AdministrationViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;

        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, bindings that subscribe through
        /// the interface get this event rather than the base class member it hides. The
        /// empty-delegate initialiser means raising it never needs a null check.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged = delegate { };

        public bool IsBusy
        {
            get { return _isBusy; }
            // Notifies on every set, even when the value is unchanged; the name string must match
            // the property name exactly or bound controls will not refresh.
            set { _isBusy = value; PropertyChanged(this, new PropertyChangedEventArgs("IsBusy")); }
        }

        public ICommand ShowSecurityCommand
        {
            get
            {
                // Each read of the property builds a new command object around the same handler,
                // so the command holds no state between uses.
                return new DelegateCommand(ShowSecurity);
            }
        }

        private void ShowSecurity()
        {
            // The same right is used both for the permission lookup and, through its ToString
            // text, as the Permissions value handed to the override window.
            RightConstants rc = RightConstants.Admin_Roles;

            if (!(ServiceLocator.PermissionService.DoesHavePermission(rc)))
            {
                OverrideParams oParams = new OverrideParams();
                oParams.Permissions = rc.ToString();
                oParams.Prompt = "Administration Roles";
                // OverrideSucceeded is read on the very next line, so this relies on the override
                // window having closed and filled in oParams by the time the call returns.
                NavigationController.ShowOverrideWindow(oParams);

                if (!oParams.OverrideSucceeded)
                {
                    return;
                }
            }

            // A fresh view is built on every call, so no state carries over from a previous
            // opening of the security screen.
            SecurityMaintenanceView view = new SecurityMaintenanceView();
            SecurityMaintenanceParmas param = new SecurityMaintenanceParmas();
            ((ViewModelSecurityMaintenance)(view).DataContext).Parms = param;
            // ShowDialog blocks this handler until the user closes the security window.
            view.ShowDialog();
        }

        /// <summary>
        /// Returns true without any prompt when the user holds the right and forceOverride is
        /// false; otherwise the result depends on the override window.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {


            // Example: a user who holds the right but calls this with forceOverride true still
            // sees the override window, and the method returns false if that override fails.
            if ((!(ServiceLocator.PermissionService.DoesHavePermission(right))) || forceOverride)
            {
                OverrideParams oParams = new OverrideParams();
                oParams.Permissions = right.ToString();
                oParams.Prompt = rightDescription;
                NavigationController.ShowOverrideWindow(oParams);

                if (!oParams.OverrideSucceeded)
                {
                    return false;
                }
            }

            return true;
        }

        public ICommand ViewSettingsCommand
        {
            get
            {
                // This handler and the others through ActionHeader follow one pattern: a single
                // NavigateToWorkspace call to an Admin_ workspace, with no permission check of
                // their own.
                return new SimpleDelegateCommand(ViewSettings);
            }
        }

        private void ViewSettings()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Settings);

        }

        public ICommand ViewFeesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewFees);
            }
        }

        private void ViewFees()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Fees);

        }

        public ICommand ViewDocumentTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewDocumentTypes);
            }
        }

        private void ViewDocumentTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_DocumentTypes);

        }

        public ICommand ViewPartyTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewPartyTypes);
            }
        }

        private void ViewPartyTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_PartyType);

        }

        public ICommand ViewZipCodesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewZipCodes);
            }
        }

        private void ViewZipCodes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_ZipCode);

        }

        public ICommand ViewLookupListsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewLookupLists);
            }
        }

        private void ViewLookupLists()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_LookupList);

        }

        public ICommand ViewPartyLookupsCommand
        {
            get
            {
                // Wrapped in DelegateCommand rather than SimpleDelegateCommand, like
                // ShowSecurityCommand and ActionHeaderCommand.
                return new DelegateCommand(ViewPartyLookups);
            }
        }

        private void ViewPartyLookups()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_PartyLookup);

        }

        public ICommand ViewReportsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewReports);
            }
        }

        private void ViewReports()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Reports);

        }

        public ICommand ViewSequenceNumbersCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewSequenceNumbers);
            }
        }

        private void ViewSequenceNumbers()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_SequenceNumbers);

        }

        public ICommand ViewSheriffsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewSheriffs);
            }
        }

        private void ViewSheriffs()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Sheriffs);

        }

        public ICommand ViewStatusesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewStatuses);
            }
        }

        private void ViewStatuses()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Statuses);

        }

        public ICommand ViewLoadTestsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewLoadTests);
            }
        }

        private void ViewLoadTests()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_LoadTests);

        }

        public ICommand ViewUsersCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewUsers);
            }
        }

        private void ViewUsers()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Users);

        }

        public ICommand ViewRightsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewRights);
            }
        }

        private void ViewRights()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Rights);
        }

        public ICommand ViewRolesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewRoles);
            }
        }

        private void ViewRoles()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Roles);
        }

        public ICommand ViewGLNumbersCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewGLNumbers);
            }
        }

        private void ViewGLNumbers()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_GLNumbers);
        }

        public ICommand ViewReceiptTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewReceiptTypes);
            }
        }

        private void ViewReceiptTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_ReceiptType);

        }

        public ICommand ViewCheckRequestTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewCheckRequestTypes);
            }
        }

        private void ViewCheckRequestTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_CheckRequestType);

        }

        public ICommand ViewPaymentTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewPaymentTypes);
            }
        }

        private void ViewPaymentTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_PaymentTypes);

        }

        public ICommand TaskTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(TaskTypes);
            }
        }

        private void TaskTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_TaskType);

        }

        public ICommand NoteTypesCommand
        {
            get
            {
                return new SimpleDelegateCommand(NoteTypes);
            }
        }

        private void NoteTypes()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_NoteType);

        }

        public ICommand ClaimStatusesCommand
        {
            get
            {
                return new SimpleDelegateCommand(ClaimStatuses);
            }
        }

        private void ClaimStatuses()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_ClaimStatus);

        }

        public ICommand EndorsementsCommand
        {
            get
            {
                return new SimpleDelegateCommand(Endorsements);
            }
        }

        private void Endorsements()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_Endorsement);

        }

        public ICommand ApprovalLevelsCommand
        {
            get
            {
                return new SimpleDelegateCommand(ApprovalLevels);
            }
        }

        private void ApprovalLevels()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_ApprovalLevel);

        }

        public ICommand AuctionDatesCommand
        {
            get
            {
                return new SimpleDelegateCommand(AuctionDates);
            }
        }

        private void AuctionDates()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_AuctionDates);

        }

        public ICommand ActionHeaderCommand
        {
            get
            {
                return new DelegateCommand(ActionHeader);
            }
        }

        private void ActionHeader()
        {
            NavigationController.NavigateToWorkspace(Workspace.Admin_ActionHeader);

        }

        public ICommand ShowHomeCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowHome);
            }
        }

        /// <summary>
        /// Public, so other code can navigate home directly without going through ShowHomeCommand.
        /// </summary>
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

        public ICommand OpenCurrentCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCurrentCase);
            }
        }

        /// <summary>
        /// The busy flag is set only when the current case has to be reloaded. The finally block
        /// still sets IsBusy to false on every path, so each call ends with a notification, and the
        /// flag is cleared even if the navigation throws.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    // Lets the dispatcher handle the IsBusy change notification and render the
                    // busy state before the navigation runs on this same thread; without it the
                    // indicator would not be drawn until the work had finished.
                    DoEvents();
                }
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public static void DoEvents()
        {
            // Runs an empty delegate synchronously at Background priority. Higher-priority work
            // already queued, such as layout and rendering, is processed first.
            // Application.Current must be non-null, and the method is meant to be called on the UI
            // thread.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Recomputed on every read, and nothing in this class raises PropertyChanged for it, so a
        /// binding picks up a change only when it reads the property again.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (NavigationController.CurrentCaseLoaded)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Created empty with each view model instance.
        /// </summary>
        private List<RightConstants> _sessionRights = new List<RightConstants>();
    }

}

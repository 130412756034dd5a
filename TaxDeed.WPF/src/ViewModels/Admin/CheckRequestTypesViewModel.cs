/*
 * Backs an admin screen for editing check request types and their fee lines, keeping the selected
 * type in step with a grid and saving it through the check request type service. The lookup lists
 * (types, fees, users, GL numbers, party types) are each loaded once on first read and cached
 * until their setter replaces them. Save is the shared step: add, duplicate, child edits, the
 * Closing event and every navigation command call it before going on. The _deleting flag and the
 * selected-type and selected-fee fields are the state these methods share. The selection setters
 * also scroll the matching grid on the CheckRequestTypeView instance.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using System.Linq;

#endregion

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class CheckRequestTypesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Drives a busy indicator; set by ShowAudits and OpenCurrentCase and cleared in their
        /// finally blocks.
        /// </summary>
        bool _isBusy;

        CheckRequestType _selectedCheckRequestType;


        ObservableCollection<Fee> _Fees;

        ObservableCollection<string> _paymentAmountTypes;

        ObservableCollection<CheckRequestType> _CheckRequestTypes;

        ObservableCollection<User> _users;

        ObservableCollection<GLNumber> _GLNumbers;

        /// <summary>
        /// True only while Delete runs, so any Save reached during the service delete or the
        /// collection removal returns without persisting.
        /// </summary>
        bool _deleting;

        /// <summary>
        /// Backing field for the selected fee line; it is reset to null whenever the selected type
        /// changes.
        /// </summary>
        CheckRequestTypeFee _selectedCheckRequestTypeFee;

        ObservableCollection<PartyType> _PartyTypes;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts collapsed, so the screen opens with the fee editor hidden and NotEditingChild
        /// true.
        /// </summary>
        Visibility _childVisible = Visibility.Collapsed;

        /// <summary>
        /// In design mode nothing is subscribed or loaded. Otherwise the static
        /// CheckRequest.ApprovalLevels list is fetched only if it is null or empty, so it is shared
        /// across instances and loaded once.
        /// </summary>
        public CheckRequestTypesViewModel()
        {
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
                if (CheckRequest.ApprovalLevels == null || CheckRequest.ApprovalLevels.Count == 0)
                {
                    CheckRequest.ApprovalLevels = ServiceLocator.ApprovalLevelService.GetAll();
                }

            }
        }

        /// <summary>
        /// The subscription made here is undone by UnSubscribeToEvents.
        /// </summary>
        void SubScribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// When we navigate away from a viewmodel and unsubscribe, a memory leak may occurr unless
        /// we set the viewmodel to null and unsubscribe from the event
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        /// <summary>
        /// Each read returns a new command object; the same holds for every command property below.
        /// </summary>
        public System.Windows.Input.ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        void ShowAudits()
        {
            try
            {
                IsBusy = true;

                // Only a type that has an Id above zero is audited, so an unsaved type does
                // nothing.
                if (SelectedCheckRequestType != null && SelectedCheckRequestType.Id > 0)
                {
                    // Maps each entity name to the ids to audit. For example, type 7 with fees 12
                    // and 13 gives "CheckRequestType" → [7] and "CheckRequestTypeFee" → [12, 13].
                    var keys = new Dictionary<string, List<long>>
                        {  
                            { "CheckRequestType", new List<long>() {SelectedCheckRequestType.Id} },
                            { "CheckRequestTypeFee", SelectedCheckRequestType.CheckRequestTypeFees.Select(x => x.Id).ToList() },
                         
                        };
                    NavigationController.ShowAuditWindow(keys, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }






        }


        /// <summary>
        /// The flag passed by the Closing event is ignored; closing always attempts a save of the
        /// current type.
        /// </summary>
        void Closing(bool value)
        {
            Save();
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }


       /// <summary>
       /// Reads the static approval level list filled by the constructor; true when it is non-null
       /// and has at least one entry.
       /// </summary>
       public bool ShowApprovalQueues
        {
            get
            {
                var ApprovalLevelList = TaxDeed.Domain.Entities.CheckRequest.ApprovalLevels;
                if (ApprovalLevelList == null) return false;
                return ApprovalLevelList.Count() > 0;
            }
        }



        /// <summary>
        /// The getter falls back to the first loaded type when nothing is selected, so reading it
        /// can also trigger the first load of CheckRequestTypes.
        /// </summary>
        public CheckRequestType SelectedCheckRequestType
        {
            get
            {
                if (_selectedCheckRequestType == null && CheckRequestTypes != null && CheckRequestTypes.Count > 0)
                {
                    _selectedCheckRequestType = CheckRequestTypes[0];
                }

                return _selectedCheckRequestType;
            }
            set
            {
                _selectedCheckRequestType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedCheckRequestType"));
                // Clearing the fee selection makes its getter pick the first fee of the new type
                // on the next read.
                SelectedCheckRequestTypeFee = null;
                // Relies on the view singleton existing; a null value skips the scroll.
                if (value != null) CheckRequestTypeView.GetInstance().CheckRequestTypesGrid.ScrollIntoView(value);
            }
        }

        public ObservableCollection<Fee> Fees
        {
            get
            {
                if (_Fees == null)
                {
                    // Only fees whose Active is true are listed; a null Active counts as inactive.
                    // Sorted by Description.
                    _Fees = new ObservableCollection<Fee>(ServiceLocator.FeeService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Description));
                }

                return _Fees;
            }
            set
            {
                _Fees = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
            }
        }

        /// <summary>
        /// A fixed list built on first read, starting with an empty entry and "0" before the named
        /// amount types.
        /// </summary>
        public ObservableCollection<string> PaymentAmountTypes
        {
            get
            {
                if (_paymentAmountTypes == null)
                {
                    _paymentAmountTypes = new ObservableCollection<string>();
                    _paymentAmountTypes.Add("");      
                    _paymentAmountTypes.Add("0");      
                    _paymentAmountTypes.Add("Applicant Payout");      
                    _paymentAmountTypes.Add("Base Bid");      
                    _paymentAmountTypes.Add("Lands Available Payout");      
                    _paymentAmountTypes.Add("Redemption Amount Less Fee");      
                    _paymentAmountTypes.Add("Redemption Fee");      
                    _paymentAmountTypes.Add("Tax Collector Payout");      
                    _paymentAmountTypes.Add("Tax Collector Payout Plus Redemption Fee");      
                }

                return _paymentAmountTypes;
            }
            set
            {
                _paymentAmountTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PaymentAmountTypes"));
            }
        }

        public ObservableCollection<CheckRequestType> CheckRequestTypes
        {
            get
            {
                if (_CheckRequestTypes == null)
                {
                    // Loaded through GetAllAndUpdateDBCopy and sorted by Description. Items added
                    // later are appended, not re-sorted.
                    _CheckRequestTypes = new ObservableCollection<CheckRequestType>(ServiceLocator.CheckRequestTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Description));
                }

                return _CheckRequestTypes;
            }
            set
            {
                _CheckRequestTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                }

                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        public ObservableCollection<GLNumber> GLNumbers
        {
            get
            {
                if (_GLNumbers == null)
                {
                    _GLNumbers = new ObservableCollection<GLNumber>(ServiceLocator.GLNumberService.GetAll());
                }

                return _GLNumbers;
            }
            set
            {
                _GLNumbers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        /// <summary>
        /// Returns early when no user is logged in, during a delete, or when there is no selected
        /// type. Otherwise it persists the selected type together with its fee lines and sets
        /// Singleton.NeedToReloadCase, which OpenCurrentCase checks.
        /// </summary>
        void Save()
        {
            if (!Singleton.LoggedIn)
                return;
            if (_deleting)
                return;
            if (SelectedCheckRequestType == null)
                return;
            TraceLogging.LogInfo("Save CheckRequestType - Start " + SelectedCheckRequestType);
            if (SelectedCheckRequestType != null)
                ServiceLocator.CheckRequestTypeService.ModifyAndUpdateDBCopy(SelectedCheckRequestType);
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save CheckRequestType - End");

        }


        public ICommand DuplicateCommand
        {
            get
            {
                return new DelegateCommand(Duplicate);
            }
        }

        /// <summary>
        /// Saves the current type first so the copy is taken from persisted values. The copy gets
        /// "Copy" appended with no space, e.g. "Recording Fee" becomes "Recording FeeCopy". It is
        /// added through the service, appended to the list and selected.
        /// </summary>
        void Duplicate()
        {
            Save();
            if (SelectedCheckRequestType == null)
                return;
            var newItem = SelectedCheckRequestType.CopyWithoutIDs();
            newItem.Description = newItem.Description + "Copy";
            ServiceLocator.CheckRequestTypeService.Add(newItem);
            CheckRequestTypes.Add(newItem);
            SelectedCheckRequestType = newItem;
        }

        public ICommand AddCommand
        {
            get
            {
                return new SimpleDelegateCommand(Add);
            }
        }

        /// <summary>
        /// Saves pending edits before creating a new type, adding it through the service and
        /// selecting it. The selection setter also clears the fee selection.
        /// </summary>
        void Add()
        {
            Save();
            var newItem = CheckRequestType.CreateNew();
            ServiceLocator.CheckRequestTypeService.Add(newItem);
            CheckRequestTypes.Add(newItem);
            SelectedCheckRequestType = newItem;
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new SimpleDelegateCommand(Delete);
            }
        }

        /// <summary>
        /// Asks for confirmation first; a No answer leaves everything unchanged. The _deleting flag
        /// is cleared in finally even if the service delete throws, so later saves are not blocked.
        /// </summary>
        void Delete()
        {
            if (SelectedCheckRequestType == null)
                return;
            var result = _messageBoxService.Show("Are you sure you want to delete: " + SelectedCheckRequestType.Description + "?", "Confirm Delete",
                                                    ClientServices.MessageboxService.GenericMessageBoxButton.YesNo);
            if (result == ClientServices.MessageboxService.GenericMessageBoxResult.No)
                return;
            try
            {
                _deleting = true;
                ServiceLocator.CheckRequestTypeService.Delete(SelectedCheckRequestType);
                CheckRequestTypes.Remove(SelectedCheckRequestType);
            }
            finally
            {
                _deleting = false;
            }

        }

        /// <summary>
        /// Exposed for bindings; the fee selection setter raises its change notification.
        /// </summary>
        public bool CheckRequestTypeFeeSelected
        {
            get { return SelectedCheckRequestTypeFee != null; }
        }

        public CheckRequestTypeFee SelectedCheckRequestTypeFee
        {
            get
            {
                // Like the type selection, the fee getter falls back to the first fee of the
                // selected type when none is chosen.
                if (_selectedCheckRequestTypeFee == null && SelectedCheckRequestType != null && SelectedCheckRequestType.CheckRequestTypeFees.Count > 0)
                    _selectedCheckRequestTypeFee = SelectedCheckRequestType.CheckRequestTypeFees.ElementAt(0); 
                return _selectedCheckRequestTypeFee;
            }
            set
            {
                _selectedCheckRequestTypeFee = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedCheckRequestTypeFee"));
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypeFeeSelected"));
                // Scrolls the fee grid on the same view singleton used for the type grid.
                if (value != null) CheckRequestTypeView.GetInstance().CheckRequestTypeFeeGrid.ScrollIntoView(value);
            }
        }

        public ICommand EditChildrenCommand
        {
            get { return new SimpleDelegateCommand(EditChildren); }
        }

        /// <summary>
        /// Only shows the fee editor; SaveChild hides it again.
        /// </summary>
        void EditChildren()
        {
            ChildVisible = Visibility.Visible;
        }

        public ICommand DuplicateChildCommand
        {
            get
            {
                return new DelegateCommand(DuplicateChild);
            }
        }

        /// <summary>
        /// The copied fee is added to the selected type's fee collection and then persisted through
        /// Save before it becomes the selected fee.
        /// </summary>
        void DuplicateChild()
        {
            if (SelectedCheckRequestTypeFee == null)
                return;
            var newItem = SelectedCheckRequestTypeFee.CopyWithoutIDs();
            SelectedCheckRequestType.CheckRequestTypeFees.Add(newItem);
            Save();
            SelectedCheckRequestTypeFee = newItem;
        }

        public ICommand AddChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(AddChild);
            }
        }

        /// <summary>
        /// New fee lines are persisted right away through Save, which stores the parent type with
        /// its fees, and then selected.
        /// </summary>
        void AddChild()
        {
            if (SelectedCheckRequestType == null)
                return;
            var newItem = CheckRequestTypeFee.CreateNew();
            SelectedCheckRequestType.CheckRequestTypeFees.Add(newItem);
            Save();
            SelectedCheckRequestTypeFee = newItem;
        }

        public ICommand DeleteChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(DeleteChild);
            }
        }

        /// <summary>
        /// Removes the selected fee only from the in-memory collection after confirmation. The
        /// removal reaches storage on the next Save, such as on navigation or closing.
        /// </summary>
        void DeleteChild()
        {
            if (SelectedCheckRequestType == null)
                return;
            var result = _messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete",
                                                    ClientServices.MessageboxService.GenericMessageBoxButton.YesNo);
            if (result == ClientServices.MessageboxService.GenericMessageBoxResult.No)
                return;
            SelectedCheckRequestType.CheckRequestTypeFees.Remove(SelectedCheckRequestTypeFee);
        }

        public ICommand SaveChildCommand
        {
            get { return new SimpleDelegateCommand(SaveChild); }
        }

        /// <summary>
        /// Saves the type with its edited fees, then collapses the fee editor, which also flips
        /// NotEditingChild back to true.
        /// </summary>
        void SaveChild()
        {
            Save();
            ChildVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Always the opposite of whether the fee editor is collapsed; ChildVisible raises its
        /// notification.
        /// </summary>
        public bool NotEditingChild
        {
            get { return _childVisible == Visibility.Collapsed; }
        }

        public Visibility ChildVisible
        {
            get { return _childVisible; }
            set
            {
                _childVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ChildVisible"));
                PropertyChanged(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }


        public System.Windows.Input.ICommand ViewAdminCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewAdmin);
            }
        }

        /// <summary>
        /// Each navigation command saves first so edits are not lost when the workspace changes.
        /// </summary>
        void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public System.Windows.Input.ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public System.Windows.Input.ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        public System.Windows.Input.ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        /// <summary>
        /// Since Save sets NeedToReloadCase whenever it persists, the busy state is raised and
        /// DoEvents lets the UI show it before the slower navigation. The finally block clears
        /// IsBusy even if navigation throws.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
                Save();        
                if (Singleton.NeedToReloadCase) 
                {
                    IsBusy = true;
                    DoEvents();
                }
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                IsBusy = false;
            }

        }
        /// <summary>
        /// Synchronously queues an empty delegate at Background priority on the UI dispatcher; the
        /// call returns only after queued work of higher priority, such as rendering, has run.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
        }

        /// <summary>
        /// Maps NavigationController.CurrentCaseLoaded to Visible or Collapsed; this class raises
        /// no change notification for it, so the value is read again only when a binding reads it.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (!NavigationController.CurrentCaseLoaded)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public ObservableCollection<PartyType> PartyTypes
        {
            get
            {
                if (_PartyTypes == null)
                {
                    // Only active party types (a null Active counts as inactive), sorted by Code.
                    _PartyTypes = new ObservableCollection<PartyType>(ServiceLocator.PartyTypeService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Code));
                }

                return _PartyTypes;
            }
            set
            {
                _PartyTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
            }
        }

    }
}

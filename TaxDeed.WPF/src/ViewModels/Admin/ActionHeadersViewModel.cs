/*
 * Backs an admin screen for editing action headers and their child action details. The header,
 * user and active-fee lists load lazily from ServiceLocator services on first read. The two
 * selection properties fall back to the first available item when nothing has been chosen. Most
 * commands that change the header list or leave the screen first call Save, which writes the
 * selected header through the header service and sets Singleton.NeedToReloadCase. Save also runs
 * when the Closing event fires. Child details are edited inside the selected header's
 * ActionDetails collection and are stored only when the whole header is saved.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.WPF.ClientServices;
using System.Collections.ObjectModel;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class ActionHeadersViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private ActionHeader _selectedActionHeader;
        private ObservableCollection<ActionHeader> _ActionHeaders;
        private ObservableCollection<User> _users;
        private ObservableCollection<Fee> _Fees;
        /// <summary>
        /// Set only while Delete runs, so that any Save reached during the delete returns early
        /// instead of writing the header being removed.
        /// </summary>
        bool _deleting = false;
        /// <summary>
        /// Collapsed means the child-detail editor is hidden; NotEditingChild is derived from this
        /// field rather than stored separately.
        /// </summary>
        private Visibility _childVisible = Visibility.Collapsed;
        private ActionDetail _SelectedActionDetail;
        public event PropertyChangedEventHandler PropertyChanged;
        #region Constructor and Subscribe 
        public ActionHeadersViewModel()
        {
            // In the designer no events are subscribed, so the Closing save is never wired up
            // there.
            if (NavigationController.IsInDesignMode) return;
            SubScribeToEvents();
        }
        private void SubScribeToEvents()
        {
            // Each Closing event triggers a Save of the selected header; UnSubscribeToEvents
            // detaches the same handler when the view model is torn down.
            this.GetEvent<Closing>().Subscribe(Closing);
        }

        public override void UnSubscribeToEvents()
        {
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        #endregion

        #region ShowAudits
        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedActionHeader != null)
                {
                    // A header whose Id is zero or less gets no audit window at all.
                    if (SelectedActionHeader.Id > 0)
                    {
                        // Maps audit table names to record ids. For example, header 7 with details
                        // 11 and 12 gives {"ActionHeader": [7], "ActionDetail": [11, 12]}.
                        Dictionary<string, List<long>> auditTables = new Dictionary<string, List<long>> {
                        {"ActionHeader", new List<long>(){SelectedActionHeader.Id}},
                            {"ActionDetail", SelectedActionHeader.ActionDetails.Select(x=>x.Id).ToList()}
                    };
                        NavigationController.ShowAuditWindow(auditTables, "Audits");
                    }

                }
            }
            finally
            {
                // IsBusy is cleared in the finally block, so it is reset even if opening the audit
                // window throws.
                IsBusy = false;
            }
        }
        #endregion
        private void Closing(bool value)
        {
            Save();
        }
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; PropertyChanged(this, new PropertyChangedEventArgs("IsBusy")); } }

        #region Properties

        public ActionHeader SelectedActionHeader
        {
            get
            {
                // Reading the selection can trigger the first load of ActionHeaders. When nothing
                // is selected it defaults to the first header in name order, and it stays null
                // only when the list is empty.
                if (_selectedActionHeader == null && ActionHeaders != null && ActionHeaders.Count > 0)
                {
                    _selectedActionHeader = ActionHeaders[0];
                }
                return _selectedActionHeader;
            }
            set
            {
                _selectedActionHeader = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedActionHeader"));
                // Clearing the detail selection lets the SelectedActionDetail getter fall back to
                // the first detail of the newly chosen header.
                SelectedActionDetail = null;
                // Scrolls the grid on the view's single shared instance, so the view must already
                // exist before a non-null header is assigned.
                if (value != null)
                    ActionHeaderView.GetInstance().ActionHeadersGrid.ScrollIntoView(value);
            }
        }

        public ObservableCollection<ActionHeader> ActionHeaders
        {
            get
            {
                if (_ActionHeaders == null)
                {
                    // Loaded once and sorted by ActionName; later additions and removals are made
                    // to this collection directly, not by reloading it.
                    _ActionHeaders = new ObservableCollection<ActionHeader>(ServiceLocator.ActionHeaderService.GetAllAndUpdateDBCopy().OrderBy(t => t.ActionName));

                }
                return _ActionHeaders;
            }
            set
            {
                _ActionHeaders = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ActionHeaders"));
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll().OrderBy(t => t.UserName));
                }
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }


        public ObservableCollection<Fee> Fees
        {
            get
            {
                if (_Fees == null)
                {
                    // Only fees whose Active flag is true are offered; a null flag is treated as
                    // inactive.
                    _Fees = new ObservableCollection<Fee>(ServiceLocator.FeeService.GetAll().Where(t => t.Active.GetValueOrDefault(false)).OrderBy(t => t.Description));
                }
                return _Fees;
            }
            set
            {
                _Fees = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
            }
        }
        #endregion

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()
        {
            // Save writes nothing when no user is logged in, while a delete is in progress, or
            // when no header is selected. Because the getter defaults to the first header, the
            // last case happens only when the list is empty.
            if (!Singleton.LoggedIn) return;
            if (_deleting) return;
            if (SelectedActionHeader == null) return;
            TraceLogging.LogInfo("Save ActionHeader - Start " + SelectedActionHeader);
            ServiceLocator.ActionHeaderService.ModifyAndUpdateDBCopy(SelectedActionHeader);
            // The flag is set after every write, including saves triggered only by navigation.
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save ActionHeader - End");
        }

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Stores pending edits to the current header before copying it, so the copy reflects
            // what is on screen.
            Save();
            if (SelectedActionHeader == null) return;
            var actionHeader = SelectedActionHeader.CopyWithoutIDs();
            // The suffix is appended with no separator; "Notice" becomes "NoticeCopy".
            actionHeader.ActionName += "Copy";
            ServiceLocator.ActionHeaderService.Add(actionHeader);
            // The copy is added to the service, then to the bound list, then selected; selecting
            // it scrolls the grid to it.
            ActionHeaders.Add(actionHeader);
            SelectedActionHeader = actionHeader;
        }

        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        private void Add()
        {
            // Saves the current header before creating a new one, which starts named "new" and
            // marked active.
            Save();
            var actionHeader = new ActionHeader();
            actionHeader.ActionName = "new";
            actionHeader.Active = true;
            ServiceLocator.ActionHeaderService.Add(actionHeader);
            ActionHeaders.Add(actionHeader);
            SelectedActionHeader = actionHeader;
        }

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedActionHeader == null) return;
            // Answering No cancels the delete. After Yes, the header is deleted through the
            // service before it is removed from the bound list.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedActionHeader.ActionName + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;
            try
            {
                _deleting = true;
                ServiceLocator.ActionHeaderService.Delete(SelectedActionHeader);
                ActionHeaders.Remove(SelectedActionHeader);
            }
            finally
            {
                _deleting = false;
            }
        }
        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        private void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Admin);
        }

        public bool ActionDetailSelected
        {
            get { return SelectedActionDetail != null; }
        }

        public ActionDetail SelectedActionDetail
        {
            get
            {

                // Defaults to the first detail of the selected header. ElementAt is used so the
                // code does not depend on ActionDetails having an indexer.
                if (_SelectedActionDetail == null && SelectedActionHeader != null && SelectedActionHeader.ActionDetails != null && SelectedActionHeader.ActionDetails.Count > 0)
                {
                    _SelectedActionDetail = SelectedActionHeader.ActionDetails.ElementAt(0);
                }
                return _SelectedActionDetail;
            }
            set
            {
                _SelectedActionDetail = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedActionDetail"));
                // ActionDetailSelected is computed from this property, so it is re-raised here to
                // keep bindings in step.
                PropertyChanged(this, new PropertyChangedEventArgs("ActionDetailSelected"));
                if (value != null)
                    ActionHeaderView.GetInstance().ChildGrid.ScrollIntoView(value);
            }
        }
        public ICommand EditChildrenCommand
        {
            get { return new SimpleDelegateCommand(EditChildren); }
        }

        private void EditChildren()
        {
            ChildVisible = Visibility.Visible; ;
        }

        public ICommand DuplicateChildCommand
        {
            get { return new DelegateCommand(DuplicateChild); }
        }

        private void DuplicateChild()
        {
            if (SelectedActionDetail == null) return;
            // The copy is appended to the header's details, then Save stores the whole header, and
            // only then is the copy selected.
            var child = SelectedActionDetail.CopyWithoutIDs();
            SelectedActionHeader.ActionDetails.Add(child);
            Save();
            SelectedActionDetail = child;
        }

        public ICommand AddChildCommand
        {
            get { return new SimpleDelegateCommand(AddChild); }
        }

        private void AddChild()
        {
            // The new detail is blank; it is stored through the header's Save before it becomes
            // the selection.
            if (SelectedActionHeader == null) return;
            var child = new ActionDetail();
            SelectedActionHeader.ActionDetails.Add(child);
            Save();
            SelectedActionDetail = child;
        }

        public ICommand DeleteChildCommand
        {
            get { return new SimpleDelegateCommand(DeleteChild); }
        }

        private void DeleteChild()
        {
            if (SelectedActionHeader == null) return;
            if (_messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;
            // Only the in-memory collection changes here. The removal is stored by the next Save,
            // for example through SaveChild, navigation or Closing.
            SelectedActionHeader.ActionDetails.Remove(SelectedActionDetail);
        }
        public ICommand SaveChildCommand
        {
            get { return new SimpleDelegateCommand(SaveChild); }
        }

        private void SaveChild()
        {
            Save();
            // Saves first and then hides the child editor, which raises both ChildVisible and
            // NotEditingChild.
            ChildVisible = Visibility.Collapsed;
        }

        public bool NotEditingChild
        {
            get { return _childVisible == Visibility.Collapsed; }
        }
        public Visibility ChildVisible
        {
            get
            {
                return _childVisible;
            }
            set
            {
                _childVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ChildVisible"));
                PropertyChanged(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            // Each navigation command saves the selected header before leaving the screen.
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Home);
        }
        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        public void OpenCurrentCase()
        {
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.CurrentCase);
        }
        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Re-evaluated on every read from the NavigationController flag; no change
                // notification is raised for it.
                if (!NavigationController.CurrentCaseLoaded)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
    }
}

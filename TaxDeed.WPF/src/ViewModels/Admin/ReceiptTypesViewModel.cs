/*
 * Backs an admin screen for receipt types and the fees attached to each one. Receipt types, fees,
 * GL numbers, users and party types load lazily through the service locator and are cached. The
 * selected receipt type defaults to the first row, and the selected fee defaults to the first fee
 * of that type. Fee edits are made on the selected type's ReceiptTypeFees collection and go to the
 * service only through Save, which writes the whole receipt type and sets
 * Singleton.NeedToReloadCase. OpenCurrentCase reads that flag to show a busy state while
 * navigating, and a _deleting flag keeps Save idle during a delete.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{

    public class ReceiptTypesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public ReceiptTypesViewModel()
        {
            // Outside design mode the instance subscribes to Closing so edits are saved when it
            // fires; in the designer nothing is subscribed.
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }
        }

        private void SubScribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Removes the constructor's subscription, so Closing no longer reaches Save on this
        /// instance.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        { 
            try
            {
                // IsBusy is reset in the finally block even if ShowAuditWindow throws.
                IsBusy = true;
                // Types whose Id is zero or negative are skipped, so no audit window opens for
                // them.
                if (SelectedReceiptType != null && SelectedReceiptType.Id > 0)
                {
                    // The request covers the type and each of its fees, e.g. for type 7 with fees
                    // 11 and 12 it holds "ReceiptType" → [7] and "ReceiptTypeFee" → [11, 12]; a
                    // type with no fees gets an empty fee list.
                    Dictionary<string, List<long>> entitysToShow = new Dictionary<string, List<long>> { { "ReceiptType", new List<long> { SelectedReceiptType.Id } },
                         { "ReceiptTypeFee", (from x in SelectedReceiptType.ReceiptTypeFees select x.Id).ToList() } };

                    NavigationController.ShowAuditWindow(entitysToShow, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// The bool carried by Closing is ignored; every notification saves the selected receipt
        /// type.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }



        //*******************Begin ReceiptType code generator
        private ReceiptType _selectedReceiptType;
        public ReceiptType SelectedReceiptType
        {
            get
            {
                // With nothing selected, the first row of ReceiptTypes (sorted by Description)
                // becomes the selection, so it is null only when the list is empty or null was
                // assigned to an empty list.
                if (_selectedReceiptType == null && ReceiptTypes != null && ReceiptTypes.Count > 0)
                {
                    _selectedReceiptType = ReceiptTypes[0];
                }
                return _selectedReceiptType;
            }
            set
            {
                _selectedReceiptType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptType"));
                // Clearing the fee makes the SelectedReceiptTypeFee getter pick the first fee of
                // the newly selected type on its next read, instead of keeping a fee that belongs
                // to the previous type.
                SelectedReceiptTypeFee = null;
                if (value != null)
                {
                    // The view is fetched through ReceiptTypeView.GetInstance on each non-null
                    // assignment to scroll the type grid.
                    ReceiptTypeView.GetInstance().ReceiptTypesGrid.ScrollIntoView(value);
                }
            }
        }

        //*******************Fees code generator
        private ObservableCollection<Fee> _Fees;

        public ObservableCollection<Fee> Fees
        {
            get
            {
                // Only fees with Active true are listed, so a null Active counts as inactive; the
                // result is sorted by Description and cached.
                return _Fees = _Fees ?? new ObservableCollection<Fee>(ServiceAgent.ServiceLocator.FeeService.GetAll().Where(t => t.Active ?? false).OrderBy(t => t.Description));
            }
            set
            {
                _Fees = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
            }
        }


        private ObservableCollection<ReceiptType> _ReceiptTypes;

        public ObservableCollection<ReceiptType> ReceiptTypes
        {
            get
            {
                // Rows come from GetAllAndUpdateDBCopy ordered by Description, so index 0, the
                // default selection, is the alphabetically first type.
                return _ReceiptTypes = _ReceiptTypes ?? new ObservableCollection<ReceiptType>(ServiceAgent.ServiceLocator.ReceiptTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Description));
            }
            set
            {
                _ReceiptTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReceiptTypes"));
            }
        }
        //*******************End ReceiptType code generator


        // Users

        private ObservableCollection<User> _users;

        public ObservableCollection<User> Users
        {
            get
            {
                return _users = _users ?? new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }



        //*******************Begin GLNumbers code generator

        private ObservableCollection<GLNumber> _GLNumbers;

        public ObservableCollection<GLNumber> GLNumbers
        {
            get
            {
                // GL numbers are cached in the order the service returns them, with no sorting
                // here.
                return _GLNumbers = _GLNumbers ?? new ObservableCollection<GLNumber>(ServiceAgent.ServiceLocator.GLNumberService.GetAll());
            }
            set
            {
                _GLNumbers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        //*******************End GLNumbers code generator

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()

        {
            // Save returns without writing when no user is logged in, while a delete is running,
            // or when there is no selected type.
            if (!Singleton.LoggedIn)
            {
                return;
            }

            if (_deleting)
            {
                return;
            }
            if (SelectedReceiptType == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save ReceiptType - Start " + SelectedReceiptType);
            if (SelectedReceiptType != null)
            {
                // This call writes the whole receipt type, and it is the only call in this class
                // that passes fee additions, copies or removals made on its ReceiptTypeFees
                // collection on to the service.
                ServiceAgent.ServiceLocator.ReceiptTypeService.ModifyAndUpdateDBCopy(SelectedReceiptType);
            }
            // Set after every write that reaches this point; OpenCurrentCase reads it to decide
            // whether to show the busy state.
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save ReceiptType - End");

        }

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Saves first so the current type's edits are written before it is copied.
            Save();
            if (SelectedReceiptType == null)
            {
                return;
            }
            ReceiptType receiptType = SelectedReceiptType.CopyWithoutIDs();
            // Marks the copy by appending to its description, e.g. "Tax" becomes "TaxCopy".
            receiptType.Description += "Copy";
            ServiceAgent.ServiceLocator.ReceiptTypeService.Add(receiptType);
            ReceiptTypes.Add(receiptType);
            // Selecting the copy scrolls the grid to it and resets the fee selection to its first
            // fee.
            SelectedReceiptType = receiptType;
        }
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        private void Add()
        {
            // The current type is saved first; the new type is stored through the service with
            // whatever CreateNew gives it and then selected.
            Save();
            ReceiptType receiptType = ReceiptType.CreateNew();
            ServiceAgent.ServiceLocator.ReceiptTypeService.Add(receiptType);
            ReceiptTypes.Add(receiptType);
            SelectedReceiptType = receiptType;
        }

        private bool _deleting;

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedReceiptType == null)
            {
                return;
            }
            // Only an explicit No cancels; any other answer goes on with the delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedReceiptType.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // The flag covers the service delete and the list removal and is reset in finally
                // even if either throws, so any Save arriving in between returns without writing.
                _deleting = true;
                ServiceAgent.ServiceLocator.ReceiptTypeService.Delete(SelectedReceiptType);
                ReceiptTypes.Remove(SelectedReceiptType);
            }
            finally
            {
                _deleting = false;
            }

        }

        /// <summary>
        /// Derived from SelectedReceiptTypeFee; the fee setter raises its change notification.
        /// </summary>
        public bool ReceiptTypeFeeSelected => SelectedReceiptTypeFee != null;

        private ReceiptTypeFee _selectedReceiptTypeFee;
        public ReceiptTypeFee SelectedReceiptTypeFee
        {
            get
            {
                // Falls back to the first fee of the selected type when no fee is chosen, which is
                // what makes the reset in the type setter select that type's first fee.
                if (_selectedReceiptTypeFee == null && SelectedReceiptType != null && SelectedReceiptType.ReceiptTypeFees.Count > 0)
                {
                    _selectedReceiptTypeFee = SelectedReceiptType.ReceiptTypeFees.ElementAt(0);
                }
                return _selectedReceiptTypeFee;
            }
            set
            {
                _selectedReceiptTypeFee = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptTypeFee"));
                // Both names are raised because ReceiptTypeFeeSelected is computed from this
                // value.
                PropertyChanged(this, new PropertyChangedEventArgs("ReceiptTypeFeeSelected"));
                if (value != null)
                {
                    // Scrolls the fee grid only for a non-null fee, so the reset to null from the
                    // type setter does not scroll.
                    ReceiptTypeView.GetInstance().ReceiptTypeFeeGrid.ScrollIntoView(value);
                }
            }
        }
        public ICommand EditChildrenCommand
        {
            get { return new SimpleDelegateCommand(EditChildren); }
        }
        private void EditChildren()
        {
            // Opens the fee editor; SaveChild is what hides it again.
            ChildVisible = Visibility.Visible;
        }

        public ICommand DuplicateChildCommand
        {
            get { return new DelegateCommand(DuplicateChild); }
        }

        private void DuplicateChild()
        {
            if (SelectedReceiptTypeFee == null)
            {
                return;
            }

            // The copy carries no ids. It is attached to the selected type and saved along with
            // it, and it is selected only after the save.
            ReceiptTypeFee receiptTypeFee = SelectedReceiptTypeFee.CopyWithoutIDs();
            SelectedReceiptType.ReceiptTypeFees.Add(receiptTypeFee);
            Save();
            SelectedReceiptTypeFee = receiptTypeFee;
        }
        public ICommand AddChildCommand
        {
            get { return new SimpleDelegateCommand(AddChild); }
        }
        private void AddChild()
        {

            if (SelectedReceiptType == null)
            {
                return;
            }
            // The new fee is attached to the selected type and written by Save together with it;
            // it is selected last so the grid scrolls to a row that is already in the collection.
            ReceiptTypeFee receiptTypeFee = ReceiptTypeFee.CreateNew();
            // With no receipt types at all the selected type is null and no fee is added.
            SelectedReceiptType.ReceiptTypeFees.Add(receiptTypeFee);
            Save();
            SelectedReceiptTypeFee = receiptTypeFee;
        }

        public ICommand DeleteChildCommand
        {
            get { return new SimpleDelegateCommand(DeleteChild); }
        }
        private void DeleteChild()
        {
            if (SelectedReceiptType == null)
            {
                return;
            }
            // Only an explicit No cancels the fee removal.
            if (_messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            // The fee is only taken out of the collection here and no Save runs, so the service
            // sees the removal the next time the type is saved, for example by SaveChild, a
            // navigation command or Closing.
            SelectedReceiptType.ReceiptTypeFees.Remove(SelectedReceiptTypeFee);
        }


        public ICommand SaveChildCommand
        {
            get { return new SimpleDelegateCommand(SaveChild); }
        }
        private void SaveChild()
        {
            // Writes the type with its fee changes, then hides the fee editor.
            Save();
            ChildVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Starts Collapsed, so the fee editor is hidden and NotEditingChild is true when the
        /// screen opens.
        /// </summary>
        private Visibility _childVisible = Visibility.Collapsed;
        public bool NotEditingChild => _childVisible == Visibility.Collapsed;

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
                // NotEditingChild is computed from the same field, so both names are raised
                // together.
                PropertyChanged(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }



        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        private void ViewAdmin()
        {
            // Each navigation command saves the selected type before leaving the screen.
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }
        public void ShowHome()
        {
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
            try
            {
                // Save runs first and sets NeedToReloadCase whenever it writes; in that case the
                // busy state is raised and DoEvents lets it render before NavigateToWorkspace runs
                // on the same thread.
                Save();
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    DoEvents();
                }
            
                NavigationController.NavigateToWorkspace(Views.Workspace.CurrentCase);
            }
            finally
            {
                // The busy state is cleared in finally whether or not navigation throws.
                IsBusy = false;
            }
        }
        /// <summary>
        /// Synchronously invokes an empty delegate at Background priority. Invoke waits for the
        /// delegate, and Background ranks below Render, so pending layout and rendering, such as
        /// the busy indicator, are processed before it returns.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                  new System.Threading.ThreadStart(delegate { }));
        }
        public Visibility CurrentCaseLoaded
        {
            // Computed from NavigationController on each read; nothing here raises a change
            // notification for it.
            get { return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed; }
        }


        //*******************Begin PartyTypes code generator
        private ObservableCollection<PartyType> _PartyTypes;

        public ObservableCollection<PartyType> PartyTypes
        {
            get
            {
                // Only active party types are listed, with a null Active counting as inactive,
                // sorted by Code; the sorting differs from the party lookup screen, which orders
                // by Description.
                return _PartyTypes = _PartyTypes ?? new ObservableCollection<PartyType>(ServiceAgent.ServiceLocator.PartyTypeService.GetAll().Where(t => t.Active ?? false).OrderBy(t => t.Code));
            }
            set
            {
                _PartyTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
            }
        }



        //*******************End PartyTypes code generator

        #region Property Changed Stuff
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}

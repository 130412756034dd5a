/*
 * Backs the admin screen where fees and their disbursement lines are edited, with the selected fee
 * kept in sync with two Telerik grids on FeesView. The fee list loads lazily from FeeService,
 * sorted by Description. The selection falls back to the first fee, and the line selection falls
 * back to that fee's first line. Nearly every action first calls Save, which writes the selected
 * fee through FeeService, refreshes FeeCalculationService and sets Singleton.NeedToReloadCase.
 * Most of the class is a long run of commands that each write one fixed token into the selected
 * line's VariableName through AddField. The _deleting flag makes Save do nothing while a delete is
 * running.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Domain;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TraceLogging = TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary>
    /// Change notices go out through the PropertyChanged event declared below. Setters also raise
    /// notices for the properties derived from them: SelectedFee raises CanChangeAddWithNewCase,
    /// SelectedFeeDisbursement raises FeeDisbursementSelected, and ChildVisible raises
    /// NotEditingChild. Any new derived property needs the same extra notice in its source's
    /// setter.
    /// </summary>
    public class FeesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backs IsBusy. ShowAudits sets it around the audit window, and OpenCurrentCase sets it
        /// while a case reload is pending; both clear it in a finally block.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Stays null until something is assigned or until the SelectedFee getter falls back to the
        /// first entry of Fees.
        /// </summary>
        private Fee _selectedFee;

        /// <summary>
        /// Starts Collapsed, so NotEditingChild is true until EditChildren shows the line editor.
        /// </summary>
        private Visibility _childVisible = Visibility.Collapsed;
        /// <summary>
        /// Null means the list is not loaded. The Fees getter then reloads it from FeeService on
        /// the next read, and Import relies on this by setting Fees to null.
        /// </summary>
        private ObservableCollection<Fee> _Fees;
        private ObservableCollection<User> _users;
        private ObservableCollection<GLNumber> _GLNumbers;
        /// <summary>
        /// True only inside Delete's try block. Save checks it first and returns, so any Save
        /// reached while the fee is being deleted and removed from Fees cannot write that fee back.
        /// </summary>
        private bool _deleting;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event subscription is skipped when NavigationController reports design mode, so a
        /// designer instance never hooks the Closing event.
        /// </summary>
        public FeesViewModel()
        {
            if (NavigationController.IsInDesignMode == false)
            {
                this.SubScribeToEvents();
            }
        }

        private void SubScribeToEvents()
        {
            // Once registered, every published Closing event runs the Closing handler below, which
            // saves the selected fee. UnSubscribeToEvents removes the same handler.
            this.GetEvent<Closing>().Subscribe(this.Closing);
        }

        /// <summary>
        /// Overrides the base hook and pairs with SubScribeToEvents. Without it the handler stays
        /// registered and keeps saving on each Closing event.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            this.GetEvent<Closing>().Unsubscribe(this.Closing);
        }

        /// <summary>
        /// Every command property in this class builds a new command object on each read rather
        /// than caching one.
        /// </summary>
        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(this.ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                this.IsBusy = true;
                // A fee whose Id is 0 or below is skipped, and no window opens, so only fees with
                // a positive id can show audits.
                if (this.SelectedFee != null && this.SelectedFee.Id > 0)
                {
                    Dictionary<string, List<long>> ids = new Dictionary<string, List<long>>
                    {
                        { "Fee", new List<long> { this.SelectedFee.Id} },
                        { "FeeDisbursement", SelectedFee.FeeDisbursements.Select(x => x.Id).ToList() }
                    };
                    NavigationController.ShowAuditWindow(ids, "Audits");
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }
       
        /// <summary>
        /// Ignores its bool argument; every Closing event ends in a plain Save of the selected fee.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }
        
        public ICommand DuplicateCommand
        {
            get
            {
                return new DelegateCommand(Duplicate);
            }
        }
        
        /// <summary>
        /// Saves the current fee before copying so the copy starts from the latest stored values.
        /// Code and Description both get "Copy" appended, so "ABC" becomes "ABCCopy"; copying twice
        /// gives "ABCCopyCopy". Nothing is copied without a selected fee.
        /// </summary>
        private void Duplicate()
        {
            // The save runs before the null check. This is harmless because Save does nothing when
            // no fee is selected.
            Save();
            if (SelectedFee == null) return;
            // The copy is taken after Save, so it reflects what was just written, including any
            // unsaved edits on the grid.
            Fee dupFee = SelectedFee.CopyWithoutIDs();
            dupFee.Code += "Copy";
            dupFee.Description += "Copy";
            // The order matters: the copy goes to FeeService first, then into the bound Fees list,
            // and is then selected. Selecting it scrolls the grid to the row and clears the line
            // selection.
            ServiceLocator.FeeService.Add(dupFee);
            this.Fees.Add(dupFee);
            this.SelectedFee = dupFee;
        }
               
        /// <summary>
        /// The setter raises a notice on every assignment, even when the value does not change.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        /// <summary>
        /// Worked out on each read. It is false with no selected fee or when the fee's
        /// ProgramControl CompareValue exactly matches one listed code, and true otherwise. For
        /// example, "dr513.12.99" gives false but "dr513.11" gives true, because 11 is not listed.
        /// The SelectedFee setter raises its notice.
        /// </summary>
        public bool CanChangeAddWithNewCase
        {
            get
            {
                if (SelectedFee == null)
                {
                    return false;
                }
                else
                {
                    // This is an exact string switch, so a value such as "dr513.19.3", or any
                    // difference in case, falls to default and returns true.
                    switch (SelectedFee.ProgramControl.CompareValue())
                    {
                        case "dr513.8":
                        case "dr513.9":
                        case "dr513.10":
                        case "dr513.12":
                        case "dr513.12.99":
                        case "dr513.13":
                        case "dr513.14":
                        case "dr513.15":
                        case "dr513.16":
                        case "dr513.17":
                        case "dr513.18":
                        case "dr513.19":
                        case "dr513.19.1":
                        case "dr513.19.2":
                            return false;
                        default:
                            return true;
                    }
                }
            }
        }

        /// <summary>
        /// The getter can change state: with nothing selected it picks Fees[0] and keeps it.
        /// Reading Fees can in turn load the whole list from FeeService.
        /// </summary>
        public Fee SelectedFee
        {
            get
            {
                // Fees can still be empty after loading, and then the getter returns null. Every
                // command that guards on SelectedFee == null therefore covers the case of no fees
                // at all.
                if (_selectedFee == null && Fees != null && Fees.Count > 0)
                {
                    _selectedFee = Fees[0];
                }
                return _selectedFee;
            }

            set
            {
                // Notices go out for SelectedFee and CanChangeAddWithNewCase, because the second
                // is worked out from the first.
                _selectedFee = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedFee"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("CanChangeAddWithNewCase"));
                // Clearing the line selection here raises its notices, and the
                // SelectedFeeDisbursement getter then falls back to the new fee's first line on
                // its next read.
                SelectedFeeDisbursement = null;

                // Scrolling uses FeesView.GetInstance() and its FeesGrid cast to
                // GridViewDataControl. It is skipped when the value is null, so assigning null
                // never touches the view.
                if (value != null)
                {
                    (FeesView.GetInstance().FeesGrid as GridViewDataControl).ScrollIntoView(value);
                }
            }
        }

        /// <summary>
        /// Loaded once through GetAllAndUpdateDBCopy and sorted by Description in ascending order.
        /// Fees added later by Add or Duplicate go to the end and are not re-sorted until the list
        /// reloads.
        /// </summary>
        public ObservableCollection<Fee> Fees
        {
            get 
            {
                if (_Fees == null)
                {
                    _Fees = new ObservableCollection<Fee>(ServiceLocator.FeeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Description));
                }
                return _Fees; 
            }
            set
            {
                // Assigning null raises the notice, and the next read reloads from the service,
                // which gives a fresh sorted list.
                _Fees = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
            }
        }
        /// <summary>
        /// Loaded lazily from UserService in the order the service returns, with no sorting.
        /// </summary>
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
                this.PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        /// <summary>
        /// Loaded lazily from GLNumberService and sorted by Description, the same way Fees is.
        /// </summary>
        public ObservableCollection<GLNumber> GLNumbers
        {
            get
            {
                if (_GLNumbers == null)
                {
                    _GLNumbers = new ObservableCollection<GLNumber>(ServiceLocator.GLNumberService.GetAll().OrderBy(t => t.Description));
                }
                return _GLNumbers;
            }
            set
            {
                _GLNumbers = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(this.Save); }
        }

        /// <summary>
        /// Three guards run in order: the user must be logged in, no delete may be running, and a
        /// fee must be selected. Any failed guard returns quietly. Add, Duplicate, DuplicateChild,
        /// AddChild, SaveChild and the navigation commands all call this first.
        /// </summary>
        private void Save()
        {
            if(Singleton.LoggedIn == false)
            {
                return;
            }

            if (_deleting)
            {
                return;
            }

            if(SelectedFee == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save Fee - Start " + (SelectedFee));
            // Only the selected fee is written. Edits to any other fee in the list are not saved
            // here.
            ServiceLocator.FeeService.ModifyAndUpdateDBCopy(SelectedFee);
            // The refresh comes after the write, so it runs once the changed fee has been handed
            // to the service.
            ServiceLocator.FeeCalculationService.Refresh();
            // OpenCurrentCase reads this flag to decide whether to show the busy state before it
            // navigates. Any save that passes the guards sets it.
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save Fee - End");
            // OnGLChange runs on the fee only after it has been written and logged.
            SelectedFee.OnGLChange();
        }

        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(this.Add); }
        }
        /// <summary>
        /// The current fee is saved before the selection moves, so its edits are stored first. The
        /// new fee is then created, added to FeeService, appended to Fees and selected.
        /// </summary>
        private void Add()
        {
            Save();
            Fee newFee = Fee.CreateNew();
            ServiceLocator.FeeService.Add(newFee);
            this.Fees.Add(newFee);
            this.SelectedFee = newFee;
        }

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(this.Delete); }
        }
        /// <summary>
        /// Does nothing without a selected fee; its Code is read to build the prompt. Only an explicit No
        /// cancels; any other result goes ahead with the delete.
        /// </summary>
        private void Delete()
        {
            if (SelectedFee == null) return;
            if (this._messageBoxService.Show("Are you sure you want to delete: " + SelectedFee.Code + "?", "Confirm Delete",
                ClientServices.MessageboxService.GenericMessageBoxButton.YesNo, null) == ClientServices.MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // The flag is set before the service call so that any Save reached during removal
                // returns at once. The finally block clears it even if Delete or Remove throws.
                _deleting = true;
                ServiceLocator.FeeService.Delete(SelectedFee);
                // This removal only changes the bound list. The service delete has already been
                // requested on the line above.
                this.Fees.Remove(SelectedFee);
            }
            finally
            {
                _deleting = false;
            }
        }
        /// <summary>
        /// This goes through the SelectedFeeDisbursement getter, which falls back to the first
        /// line. It is therefore true whenever the selected fee has at least one line, even if the
        /// user picked none.
        /// </summary>
        public bool FeeDisbursementSelected
        {
            get
            {
                return SelectedFeeDisbursement != null;
            }
        }

        /// <summary>
        /// Stays null until something is assigned or the getter picks the selected fee's first
        /// line. The SelectedFee setter resets it to null.
        /// </summary>
        private FeeDisbursement _selectedFeeDisbursement;
        public FeeDisbursement SelectedFeeDisbursement
        {
            get
            {
                // The fallback runs only when nothing is cached and a fee is selected. A fee with
                // no lines leaves the field null.
                if (_selectedFeeDisbursement == null && SelectedFee != null)
                {
                    if (SelectedFee.FeeDisbursements.Count > 0)
                    {
                        _selectedFeeDisbursement = SelectedFee.FeeDisbursements.ElementAt(0);
                    }
                }
                return _selectedFeeDisbursement;
            }

            set
            {
                // Both notices go out because FeeDisbursementSelected is worked out from this
                // value.
                _selectedFeeDisbursement = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedFeeDisbursement"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("FeeDisbursementSelected"));

                // Uses the FeesDisbursementGrid on the FeesView instance, and only for a non-null
                // value.
                if (value != null)
                {
                    (FeesView.GetInstance().FeesDisbursementGrid as GridViewDataControl).ScrollIntoView(value);
                }
            }
        }
        public ICommand EditChildrenCommand
        {
            get { return new SimpleDelegateCommand(this.EditChildren); }
        }
        /// <summary>
        /// Shows the line editor. The ChildVisible setter also raises NotEditingChild, which now
        /// becomes false.
        /// </summary>
        private void EditChildren()
        {
            this.ChildVisible = Visibility.Visible;
        }

        public ICommand DuplicateChildCommand
        {
            get
            {
                return new DelegateCommand(DuplicateChild);
            }
        }
        /// <summary>
        /// Copies the selected line and appends "Copy" to its VariableName, so "fee:dr513.8"
        /// becomes "fee:dr513.8Copy". It then adds the copy to the selected fee and saves the fee
        /// with the new line before selecting it.
        /// </summary>
        private void DuplicateChild()
        {
            if (this.SelectedFeeDisbursement == null)
            {
                return;
            }
            FeeDisbursement dupFeeDisbursement = SelectedFeeDisbursement.CopyWithoutIDs();
            dupFeeDisbursement.VariableName += "Copy";
            this.SelectedFee.FeeDisbursements.Add(dupFeeDisbursement);
            // Saving here writes the whole selected fee, including the line just added to its
            // collection.
            this.Save();
            this.SelectedFeeDisbursement = dupFeeDisbursement;
        }

        public ICommand AddChildCommand
        {
            get { return new SimpleDelegateCommand(this.AddChild); }
        }
        /// <summary>
        /// The new line starts with an empty VariableName, which the variable buttons fill through
        /// AddField. Nothing is added without a selected fee.
        /// </summary>
        private void AddChild()
        {
            if (SelectedFee == null) return;
            FeeDisbursement newFeeDisbursement = FeeDisbursement.CreateNew();
            newFeeDisbursement.VariableName = "";
            
            this.SelectedFee.FeeDisbursements.Add(newFeeDisbursement);
            // The fee is written with the new, empty line before the line is selected and scrolled
            // into view.
            this.Save();
            this.SelectedFeeDisbursement = newFeeDisbursement;
        }
        public ICommand DeleteChildCommand
        {
            get { return new SimpleDelegateCommand(this.DeleteChild); }
        }
        /// <summary>
        /// Only an explicit No cancels. The line is removed from the selected fee's collection but
        /// not saved here; the removal is stored by the next Save, such as SaveChild, a navigation
        /// command or a Closing event.
        /// </summary>
        private void DeleteChild()
        {
            if (SelectedFee == null) return;
            if (this._messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete",
                ClientServices.MessageboxService.GenericMessageBoxButton.YesNo, null) == ClientServices.MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            this.SelectedFee.FeeDisbursements.Remove(this.SelectedFeeDisbursement);
        }
        public ICommand SaveChildCommand
        {
            get { return new SimpleDelegateCommand(this.SaveChild); }
        }

        /// <summary>
        /// Saves the selected fee and then hides the line editor, so NotEditingChild turns true
        /// again. Export and Import both start with this.
        /// </summary>
        private void SaveChild()
        {
            this.Save();
            this.ChildVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Worked out from _childVisible. It changes only through the ChildVisible setter, which
        /// raises its notice.
        /// </summary>
        public bool NotEditingChild
        {
            get
            {
                return _childVisible == Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Toggled by EditChildren, which shows the editor, and SaveChild, which hides it.
        /// </summary>
        public Visibility ChildVisible
        {
            get
            {
                return _childVisible;
            }
            set
            {
                _childVisible = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ChildVisible"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }
        public ICommand ClearGLCommand
        {
            get { return new SimpleDelegateCommand(this.ClearGL); }
        }
        /// <summary>
        /// Sets the selected line's GLNumberId to 0 and does nothing when no line can be resolved.
        /// The change is stored on the next Save.
        /// </summary>
        private void ClearGL()
        {
            if ((SelectedFeeDisbursement == null))
            {
                return;
            }
            SelectedFeeDisbursement.GLNumberId = 0;
        }
        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(this.ViewAdmin); }
        }
        /// <summary>
        /// Saves first so the selected fee is written before the admin workspace replaces this
        /// screen.
        /// </summary>
        private void ViewAdmin()
        {
            this.Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        /// <summary>
        /// Built once in memory with two fixed entries: Id 0 for Numeric and Id 1 for Date. No
        /// service is used, so a new type must be added here.
        /// </summary>
        private ObservableCollection<VariableType> _variableTypes;
        public ObservableCollection<VariableType> VariableTypes
        {
            get
            {
                if (_variableTypes == null)
                {
                    _variableTypes = new ObservableCollection<VariableType>();
                    _variableTypes.Add(new VariableType() { Id = 0, Description = "Numeric" });
                    _variableTypes.Add(new VariableType() { Id = 1, Description = "Date" });
                }
                return _variableTypes;
            }
            set
            {
                _variableTypes = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("VariableTypes"));
            }
        }
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(this.ShowHome); }
        }

        /// <summary>
        /// Saves, then navigates home. Like every navigation command here, it relies on Save's
        /// guards to skip the write when nobody is logged in or no fee is selected.
        /// </summary>
        public void ShowHome()
        {
            this.Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }
        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(this.ShowMenu); }
        }

        /// <summary>
        /// Saves before showing the navigation menu, so the selected fee is written even if the
        /// user never leaves this screen.
        /// </summary>
        public void ShowMenu()
        {
            this.Save();
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(this.OpenCurrentCase); }
        }

        /// <summary>
        /// Save can set NeedToReloadCase, and the flag may also still be set from an earlier save.
        /// When it is set, IsBusy goes true and DoEvents lets the busy state render before
        /// navigation. The finally block clears IsBusy either way.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
                this.Save();
                if (Singleton.NeedToReloadCase)
                {
                    this.IsBusy = true;
                    // Without this call, the IsBusy change could not show until the navigation
                    // returned control to the dispatcher.
                    DoEvents();
                }
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Synchronously invokes an empty delegate at Background priority. Work queued at higher
        /// priorities, including rendering, runs before the call returns, and the call must be made
        /// from a thread where Application.Current is available.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }
               
        /// <summary>
        /// Worked out from NavigationController on each read. No notice for it is raised in this
        /// class, so a binding only sees changes when it reads the value again.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (NavigationController.CurrentCaseLoaded == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Each variable button from here on passes a fixed token to AddField, which overwrites the
        /// selected line's VariableName. This first group covers the plain mail tokens; the
        /// following groups add Applicant, Owner, ContigOwner, Occupant and CertHolder suffixes.
        /// </summary>
        public ICommand RegularMailCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMail")); }
        }
        public ICommand CertifiedMailCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMail")); }
        }
        public ICommand ForeignMailCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMail")); }
        }
        public ICommand ForeignMailFeesCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFees")); }
        }
        
        /// <summary>
        /// These are the same four mail tokens with the suffix Applicant.
        /// </summary>
        public ICommand RegularMailApplicantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMailApplicant")); }
        }
        public ICommand CertifiedMailApplicantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMailApplicant")); }
        }
        public ICommand ForeignMailApplicantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailApplicant")); }
        }
        public ICommand ForeignMailFeesApplicantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFeesApplicant")); }
        }
        
        /// <summary>
        /// These are the same four mail tokens with the suffix Owner.
        /// </summary>
        public ICommand RegularMailOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMailOwner")); }
        }
        public ICommand CertifiedMailOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMailOwner")); }
        }
        public ICommand ForeignMailOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailOwner")); }
        }
        public ICommand ForeignMailFeesOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFeesOwner")); }
        }
        
        /// <summary>
        /// These are the same four mail tokens with the suffix ContigOwner.
        /// </summary>
        public ICommand RegularMailContigOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMailContigOwner")); }
        }
        public ICommand CertifiedMailContigOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMailContigOwner")); }
        }
        public ICommand ForeignMailContigOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailContigOwner")); }
        }
        public ICommand ForeignMailFeesContigOwnerCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFeesContigOwner")); }
        }
        
        /// <summary>
        /// These are the same four mail tokens with the suffix Occupant.
        /// </summary>
        public ICommand RegularMailOccupantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMailOccupant")); }
        }
        public ICommand CertifiedMailOccupantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMailOccupant")); }
        }
        public ICommand ForeignMailOccupantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailOccupant")); }
        }
        public ICommand ForeignMailFeesOccupantCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFeesOccupant")); }
        }
        
        /// <summary>
        /// These are the same four mail tokens with the suffix CertHolder.
        /// </summary>
        public ICommand RegularMailCertHolderCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RegularMailCertHolder")); }
        }
        public ICommand CertifiedMailCertHolderCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertifiedMailCertHolder")); }
        }
        public ICommand ForeignMailCertHolderCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailCertHolder")); }
        }
        public ICommand ForeignMailFeesCertHolderCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ForeignMailFeesCertHolder")); }
        }
        
        /// <summary>
        /// From here the tokens have no common pattern. Each command still writes exactly the text
        /// in its lambda, which matches the property name without the Command suffix.
        /// </summary>
        public ICommand RedeemedWashOutCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RedeemedWashOut")); }
        }
        public ICommand AdvertisingDatesCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("AdvertisingDates")); }
        }
        public ICommand SheriffPostingFeesCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("SheriffPostingFees")); }
        }
        public ICommand NonLocalSheriffPostingCountCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("NonLocalSheriffPostingCount")); }
        }
        public ICommand NonLocalSheriffsCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("NonLocalSheriffs")); }
        }
        
        public ICommand PreviousPostageFeesPaidCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("PreviousPostageFeesPaid")); }
        }
        public ICommand CalculatedBidCreditCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CalculatedBidCredit")); }
        }
        public ICommand ReAdvertisingFeesInterestCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ReAdvertisingFeesInterest")); }
        }
        public ICommand ReAdvertisingFeesInterestForRedeemedCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ReAdvertisingFeesInterestForRedeemed")); }
        }
        public ICommand FeeInterestCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("FeeInterest")); }
        }
        public ICommand FeeInterestForRedeemedCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("FeeInterestForRedeemed")); }
        }

        public ICommand AssessedValueCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("AssessedValue")); }
        }
        public ICommand CountyHeldCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CountyHeld")); }
        }
        public ICommand NonCountyHeldCommand
        {
            get { return new SimpleDelegateCommand(()=>AddField( "NonCountyHeld")); }
        }
        public ICommand RedeemApplicantBillWashOutCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RedeemApplicantBillWashOut")); }
        }
        public ICommand RedeemReAdvertiseWashOutCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RedeemReAdvertiseWashOut")); }
        }
        public ICommand RedeemTaskCompleteWashOutCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("RedeemTaskCompleteWashOut")); }
        }
        public ICommand HighOrBaseBidCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("HighOrBaseBid")); }
        }
        public ICommand PaymentCreditCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("PaymentCredit")); }
        }
        public ICommand BidCreditAmountCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("BidCreditAmount")); }
        }
        public ICommand InitialSurplusAmountCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("InitialSurplusAmount")); }
        }
        public ICommand BaseBidCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("BaseBid")); }
        }
        public ICommand HighBidCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("HighBid")); }
        }
        public ICommand HomesteadCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("Homestead")); }
        }
        /// <summary>
        /// Month-count tokens; each one writes its token as a whole string, spelled exactly as in
        /// the property name.
        /// </summary>
        public ICommand MonthsFromOldestFeeDateToSaleDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("MonthsFromOldestFeeDateToSaleDate")); }
        }
        public ICommand MonthsFromApplicationDateToSaleDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("MonthsFromApplicationDateToSaleDate")); }
        }
        public ICommand MonthsFromCertificationDateToSaleDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("MonthsFromCertificationDateToSaleDate")); }
        }
        public ICommand MonthsFromReceivedDateToSaleDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("MonthsFromReceivedDateToSaleDate")); }
        }
        public ICommand MonthsFromSaleDateToTodayCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("MonthsFromSaleDateToToday")); }
        }
        /// <summary>
        /// Date tokens; each one writes its token as a whole string, spelled exactly as in the
        /// property name.
        /// </summary>
        public ICommand FeeDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("FeeDate")); }
        }
        public ICommand ApplicationDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ApplicationDate")); }
        }
        public ICommand ReceivedDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("ReceivedDate")); }
        }
        public ICommand CertificationDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("CertificationDate")); }
        }
        public ICommand SaleDateCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("SaleDate")); }
        }
        public ICommand PagesToRecordCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("PagesToRecord")); }
        }
        public ICommand Line7Command
        {
            get { return new SimpleDelegateCommand(() => AddField("Line7")); }
        }
        public ICommand TotalCertifiedCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("TotalCertified")); }
        }
        /// <summary>
        /// From here tokens carry a "fee:" style prefix with a colon that is not in the property
        /// name. Some differ in case too: feeAuctionRegistryFeeCommand writes
        /// "fee:auctionregistryfee" and feeReCertifyCommand writes "fee:recertify". Always check
        /// the token in the lambda, not the name.
        /// </summary>
        public ICommand feeOmittedTaxesCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:OmittedTaxes")); }
        }
        public ICommand feeSurplusClerkFeeCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:SurplusClerkFee")); }
        }
        public ICommand feeSurplusMailFeeCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:SurplusMailFee")); }
        }
        public ICommand feeSurplusOtherFeeCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:SurplusOtherFee")); }
        }
        public ICommand SingleMailFeesCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("SingleMailFees")); }
        }
        public ICommand feeAuctionRegistryFeeCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:auctionregistryfee")); }
        }
        public ICommand feeIndexCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:Index")); }
        }
        public ICommand feeLandsAvailableInterestCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:LandsAvailableInterest")); }
        }
        public ICommand feeAuctionDepositCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:AuctionDeposit")); }
        }
        public ICommand feeAuctionPaymentCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:AuctionPayment")); }
        }
        public ICommand feeLandsAvailableTotalCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:LandsAvailableTotal")); }
        }
        /// <summary>
        /// Property names drop the dots of the token. feedr513121Command writes "fee:dr513.12.1"
        /// but feedr5131211Command writes "fee:dr513.12.11", so similar names map to different
        /// tokens.
        /// </summary>
        public ICommand feedr513bidcreditCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.bidcredit")); }
        }
        /// <summary>
        /// Each prefix group (fee:, feeabl:, feel:, feeriabl:, feeril:, feeri:, feei:) has the same
        /// sixteen dr513 suffixes: 8, 8.1, 8.2, 9, 10, 10.1, 10.2, 11, 11.1, 11.2, 11.3, 12, 12.1,
        /// 12.11, 12.12 and 12.2.
        /// </summary>
        public ICommand feedr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.8")); }
        }
        public ICommand feedr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.8.1")); }
        }
        public ICommand feedr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.8.2")); }
        }
        public ICommand feedr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.9")); }
        }
        public ICommand feedr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.10")); }
        }
        public ICommand feedr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.10.1")); }
        }
        public ICommand feedr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.10.2")); }
        }
        public ICommand feedr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.11")); }
        }
        public ICommand feedr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.11.1")); }
        }
        public ICommand feedr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.11.2")); }
        }
        public ICommand feedr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.11.3")); }
        }
        public ICommand feedr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.12")); }
        }
        public ICommand feedr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.12.1")); }
        }
        public ICommand feedr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.12.11")); }
        }
        public ICommand feedr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.12.12")); }
        }
        public ICommand feedr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.12.2")); }
        }
        /// <summary>
        /// These are the same sixteen suffixes under the "feeabl:" prefix; the property names use
        /// "feeabl" without the colon.
        /// </summary>
        public ICommand feeabldr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.8")); }
        }
        public ICommand feeabldr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.8.1")); }
        }
        public ICommand feeabldr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.8.2")); }
        }
        public ICommand feeabldr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.9")); }
        }
        public ICommand feeabldr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.10")); }
        }
        public ICommand feeabldr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.10.1")); }
        }
        public ICommand feeabldr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.10.2")); }
        }
        public ICommand feeabldr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.11")); }
        }
        public ICommand feeabldr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.11.1")); }
        }
        public ICommand feeabldr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.11.2")); }
        }
        public ICommand feeabldr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.11.3")); }
        }
        public ICommand feeabldr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.12")); }
        }
        public ICommand feeabldr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.12.1")); }
        }
        public ICommand feeabldr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.12.11")); }
        }
        public ICommand feeabldr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.12.12")); }
        }
        public ICommand feeabldr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeabl:dr513.12.2")); }
        }
        /// <summary>
        /// These are the same sixteen suffixes under the "feel:" prefix.
        /// </summary>
        public ICommand feeldr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.8")); }
        }
        public ICommand feeldr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.8.1")); }
        }
        public ICommand feeldr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.8.2")); }
        }
        public ICommand feeldr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.9")); }
        }

        public ICommand feeldr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.10")); }
        }
        public ICommand feeldr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.10.1")); }
        }
        public ICommand feeldr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.10.2")); }
        }
        public ICommand feeldr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.11")); }
        }
        public ICommand feeldr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.11.1")); }
        }

        public ICommand feeldr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.11.2")); }
        }
        public ICommand feeldr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.11.3")); }
        }
        public ICommand feeldr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.12")); }
        }
        public ICommand feeldr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.12.1")); }
        }
        public ICommand feeldr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.12.11")); }
        }
        public ICommand feeldr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.12.12")); }
        }
        public ICommand feeldr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feel:dr513.12.2")); }
        }
        
        /// <summary>
        /// These are the same sixteen suffixes under the "feeriabl:" prefix.
        /// </summary>
        public ICommand feeriabldr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.8")); }
        }
        public ICommand feeriabldr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.8.1")); }
        }
        public ICommand feeriabldr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.8.2")); }
        }
        public ICommand feeriabldr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.9")); }
        }
        public ICommand feeriabldr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.10")); }
        }
        public ICommand feeriabldr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.10.1")); }
        }
        public ICommand feeriabldr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.10.2")); }
        }

        public ICommand feeriabldr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.11")); }
        }
        public ICommand feeriabldr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.11.1")); }
        }
        public ICommand feeriabldr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.11.2")); }
        }
        public ICommand feeriabldr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.11.3")); }
        }
        public ICommand feeriabldr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.12")); }
        }
        public ICommand feeriabldr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.12.1")); }
        }
        public ICommand feeriabldr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.12.11")); }
        }
        public ICommand feeriabldr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.12.12")); }
        }
        public ICommand feeriabldr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeriabl:dr513.12.2")); }
        }

        /// <summary>
        /// These are the same sixteen suffixes under the "feeril:" prefix.
        /// </summary>
        public ICommand feerildr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.8")); }
        }
        public ICommand feerildr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.8.1")); }
        }
        public ICommand feerildr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.8.2")); }
        }
        public ICommand feerildr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.9")); }
        }

        public ICommand feerildr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.10")); }
        }
        public ICommand feerildr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.10.1")); }
        }
        public ICommand feerildr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.10.2")); }
        }
        public ICommand feerildr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.11")); }
        }
        public ICommand feerildr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.11.1")); }
        }

        public ICommand feerildr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.11.2")); }
        }
        public ICommand feerildr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.11.3")); }
        }
        public ICommand feerildr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.12")); }
        }
        public ICommand feerildr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.12.1")); }
        }
        public ICommand feerildr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.12.11")); }
        }
        public ICommand feerildr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.12.12")); }
        }
        public ICommand feerildr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeril:dr513.12.2")); }
        }

        /// <summary>
        /// These are the same sixteen suffixes under the "feeri:" prefix.
        /// </summary>
        public ICommand feeridr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.8")); }
        }
        public ICommand feeridr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.8.1")); }
        }
        public ICommand feeridr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.8.2")); }
        }
        public ICommand feeridr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.9")); }
        }
        public ICommand feeridr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.10")); }
        }
        public ICommand feeridr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.10.1")); }
        }
        public ICommand feeridr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.10.2")); }
        }

        public ICommand feeridr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.11")); }
        }
        public ICommand feeridr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.11.1")); }
        }
        public ICommand feeridr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.11.2")); }
        }
        public ICommand feeridr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.11.3")); }
        }
        public ICommand feeridr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.12")); }
        }
        public ICommand feeridr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.12.1")); }
        }
        public ICommand feeridr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.12.11")); }
        }
        public ICommand feeridr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.12.12")); }
        }
        public ICommand feeridr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feeri:dr513.12.2")); }
        }

        /// <summary>
        /// These are the same sixteen suffixes under the "feei:" prefix.
        /// </summary>
        public ICommand feeidr5138Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.8")); }
        }
        public ICommand feeidr51381Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.8.1")); }
        }
        public ICommand feeidr51382Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.8.2")); }
        }
        public ICommand feeidr5139Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.9")); }
        }
        public ICommand feeidr51310Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.10")); }
        }
        public ICommand feeidr513101Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.10.1")); }
        }
        public ICommand feeidr513102Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.10.2")); }
        }

        public ICommand feeidr51311Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.11")); }
        }
        public ICommand feeidr513111Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.11.1")); }
        }
        public ICommand feeidr513112Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.11.2")); }
        }
        public ICommand feeidr513113Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.11.3")); }
        }
        public ICommand feeidr51312Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.12")); }
        }
        public ICommand feeidr513121Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.12.1")); }
        }
        public ICommand feeidr5131211Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.12.11")); }
        }
        public ICommand feeidr5131212Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.12.12")); }
        }
        public ICommand feeidr513122Command
        {
            get { return new SimpleDelegateCommand(() => AddField("feei:dr513.12.2")); }
        }

        /// <summary>
        /// Later "fee:" suffixes from dr513.13 to dr513.19.2. These line up with most of the codes
        /// that make CanChangeAddWithNewCase false, though that switch lists its own codes
        /// separately.
        /// </summary>
        public ICommand feedr51313Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.13")); }
        }
        public ICommand feedr51314Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.14")); }
        }
        public ICommand feedr51315Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.15")); }
        }
        public ICommand feedr51316Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.16")); }
        }
        public ICommand feedr51317Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.17")); }
        }
        public ICommand feedr51318Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.18")); }
        }
        public ICommand feedr51319Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.19")); }
        }
        public ICommand feedr513191Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.19.1")); }
        }
        public ICommand feedr513192Command
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:dr513.19.2")); }
        }
        public ICommand feeReCertifyCommand
        {
            get { return new SimpleDelegateCommand(() => AddField("fee:recertify")); }
        }
        /// <summary>
        /// Replaces the whole VariableName instead of appending. For example, after AddChild
        /// creates a line with "", pressing CertifiedMailOwner sets it to "CertifiedMailOwner". The
        /// getter can resolve to the first line, so a selected fee with at least one line is
        /// needed. Nothing is saved until the next Save.
        /// </summary>
        private void AddField(string field)
        {
            this.SelectedFeeDisbursement.VariableName = field;
        }

        public ICommand ExportCommand
        {
            get { return new SimpleDelegateCommand(Export); }
        }
        /// <summary>
        /// These are the default folders behind ExportPath and ImportPath, and GetFiles reads from
        /// the import one.
        /// </summary>
        private string _exportPath = @"c:\ExportFees\";
        private string _importPath = @"c:\ImportFees\";

        /// <summary>
        /// Saves and hides the line editor before opening the export window, so the window works
        /// from stored values.
        /// </summary>
        private void Export()
        {
            SaveChild();
            NavigationController.ShowFeeExportWindow();
        }

        /// <summary>
        /// Unlike most setters here, this one checks PropertyChanged for null before raising the
        /// notice.
        /// </summary>
        public string ExportPath
        {
            get { return _exportPath; }
            set
            {
                _exportPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExportPath"));
                }
            }
        }

        /// <summary>
        /// Read by GetFees as the folder to scan for fee XML files.
        /// </summary>
        public string ImportPath
        {
            get { return _importPath; }
            set
            {
                _importPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImportPath"));
                }
            }
        }

        public ICommand ImportCommand
        {
            get { return new SimpleDelegateCommand(Import); }
        }
        
        /// <summary>
        /// Fees is cleared only after the import window call returns. The next read of Fees then
        /// reloads the list from FeeService, so any imported fees appear.
        /// </summary>
        private void Import()
        {
            SaveChild();
            NavigationController.ShowFeeImportWindow();
            Fees = null;
        }

        /// <summary>
        /// An empty ImportPath, as judged by IsEmpty, gives an empty list without touching the
        /// disk. Otherwise each *.xml file found directly in the folder, not in subfolders, becomes
        /// one FeeDTO, in the order Directory.GetFiles returns them.
        /// </summary>
        private List<FeeDTO> GetFees()
        {
            if (ImportPath.IsEmpty())
            {
                return new List<FeeDTO>();
            }
            List<FeeDTO> fees = new List<FeeDTO>();
            FeeDTO f = null;
            string importPath = ImportPath;

            // The folder is created when missing so that GetFiles does not throw. A newly created
            // folder gives an empty list.
            if (!Directory.Exists(importPath))
            {
                Directory.CreateDirectory(importPath);
            }
            foreach (var fi in Directory.GetFiles(importPath, "*.xml"))
            {
                // Each file is loaded whole. An exception from LoadXMLFromFile stops the loop, and
                // no partial list is returned.
                f = FeeDTO.LoadXMLFromFile(fi);
                fees.Add(f);
            }
            return fees;
        }
    }
}

/*
 * Backs an admin screen for editing document types, where one item of a lazily loaded list is
 * selected and edits to it are written back through Save. Save runs on the Closing event, before
 * Add and Duplicate, and before each of the four navigation commands, so pending edits to the
 * current selection are stored before the selection or the screen changes. The _deleting flag
 * makes Save a no-op while Delete is running. Setting SelectedDocumentType scrolls the grid of the
 * DocumentTypesView instance to the new item.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TaxDeed.WPF.ClientServices;
using TaxDeed.ServiceAgent;
using TaxDeed.Domain.Entities;
using System;
using System.Windows.Controls;
using System.Windows;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.WPF.Events;
using System.Collections.Generic;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class DocumentTypesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private DocumentType _selectedDocumentType;
        private ObservableCollection<DocumentType> _DocumentTypes;
        /// <summary>
        /// Filled on the first read of Users from UserService.GetAll, unsorted; nothing else in
        /// this class reads it.
        /// </summary>
        private ObservableCollection<User> _users;
        /// <summary>
        /// True only inside Delete's try block, so any Save that runs while the item is being
        /// removed returns without writing it back.
        /// </summary>
        private bool _deleting;

        public event PropertyChangedEventHandler PropertyChanged;

        public DocumentTypesViewModel()
        {
            // In the designer no event is subscribed, so the Closing handler is only wired up at
            // runtime.
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }
        }
      
        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Removes the same Closing handler the constructor added; both calls must pass the same
        /// method for the unsubscribe to match.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        public ICommand ShowAuditsCommand
        {
            // Each read of this property builds a new command instance around ShowAudits.
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Audits open only for a selected item whose Id is above zero; otherwise nothing
                // opens, but IsBusy still goes true and then back to false.
                if (SelectedDocumentType != null && SelectedDocumentType.Id > 0)
                {
                    // The entity name maps to a list of ids; with Id 42 selected this is {
                    // "DocumentType": [42] }.
                    var parms = new Dictionary<string, List<long>>
                    {
                        { "DocumentType", new List<long> { SelectedDocumentType.Id } }
                    };
                    NavigationController.ShowAuditWindow(parms, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The bool argument is ignored; closing only saves the current selection.
        /// </summary>
        private void Closing(bool value)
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
        public DocumentType SelectedDocumentType
        {
            get
            {
                // With nothing selected, the first item of DocumentTypes becomes the selection,
                // and reading DocumentTypes here triggers its load on first use; an empty list
                // leaves the result null.
                if (_selectedDocumentType == null)
                {
                    if (DocumentTypes != null)
                    {
                        if (DocumentTypes.Count > 0)
                        {
                            _selectedDocumentType = DocumentTypes[0];
                        }
                    }
                }
                return _selectedDocumentType;
            }
            set
            {
                _selectedDocumentType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocumentType"));

                // After Add or Duplicate appends an item at the end of the list, this brings it
                // into view in the grid.
                if (value != null)
                {
                    var control = DocumentTypesView.GetInstance().DocumentTypesGrid as GridViewDataControl;
                    control.ScrollIntoView(value);
                }
            }
        }

        public ObservableCollection<DocumentType> DocumentTypes
        {
            get
            {
                if (_DocumentTypes == null)
                {
                    // Loaded once, on first read, sorted by Code ascending; items added later by
                    // Add or Duplicate are appended at the end, not placed in Code order.
                    _DocumentTypes = new ObservableCollection<DocumentType>(
                        ServiceLocator.DocumentTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                }
                return _DocumentTypes;
            }
            set
            {
                _DocumentTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentTypes"));
            }
        }
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(
                        ServiceLocator.UserService.GetAll());
                }
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }
        private void Save()
        {
            // Save does nothing when no one is logged in, during a delete, or with no selection;
            // otherwise the whole selected entity goes to ModifyAndUpdateDBCopy, logged before and
            // after.
            if (!Singleton.LoggedIn)
            {
                return;
            }
            if (_deleting)
            {
                return;
            }

            if (SelectedDocumentType != null)
            {
                TraceLogging.LogInfo("Save DocumentType - Start " + SelectedDocumentType);
                ServiceLocator.DocumentTypeService.ModifyAndUpdateDBCopy(SelectedDocumentType);
                TraceLogging.LogInfo("Save DocumentType - End");
            }
        }
        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Stores edits to the original before the selection moves to the copy.
            Save();
            if (SelectedDocumentType != null)
            {
                var newSelectedDocumentType = SelectedDocumentType.CopyWithoutIDs();
                // Only Description is changed, with no separator, so "Deed" becomes "DeedCopy";
                // Code is copied unchanged.
                newSelectedDocumentType.Description += "Copy";
                // The copy goes to the service first, then into the local list, then becomes the
                // selection, which raises the change and scrolls the grid.
                ServiceLocator.DocumentTypeService.Add(newSelectedDocumentType);
                DocumentTypes.Add(newSelectedDocumentType);
                SelectedDocumentType = newSelectedDocumentType;
            }
        }
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }
        private void Add()
        {
            Save();
            // Every new type starts with Code "new", is active with redaction on, and has the
            // remaining flags off; repeated Adds create several items with the same Code, since
            // nothing here checks for one.
            var newSelectedDocumentType = new DocumentType();
            newSelectedDocumentType.Code = "new";
            newSelectedDocumentType.Active = true;
            newSelectedDocumentType.CanERecord = false;
            newSelectedDocumentType.Redaction = true;
            newSelectedDocumentType.StampImage = false;
            newSelectedDocumentType.AddWithNewCase = false;
            newSelectedDocumentType.HideFromWeb = false;
            ServiceLocator.DocumentTypeService.Add(newSelectedDocumentType);
            DocumentTypes.Add(newSelectedDocumentType);
            SelectedDocumentType = newSelectedDocumentType;
        }
        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }
        private void Delete()
        {
            // Nothing is deleted when no document type is selected. The confirmation text shows its Code.
            if (SelectedDocumentType == null)
            {
                return;
            }
            var messageBoxResult = _messageBoxService.Show("Are you sure you want to delete: " +
                SelectedDocumentType.Code + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo);

            // Only an explicit No cancels; any other result goes on to delete.
            if (messageBoxResult == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            try
            {
                // The flag is cleared in finally, so Save works again even if the service Delete
                // throws.
                _deleting = true;
                ServiceLocator.DocumentTypeService.Delete(SelectedDocumentType);
                // Removal from the local list happens only after the service call returns; if that
                // call throws, the item stays in the list.
                DocumentTypes.Remove(SelectedDocumentType);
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
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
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
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Navigation buttons bound to this hide when no case is loaded.
                if (!NavigationController.CurrentCaseLoaded) { return Visibility.Collapsed; }

                return Visibility.Visible;
            }
        }
    }
}

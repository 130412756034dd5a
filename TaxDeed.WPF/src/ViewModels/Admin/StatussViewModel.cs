/*
 * Backs the status administration screen: statuses ordered by Code and users are loaded from
 * services on first read, and one status is kept selected. Commands add, duplicate, delete, save,
 * audit and navigate. Save writes back only the selected status. The Closing event and each
 * navigation command call Save first, so edits are saved before the screen is left. Delete sets
 * _deleting so that any Save reached during it returns without writing. Assigning a selection
 * scrolls the grid of the view returned by StatusView.GetInstance to that row.
 */
using TaxDeed.Domain.Entities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels.Admin
{
  public class StatussViewModel : ViewModelBase, INotifyPropertyChanged
  {
    private bool _isBusy;
    private Status _selectedStatus;

    private ObservableCollection<Status> _Statuss;
    private ObservableCollection<User> _users;


    private bool _deleting;

    public event PropertyChangedEventHandler PropertyChanged;

    public StatussViewModel()
    {
      if (!NavigationController.IsInDesignMode)
        SubScribeToEvents();
    }

    private void SubScribeToEvents()
    {
      GetEvent<Events.Closing>().Subscribe(Closing);
    }

    public override void UnSubscribeToEvents()
    {
      GetEvent<Events.Closing>().Unsubscribe(Closing);
    }

    public ICommand ShowAuditsCommand
    {
      get { return new DelegateCommand(ShowAudits); }
    }
    private void ShowAudits()
    {
      try
      {
        IsBusy = true;
        // Audits open only for a selected status with an Id above zero, passed under a single key,
        // e.g. Id 7 gives {"Status": [7]}; IsBusy is reset in finally either way.
        if (SelectedStatus != null && SelectedStatus.Id > 0)
        {
          Dictionary<string, List<long>> parameters = new Dictionary<string, List<long>>
       {
          {"Status", new List<long> {SelectedStatus.Id}},
       };
          NavigationController.ShowAuditWindow(parameters, "Audits");
        }
      }
      finally
      {
        IsBusy = false;
      }
    }

    /// <summary>
    /// Any closing notification saves; the bool argument is not used.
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

    public Status SelectedStatus
    {
      get
      {
        // With no selection yet, the first status becomes selected, which triggers the lazy load
        // of Statuss; an empty list leaves it null.
        if (_selectedStatus == null && Statuss != null && Statuss.Count > 0)
        {
          _selectedStatus = Statuss[0];
        }
        return _selectedStatus;
      }
      set
      {
        _selectedStatus = value;
        PropertyChanged(this, new PropertyChangedEventArgs("SelectedStatus"));
        if (value != null)
          StatusView.GetInstance().StatussGrid.ScrollIntoView(value);
      }
    }

    public ObservableCollection<Status> Statuss
    {
      get
      {
        // Fetched once through GetAllAndUpdateDBCopy and ordered by Code; the setter replaces the
        // whole list and notifies.
        if (_Statuss == null)
          _Statuss = new ObservableCollection<Status>(ServiceLocator.StatusService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
        return _Statuss;
      }
      set
      {
        _Statuss = value;
        PropertyChanged(this, new PropertyChangedEventArgs("Statuss"));
      }
    }

    public ObservableCollection<User> Users
    {
      get
      {
        if (_users == null)
          _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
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

    /// <summary>
    /// Returns without writing when logged out, while Delete runs, or with no selection; no
    /// case-reload flag is set here.
    /// </summary>
    private void Save()
    {
      if (!Singleton.LoggedIn)
        return;
      if (_deleting)
        return;
      if (SelectedStatus == null)
        return;

      TraceLogging.LogInfo("Save Status - Start " + SelectedStatus);
      ServiceLocator.StatusService.ModifyAndUpdateDBCopy(SelectedStatus);
      TraceLogging.LogInfo("Save Status - End");
    }

    public ICommand DuplicateCommand
    {
      get { return new DelegateCommand(Duplicate); }
    }

    private void Duplicate()
    {
      // Pending edits of the source are saved before copying; the copy's code gets "Copy"
      // appended, e.g. "PAID" becomes "PAIDCopy", then it is added, listed and selected.
      Save();
      if (SelectedStatus == null)
        return;

      var entity = SelectedStatus.CopyWithoutIDs();
      entity.Code += "Copy";
      ServiceLocator.StatusService.Add(entity);
      Statuss.Add(entity);
      SelectedStatus = entity;
    }

    public ICommand AddCommand
    {
      get { return new SimpleDelegateCommand(Add); }
    }

    private void Add()
    {
      Save();
      // New statuses start with code "new", active and not hidden from the web.
      Status entity = new Status()
      {
        Code = "new",
        Active = true,
        HideFromWeb = false,
      };
      ServiceLocator.StatusService.Add(entity);
      Statuss.Add(entity);
      SelectedStatus = entity;
    }


    public ICommand DeleteCommand
    {
      get { return new SimpleDelegateCommand(Delete); }
    }

    private void Delete()
    {
      // Nothing to delete when no status is selected.
      if (SelectedStatus == null)
        return;
      // Only an explicit No cancels the delete.
      if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedStatus.Code + "?",
        "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
        return;

      try
      {
        // Held true across the service delete and the list removal, then cleared in finally even
        // on an exception.
        _deleting = true;
        ServiceLocator.StatusService.Delete(SelectedStatus);
        Statuss.Remove(SelectedStatus);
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
      // Saves, then navigates, with no busy state or dispatcher pump.
      Save();
      NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
    }

    public Visibility CurrentCaseLoaded
    {
      get
      {
        // Visible only when the navigation controller reports a loaded current case.
        if (!NavigationController.CurrentCaseLoaded)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }
  }
}

/*
 * Backs the sheriff administration screen: it loads sheriffs, users, GL numbers and states from
 * services on first read and keeps one sheriff selected. It exposes commands to add, duplicate,
 * delete, save, audit and navigate. Save writes back only the selected sheriff and flags the
 * current case for reload. The Closing event and each workspace or menu navigation command call
 * Save before acting. Delete sets _deleting so that any Save reached meanwhile returns without
 * writing. Selecting a sheriff scrolls the grid of the view returned by SheriffsView.GetInstance
 * to that row.
 */
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;
using System.Linq;
using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels.Admin
{
  public class SheriffsViewModel : ViewModelBase, INotifyPropertyChanged
  {
    private ObservableCollection<GLNumber> _GLNumbers;

    private bool _isBusy;
    private Sheriff _selectedSheriff;

    private ObservableCollection<Sheriff> _Sheriffs;
    private ObservableCollection<User> _users;
    private ObservableCollection<string> _states;

    /// <summary>
    /// True only while Delete runs; Save checks it and returns early.
    /// </summary>
    private bool _deleting;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The Closing handler is attached only outside the designer, so design-time instances never
    /// save; UnSubscribeToEvents removes the same handler.
    /// </summary>
    public SheriffsViewModel()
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
        // Only a selected sheriff with an Id above zero is audited; otherwise nothing opens, but
        // IsBusy still goes on and back off.
        if (SelectedSheriff != null && SelectedSheriff.Id > 0)
        {
          // The audit window gets one key mapped to a one-element list, e.g. Id 42 gives
          // {"Sheriff": [42]}.
          Dictionary<string, List<long>> parameters = new Dictionary<string, List<long>>
          {
             {"Sheriff", new List<long> {SelectedSheriff.Id}},
          };
          NavigationController.ShowAuditWindow(parameters, "Audits");
        }
      }
      finally
      {
        IsBusy = false;
      }
    }

    public ObservableCollection<GLNumber> GLNumbers
    {
      get
      {
        // Fetched from the GL number service on the first read only; later reads return the same
        // collection until the setter replaces it.
        if (_GLNumbers == null)
          _GLNumbers = new ObservableCollection<GLNumber>(ServiceLocator.GLNumberService.GetAll());
        return _GLNumbers;
      }
      set
      {
        _GLNumbers = value;
        PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
      }
    }

    /// <summary>
    /// The bool argument is ignored; any closing notification saves the selected sheriff.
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

    public Sheriff SelectedSheriff
    {
      get
      {
        // With no selection yet, the first sheriff is picked, which also forces the lazy load of
        // Sheriffs; an empty list leaves it null.
        if (_selectedSheriff == null && Sheriffs != null && Sheriffs.Count > 0)
        {
          _selectedSheriff = Sheriffs[0];
        }
        return _selectedSheriff;
      }
      set
      {
        _selectedSheriff = value;
        PropertyChanged(this, new PropertyChangedEventArgs("SelectedSheriff"));
        if (value != null)
          SheriffsView.GetInstance().SheriffsGrid.ScrollIntoView(value);
      }
    }

    public ObservableCollection<Sheriff> Sheriffs
    {
      get
      {
        // Loaded once through GetAllAndUpdateDBCopy and sorted by SheriffName.
        if (_Sheriffs == null)
          _Sheriffs = new ObservableCollection<Sheriff>(
            ServiceLocator.SheriffService.GetAllAndUpdateDBCopy().OrderBy(t => t.SheriffName));
        return _Sheriffs;
      }
      set
      {
        _Sheriffs = value;
        PropertyChanged(this, new PropertyChangedEventArgs("Sheriffs"));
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

    public ObservableCollection<string> States
    {
      get
      {
        if (_states == null)
          _states = Singleton.GetStates();

        return _states;
      }
      set
      {
        _states = value;
        PropertyChanged(this, new PropertyChangedEventArgs("States"));
      }
    }


    public ICommand SaveCommand
    {
      get { return new SimpleDelegateCommand(Save); }
    }

    /// <summary>
    /// Each early return skips both the write and the reload flag.
    /// </summary>
    private void Save()
    {
      if (!Singleton.LoggedIn)
        return;
      if (_deleting)
        return;
      if (SelectedSheriff == null)
        return;

      TraceLogging.LogInfo("Save Sheriff - Start " + SelectedSheriff);
      ServiceLocator.SheriffService.ModifyAndUpdateDBCopy(SelectedSheriff);
      // OpenCurrentCase reads this flag to decide whether to show the busy state before
      // navigating.
      Singleton.NeedToReloadCase = true;
      TraceLogging.LogInfo("Save Sheriff - End");
    }

    public ICommand DuplicateCommand
    {
      get { return new DelegateCommand(Duplicate); }
    }

    private void Duplicate()
    {
      // Saving first persists pending edits of the source sheriff before it is copied.
      Save();
      if (SelectedSheriff == null)
        return;

      var entity = SelectedSheriff.CopyWithoutIDs();
      // For example, code "ABC" becomes "ABCCopy"; the copy is then added through the service,
      // appended to the list and selected, which scrolls the grid to it.
      entity.Code += "Copy";
      ServiceLocator.SheriffService.Add(entity);
      Sheriffs.Add(entity);
      SelectedSheriff = entity;
    }

    public ICommand AddCommand
    {
      get { return new SimpleDelegateCommand(Add); }
    }

    private void Add()
    {
      // The current selection is saved before the new sheriff, with code "new", replaces it
      // through the same add, append and select order as Duplicate.
      Save();
      Sheriff entity = new Sheriff();
      entity.Code = "new";
      ServiceLocator.SheriffService.Add(entity);
      Sheriffs.Add(entity);
      SelectedSheriff = entity;
    }


    public ICommand DeleteCommand
    {
      get { return new SimpleDelegateCommand(Delete); }
    }

    private void Delete()
    {
      // With nothing selected there is nothing to delete.
      if (SelectedSheriff == null)
        return;
      // Only a No answer cancels; any other result goes on to delete.
      if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedSheriff.SheriffName + "?",
          "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
        return;

      try
      {
        // The flag stays set through the service delete and the list removal, and finally clears
        // it even if either throws.
        _deleting = true;
        ServiceLocator.SheriffService.Delete(SelectedSheriff);
        Sheriffs.Remove(SelectedSheriff);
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
      try
      {
        Save();
        // Only when NeedToReloadCase is set does the busy flag go up, and DoEvents lets the UI
        // show it before navigation blocks.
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
    /// Invokes an empty delegate synchronously at Background priority, so the dispatcher first runs
    /// queued higher-priority work such as rendering before this returns.
    /// </summary>
    public static void DoEvents()
    {
      System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
    }

    public Visibility CurrentCaseLoaded
    {
      get
      {
        if (!NavigationController.CurrentCaseLoaded)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }
  }
}

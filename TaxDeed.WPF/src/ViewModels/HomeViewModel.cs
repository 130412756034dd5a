/*
 * Backs the home screen's login panel: it lists the configured connections, picks a default one,
 * and on login authenticates through the service layer, then gates entry on a minimum build check
 * and an operating system check before marking the shared session state as logged in. The
 * visibility properties, the enabled state of the navigation commands and the case label all read
 * the session flag held in Singleton, so Login and Logout raise change notifications for them
 * after the flag changes. Selecting a connection recolors the main window's bottom bar. A few
 * reserved login names run licensing or preferences actions instead of logging in.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;
using System.IO;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.Events;
using TaxDeed.Application.Custom;
using System.Collections.Generic;
using TaxDeed.WPF.Views;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;
using System.Windows.Media;
using System.Configuration;
using System.Windows.Controls;

namespace TaxDeed.WPF.ViewModels
{
  public class HomeViewModel : ViewModelBase, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    Visibility _logonError = Visibility.Hidden;
    private bool? _userGuideVisible;
    /// <summary>
    /// UseWindowsLogin is restored before the login name because the LoginName getter returns the
    /// network login when that flag is set. The saved login is restored only when nothing has been
    /// typed yet and no clearlogin.txt sits beside the executable.
    /// </summary>
    public HomeViewModel()
    {
      // With a debugger attached the password field starts filled, and Login leaves it in place in
      // that case.
      if (System.Diagnostics.Debugger.IsAttached)
        Password = "z";

      UseWindowsLogin = Settings.Default.UseWindowsLogin;
      if (_loginName == "" && !ClearLogin)
        LoginName = Settings.Default.ConnectionLogin;

    }

    public string Copyright
    {
      get
      {
        Assembly thisAssem = Assembly.GetExecutingAssembly();
        object[] attribs = thisAssem.GetCustomAttributes(false);
        foreach (object o in attribs)
        {
          if (o.GetType() == typeof(AssemblyCopyrightAttribute))
          {
            AssemblyCopyrightAttribute attrib = (AssemblyCopyrightAttribute)o;
            return attrib.Copyright;
          }
        }
        return string.Empty;
      }
    }

    public bool IsLoggedIn()
    {
      return Singleton.LoggedIn;
    }

    /// <summary>
    /// LoginVisible and LogoutVisible are exact opposites computed from the session flag and hold
    /// no state, so whoever changes the flag must raise PropertyChanged for both.
    /// </summary>
    public Visibility LoginVisible
    {
      get
      {
        if (Singleton.LoggedIn)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    public Visibility LogoutVisible
    {
      get
      {
        if (!Singleton.LoggedIn)
          return Visibility.Collapsed;
        return Visibility.Visible;
      }
    }

    public ICommand LoginCommand { get { return new SimpleDelegateCommand(Login); } }

    public Visibility LogonError
    {
      get { return _logonError; }
      set {
        _logonError = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LogonError"));
      }
    }

    public ICommand ShowConnectionInfoCommand { get { return new DelegateCommand(ShowConnectionInfo); } }

    /// <summary>
    /// Delegates to the selected connection, so SelectedConnection must be set before this command
    /// runs.
    /// </summary>
    private void ShowConnectionInfo()
    {
      SelectedConnection.ShowConnectionInfo();
    }

    /// <summary>
    /// Reads and writes Singleton.ConnectionInfo rather than a field, so other code that reads
    /// Singleton sees the same text.
    /// </summary>
    public string ConnectionInfo
    {
      get { return Singleton.ConnectionInfo; }
      set
      {
        Singleton.ConnectionInfo = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ConnectionInfo"));
      }
    }

    public string TaxDeedInfo
    {
      get { return "TaxSmart " + Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    public string VersionInfo
    {
      get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    public ICommand ShowUserGuideCommand { get { return new DelegateCommand(ShowUserGuide); } }

    /// <summary>
    /// Opens the guide PDF from the executable's folder with whatever program the shell associates
    /// with PDF files.
    /// </summary>
    private void ShowUserGuide()
    {
      string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

      string pdfPath = path + "\\TaxSmartUserGuide.pdf";

      System.Diagnostics.Process.Start(pdfPath);
    }

    /// <summary>
    /// The file is checked only on the first read and the answer is cached in the nullable field,
    /// so a guide added or removed later goes unnoticed by this instance.
    /// </summary>
    public bool UserGuideVisible
    {
      get
      {
        if (!_userGuideVisible.HasValue)
        {
          string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

          string pdfPath = path + "\\TaxSmartUserGuide.pdf";

          _userGuideVisible = File.Exists(pdfPath);
        }
        return _userGuideVisible.GetValueOrDefault();
      }
    }

    /// <summary>
    /// Returns without doing anything when no connection is selected. Otherwise the login name is
    /// trimmed and lowercased and compared against reserved words before any authentication, so for
    /// example " EvalLicense " runs the license action and never reaches the server.
    /// </summary>
    public void Login()
    {
      if (SelectedConnection == null)
        return;

      if (LoginName.NullSafeTrim().ToLower() == "evallicense")
      {
        EvalLicense();
        return;
      }

      if (LoginName.NullSafeTrim().ToLower() == "manuallicense")
      {
        ManualLicense();
        return;
      }

      if (LoginName.NullSafeTrim().ToLower() == "autolicense")
      {
        AutoLicense();
        return;
      }

      if (LoginName.NullSafeTrim().ToLower() == "preferences")
      {
        // AllowPreferencesView is raised only for the duration of the navigation and is reset in
        // finally even if navigation throws.
        try
        {
          Singleton.AllowPreferencesView = true;
          ShowPreferences();
        }
        finally
        {
          Singleton.AllowPreferencesView = false;
        }
        return;
      }

      // IsBusy is cleared in the outer finally block, so every exit below, including the early
      // returns after a failed version or OS check, turns it off and refreshes the case label.
      IsBusy = true;
      try
      {
        // The selected connection is updated in place with the typed credentials and the
        // Windows-authentication choice before it is handed to the logon call.
        SelectedConnection.EncryptPasswordIfNeeded();
        SelectedConnection.UserName = LoginName;
        SelectedConnection.Password = Password;
        _selectedConnection.UseWindowsAuthentication = UseWindowsLogin;
        var attempt = ServiceLocator.Logon(SelectedConnection);
        if (attempt.LoginAttempResult)
        {
          // The current workstation record is resolved from the full workstation list, and both
          // gate checks below read its version and operating system.
          List<WorkStation> workstations = ServiceLocator.WorkStationService.GetAll();
          WorkStation currentWorkStation = WorkStation.GetCurrentUpdatedWorkStation(workstations);

          //Check the connection for a Minimum Build
          try
          {
            string minimumWinLogicVersion = attempt.MinWinVersion.NullSafeTrim();
            //only work with 4-token versions
            string[] parts = minimumWinLogicVersion.Split('.');
            if (parts.Length == 4)
            {
              string[] workstationParts = currentWorkStation.ApplicationVersion.NullSafeTrim().Split('.');
              if (workstationParts.Length == 4)
              {
                int partAsNum = 0;
                int workIntVer = 0;
                for (int i = 0; i < 4; i++)
                {
                  //clear out the variables to avoid sticking
                  partAsNum = 0;
                  workIntVer = 0;
                  int.TryParse(parts[i], out partAsNum);
                  int.TryParse(workstationParts[i], out workIntVer);
                  if (workIntVer < partAsNum) //minimum greater than workstation.  Don't proceed
                  {
                    // A rejection marks the attempt failed, shows the error marker and a message,
                    // then returns; the finally block still clears IsBusy.
                    attempt.LoginAttempResult = false;
                    attempt.LoginFailureReason = "Minimum Required Version is " + minimumWinLogicVersion;
                    LogonError = Visibility.Visible;
                    _messageBoxService.Show(attempt.LoginFailureReason, "Login Failure");
                    return;
                  }

                  if (workIntVer > partAsNum) //workstation probably greater than minimum version.  Move ahead
                  {
                    break;
                  }
                  //if they are the same, move to next number and see.                  
                }
              }
            }
          }
          catch
          {
          }
          //Read the o/s check override day from the application configuration
          string checkDay = System.Configuration.ConfigurationManager.AppSettings["oscheck"] ?? "";
          // A workstation whose OS string contains "windows xp", case ignored, is refused unless
          // the oscheck app setting equals today's day of the month as an unpadded number. For
          // example "7" matches on the 7th but "07" does not, and a missing setting reads as empty
          // and so never matches.
          if (currentWorkStation.OSVersion.NullSafeTrim().ToLower().IndexOf("windows xp") > -1)
          {
            //Check for override flag for users to allow them to logon
            if (checkDay.NullSafeTrim() != DateTime.Now.Day.ToString())
            {
              attempt.LoginAttempResult = false;
              attempt.LoginFailureReason = currentWorkStation.OSVersion+" is not supported";
              LogonError = Visibility.Visible;
              _messageBoxService.Show(attempt.LoginFailureReason, "Login Failure");
              return;
            }
          }

          (MainWindow.GetInstance().DataContext as MainViewModel).ReadOnlyUser=TaxDeedConnection.ReadOnlyUser;

          // The flag is set before the notifications because LoginVisible and LogoutVisible are
          // computed from it.
          Singleton.LoggedIn = true;
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LoginVisible"));
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LogoutVisible"));
          // Assigning through the property also writes Singleton.ConnectionInfo, and the window
          // title below then embeds that same text after the assembly version.
          ConnectionInfo = attempt.UserName + " | " + attempt.FriendlyConnectionName;
          Stamps.LoggedInUserId = attempt.UserID;
          MainWindow.GetInstance().Title = "TaxSmart " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "  (" + ConnectionInfo + ")";
          LogonError = Visibility.Hidden;
          // The typed login name is persisted only for non-Windows logins, since under Windows
          // login LoginName returns the network login instead. Save writes all three settings
          // together.
          Settings.Default.ConnectionName = attempt.FriendlyConnectionName;
          if (!UseWindowsLogin)
            Settings.Default.ConnectionLogin = LoginName;
          Settings.Default.UseWindowsLogin = UseWindowsLogin;

          Settings.Default.Save();

          // Each external link is shown only when its server setting is non-empty.
          var retriever = new Setting.Retriever(ServiceLocator.SettingService.GetAll());
          var propLink = retriever.GetValueForKey("PropertyAppraiserLink");
          var taxLink = retriever.GetValueForKey("TaxCollectorLink");
          Singleton.PropLinkVisible = !propLink.IsEmpty();
          Singleton.TaxLinkVisible = !taxLink.IsEmpty();

          // The password is cleared after a successful login, except under a debugger.
          if (!System.Diagnostics.Debugger.IsAttached)
            Password = "";

          // The receipt display format is copied into a static from the session settings. The main
          // view model's timer, started on the next lines, ticks every second until Logout stops
          // it.
          Receipt.ReceiptNumberDisplayFormat = Singleton.Setting.ReceiptNumberDisplayFormatEnum;
          (MainWindow.GetInstance().DataContext as MainViewModel).dispatcherTimer.Interval=new TimeSpan(0,0,1);
          (MainWindow.GetInstance().DataContext as MainViewModel).dispatcherTimer.Start();

        }
        else
        {
          // An authentication failure shows one fixed message that doesn't say whether the login
          // or the password was wrong.
          LogonError = Visibility.Visible;
          _messageBoxService.Show("Login or password incorrect", "Login Failure");
        }
      }
      finally
      {
        IsBusy = false;
        // CasesLabel depends on the session flag and the case label setting, so it is refreshed
        // and RefreshCaseLabel is published on every exit, failed logins included.
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("CasesLabel"));
        this.GetEvent<Events.RefreshCaseLabel>().Publish(true);
      }
    }

    private bool _isBusy = false;
    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        _isBusy = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
      }
    }

    /// <summary>
    /// While Windows login is on, the getter ignores the stored value and returns the network
    /// login, so a typed name is kept for when the option is turned back off.
    /// </summary>
    private string _loginName = "";
    public string LoginName
    {
      get
      {
        if (UseWindowsLogin)
          return OSVersionInfo.NetworkLogin();

        return _loginName;
      }
      set
      {
        _loginName = value;
        if (PropertyChanged != null)
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LoginName"));
      }
    }

    /// <summary>
    /// Reads as empty under Windows login, so Login sends no password then; the typed value stays
    /// in the field.
    /// </summary>
    private string _password = "";
    public string Password
    {
      get
      {
        if (UseWindowsLogin)
          return "";

        return _password;
      }
      set
      {
        _password = value;
        if (PropertyChanged != null)
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Password"));
      }
    }

    /// <summary>
    /// Checked once and cached. A clearlogin.txt file beside the executable stops the saved login
    /// from being restored at startup and blanks the name on logout.
    /// </summary>
    bool? _clearLogin = null;
    private bool ClearLogin
    {
      get
      {
        if (!_clearLogin.HasValue)
        {
          string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          string pdfPath = path + "\\clearlogin.txt";
          _clearLogin = File.Exists(pdfPath);
        }
        return _clearLogin.GetValueOrDefault();
      }
    }

    /// <summary>
    /// Always the inverse of UseWindowsLogin. It has no setter, so the UseWindowsLogin setter
    /// raises its notification.
    /// </summary>
    public bool UseDalvazaLogin
    {
      get
      {
        return !_useWindowsLogin;
      }
    }

    bool _useWindowsLogin = false;
    public bool UseWindowsLogin
    {
      get
      {
        return _useWindowsLogin;
      }
      // LoginName and Password are notified too, because both getters depend on this flag.
      set
      {
        _useWindowsLogin = value;
        if (PropertyChanged != null)
        {
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("UseWindowsLogin"));
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("UseDalvazaLogin"));
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LoginName"));
          PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Password"));
        }
      }
    }

    public ICommand LogoutCommand { get { return new SimpleDelegateCommand(Logout); } }

    /// <summary>
    /// Clears service, session and image cache state first, then raises the visibility
    /// notifications and resets the document window and navigation.
    /// </summary>
    public void Logout()
    {
      ServiceLocator.FeeCalculationService.Refresh();
      ServiceLocator.LogOff();
      Singleton.Clear();
      ImageManagementService.ClearCache();
      PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LoginVisible"));
      PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LogoutVisible"));
      NavigationController.CloseDocumentWindow(false);
      NavigationController.Clear();

      if (ClearLogin)
        LoginName = "";

      // Restores the title without the connection suffix, stops the timer that Login started and
      // hides the task and alert indicators.
      MainWindow.GetInstance().Title = "TaxSmart " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
      (MainWindow.GetInstance().DataContext as MainViewModel).dispatcherTimer.Stop();
      (MainWindow.GetInstance().DataContext as MainViewModel).TasksVisible=false;
      (MainWindow.GetInstance().DataContext as MainViewModel)._didTasks=false;
      (MainWindow.GetInstance().DataContext as MainViewModel).AlertVisible=false;
    }

    private System.Collections.ObjectModel.ObservableCollection<Domain.Entities.TaxDeedConnection> _connections = null;

    /// <summary>
    /// Built lazily on the first read from the service's connection list. The selection defaults to
    /// the connection the service marks as default. It is then replaced by the connection saved
    /// under the friendly name from the last successful login, if that name still resolves; a blank
    /// or unknown saved name keeps the default.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<Domain.Entities.TaxDeedConnection> Connections
    {
      get
      {
        if (_connections == null)
        {
          _connections = new System.Collections.ObjectModel.ObservableCollection<Domain.Entities.TaxDeedConnection>(ServiceLocator.Connections.Connections);

          /*
           * We want to default the selected connection to the One
           * with UseAsDefault checked
           */
          SelectedConnection = ServiceLocator.Connections.GetDefaultConnection();

          TaxDeedConnection conn = null;

          string settingconn = (Settings.Default.ConnectionName ?? "").Trim();

          if (settingconn != "")
            conn = ServiceLocator.Connections.GetByFriendlyName(settingconn);

          if (conn != null)
            SelectedConnection = conn;

        }
        return _connections;
      }
      set
      {
        _connections = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Connections"));
      }
    }

    private TaxDeedConnection _selectedConnection;

    public TaxDeedConnection SelectedConnection
    {
      get { return _selectedConnection; }
      // Every selection change also recolors the bottom bar, so the assignment made during the
      // first read of Connections already updates the window.
      set
      {
        _selectedConnection = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("SelectedConnection"));
        UpdateTitleBarColor();
      }
    }

    /// <summary>
    /// Blocks until the dispatcher has run the queued work above Background priority, by invoking
    /// an empty delegate at Background priority. This lets pending rendering happen during a long
    /// operation on the UI thread.
    /// </summary>
    public static void DoEvents()
    {
      System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                          new System.Threading.ThreadStart(delegate { }));
    }

    /// <summary>
    /// Hides the bar when there is no connection or the connection has no color. A background color
    /// the brush converter can't parse falls back to red, and an unparseable text color falls back
    /// to white. The label shows the connection's custom bar text, or its friendly name when that
    /// text is empty.
    /// </summary>
    public void UpdateTitleBarColor()
    {
      var colorBar = MainWindow.GetInstance().colorbar;
      if (colorBar == null)
        return;

      if (SelectedConnection == null || SelectedConnection.BottomBarColor.IsEmpty())
      {
        colorBar.Visibility = Visibility.Hidden;
        return;
      }

      Label labelControl = MainWindow.GetInstance().lblConnectInfo;
      colorBar.Visibility = Visibility.Visible;

      try
      {
        BrushConverter bc = new BrushConverter();
        Brush brush = (Brush)bc.ConvertFromString(SelectedConnection.BottomBarColor);
        colorBar.Background = brush;
      }
      catch
      {
        colorBar.Background = new SolidColorBrush(Colors.Red);
      }

      try
      {
        BrushConverter bc = new BrushConverter();
        Brush brush = (Brush)bc.ConvertFromString(SelectedConnection.BottomBarTextColor);
        labelControl.Foreground = brush;
      }
      catch
      {
        labelControl.Foreground = new SolidColorBrush(Colors.White);
      }

      if (SelectedConnection.BottomBarText.IsEmpty())
        labelControl.Content = SelectedConnection.FriendlyConnectionName;
      else
        labelControl.Content = SelectedConnection.BottomBarText;

    }

    /// <summary>
    /// Unlike the other commands, this one is created once and cached in the field.
    /// </summary>
    private ICommand _showwhatsnews;
    public ICommand ShowWhatsNewCommand
    {
      get
      {
        if (_showwhatsnews == null)
          _showwhatsnews = new SimpleDelegateCommand(ShowNews);
        return _showwhatsnews;
      }
    }

    /// <summary>
    /// Opens whatsnew.txt from the executable's folder with the shell's associated program.
    /// </summary>
    private void ShowNews()
    {
      var textfile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      var txtName = textfile + "\\whatsnew.txt";
      System.Diagnostics.Process.Start(txtName);
    }
    #region Navigation Commands

    /// <summary>
    /// Each navigation command uses IsLoggedIn as its can-execute check, so these buttons stay
    /// disabled until Login sets the session flag.
    /// </summary>
    public ICommand ShowCasesCommand { get { return new DelegateCommand(ShowCases, IsLoggedIn); } }

    public void ShowCases()
    {
      NavigationController.NavigateToWorkspace(Workspace.Cases);
    }

    public ICommand ShowSearchCommand { get { return new DelegateCommand(ShowSearch, IsLoggedIn); } }

    public void ShowSearch()
    {
      NavigationController.NavigateToWorkspace(Workspace.Search);
    }

    public ICommand ShowReportsCommand { get { return new DelegateCommand(ShowReports, IsLoggedIn); } }

    /// <summary>
    /// The selected report id is captured before navigating. When SkipReportScreenCache is on and
    /// an id is set, OpenReportById is published to reopen that report.
    /// </summary>
    public void ShowReports()
    {
      System.Int64 curRepId = Singleton.SelectedReportId;
      NavigationController.NavigateToWorkspace(Workspace.Reports);
      if (Settings.Default.SkipReportScreenCache && curRepId > 0)
        this.GetEvent<Events.OpenReportById>().Publish(curRepId);
    }


    public ICommand ShowAccountingCommand { get { return new DelegateCommand(ShowAccounting, IsLoggedIn); } }

    public void ShowAccounting()
    {
      NavigationController.NavigateToWorkspace(Workspace.Accounting);
    }


    public ICommand ShowAdministrationCommand { get { return new DelegateCommand(ShowAdministration, IsLoggedIn); } }

    public void ShowAdministration()
    {
      NavigationController.NavigateToWorkspace(Workspace.Admin);
    }


    public ICommand ShowPreferencesCommand { get { return new DelegateCommand(ShowPreferences, IsLoggedIn); } }

    public void ShowPreferences()
    {
      NavigationController.NavigateToWorkspace(Workspace.Preferences);
    }

    public ICommand ShowReceiptCommand { get { return new DelegateCommand(ShowReceipt, IsLoggedIn); } }

    private void ShowReceipt()
    {
      NavigationController.NavigateToWorkspace(Workspace.Receipt);
    }

    public ICommand ShowCheckRequestCommand { get { return new DelegateCommand(ShowCheckRequest, IsLoggedIn); } }

    private void ShowCheckRequest()
    {
      NavigationController.NavigateToWorkspace(Workspace.CheckRequest);
    }


    public ICommand ShowAuctionCommand { get { return new DelegateCommand(ShowAuction, IsLoggedIn); } }

    private void ShowAuction()
    {
      NavigationController.NavigateToWorkspace(Workspace.Auction);
    }
    #endregion

    /// <summary>
    /// EvalLicense, ManualLicense and AutoLicense are reached by typing their reserved names into
    /// the login box.
    /// </summary>
    public void EvalLicense()
    {
      ImagingLicenseManager.EvalLicense();
    }

    public void ManualLicense()
    {
      ImagingLicenseManager.ManualLicense();
    }

    public void AutoLicense()
    {
      ImagingLicenseManager.AutoLicense();
    }

    /// <summary>
    /// Before login this shows the fixed "Cases". After login it pluralizes the configured case
    /// label by appending "s", so "Parcel" becomes "Parcels".
    /// </summary>
    public string CasesLabel
    {
      get
      {
        if (!IsLoggedIn())
          return "Cases";

        return string.Format("{0}s", Singleton.Setting.CaseLabel);
      }
    }
  }
}

/*
 * Drives a dialog in which a user enters credentials and a reason to approve an action that needs
 * a named permission. Setting Parms shows the prompt and prefills the login with the active user's
 * name. Succeed validates the credentials against the domain or the user table, checks the
 * permission, writes an audit entry through Log and marks the shared OverrideParams as succeeded
 * before closing the window. Fail marks it failed and closes, and the caller reads
 * OverrideSucceeded from the same object afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Password;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
  public class OverrideViewModel : ViewModelBase, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private OverrideParams _parms;
    public OverrideParams Parms
    {
      get { return _parms; }
      // Parms must be set before Succeed or Fail runs, since both read it. The active user is
      // looked up by id in the full user list, and no match leaves the login box empty.
      set
      {
        _parms = value;
        FriendlyText = _parms.Prompt;
        var activeUser = ServiceLocator.UserService.GetAll().Where(t => t.Id == ConnectionSingleton.Instance.ActiveConnection.UserID).FirstOrDefault();
        Login = activeUser != null ? activeUser.UserName : "";
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Parms"));
      }
    }

    private bool _windowsAuthentication = false;
    public bool WindowsAuthentication
    {

      get
      {
        return _windowsAuthentication;
      }
      set
      {
        _windowsAuthentication = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("WindowsAuthentication"));
      }
    }

    public ICommand SucceedCommand { get { return new SimpleDelegateCommand(Succeed); } }

    /// <summary>
    /// An empty reason stops here and refocuses the reason box before any credential check.
    /// </summary>
    void Succeed()
    {
      if (Reason.IsEmpty())
      {
        _messageBoxService.Show("Please enter a reason.", "Missing Reason", MessageboxService.GenericMessageBoxButton.Ok, OverrideView.GetInstance());
        OverrideView.GetInstance().FocusReason();
        return;
      }

      // The user record is matched by trimmed, case-insensitive name. It may be null, and the
      // branches below then reject the attempt.
      User u = ServiceLocator.UserService.GetAll().FirstOrDefault(t => t.UserName.NullSafeTrimToLower() == Login.NullSafeTrimToLower());
      Boolean passwordValidated = false;
      // Domain mode validates against the Windows domain with Negotiate, but it still fails unless
      // a matching, active user record exists in the application.
      if (WindowsAuthentication)
      {
        using (PrincipalContext context = new PrincipalContext(ContextType.Domain))
        {
          passwordValidated = context.ValidateCredentials(Login, Password, ContextOptions.Negotiate);
          if (u == null || !u.Active.GetValueOrDefault())
            passwordValidated = false;
        }
      }
      else
      {
        // Local mode needs an active user. AgentId 0 compares the stored value to the trimmed
        // password directly, AgentId 1 treats the stored value as a hash for
        // PasswordHash.ValidatePassword, and any other AgentId never validates.
        if (u != null && (u.UserName ?? "").ToLower() == Login.NullSafeTrim().ToLower())
        {
          if (u.Active.GetValueOrDefault(false))
          {
            if ((u.AgentId.GetValueOrDefault() == 0 && (u.PasswordHash ?? "").Trim() == Password.NullSafeTrim()) ||
                 (u.AgentId.GetValueOrDefault() == 1 && PasswordHash.ValidatePassword(Password.NullSafeTrim(), u.PasswordHash.NullSafeTrim())))
              passwordValidated = true;
          }
        }
      }

      if (passwordValidated)
      {
        // The permission is checked for the user who entered the credentials, not for the active
        // session user.
        if (ServiceLocator.PermissionService.DoesHavePermission(_parms.Permissions, u.Id))
        {
          // The audit entry records the approving login rather than the session user.
          Log(_parms, Reason, Login);
          Parms.OverrideSucceeded = true;

          NavigationController.CloseOverrideWindow();
        }
        else
        {
          _messageBoxService.Show("Login does not have permission.", "Access Denied", MessageboxService.GenericMessageBoxButton.Ok, OverrideView.GetInstance());
          OverrideView.GetInstance().FocusPassword();
        }
      }
      else
      {
        // Wrong credentials and an unknown or inactive user all get the same message.
        _messageBoxService.Show("User/Password incorrect", "Access Denied", MessageboxService.GenericMessageBoxButton.Ok, OverrideView.GetInstance());
        OverrideView.GetInstance().FocusPassword();
      }
    }

    /// <summary>
    /// Writes the override to the log service and to the trace log, and can be called without the
    /// dialog. When no login is given, it uses the name of the cached user whose id matches the
    /// active connection's user id, or the connection's own user name if none matches. Permissions
    /// go into the stack field, and the ids and extras go into their own columns.
    /// </summary>
    public static void Log(OverrideParams parms, string reason, string login = "")
    {
      if (login == "")
      {
        var u = Singleton.Users.FirstOrDefault(t => t.Id == ConnectionSingleton.Instance.ActiveConnection.UserID);
        if (u != null && u.Id > 0)
          login = u.UserName;
        else
          login = ConnectionSingleton.Instance.ActiveConnection.UserName;
      }
      var li = Domain.Entities.LogInfo.CreateNew(reason);
      li.LogType = "Override";
      li.LogSource = login;
      li.LogStack = parms.Permissions;
      li.ReceiptId = parms.ReceiptId;
      li.CheckRequestId = parms.CheckRequestId;
      li.CaseId = parms.CaseId;
      li.DocumentId = parms.DocumentId;
      li.LogExtra1 = parms.Extra1;
      li.LogExtra2 = parms.Extra2;
      ServiceLocator.LogInfoService.Add(li);
      TraceLogging.LogInfo("Override: " + parms.Permissions + " Reason: " + reason);
    }
    public ICommand FailCommand { get { return new SimpleDelegateCommand(Fail); } }

    /// <summary>
    /// Closing through Fail always reports failure, so the caller can't mistake a cancelled dialog
    /// for an approval.
    /// </summary>
    void Fail()
    {
      Parms.OverrideSucceeded = false;
      NavigationController.CloseOverrideWindow();
    }

    private string _freindlyText = "Override";
    public string FriendlyText
    {
      get
      {
        return _freindlyText;
      }
      set
      {
        _freindlyText = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("FriendlyText"));
      }
    }

    private string _login = "";
    public string Login
    {
      get
      {
        return _login;
      }
      set
      {
        _login = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Login"));
      }
    }

    private string _password = "";
    public string Password
    {
      get
      {
        return _password;
      }
      set
      {
        _password = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Password"));
      }
    }

    private string _reason = "";
    public string Reason
    {
      get
      {
        return _reason;
      }
      set
      {
        _reason = value;
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Reason"));
      }
    }

  }
}

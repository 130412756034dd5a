/*
 * Backs a change-password dialog that runs in a normal or an admin mode. Assigning Parms sets the
 * mode and user id and loads that user so its login name can be shown. Submit hands the three
 * bound password fields to ChangeThePassword. That method checks the old password through the
 * logon service, where a failure blocks only outside admin mode. It then requires the new password
 * to differ from the old, be non-blank and match the confirmation, and finally changes the
 * password on the user entity and passes it to UserService.Modify. The dialog closes on success or
 * Cancel.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using TaxDeed.Domain.Entities;
using System.Security.Cryptography;
using System.Security.Principal;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels


{
    public class ChangePasswordViewModel : WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        private ChangePasswordParms _parms;
        private string _login = "";
        private string _newpassword = "";
        private string _oldpassword = "";
        private string _confirmpassword = "";
        private bool _adminMode = false;
        private User _inputUser;

       

        public event PropertyChangedEventHandler PropertyChanged;

        public ChangePasswordParms Parms
        {
            get { return _parms; }
            set 
            { 
                _parms = value;
                // AdminMode, Id, Login and InputUser are filled in only while some listener is
                // attached to PropertyChanged; with no listener only _parms changes.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                    AdminMode = _parms.AdminMode;
                    Id = _parms.UserId;
                    // Loads the target user so Login can show its user name; if no user has that
                    // id, Login and InputUser keep their previous values.
                    User tuser = ServiceLocator.UserService.ById(Id);
                    if (tuser != null)
                    {
                        Login = tuser.UserName;
                        InputUser = tuser;
                    }
                }
            }
        }

        public bool AdminMode
        {
            get { return _adminMode; }
            set 
            { 
                _adminMode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AdminMode"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NonAdminMode"));
                }
            }
        }

        public bool NonAdminMode
        {
            get { return !AdminMode; }
            set 
            { 
                // The AdminMode setter already raises both notifications, so each change here
                // raises them twice.
                AdminMode = !value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AdminMode"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NonAdminMode"));
                }
            }
        }

        /// <summary>
        /// Set from Parms.UserId and read again for the admin fallback lookup; changes raise no
        /// notification.
        /// </summary>
        public long Id { get; set; }

        public string Login
        {
            get { return _login; }
            set 
            { 
                _login = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Login"));
                }
            }
        }
        public string NewPassword
        {
            get { return _newpassword; }
            set 
            { 
                _newpassword = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("NewPassword"));
                }
            }
        }
        public string OldPassword
        {
            get { return _oldpassword; }
            set 
            { 
                _oldpassword = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("OldPassword"));
                }
            }
        }
        public string ConfirmPassword
        {
            get { return _confirmpassword; }
            set 
            { 
                _confirmpassword = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ConfirmPassword"));
                }
            }
        }
        
        public User InputUser
        {
            get { return _inputUser; }
            set { _inputUser = value; }
        }

     
        #region Method
        /// <summary>
        /// Returns false after showing a message at the first failed check, and true once the
        /// password has been changed and passed to UserService.Modify.
        /// </summary>
        public bool ChangeThePassword(string oldpassword, string newpasword, string confirmpassword)
        {
            // Outside admin mode the old password must authenticate Login; in admin mode a failed
            // lookup is ignored and the user is reloaded by Id instead.
            using (var getUserAttempt = ServiceLocator.LogonService.GetUserByLoginAndPassword(Login, oldpassword))
            {
                if (!getUserAttempt.Success && !AdminMode)
                {
                    _messageBoxService.Show(getUserAttempt.FailureReason, "Login Failed");
                    return false;
                }

                InputUser = getUserAttempt.User;
                if (InputUser == null && AdminMode)
                {
                    InputUser = ServiceLocator.UserService.ById(Id);
                }
            }

            // The order decides which message appears: with an empty old and new password this
            // check fires first, so the user sees the same-as-old message rather than the blank
            // one.
            if (newpasword == oldpassword)
            {
                _messageBoxService.Show("Password must be different from old password", "New Password Same as Old Passowrd");
                return false;
            }

            if ((newpasword.IsEmpty()))
            {
                _messageBoxService.Show("Password cannot be blank", "Password Blank");
                return false;
            }

            if (newpasword != confirmpassword)
            {
                _messageBoxService.Show("New Password does not match Confirm Password", "Password Do Not Match");
                return false;
            }

            // Reached only after every check above has passed; the changed entity is then handed
            // to the user service's Modify call.
            InputUser.ChangePassword(newpasword);
            ServiceLocator.UserService.Modify(InputUser);

            return true;
        }


        #endregion Method

        #region Commands
        public ICommand SubmitCommand
        {
            get { return new DelegateCommand(Submit); }
        }

        private void Submit()
        {
            // The window stays open after a failed change so the user can correct the fields.
            if (ChangeThePassword(OldPassword, NewPassword, ConfirmPassword))
            {
                NavigationController.CloseChangePasswordWindow();
            }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        private void Cancel()
        {
            NavigationController.CloseChangePasswordWindow();
        }

        #endregion Commands

    }

    /// <summary>
    /// UserId picks the account to change; AdminMode lets the change go through without a valid old
    /// password.
    /// </summary>
    public class ChangePasswordParms
    {
        public long UserId { get; set; }
        public bool AdminMode { get; set; }
    }









}

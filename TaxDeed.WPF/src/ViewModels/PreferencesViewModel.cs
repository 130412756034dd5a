/*
 * Backs the preferences screen. It holds the workstation's printer choices, which are kept in
 * application settings, and lists and opens log files. It also manages user signature and county
 * logo images, the location preference, and a set of navigation and dialog commands. The
 * constructor loads the four printer fields from Properties.Settings, selects the logged-in user
 * so their signature loads, and decodes the county logo from the lazily built Setting retriever.
 * Printer, location and image properties are saved to storage as soon as they are set. Images are
 * stored as Base64 text and turned into frozen BitmapImages by GetImage.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Printing;
using System.Windows.Threading;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TraceLogging = TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public class PreferencesViewModel: ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached retriever over all settings, built on the first read of Setting so the setting
        /// service is queried once for this view model.
        /// </summary>
        private Setting.Retriever _retriever;
        private Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null) { _retriever = new Setting.Retriever(ServiceLocator.SettingService.GetAll()); }
                return _retriever;
            }
        }
        /// <summary>
        /// A new DelegateCommand is created on every read, unlike ShowFileCommand, which caches its
        /// instance.
        /// </summary>
        public ICommand ShowAboutCommand
        {
            get
            {
                return new DelegateCommand(ShowAbout);
            }
        }
        private void ShowAbout()
        {
            AboutWindow about = new AboutWindow();
            // ShowDialog blocks until the About window is closed.
            about.ShowDialog();
        }
        public PreferencesViewModel()
        {
            // Skipped in the designer, so the design surface never touches settings, the user
            // service or the logged-in user.
            if (!NavigationController.IsInDesignMode)
            {
                // Fields are assigned directly rather than through the setters, so nothing is
                // saved and no change event fires during construction. A non-empty stored name
                // here also stops the getters from replacing it with the default queue.
                _reportPrinter = Properties.Settings.Default.ReportPrinter;
                _imagePrinter = Properties.Settings.Default.ImagePrinter;
                _labelPrinter = Properties.Settings.Default.LabelPrinter;
                _checkPrinter = Properties.Settings.Default.CheckPrinter;

                // Goes through the property setter, not the field, so the selected user's stored
                // signature loads into UserSignatureImage at once. This is also the first read of
                // Users, which fetches and caches the list.
                SignatureSelectedUser = Users.FirstOrDefault(x => x.Id == Singleton.LoggedInUser.Id);
                // The logo bytes come from settings storage and are decoded by GetImage; missing
                // bytes give a blank image.
                SetCountyLogo(Setting.GetCountyLogoBytes());
            }
        }

        /// <summary>
        /// Names from PrinterSettings.InstalledPrinters are copied in enumeration order with
        /// repeats dropped, so a name listed twice appears once. With no printers installed the
        /// list is empty.
        /// </summary>
        public static List<string> InstalledPrinters()
        {
            List<string> list = new List<string>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                if (!list.Contains(printer))
                {
                    list.Add(printer);
                }
            }
            return list;
        }
        
        public event PropertyChangedEventHandler PropertyChanged = null;
        private string _reportPrinter = "";
        private string _imagePrinter = "";
        private string _labelPrinter = "";
        private string _checkPrinter = "";
        private ObservableCollection<string> _printers;
        /// <summary>
        /// Filled once from InstalledPrinters on the first read; later reads return the same
        /// collection, so it only changes when replaced through the setter.
        /// </summary>
        public ObservableCollection<string> Printers
        {
            get
            {
                if (_printers == null)
                {
                    _printers = new ObservableCollection<string>(PreferencesViewModel.InstalledPrinters());
                }
                return _printers;
            }
            set
            {
                _printers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Printers"));
            }
        }

        public string ReportPrinter
        {
            get
            {
                // The fallback runs only when no printer has been stored and at least one printer
                // is installed. The default queue's name is then adopted and saved, so later runs
                // load it from settings. For example, with an empty setting and two printers
                // installed, the default queue's name is returned and persisted.
                if (_reportPrinter == "" && Printers.Count() > 0)
                {
                    _reportPrinter = LocalPrintServer.GetDefaultPrintQueue().Name;
                    Properties.Settings.Default.ReportPrinter = _reportPrinter;
                    Properties.Settings.Default.Save();
                }
                return _reportPrinter;
            }
            set
            {
                // Every assignment is saved to user settings immediately and then announced to
                // bindings.
                _reportPrinter = value;
                Properties.Settings.Default.ReportPrinter = _reportPrinter;
                Properties.Settings.Default.Save();
                PropertyChanged(this, new PropertyChangedEventArgs("ReportPrinter"));
            }
        }

        public string ImagePrinter
        {
            get
            {
                // Same default-queue fallback as ReportPrinter, persisted under the ImagePrinter
                // setting.
                if (_imagePrinter == "" && Printers.Count() > 0)
                {
                    _imagePrinter = LocalPrintServer.GetDefaultPrintQueue().Name;
                    Properties.Settings.Default.ImagePrinter = _imagePrinter;
                    Properties.Settings.Default.Save();
                }
                return _imagePrinter;
            }
            set
            {
                _imagePrinter = value;
                Properties.Settings.Default.ImagePrinter = _imagePrinter;
                Properties.Settings.Default.Save();
                PropertyChanged(this, new PropertyChangedEventArgs("ImagePrinter"));
            }
        }

        public string LabelPrinter
        {
            get
            {
                // Same default-queue fallback, persisted under the LabelPrinter setting.
                if (_labelPrinter == "" && Printers.Count() > 0)
                {
                    _labelPrinter = LocalPrintServer.GetDefaultPrintQueue().Name;
                    Properties.Settings.Default.LabelPrinter = _labelPrinter;
                    Properties.Settings.Default.Save();
                }
                return _labelPrinter;
            }
            set
            {
                _labelPrinter = value;
                Properties.Settings.Default.LabelPrinter = _labelPrinter;
                Properties.Settings.Default.Save();
                PropertyChanged(this, new PropertyChangedEventArgs("LabelPrinter"));
            }
        }

        public string CheckPrinter
        {
            get
            {
                // Same default-queue fallback, persisted under the CheckPrinter setting.
                if (_checkPrinter == "" && Printers.Count() > 0)
                {
                    _checkPrinter = LocalPrintServer.GetDefaultPrintQueue().Name;
                    Properties.Settings.Default.CheckPrinter = _checkPrinter;
                    Properties.Settings.Default.Save();
                }
                return _checkPrinter;
            }
            set
            {
                _checkPrinter = value;
                Properties.Settings.Default.CheckPrinter = _checkPrinter;
                Properties.Settings.Default.Save();
                PropertyChanged(this, new PropertyChangedEventArgs("CheckPrinter"));
            }
        }

        private ObservableCollection<string> _obfiles;
        /// <summary>
        /// Holds the names taken from the log file names; it is filled only the first time Files
        /// builds its collection.
        /// </summary>
        private List<string> _files = new List<string>();
        public ObservableCollection<string> Files
        {
            get
            {
                // When the log folder does not exist, _obfiles stays null. The getter then returns
                // null and checks the folder again on the next read.
                if (_obfiles == null)
                {
                    string folder = TraceLogging.LogPath();
                    if (Directory.Exists(folder))
                    {
                        string[] files = Directory.GetFiles(folder + "\\", "applog*.txt");
                        foreach (string file in files)
                        {
                            // Keeps the 10 characters that follow the 7-character "applog "
                            // prefix. For a file named "applog " plus ten characters plus ".txt",
                            // only those ten characters are listed, and ShowFile rebuilds the full
                            // name from them.
                            _files.Add(Path.GetFileName(file).Substring(7, 10));
                        }
                        _obfiles = new ObservableCollection<string>(_files);
                    }
                }
                return _obfiles;
            }
        }
        private string _selectedFile = "";
        public string SelectedFile
        {
            get { return _selectedFile; }
            set
            {
                _selectedFile = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedFile"));
            }
        }


        private ICommand _showfilecommand;
        public ICommand ShowFileCommand
        {
            get
            {
                if (_showfilecommand == null)
                {
                    _showfilecommand = new SimpleDelegateCommand(ShowFile);
                }
                return _showfilecommand;
            }
        }
        public void ShowFile()
        {
            // The empty string is the unselected state that the field starts with.
            if (_selectedFile == "")
            {
                MessageBox.Show("Please select a log file (if any in list).", "Nothing Selected");
                return;
            }
            string folder = TraceLogging.LogPath();
            // Reverses the extraction done in Files by putting the "applog " prefix and ".txt"
            // extension back around the selected name.
            string file = folder + "\\" + "applog "+_selectedFile+".txt";
            // Started through the shell, so the log opens in whatever program is associated with
            // its extension.
            Process.Start(file);
        }

        /////////////////////////       SIGNATURE WINDOW   /////////////////////////////
        /////////////////////////       SIGNATURE WINDOW   /////////////////////////////
        /////////////////////////       SIGNATURE WINDOW   /////////////////////////////
        private BitmapImage _userSignatureImage;
        public BitmapImage UserSignatureImage
        {
            get { return _userSignatureImage; }
            set 
            {
                // The stream behind the previous image is disposed before the new image replaces
                // it, which releases each decoded image's MemoryStream when the image is swapped.
                if (_userSignatureImage != null && _userSignatureImage.StreamSource != null) { _userSignatureImage.StreamSource.Dispose(); }
                _userSignatureImage = value; 
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UserSignatureImage"));
                }
            }
        }

        private BitmapImage _countyLogoImage;
        public BitmapImage CountyLogoImage
        {
            get { return _countyLogoImage; }
            set 
            {
                // Same disposal of the previous image's stream as UserSignatureImage, applied to
                // the logo.
                if (_countyLogoImage != null && _countyLogoImage.StreamSource != null) { _countyLogoImage.StreamSource.Dispose(); }
                _countyLogoImage = value; 
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CountyLogoImage"));
                }
            }
        }

        private List<User> _users;
        public List<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Loaded once from the user service and ordered by NameInfo. The constructor's
                    // lookup of the logged-in user reads from this list.
                    _users = ServiceLocator.UserService.GetAll().OrderBy(t => t.NameInfo).ToList();
                }
                return _users;
            }
        }

        /// <summary>
        /// Visible in every case; signing is not tied to a permission, unlike uploading.
        /// </summary>
        public Visibility SignSignatureVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public Visibility UserSignatureUploadVisibility
        {
            get
            {
                // Hidden unless the current user holds the UserSignatureUpload right; the check is
                // repeated on every read.
                if (!ServiceLocator.PermissionService.DoesHavePermission(Domain.Entities.RightConstants.UserSignatureUpload))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }


        public Visibility CountyLogoVisiblity
        {
            get
            {
                // Same permission check, against the CountyLogo right.
                if (!ServiceLocator.PermissionService.DoesHavePermission(Domain.Entities.RightConstants.CountyLogo))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        private User _signatureSelectedUser;
        public User SignatureSelectedUser
        {
            get { return _signatureSelectedUser; }
            set 
            { 
                _signatureSelectedUser = value;
                // Assigning null skips loading, so the signature already shown stays in place.
                if(_signatureSelectedUser != null)
                {
                    // Signatures are stored per user as Base64 text under the "UserSignatureImage"
                    // preference key.
                    string signature = ServiceLocator.UserPreferenceManagementService.GetPreference("UserSignatureImage", _signatureSelectedUser.Id);
                    Byte[] bitmap = null;
                    // When the stored string is empty, bitmap stays null and GetImage returns a
                    // blank image, which clears the previous user's signature from view.
                    if(!signature.IsEmpty())
                    {
                        bitmap = Convert.FromBase64String(signature);
                    }

                    SetUserSignatureImage(bitmap);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SignatureSelectedUser"));
                }
            }
        }

        /// <summary>
        /// Both commands save against SignatureSelectedUser, so a user is expected to be selected
        /// when they run.
        /// </summary>
        public ICommand UploadUserSignatureCommand { get { return new DelegateCommand(UploadUserSignatureImageCommand_Execute); } }
        public ICommand SignSignatureCommand { get { return new DelegateCommand(SignSignatureCommand_Execute); } }

        public ICommand UploadCountyLogoCommand { get { return new DelegateCommand(UploadCountyLogoCommand_Execute); } }

        private void UploadCountyLogoCommand_Execute()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // Three filter entries, in the order JPEG, PNG, JPG; the first one is active when the
            // dialog opens.
            fileDialog.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";
            fileDialog.DefaultExt = ".png";

            if (fileDialog.ShowDialog() == true)
            {

                // The whole file is read and stored as Base64 in the setting whose key matches
                // "countylogo" ignoring case.
                var file = System.IO.File.ReadAllBytes(fileDialog.FileName);
                var bitmapAsBase64 = Convert.ToBase64String(file);

                var countyLogoSetting = Setting.Prefs.FirstOrDefault(x => x.SettingKey.ToLower() == "countylogo");
                countyLogoSetting.SettingValue = bitmapAsBase64;
                // Saved through the setting service before the preview is updated.
                ServiceLocator.SettingService.Modify(countyLogoSetting);

                // The path overload reads the file from disk a second time to build the preview.
                SetCountyLogo(fileDialog.FileName);           
            }        
        }

        private void SignSignatureCommand_Execute()
        {
            SignatureWindow signatureWindow = new SignatureWindow("Signature");
            signatureWindow.ShowDialog();
            // Nothing is saved when the window is cancelled or returns no signature.
            if (signatureWindow.DialogResult == true && signatureWindow.Signature != null)
            {
                // Stored as Base64 under the same preference key that SignatureSelectedUser reads
                // back, so reselecting the user shows this signature.
                string bitmapAsBase64 = Convert.ToBase64String(signatureWindow.Signature);

                ServiceLocator.UserPreferenceManagementService.SavePreference("UserSignatureImage", bitmapAsBase64, SignatureSelectedUser.Id);

                SetUserSignatureImage(signatureWindow.Signature);
            }
        }

        private void UploadUserSignatureImageCommand_Execute()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";
            fileDialog.DefaultExt = ".png";

            if (fileDialog.ShowDialog() == true)
            {
                // Unlike the logo upload, the bytes already in memory are reused for the preview
                // instead of reading the file again.
                var file = System.IO.File.ReadAllBytes(fileDialog.FileName);
                var bitmapAsBase64 = Convert.ToBase64String(file);

                ServiceLocator.UserPreferenceManagementService.SavePreference("UserSignatureImage", bitmapAsBase64, SignatureSelectedUser.Id);

                SetUserSignatureImage(file);
            }
        }

        private void SetUserSignatureImage(string file)
        {
            UserSignatureImage = GetImage(System.IO.File.ReadAllBytes(file));
        }

        private void SetUserSignatureImage(byte[] file)
        {
            UserSignatureImage = GetImage(file);
        }

        private BitmapImage GetImage(byte[] rawBytes)
        {

            var image = new BitmapImage();

            // Input that is null, empty or a single byte skips decoding, and the method returns an
            // uninitialized BitmapImage that displays as nothing.
            if (rawBytes != null && rawBytes.Length > 1)
            {
                // The stream is left open here because it is still referenced through
                // StreamSource; the image property setters dispose it when the image is replaced.
                MemoryStream byteStream = new MemoryStream(rawBytes);
                image.BeginInit();
                image.StreamSource = byteStream;
                image.EndInit();
                // Freezing makes the image read-only and usable from other threads.
                image.Freeze();
            }
            return image;
        }

        private void SetCountyLogo(string file)
        {
            CountyLogoImage = GetImage(System.IO.File.ReadAllBytes(file));
        }

        private void SetCountyLogo(byte[] file)
        {
            CountyLogoImage = GetImage(file);
        }

        /// <summary>
        /// Starts collapsed; ShowChild and HideChild switch it between Visible and Collapsed.
        /// </summary>
        private Visibility _childVisible = Visibility.Collapsed;
        public Visibility ChildVisible
        {
            get { return _childVisible; }
            set
            {
                _childVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ChildVisible"));
            }
        }

        public ICommand ShowChildCommand
        {
            get
            {
                return new DelegateCommand(ShowChild);
            }
        }
        private void ShowChild()
        {
            ChildVisible = Visibility.Visible;
        }
        public ICommand HideChildCommand
        {
            get
            {
                return new DelegateCommand(HideChild);
            }
        }
        private void HideChild()
        {
            ChildVisible = Visibility.Collapsed;
        }

        private WorkStation _ws;
        public WorkStation WorkStation
        {
            get
            {
                // Created and filled through UpdateInfo on the first read, then cached for the
                // life of the view model.
                if (_ws == null)
                {
                    _ws = new WorkStation();
                    WorkStation.UpdateInfo(_ws);
                }
                return _ws;
            }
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

        private ICommand _showwhatsnews;
        public ICommand ShowWhatsNewCommand
        {
            get
            {
                if (_showwhatsnews == null)
                {
                    _showwhatsnews = new SimpleDelegateCommand(ShowNews);
                }
                return _showwhatsnews;
            }
        }
        private void ShowNews()
        {
            // whatsnew.txt is looked for in the folder that contains the executing assembly and
            // opened with its associated program.
            string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string news = exePath + "\\whatsnew.txt";
            Process.Start(news);
        }
        public ICommand ShowConnectionInfoCommand
        {
            get
            {
                return new DelegateCommand(ShowConnectionInfo);
            }
        }
        private void ShowConnectionInfo()
        {
            // Hands off to the active connection held by ConnectionSingleton.
            ConnectionSingleton.Instance.ActiveConnection.ShowConnectionInfo();
        }

        public ICommand ShowHomeCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowHome);
            }
        }
        public void ShowHome()
        {
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public ICommand ShowMenuCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowMenu);
            }
        }
        public void ShowMenu()
        {
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCurrentCase);
            }
        }
        public void OpenCurrentCase()
        {
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }
        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Computed on every read; this class raises no change notification for it.
                if (!NavigationController.CurrentCaseLoaded)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public ICommand EvalCommand
        {
            get
            {
                return new DelegateCommand(() => Eval());
            }
        }
        public void Eval()
        {
            // Hands off to ImagingLicenseManager; nothing in this view model changes.
            ImagingLicenseManager.EvalLicense();
        }

        /// <summary>
        /// Builds its own retriever from a fresh GetAll instead of reusing the cached Setting
        /// property.
        /// </summary>
        public ObservableCollection<string> Locations
        {
            get
            {
                if (_locations == null)
                {
                    var setting = new Setting.Retriever(ServiceLocator.SettingService.GetAll());
                    _locations = new ObservableCollection<string>(setting.Locations());
                }
                return _locations;
            }
        }

        private ObservableCollection<string> _locations;
        private string _selectedLocation = "";
        public string SelectedLocation
        {
            get 
            {
                // An empty field means the saved preference has not been read yet, so the
                // preference service is asked.
                if (_selectedLocation == "")
                {
                    _selectedLocation = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
                }
                // With no saved preference and exactly one location, that location is chosen and
                // saved. With zero or several locations the empty string is returned, leaving the
                // choice to the user. For example, if Locations holds a single entry and nothing
                // is saved, the getter returns that entry and persists it.
                if (_selectedLocation == "" && Locations.Count == 1)
                {
                    _selectedLocation = Locations[0];
                    ServiceLocator.UserPreferenceManagementService.SaveUserLocationPreference(_selectedLocation);
                }
                return _selectedLocation; 
            }
            set 
            {
                _selectedLocation = value; 
                // Saved on every assignment, including an empty one.
                ServiceLocator.UserPreferenceManagementService.SaveUserLocationPreference(_selectedLocation);
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedLocation"));
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                return new DelegateCommand(ChangePassword);
            }
        }

        private void ChangePassword()
        {
            ChangePasswordParms changePasswordParms = new ChangePasswordParms();
            // Non-admin mode: the password change applies to the user of the active connection,
            // whose ID is taken from ConnectionSingleton.
            changePasswordParms.AdminMode = false;
            changePasswordParms.UserId = ConnectionSingleton.Instance.ActiveConnection.UserID;

            NavigationController.ShowChangePasswordWindow(changePasswordParms);

        }

    }
}

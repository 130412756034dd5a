/*
 * Lists auction sale dates newest first and lets an admin add, copy, delete and edit them, writing
 * the selected entry back through the auction date service. Save is the one write path: it runs on
 * the Closing event, before each navigation, before add and duplicate, and before cases are
 * updated, and it writes only the entry selected at that moment. The advertising-date fill
 * commands derive dates from the sale date and a cached offset read from settings. They change the
 * entity in memory only, and the next Save persists them. The update-cases command saves first and
 * then passes the stored dates to the case management service.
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
    /// <summary>
    /// Admin screen for auction sale dates, with auto-fill of advertising dates and push of changed
    /// dates onto attached cases.
    /// </summary>
    public class AuctionDatesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private AuctionDate _selectedAuctionDate;
        private ObservableCollection<AuctionDate> _AuctionDates;
        private ObservableCollection<User> _users;
        /// <summary>
        /// Set only inside Delete, so that any Save running while a delete is in progress returns
        /// without writing.
        /// </summary>
        bool _deleting = false;
        /// <summary>
        /// Null until the Setting property is first read; it then holds the settings for the life
        /// of this instance.
        /// </summary>
        Domain.Entities.Setting.Retriever _retriever = null;
        /// <summary>
        /// Null until Offset is first read; it then holds the negated setting value so the settings
        /// are not read again.
        /// </summary>
        int? _offset = null;

        public event PropertyChangedEventHandler PropertyChanged;
        #region Constructor and Subscribe 
        /// <summary>
        /// In design mode no Closing subscription is made, so the designer never triggers a Save.
        /// </summary>
        public AuctionDatesViewModel()
        {
            if (NavigationController.IsInDesignMode) return;
            SubScribeToEvents();
        }
        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Detaches the Closing handler, so an instance that is no longer used stops saving when
        /// Closing is published.
        /// </summary>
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
                if (SelectedAuctionDate != null)
                {
                    // An entry with no id has not been stored yet and so has no audit rows;
                    // nothing opens for it.
                    if (SelectedAuctionDate.Id > 0)
                    {
                        // Only the auction date table is passed, with the single id of the
                        // selected entry.
                        Dictionary<string, List<long>> auditTables = new Dictionary<string, List<long>> {
                        {"AuctionDate", new List<long>(){SelectedAuctionDate.Id}}
                    };
                        NavigationController.ShowAuditWindow(auditTables, "Audits");
                    }

                }
            }
            finally
            {
                // Reset in finally so the busy flag is cleared even if opening the audit window
                // throws.
                IsBusy = false;
            }
        }
        #endregion
        private void Closing(bool value)
        {
            Save();
        }
        /// <summary>
        /// PropertyChanged is raised without a null check, so a listener must be attached before
        /// IsBusy is set.
        /// </summary>
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; PropertyChanged(this, new PropertyChangedEventArgs("IsBusy")); } }

        #region Properties

        public AuctionDate SelectedAuctionDate
        {
            get
            {
                // When nothing is selected, reading picks the first entry, so the getter can
                // change state. It returns null only for an empty list.
                if (_selectedAuctionDate == null && AuctionDates != null && AuctionDates.Count > 0)
                {
                    _selectedAuctionDate = AuctionDates[0];
                }
                return _selectedAuctionDate;
            }
            set
            {
                _selectedAuctionDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedAuctionDate"));
                // Scrolls the grid of the single view instance so the new selection is visible.
                if (value != null)
                    AuctionDatesView.GetInstance().AuctionDatesGrid.ScrollIntoView(value);
            }
        }

        public ObservableCollection<AuctionDate> AuctionDates
        {
            get
            {
                if (_AuctionDates == null)
                {
                    // Newest sale date first; entries without a sale date sort last as
                    // DateTime.MinValue.
                    _AuctionDates = new ObservableCollection<AuctionDate>(ServiceLocator.AuctionDateService.GetAllAndUpdateDBCopy().OrderByDescending(t => t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)));

                }
                return _AuctionDates;
            }
            set
            {
                _AuctionDates = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AuctionDates"));
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Loaded once on first read and kept in the order the service returns, with no
                    // sorting.
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                }
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        #endregion

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()
        {
            // Save needs a logged-in user, no delete in progress and a selected entry; otherwise
            // it silently does nothing.
            if (!Singleton.LoggedIn) return;
            if (_deleting) return;
            if (SelectedAuctionDate == null) return;
            TraceLogging.LogInfo("Save AuctionDate - Start " + SelectedAuctionDate);

            ServiceLocator.AuctionDateService.ModifyAndUpdateDBCopy(SelectedAuctionDate);
            TraceLogging.LogInfo("Save AuctionDate - End");
        }

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Pending edits are saved first so the copy reflects them. The copy keeps the same
            // sale and advertising dates.
            Save();
            if (SelectedAuctionDate == null) return;
            var auctionDate = SelectedAuctionDate.CopyWithoutIDs();
            // Stored through the service before it joins the list. It is appended at the end, not
            // placed in date order.
            ServiceLocator.AuctionDateService.Add(auctionDate);
            AuctionDates.Add(auctionDate);
            SelectedAuctionDate = auctionDate;
        }

        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        private void Add()
        {
            Save();
            // A new entry starts with no sale date, so the fill commands do nothing for it until a
            // sale date is entered.
            var auctionDate = new AuctionDate();
            ServiceLocator.AuctionDateService.Add(auctionDate);
            AuctionDates.Add(auctionDate);
            SelectedAuctionDate = auctionDate;
        }

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedAuctionDate == null) return;
            // A missing sale date shows as 01/01/0001 in the prompt.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;
            try
            {
                _deleting = true;
                ServiceLocator.AuctionDateService.Delete(SelectedAuctionDate);
                // After removal the selected field still holds the deleted entry. The getter does
                // not fall back to the first entry, because the field is not null.
                AuctionDates.Remove(SelectedAuctionDate);
            }
            finally
            {
                // Cleared in finally so a failing service delete does not leave every later Save
                // blocked.
                _deleting = false;
            }
        }
        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        private void ViewAdmin()
        {
            // Each navigation command saves before leaving, so edits on the selected entry are
            // kept.
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Admin);
        }

        #region Navigate Menu Commands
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
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.CurrentCase);

        }
        /// <summary>
        /// Read from the navigation controller on each access; this class raises no change
        /// notification for it.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (!NavigationController.CurrentCaseLoaded)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        #endregion

        public ICommand AutoSetOneDateCommand
        {
            get
            {
                return new DelegateCommand(AutoSetOneDate);
            }
        }

        private void AutoSetOneDate()
        {
            // Nothing is filled while the sale date is missing.
            if (SelectedAuctionDate == null || !SelectedAuctionDate.AuctionSaleDate.HasValue) return;
            // Example: with sale date March 29 and Offset -7, AdvertisingDate1 becomes March 22
            // and the other three are cleared.
            SelectedAuctionDate.AdvertisingDate1 = SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().AddDays(Offset);
            SelectedAuctionDate.AdvertisingDate2 = null;
            SelectedAuctionDate.AdvertisingDate3 = null;
            SelectedAuctionDate.AdvertisingDate4 = null;
        }

        public ICommand AutoSetFourDatesCommand
        {
            get
            {
                return new DelegateCommand(AutoSetFourDates);
            }
        }

        private void AutoSetFourDates()
        {
            // Four weekly dates ending at the offset; example: with sale date March 29 and Offset
            // -7, the dates are March 1, 8, 15 and 22.
            if (SelectedAuctionDate == null || !SelectedAuctionDate.AuctionSaleDate.HasValue) return;
            // The earliest date is Offset minus 21 days, so with a setting of 0 the last date
            // equals the sale date.
            SelectedAuctionDate.AdvertisingDate1 = SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 21);
            SelectedAuctionDate.AdvertisingDate2 = SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 14);
            SelectedAuctionDate.AdvertisingDate3 = SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 7);
            SelectedAuctionDate.AdvertisingDate4 = SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault().AddDays(Offset);
        }

        private Domain.Entities.Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    // Settings are read once per view model; changes made later are not seen until
                    // a new instance is created.
                    _retriever = new Domain.Entities.Setting.Retriever(ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }

        private int Offset
        {
            get
            {
                // Offset is read through the Setting property, which triggers the one-time
                // settings load if it has not run yet.
                if (!_offset.HasValue)
                {
                    // Forced negative whatever the sign of the setting, so advertising dates
                    // always fall on or before the sale date; example: a setting of 7 or -7 gives
                    // -7.
                    _offset = Math.Abs(Setting.GetAuctionAutoAddDatesOffset()) * -1;
                }
                return _offset.Value;
            }
        }

        public ICommand UpdateAuctionDateOnCasesCommand
        {
            get
            {
                return new DelegateCommand(UpdateAuctionDateOnCases);
            }
        }
    
        public string UpdateCasesLabel
        {
            // Built on each read from the case label setting. Example: a label of "Case" gives "
            // Update Existing Cases Attached to this Auction Date ", keeping the leading and
            // trailing spaces.
            get { return string.Format(" Update Existing {0}s Attached to this Auction Date ", Singleton.Setting.CaseLabel); }
            
        }
        private void UpdateAuctionDateOnCases()
        {
            // Saved first so the cases receive the dates as stored, not only as edited on screen.
            Save();
            // Checked after Save because Save also returns early on a null selection, and the
            // service call below needs an entry.
            if (SelectedAuctionDate == null) return;
            // Sends the sale date and all four advertising dates, including nulls left by a
            // one-date fill.
            ServiceLocator.CaseManagementService.UpdateAuctionDate(SelectedAuctionDate, SelectedAuctionDate.AuctionSaleDate.GetValueOrDefault(), SelectedAuctionDate.AdvertisingDate1, SelectedAuctionDate.AdvertisingDate2, SelectedAuctionDate.AdvertisingDate3, SelectedAuctionDate.AdvertisingDate4);
            // Shown only after the service call returns; if that call throws, no completion
            // message appears.
            _messageBoxService.Show("Aucton Update Complete.", "Update Complete");
        }
}
}

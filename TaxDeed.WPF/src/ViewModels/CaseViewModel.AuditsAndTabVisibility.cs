using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// View model for the Case modal window
    /// </summary>
    public partial class CaseViewModel : ViewModelBase
    {
        #region Private Methods

        /// <summary>
        /// Displays a window with the changes to the CheckRequest, ReceiptGL, CaseCheckRequest and CaseCheckRequestFee tables for the selected Check Request
        /// </summary>
        private void ShowCheckRequestAudits()
        {
            // IsBusy is reset in finally, so a failure while building the filter or opening the
            // window never leaves the view stuck busy.
            try
            {
                IsBusy = true;
                // An unsaved record, with an Id of 0 or less, has no audit rows, so no window
                // opens.
                if (SelectedCaseCheckRequest != null && SelectedCaseCheckRequest.Id > 0)
                {
                    // The keys are table names, and each list holds the record Ids whose changes
                    // are shown. When CheckRequest is set, its ReceiptGLs must be loaded here. A
                    // missing CheckRequestId gives 0, which matches no row.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {
                            "CheckRequest", new List<long> {SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault()}
                        },
                        {
                            "ReceiptGL",
                            SelectedCaseCheckRequest.CheckRequest?.ReceiptGLs.Select(x => x.Id).ToList() ?? new List<long>()
                        },
                        {"CaseCheckRequest", new List<long> {SelectedCaseCheckRequest.Id}},
                        {
                            "CaseCheckRequestFee",
                            SelectedCaseCheckRequest.CaseCheckRequestFees.Select(x => x.Id).ToList()
                        }
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Receipt Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays simple case audit table records when selecting Case Audits in the case detail window
        /// </summary>
        private void ShowSimpleCaseAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedCase != null && SelectedCase.Id > 0)
                {
                    // Only the Case row itself, unlike ShowCaseAudits, which also takes in the
                    // child tables.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Case", new List<long> {SelectedCase.Id}}
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Case Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the Case, Documents, Parties, Tasks, Notes, CaseFees and  Claims tables for the current case when selecting
        /// Case Audits in the detail window
        /// </summary>
        private void ShowCaseAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedCase != null && SelectedCase.Id > 0)
                {
                    // Each child collection must be loaded. An empty collection gives an empty Id
                    // list for that table.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Case", new List<long> {SelectedCase.Id}},
                        {
                            "Document",
                            SelectedCase.Documents.Select(x => x.Id).ToList()
                        },
                        {
                            "Party",
                            SelectedCase.Parties.Select(x => x.Id).ToList()
                        },
                        {
                            "Task",
                            SelectedCase.Tasks.Select(x => x.Id).ToList()
                        },
                        {
                            "Note",
                            SelectedCase.Notes.Select(x => x.Id).ToList()
                        },
                        {
                            "CaseFee",
                            SelectedCase.CaseFees.Select(x => x.Id).ToList()
                        },
                        {
                            "Claim",
                            SelectedCase.Claims.Select(x => x.Id).ToList()
                        }
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Case Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A new command is created on every get. The binding reads it once, so this does no harm.
        /// </summary>
        public ICommand ShowPartyAuditsCommand
        {
            get { return new DelegateCommand(ShowPartyAudits); }
        }

        /// <summary>
        /// Displays a window with the changes the Party and PartyAddress for the selected Party
        /// </summary>
        private void ShowPartyAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedParty != null && SelectedParty.Id > 0)
                {
                    // Takes in the address rows so changes to addresses show next to the party.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Party", new List<long> {SelectedParty.Id}},
                        {
                            "PartyAddress",
                            SelectedParty.PartyAddresses.Select(x => x.Id).ToList()
                        }
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Party Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the Document and DocumentImage tables for the selected Document
        /// </summary>
        private void ShowDocumentAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedDocument != null && SelectedDocument.Id > 0)
                {
                    // Takes in the image rows so changes to attached images show with the
                    // document.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Document", new List<long> {SelectedDocument.Id}},
                        {
                            "DocumentImage",
                            SelectedDocument.DocumentImages.Select(x => x.Id).ToList()
                        }
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Document Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the CaseFee and CaseFeeDisbursement tables for the selected CaseFee
        /// </summary>
        private void ShowCaseFeeAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedCaseFee != null && SelectedCaseFee.Id > 0)
                {
                    // Takes in the disbursement rows so they are audited together with the fee.
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"CaseFee", new List<long> {SelectedCaseFee.Id}},
                        {
                            "CaseFeeDisbursement",
                            SelectedCaseFee.CaseFeeDisbursements.Select(x => x.Id).ToList()
                        }
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Case Fee Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the Note table for the selected Note
        /// </summary>
        private void ShowNotesAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedNote != null && SelectedNote.Id > 0)
                {
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Note", new List<long> {SelectedNote.Id}}
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Note Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the Task table for the selected Task
        /// </summary>
        private void ShowTasksAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedTask != null && SelectedTask.Id > 0)
                {
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Task", new List<long> {SelectedTask.Id}}
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Task Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Displays a window with the changes to the Claim table for the selected Claim
        /// </summary>
        private void ShowClaimsAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedClaim != null && SelectedClaim.Id > 0)
                {
                    var auditFilter = new Dictionary<string, List<long>>
                    {
                        {"Claim", new List<long> {SelectedClaim.Id}}
                    };

                    NavigationController.ShowAuditWindow(auditFilter, "Claim Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        public ICommand ShowOverridesCommand
        {
            get { return new DelegateCommand(ShowOverrides); }
        }

        /// <summary>
        /// Shows the manual overrides for the selected receipt, check request or document on the current tab,
        /// otherwise for the case
        /// </summary>
        private void ShowOverrides()
        {
            LoginfoFilter filter = new LoginfoFilter();
            // TabIndex is cast directly, so the tab order in the view has to stay in line with
            // TabIndexEnum for the right branch to run.
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.Receipts:
                    if (SelectedCaseReceipt == null  || SelectedCaseReceipt.ReceiptId.GetValueOrDefault() == 0)
                    {
                        filter.CaseId = SelectedCase.Id;
                    }
                    else
                    { 
                        filter.ReceiptId = SelectedCaseReceipt.ReceiptId.GetValueOrDefault();
                    }
                    break;
                case TabIndexEnum.CheckRequest:
                    if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault() == 0)
                    {
                        filter.CaseId = SelectedCase.Id;
                    }
                    else
                    { 
                        filter.CheckRequestId = SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault();
                    }
                    break;
                case TabIndexEnum.Documents:
                    // Unlike the other tabs, the document branch only checks for null and does not
                    // test the Id, so an unsaved document with Id 0 is still used as the filter.
                    if (SelectedDocument != null)
                    {
                        filter.DocumentId = SelectedDocument.Id;
                    }
                    else
                    {
                        filter.CaseId = SelectedCase.Id; 
                    }
                    break;
                default:
                    // Every other tab, and any selection, shows the overrides for the whole case.
                    // SelectedCase has to be set for this path.
                    filter.CaseId = SelectedCase.Id;
                    break;
            }
            NavigationController.ShowOverrideView(filter);
        }
        
        public ICommand UpdateVacantLandCommand
        {
            get { return new DelegateCommand(UpdateVacantLand); }
        }
        
        /// <summary>
        /// This updates the sheriff posting when the case vacant land is checked or unchecked
        /// when this setting is Yes (ClearSheriffWhenVacantChecked) and when the VacantProperty is check Sheriff Posting is
        /// cleared if it is unchecked Sheriff Posting is restored to its value from the setting
        /// </summary>
        private void UpdateVacantLand()
        {
            //if this setting is not on, Sheriff Posting will not be changed
            if (!Singleton.Setting.ClearSheriffWhenVacantChecked) return;

            // A null VacantProperty counts as not vacant, so the sheriff posting goes back to the
            // configured default.
            if (SelectedCase.VacantProperty.GetValueOrDefault())
            {
                SelectedCase.SheriffPosting = false;
            }
            else
            {
                SelectedCase.SheriffPosting = Singleton.Setting.GetDefaultSheriffPosting();
            }
            // Called on both branches so everything that depends on the sheriff posting updates as
            // soon as the value is set.
            CaseSheriffPostingChanged();
        }
        /// <summary>
        /// This is the case label used for the detail window case tab, the case tab case number text box and the Notice tab label
        /// </summary>
        public string CaseLabel
        {
            get { return Singleton.Setting.CaseNumberLabel; }
        }

        /// <summary>
        /// The label for the print label ribbon button changes to the configured case label
        /// </summary>
        public string ToolTipPrintCaseLabel
        {
            get
            {
                // Uses Setting.CaseLabel, while CaseLabel above uses CaseNumberLabel. These are
                // two different settings.
                return string.Format("Print {0} Label", Singleton.Setting.CaseLabel);
            }
        }
        /// <summary>
        /// The tooltip for the cases button in Case detail ribbon - navigate to Case(s) changes
        /// </summary>
        public string ToolTipCasesLabel
        {
            get
            {
                // The key hint is literal text in the tooltip and does not bind the shortcut.
                return $"Go to {Singleton.Setting.CaseLabel}s " + "Screen" + "  {CTRL + L}";
            }
        }
        /// <summary>
        /// The tooltip for the case status button in Case detail ribbon - Case Status changes 
        /// </summary>
        public string ToolTipCaseStatusLabel
        {
            get
            {
                return $"{Singleton.Setting.CaseLabel} Status " ;
            }
        }
        /// <summary>
        /// The tooltip for the Replace Parties button in Case detail ribbon - Replace All Parties with Parties from Another {Case Label} changes 
        /// </summary>
        public string ToolTipReplaceCasePartiesLabel
        {
            get
            {
                return $"Replace All Parties with Parties from Another {Singleton.Setting.CaseLabel}"  ;
            }
        }

        /// <summary>
        /// The tooltip for the Duplicate owners button in Case detail ribbon - Duplicate ALL Owners in the {Case Label} as Occupants  changes 
        /// </summary>
        public string ToolTipDuplicateOwnersLabel
        {
            get
            {
                return $"Duplicate ALL Owners in the {Singleton.Setting.CaseLabel} as Occupants" ;
            }
        }
        /// <summary>
        /// The default texts for DR513 line 5 for new cases (Setting.DR513Line5Label)
        /// </summary>
        public string DR513Line5Label
        {
            get { return Singleton.Setting.DR513Line5Label; }
        }
        /// <summary>
        /// The default texts for DR513 line 16 for new cases (Setting.DR513Line16Label)
        /// </summary>
        public string DR513Line16Label
        {
            get { return Singleton.Setting.DR513Line16Label; }
        }
       
        /// <summary>
        /// This controls the General Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool GeneralTabVisible
        {
            get
            {
                // With no case loaded every tab shows, so the window has a full layout before the
                // case is set.
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    // Only Misc cases read the per-tab setting. Any new case type shows every tab
                    // by default.
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscGeneralTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Parties Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool PartiesTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscPartiesTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Docs Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool DocumentsTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscDocumentsTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Notes Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool NotesTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscNotesTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the DR513 Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool DR513TabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscDR513TabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Tasks Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool TasksTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscTasksTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Fees Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool FeesTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscFeesTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Receipts Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool ReceiptsTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscReceiptsTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the CheckRequests Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool CheckRequestsTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscCheckRequestsTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Ledger Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool LedgerTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscLedgerTabVisible;
                    default:
                        return true;
                }
            }
        }
        /// <summary>
        /// This controls the Claims Tab Visibility 
        /// For Misc cases the configured setting is returned, all other case types return TRUE
        /// </summary>
        public bool ClaimsTabVisible
        {
            get
            {
                if (SelectedCase == null) return true;
                switch (SelectedCase.TypeofCase)
                {
                    case TheCaseType.Misc:
                        return Singleton.Setting.MiscClaimsTabVisible;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Moves to the first visible tab when the current tab has been hidden for a Misc case. The
        /// order of the checks follows the tab order, index 0 to 10. When no tab is visible,
        /// TabIndex is left unchanged.
        /// </summary>
        private void ShowFirstVisibleTabIfNotVisible()
        {
            if (IsCurrentTabVisible()) return;
            if (GeneralTabVisible)
            {
                // These indexes must match the TabIndexEnum values and the tab order in the view.
                // Reordering the tabs means changing both.
                TabIndex = (int)TabIndexEnum.General;
                return;
            }
            if (PartiesTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Partys;
                return;
            }
            if (DocumentsTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Documents;
                return;
            }
            if (NotesTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Notes;
                return;
            }
            if (DR513TabVisible)
            {
                TabIndex = (int)TabIndexEnum.DR513;
                return;
            }
            if (TasksTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Tasks;
                return;
            }
            if (FeesTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Fees;
                return;
            }
            if (ReceiptsTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Receipts;
                return;
            }
            if (CheckRequestsTabVisible)
            {
                TabIndex = (int)TabIndexEnum.CheckRequest;
                return;
            }
            if (LedgerTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Ledger;
                return;
            }
            if (ClaimsTabVisible)
            {
                TabIndex = (int)TabIndexEnum.Claims;
            }
        }

        private bool IsCurrentTabVisible()
        {
            // Guards the cast to TabIndexEnum, because an index outside 0 to 10, such as -1 when
            // nothing is selected, counts as not visible.
            if (TabIndex < 0 || TabIndex > 10) return false;
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.General: return GeneralTabVisible; 
                case TabIndexEnum.Partys: return PartiesTabVisible;
                case TabIndexEnum.Documents: return DocumentsTabVisible;
                case TabIndexEnum.Notes: return NotesTabVisible;
                case TabIndexEnum.DR513: return DR513TabVisible;
                case TabIndexEnum.Tasks: return TasksTabVisible;
                case TabIndexEnum.Fees: return FeesTabVisible;
                case TabIndexEnum.Receipts: return ReceiptsTabVisible;
                case TabIndexEnum.CheckRequest: return CheckRequestsTabVisible;
                case TabIndexEnum.Ledger: return LedgerTabVisible;
                case TabIndexEnum.Claims: return ClaimsTabVisible;
                // Any index with no case above counts as hidden, so the caller picks another tab.
                default: return false; 
            }
        }

        /// <summary>
        /// Makes the status list hold only active statuses, except that an inactive status stays
        /// when it is the one the current case already has, so a legacy status still shows in the
        /// combo box.
        /// </summary>
        private void CheckToUpdateStatuses()
        {
            // Nothing is removed when every status in the list is active, and the case's own
            // status is still added back below.
            if (Statuses.Any(t => t.Active != true))
            {
                if (SelectedCase == null || SelectedCase.StatusId.GetValueOrDefault() == 0)
                {
                    // Removing one inactive entry per pass keeps the collection valid while it is
                    // changed; enumerating and removing in the same loop would throw.
                    while (Statuses.Any(t => t.Active != true))
                    {
                        Statuses.Remove(Statuses.FirstOrDefault(t => t.Active != true));
                    }
                }
                else
                {
                    // Looks up the case status in the full cached list, not the filtered list, so
                    // a status removed from the view can still be found.
                    var pt = Singleton.Statuses.FirstOrDefault(t => t.Id == SelectedCase.StatusId.GetValueOrDefault());
                    // When the case status is unknown or active, no inactive entry needs to be
                    // kept, so all of them are removed. When it is inactive, the whole list is
                    // left as it is.
                    if (pt == null || pt.Active == true)
                    {
                        while (Statuses.Any(t => t.Active != true))
                        {
                            Statuses.Remove(Statuses.FirstOrDefault(t => t.Active != true));
                        }
                    }
                }
            }

            
            // A new case or one with no status has nothing to add back.
            if (SelectedCase == null || SelectedCase.StatusId.GetValueOrDefault() == 0) return;
            
            Status status = Singleton.Statuses.FirstOrDefault(t => t.Id == SelectedCase.StatusId.GetValueOrDefault());
            if (status == null) return;
            
            // Adds the case status only when it is missing, so the list never holds the same Id
            // twice.
            if(!Statuses.Any(t1 => t1.Id == status.Id))
                Statuses.Add(status);
            // Raises a change for SelectedCase so the status selector binds again after the items
            // changed and shows the case status instead of a blank.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCase"));
        }
        
        #endregion

        #region Tax certificate properties
        
        /// <summary>
        /// The length of the tax certificate number format set by the user in settings, 255 when no format is set
        /// </summary>
        public int TaxCertificateNumberFormatLength
        {
            get {
                // A blank or whitespace format means no limit, so 255 is used as the maximum input
                // length. Otherwise the length is the format's length, for example 10 for a format
                // 10 characters long.
                if (!string.IsNullOrWhiteSpace(Singleton.Setting.TaxCertificateNumberFormat))
                {
                    return Singleton.Setting.TaxCertificateNumberFormat.Length;
                }
                else 
                { 
                    return 255;
                }
            }
        }

        /// <summary>
        /// Gets the tax certificate number format range from the settings
        /// </summary>
        public int TaxCertificateNumberFormatRange
        {
            get
            {
                return Singleton.Setting.TaxCertificateNumberFormatRange;
            }
        }
        /// <summary>
        /// This dictionary is static, so it is shared by every open case window and lives as long
        /// as the application. Entries stay until code removes them.
        /// </summary>
        public static Dictionary<long, string> TaxCertificateOriginalValue = new Dictionary<long, string>();

        #endregion
       
    }
}

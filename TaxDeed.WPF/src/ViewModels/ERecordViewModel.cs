/*
 * Drives the e-record submission dialog. The caller supplies an ERecParms holding a case and,
 * optionally, an earlier document type id. From these the view model picks a document type and
 * fills the direct and reverse name text from the case's parties. Choosing a document type, or
 * assigning Parms, reruns CheckToUpdateNames, which maps the type's name keywords onto the party
 * helper methods. Succeed validates the names and the type, writes the chosen code and id back to
 * Parms with Submit true, and closes the window; Fail sets Submit false and closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public class ERecordViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Input and result carrier: CaseItem supplies the parties and DocumentTypeId seeds the
        /// first selection.
        /// </summary>
        private ERecParms _parms;
        /// <summary>
        /// Null means no type chosen yet; the SelectedDocumentType getter fills it in lazily.
        /// </summary>
        private DocumentType _selectedDocumentType;
        private ObservableCollection<PartyType> _partyTypes;
        private ObservableCollection<DocumentType> _DocumentTypes;

        public event PropertyChangedEventHandler PropertyChanged;

        public ERecParms Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                    // Clearing the selection runs CheckToUpdateNames for the new Parms with no
                    // type, so the names become the owners and the last bidder or buyer until the
                    // getter next picks a type. This happens only when a listener is attached.
                    SelectedDocumentType = null;
                }
            }
        }

        public DocumentType SelectedDocumentType
        {
            get
            {
                // The first read after a reset picks a type and recomputes the names, so merely
                // reading this property can overwrite DirectNames and ReverseNames on Parms.
                if (_selectedDocumentType == null)
                {
                    if (DocumentTypes != null && DocumentTypes.Count > 0)
                    {
                        // With no saved id the first entry is used; DocumentTypes is sorted by
                        // Description, so this is the alphabetically first e-recordable type.
                        if ((Parms == null) || (Parms.DocumentTypeId == 0))
                        {
                            _selectedDocumentType = DocumentTypes[0];
                        }
                        else
                        {
                            foreach (DocumentType dt in DocumentTypes)
                            {
                                if (dt.Id == Parms.DocumentTypeId)
                                {
                                    _selectedDocumentType = dt;
                                    break;
                                }
                            }
                            // A saved id that is not in the list falls back to the first entry,
                            // for example id 7 when only types 3 and 5 can e-record.
                            if (_selectedDocumentType == null)
                            {
                                _selectedDocumentType = DocumentTypes[0];
                            }
                        }
                    }
                    if (_selectedDocumentType != null)
                    {
                        CheckToUpdateNames();
                    }
                }
                return _selectedDocumentType;
            }
            set
            {
                _selectedDocumentType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocumentType"));
                // Every assignment, including null, recomputes the names at once.
                CheckToUpdateNames();
            }
        }

        /// <summary>
        /// Sets Parms.DirectNames and Parms.ReverseNames from the keywords that CompareValue
        /// returns for the type's ERecordDirectNames and ERecordReverseNames. The keywords bidder,
        /// owner and mailings call the matching party helper. An empty value falls back to owners
        /// for direct names and to bidder or buyer for reverse names. Any other text is used
        /// literally, trimmed and upper-cased. The method reads the field, not the property, so it
        /// never triggers the lazy selection.
        /// </summary>
        private void CheckToUpdateNames()
        {
            // Any exception is swallowed, and whatever was assigned before the failure stays in
            // place, for example a new DirectNames alongside the old ReverseNames.
            try
            {
                if (Parms == null)
                    return;

                var dt = _selectedDocumentType;
                // No type, or a type whose Id is 0, gets the same defaults as empty keywords.
                if (dt == null || dt.Id == 0)
                {
                    Parms.DirectNames = GetOwners();
                    Parms.ReverseNames = GetLastBidderBuyer();
                }
                else
                {
                    switch (dt.ERecordDirectNames.CompareValue())
                    {
                        case "bidder":
                            Parms.DirectNames = GetLastBidderBuyer();
                            break;
                        case "owner":
                        case "":
                            Parms.DirectNames = GetOwners();
                            break;
                        case "mailings":
                            Parms.DirectNames = GetMailingParties();
                            break;
                        default:
                            // For example, a keyword of " county of x " becomes "COUNTY OF X".
                            Parms.DirectNames = dt.ERecordDirectNames.NullSafeTrim().ToUpper();
                            break;
                    }

                    switch (dt.ERecordReverseNames.CompareValue())
                    {
                        case "owner":
                            Parms.ReverseNames = GetOwners();
                            break;
                        case "bidder":
                        case "":
                            Parms.ReverseNames = GetLastBidderBuyer();
                            break;
                        case "mailings":
                            Parms.ReverseNames = GetMailingParties();
                            break;
                        default:
                            Parms.ReverseNames = dt.ERecordReverseNames.NullSafeTrim().ToUpper();
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        public ObservableCollection<PartyType> PartyTypes
        {
            get
            {
                if (_partyTypes == null)
                {
                    // Loaded once on first read, keeping only types whose Active is set and true,
                    // ordered by Description; the party helpers match against their
                    // ProgramControl.
                    _partyTypes = new ObservableCollection<PartyType>(ServiceAgent.ServiceLocator.PartyTypeService.GetAll().Where(t => t.Active.HasValue && t.Active.Value).OrderBy(t => t.Description));
                }
                return _partyTypes;
            }
            set
            {
                _partyTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
            }
        }

        /// <summary>
        /// Null when Parms or its CaseItem is null, and then every name helper returns an empty
        /// string.
        /// </summary>
        public Case SelectedCase
        {
            get
            {
                return Parms?.CaseItem;
            }
        }

        /// <summary>
        /// Returns one name by priority: the first newowner party, else the first buyer, else the
        /// bidder with the highest Id, else the applicant with the highest Id, else an empty
        /// string. With bidders of Id 4 and 9, the name of the Id 9 bidder is returned.
        /// </summary>
        public string GetLastBidderBuyer()
        {
            if (SelectedCase == null)
                return "";

            long ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "newowner").Id;
            foreach (var p in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                return p.PartyName;
            }

            // If no buyer party type exists the id becomes 0, which matches only parties whose
            // PartyTypeId is 0.
            ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyer")?.Id ?? 0;
            foreach (var p in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                return p.PartyName;
            }

            ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "bidder").Id;
            foreach (var p in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID).OrderByDescending(t => t.Id))
            {
                return p.PartyName;
            }

            ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicant").Id;
            foreach (var p in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID).OrderByDescending(t => t.Id))
            {
                return p.PartyName;
            }
            return "";
        }

        /// <summary>
        /// Joins every owner-type party name with a newline between them, so owners A and B give A,
        /// a newline, then B; with no owners the result is an empty string.
        /// </summary>
        public string GetOwners()
        {
            if (SelectedCase == null)
                return "";

            long ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "owner").Id;
            string result = "";
            foreach(var p in SelectedCase.Parties.Where(t=>t.PartyTypeId == ptID))
            {
                if (result.IsEmpty() == false)
                    result += "\n";

                result += p.PartyName;
            }
            return result;
        }

        /// <summary>
        /// The same newline join, chosen by HasMailing instead of by party type.
        /// </summary>
        public string GetMailingParties()
        {
            if (SelectedCase == null)
                return "";

            string result = "";
            foreach (var p in SelectedCase.Parties.Where(t => t.HasMailing == true))
            {
                if (result.IsEmpty() == false)
                    result += "\n";

                result += p.PartyName;
            }
            return result;
        }

        /// <summary>
        /// The same join for any ProgramControl value; pt goes through CompareValue like the stored
        /// values, so both sides are compared the same way.
        /// </summary>
        public string GetByPartyType(string pt)
        {
            if (SelectedCase == null)
                return "";

            long ptID = this.PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == pt.CompareValue()).Id;
            string result = "";
            foreach (var p in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                if (result.IsEmpty() == false)
                    result += "\n";

                result += p.PartyName;
            }
            return result;
        }

        public ObservableCollection<DocumentType> DocumentTypes
        {
            get
            {
                if (_DocumentTypes == null)
                {
                    // Loaded once on first read, keeping only types with CanERecord true, ordered
                    // by Description.
                    _DocumentTypes = new ObservableCollection<DocumentType>(ServiceAgent.ServiceLocator.DocumentTypeService.GetAllAndUpdateDBCopy().Where(t => t.CanERecord == true).OrderBy(t => t.Description));
                }
                return _DocumentTypes;
            }
            set
            {
                _DocumentTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentTypes"));
            }
        }

        public System.Windows.Input.ICommand SucceedCommand
        {
            get
            {
                // Each read builds a new command wrapping Succeed.
                return new SimpleDelegateCommand(Succeed);
            }
        }

        /// <summary>
        /// Checks run in order, names first, and the first failing rule shows its message and
        /// leaves Parms unchanged. Reading SelectedDocumentType here may pick a default type if
        /// none is set.
        /// </summary>
        private void Succeed()
        {
            if (Parms.DirectNames.IsEmpty() || Parms.ReverseNames.IsEmpty())
            {
                _messageBoxService.Show("Direct and Reverse Names must be entered.", "Cannot Submit", MessageboxService.GenericMessageBoxButton.Ok, ERecordView.GetInstance());
                return;
            }
            else if (SelectedDocumentType == null)
            {
                _messageBoxService.Show("Doc Type Not Selected, must be entered.", "Cannot Submit", MessageboxService.GenericMessageBoxButton.Ok, ERecordView.GetInstance());
                return;
            }
            else if (SelectedDocumentType.Code.IsEmpty())
            {
                _messageBoxService.Show("Doc Type ERecord Code InValid for Selected Doc Type.", "Cannot Submit", MessageboxService.GenericMessageBoxButton.Ok, ERecordView.GetInstance());
                return;
            }

            // The code and id are stored before Submit is set, so Parms holds the whole outcome
            // once the window closes.
            this.Parms.DocType = SelectedDocumentType.Code.NullSafeTrim();
            this.Parms.DocumentTypeId = SelectedDocumentType.Id;
            Parms.Submit = true;
            NavigationController.CloseERecordWindow();
        }

        public System.Windows.Input.ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(Fail);
            }
        }

        private void Fail()
        {
            // Marks the dialog as cancelled; the names and document type on Parms are left as they
            // were.
            Parms.Submit = false;
            NavigationController.CloseERecordWindow();
        }
    }

    /// <summary>
    /// Shared by the caller and the dialog: CaseItem and DocumentTypeId come in, while DocType,
    /// DocumentTypeId and Submit go out. The name properties raise change notifications, so
    /// rewrites by CheckToUpdateNames reach bound fields.
    /// </summary>
    public class ERecParms : INotifyPropertyChanged
    {
        private string _directNames;
        private string _reverseNames;

        public ERecParms()
        {
        }
        public Case CaseItem { get; set; }
        public string DirectNames
        {
            get
            {
                return _directNames;
            }
            set
            {
                _directNames = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DirectNames"));
                }
            }
        }

        public string ReverseNames
        {
            get
            {
                return _reverseNames;
            }
            set
            {
                _reverseNames = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReverseNames"));
                }
            }
        }

        public string DocType { get; set; }
        /// <summary>
        /// Read to restore the earlier selection and rewritten by Succeed.
        /// </summary>
        public long DocumentTypeId { get; set; }
        public bool Submit { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Backs a dialog for picking a party of one party type. The caller passes a SelectPartyParams with
 * PartyTypeId and, optionally, the ID of the party already chosen; setting Parms loads the list
 * and preselects that party. Four commands record an outcome in Parms and close the window:
 * confirm, cancel, go to the administration form, and clear the party.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using System.ComponentModel;
using System.Windows.Input;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectPartyViewModel : ViewModelBase, INotifyPropertyChanged
    {

        private SelectPartyParams _parms;
        private ObservableCollection<PartyLookup> _partyLookups;
        private PartyLookup _selectedParty;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectPartyParams Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                // Parms must not be null here. _parms is assigned first so that reading
                // PartyLookups below sees it and loads the list.
                if (_parms.PartyLookupID > 0)
                {
                    // If the ID is not in the list for this party type, the current selection is
                    // left as it was.
                    PartyLookup lookup = PartyLookups.Where(t => t.Id == _parms.PartyLookupID).FirstOrDefault();
                    if (lookup != null)
                    {
                        SelectedParty = lookup;
                    }
                }
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                PropertyChanged(this, new PropertyChangedEventArgs("PartyLookups"));
            }
        }

        public ObservableCollection<PartyLookup> PartyLookups
        {
            get
            {
                // The list is loaded once and cached. A later Parms with a different PartyTypeId
                // still gets the first list.
                if (_partyLookups == null && Parms != null)
                {
                    _partyLookups = new ObservableCollection<PartyLookup>(
                       ServiceLocator.PartyLookupService.GetAllAndUpdateDBCopy()
                       .Where(t => t.PartyTypeId == Parms.PartyTypeId)
                       .OrderBy(t => t.PartyName));
                }

                return _partyLookups;
            }
            set
            {
                _partyLookups = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyLookups"));
            }
        }

        public PartyLookup SelectedParty
        {
            get
            {
                return _selectedParty;
            }
            set
            {
                _selectedParty = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedParty"));
            }
        }

        public ICommand SucceedCommand
        {
            get { return new SimpleDelegateCommand(Succeed); }
        }
        private void Succeed()
        {
            // Without a selection the window stays open and nothing in Parms changes.
            if (SelectedParty == null)
            {
                _messageBoxService.Show("Party Not Selected", "Select Party");
                return;
            }

            Parms.PartySet = true;
            Parms.SelectedParty = SelectedParty;

            NavigationController.CloseSelectPartyWindow();
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }
        private void Fail()
        {
            Parms.PartySet = false;
            Parms.SelectedParty = null;
            NavigationController.CloseSelectPartyWindow();
        }

        public ICommand GotoAdminCommand
        {
            get { return new SimpleDelegateCommand(GotoAdmin); }
        }
        private void GotoAdmin()
        {
            // Going to the administration form also clears any selection, so the caller sees no
            // party chosen and GotoAdmin set.
            Parms.PartySet = false;
            Parms.SelectedParty = null;
            Parms.GotoAdmin = true;
            NavigationController.CloseSelectPartyWindow();
        }

        public ICommand ClearPartyCommand
        {
            get { return new SimpleDelegateCommand(ClearParty); }
        }
        private void ClearParty()
        {
            // Unlike Fail, this leaves SelectedParty as it was. The caller is meant to check
            // ClearParty, not the selection.
            Parms.ClearParty = true;
            Parms.PartySet = false;
            NavigationController.CloseSelectPartyWindow();
        }


    }

    /// <summary>
    /// Carries the inputs in and the outcome flags back out to the caller after the window closes.
    /// </summary>
    public class SelectPartyParams
    {
        public bool PartySet { get; set; }
        //the ID of the party that was already selected in the form.
        public long PartyLookupID { get; set; }
        public bool ClearParty { get; set; }
        public PartyLookup SelectedParty { get; set; }
        public long PartyTypeId { get; set; }
        //The user tells us to change to the administration form.
        public Boolean GotoAdmin { get; set; }

    }

}

/*
 * Provides a toggle-all command for a selectable item list described by SelectItemParmas.
 * SelectUnSelect reads the first item's "Selected" property as text, inverts it, and writes that
 * single value to every item. A mixed selection therefore becomes uniform, decided by the first
 * item alone. After the update it re-raises Parms and scrolls the attached grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{
    internal class ViewModelSelectItems : ViewModelBase, INotifyPropertyChanged
    {
        private SelectItemParmas _parms;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectItemParmas Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public ICommand SelectUnSelectCommand
        {
            get { return new DelegateCommand(SelectUnSelect); }
        }

        private void SelectUnSelect()
        {
            // An empty or missing item list leaves everything unchanged.
            if (Parms.Items == null || Parms.Items.Count == 0)
                return;
            ICoreLib ci = Parms.Items[0];
            string selected = ci.GetPropByName("Selected");
            bool bSelected = false;
            // When the text does not parse, bSelected stays false, so every item ends up selected.
            // If the first item reads "True", every item is cleared.
            bool.TryParse(selected, out bSelected);
            bSelected = !bSelected;
            foreach (var item in Parms.Items)
            {
                item.SetPropByName("Selected", bSelected);
            }
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));

            if (Parms.view != null)
            {
                // Scrolls to the last item and then the first, leaving the grid positioned at the
                // top of the list.
                Parms.view.MainGrid.ScrollIntoView(Parms.Items[Parms.Items.Count - 1]);
                Parms.view.MainGrid.ScrollIntoView(Parms.Items[0]);
            }
        }
    }

    public class SelectItemParmas
    {
        public SelectItemsView view { get; set; }
        public List<ICoreLib> Items { get; set; }
        public string DisplayMember { get; set; }
        public bool SelectOne { get; set; }
        /// <summary>
        /// Not stored; it is always the opposite of SelectOne.
        /// </summary>
        public bool SelectMany
        {
            get
            {
                return !SelectOne;
            }
        }
        public ICoreLib SelectedItem { get; set; }
        public bool Selected { get; set; }
    }

    public class SecurityMaintenanceParmas
    {
        public long UserID { get; set; }
        public long RoleID { get; set; }
        public long RightID { get; set; }
    }
}

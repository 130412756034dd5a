/*
 * Holds the parameters for an accounting-links view in one bindable property, with
 * AccountLinkParms carrying the check request to work on.
 */
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class AccountingLinksViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        #region Variables
        AccountLinkParms _parms;
        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #region Properties
        public AccountLinkParms Parms
        {
            get { return _parms; }
            // Raises PropertyChanged for Parms on every assignment, even when the same object is
            // set again, so bindings always re-read it.
            set
            {
                _parms = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Parms"));
            }
        }
        #endregion
    }

    public class AccountLinkParms
    {
        public CheckRequest CheckRequest { get; set; }
    }
}

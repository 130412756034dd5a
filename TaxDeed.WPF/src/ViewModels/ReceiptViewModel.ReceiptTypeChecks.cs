/*
 * Two predicates for receipt types: each reports whether a type's Id equals the ReceiptTypeId of
 * the selected case receipt's receipt, and the ?. operators keep a missing selection from
 * throwing.
 */
using System.ComponentModel;
using System.Windows.Threading;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF.ViewModels
{
    #region ViewModel
    public partial class ReceiptViewModel : WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        bool CanPostReceipt(ReceiptType t)
        {
            return t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId;
        }

        bool CanPostCase(ReceiptType t)
        {
            return t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId;
        }
    }
    #endregion ViewModel
}

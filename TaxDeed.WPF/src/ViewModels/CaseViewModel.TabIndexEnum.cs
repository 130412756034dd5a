/*
 * Declares, within the partial CaseViewModel class, a private nested enum of eleven members whose
 * integer values are implicit and follow declaration order.
 */
namespace TaxDeed.WPF.ViewModels
{
    using System;



    using System.ComponentModel;




    using System.Drawing.Imaging;

    using System.Drawing.Printing;





    using System.Windows;

    using System.Windows.Forms;




    using TaxDeed.Domain.Entities;






    using TaxDeed.Infrastructure.CrossCutting;





    using TaxDeed.Infrastructure.CrossCutting.Utilities;





    using TaxDeed.WPF.Events;



    using TaxDeed.WPF.Utility;

    using Telerik.Windows;

    using Telerik.Windows.Documents.Spreadsheet.Model;

    using Telerik.Windows.Documents.Spreadsheet.Utilities;

    using Telerik.Windows.Controls;

    using Telerik.Windows.Controls.GridView;

    using Telerik.Windows.Data;

    using Microsoft.Practices.Prism.PubSubEvents;   


    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Enum

        /// <summary>
        /// Being private, it is visible only to code inside CaseViewModel's partial parts; since no
        /// member is assigned a value, each equals its position.
        /// </summary>
        private enum TabIndexEnum
        {
            /// <summary>
            /// General is 0, which is also the enum's default value.
            /// </summary>
            General,

            Partys,

            Documents,

            Notes,

            DR513,

            Tasks,

            Fees,

            Receipts,

            CheckRequest,

            Ledger,

            /// <summary>
            /// Claims is 10; inserting or reordering members shifts every later value.
            /// </summary>
            Claims
        };

        #endregion
    }
}

using System.Printing;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary>
    /// Prints or previews the grid that the print commands are given as parameter.
    /// </summary>
    public class PrintAndPrintPreviewModel
    {
        public void Print(object parameter)
        {
            var grid = parameter as RadGridView;
            var dialog = new PrintDialog();
            if (grid != null && dialog.ShowDialog() == true)
                dialog.PrintVisual(grid, "Grid");
        }

        public void PrintPreview(object parameter)
        {
            (parameter as RadGridView)?.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
        }
    }
}

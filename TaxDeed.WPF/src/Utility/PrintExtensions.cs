/*
 * Builds a paged FlowDocument table from the lines of a Telerik grid, taken through the export
 * helper. It shows the table in a modal preview window that can print it.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using ViewModelExportGridToFileFormat;

namespace TaxDeed.WPF.Utility
{
    public static class PrintExtensions
    {
        public enum ZoomType
        {
            /// <summary>
            /// One page across the preview.
            /// </summary>
            OneWide,
            /// <summary>
            /// Two pages side by side.
            /// </summary>
            TwoWide
        }

        /// <summary>
        /// Shows the grid's rows as a paged table in a preview window that can print it.
        /// </summary>
        public static void PrintPreview(this RadGridView grid, PageOrientation orientation, ZoomType zoom)
        {
            bool landscape = orientation == PageOrientation.Landscape;
            // WPF units are 1/96 inch, so 816 by 1056 is 8.5 by 11 inches. The two are swapped for
            // landscape. A ColumnWidth wider than the page keeps the text in a single column.
            var document = new FlowDocument { PageWidth = landscape ? 1056 : 816, PageHeight = landscape ? 816 : 1056, ColumnWidth = 2000, FontSize = 10 };
            var table = new Table();
            var group = new TableRowGroup();
            foreach (var line in ViewModelExportGridToFile.GridLines(grid))
            {
                var row = new TableRow();
                foreach (var value in line)
                    row.Cells.Add(new TableCell(new Paragraph(new Run(value?.ToString()))));
                group.Rows.Add(row);
            }
            // The first line from GridLines is set in bold. An empty grid gives a table with no
            // rows.
            if (group.Rows.Count > 0)
                group.Rows[0].FontWeight = FontWeights.Bold;
            table.RowGroups.Add(group);
            document.Blocks.Add(table);

            var reader = new FlowDocumentReader { Document = document, ViewingMode = zoom == ZoomType.TwoWide ? FlowDocumentReaderViewingMode.TwoPage : FlowDocumentReaderViewingMode.Page };
            // The window is owned by the main window when there is one, and it blocks until
            // closed.
            new Window { Title = "Print Preview", Content = reader, Owner = System.Windows.Application.Current?.MainWindow, Width = 1000, Height = 700 }.ShowDialog();
        }
    }
}

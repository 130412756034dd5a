using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using TaxDeed.Domain.Entities;
using Telerik.Windows.Controls;

namespace ViewModelExportGridToFileFormat
{
    /// <summary>
    /// Writes what a grid shows (its visible bound columns, its rows after filtering and sorting) to
    /// a CSV file: a header line, then one line per row.
    /// </summary>
    public static class ViewModelExportGridToFile
    {
        /// <summary>
        /// openInExcel writes to a temporary file and opens it with the program registered for CSV.
        /// toTempFile writes "fileName.csv" in the temporary folder without asking (for e-mailing).
        /// Otherwise the user picks the file. Returns the file written, or "" when cancelled.
        /// </summary>
        public static string ExportToCSV(RadGridView grid, bool openInExcel = false, bool toTempFile = false, string fileName = "", Report report = null)
        {
            string name = string.IsNullOrWhiteSpace(fileName) ? (report?.SimpleFileSafeDescription ?? "Export") : fileName;
            string path;
            if (toTempFile || openInExcel)
            {
                path = Path.Combine(Path.GetTempPath(), name + (openInExcel ? " " + DateTime.Now.ToString("yyyyMMddHHmmss") : "") + ".csv");
            }
            else
            {
                var dialog = new SaveFileDialog { FileName = name, DefaultExt = ".csv", Filter = "CSV files (*.csv)|*.csv" };
                if (dialog.ShowDialog() != true)
                    return "";
                path = dialog.FileName;
            }

            var lines = GridLines(grid);
            WriteCSV(path, lines[0].Select(h => h?.ToString()).ToList(), lines.Skip(1));

            if (openInExcel)
                Process.Start(path);
            return path;
        }

        /// <summary>
        /// The headers of the visible bound columns, then the values of each row the grid shows.
        /// </summary>
        public static List<IList<object>> GridLines(RadGridView grid)
        {
            var columns = grid.Columns.OfType<GridViewBoundColumnBase>().Where(c => c.IsVisible && c.DataMemberBinding != null).OrderBy(c => c.DisplayIndex).ToList();
            var lines = new List<IList<object>> { columns.Select(c => c.Header ?? c.UniqueName).ToList() };
            lines.AddRange(grid.Items.Cast<object>().Select(item => (IList<object>)columns.Select(c => CellValue(c, item)).ToList()));
            return lines;
        }

        /// <summary>
        /// Fields holding a comma, a quote or a line break are quoted, quotes doubled.
        /// </summary>
        public static void WriteCSV(string path, IList<string> headers, IEnumerable<IList<object>> rows)
        {
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                writer.WriteLine(CsvLine(headers));
                foreach (var row in rows)
                    writer.WriteLine(CsvLine(row));
            }
        }

        private static string CsvLine(IEnumerable<object> values)
        {
            var fields = new List<string>();
            foreach (var value in values)
            {
                string text = value?.ToString() ?? "";
                fields.Add(text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text);
            }
            return string.Join(",", fields);
        }

        /// <summary>
        /// The bound value; a combo box column gives the display text of the matching item.
        /// </summary>
        private static object CellValue(GridViewBoundColumnBase column, object item)
        {
            object value = PathValue(item, column.DataMemberBinding.Path?.Path);
            var combo = column as GridViewComboBoxColumn;
            if (combo?.ItemsSource != null && !string.IsNullOrEmpty(combo.SelectedValueMemberPath))
            {
                var match = combo.ItemsSource.Cast<object>().FirstOrDefault(o => Equals(PathValue(o, combo.SelectedValueMemberPath)?.ToString(), value?.ToString()));
                if (match != null)
                    value = PathValue(match, combo.DisplayMemberPath);
            }
            return value;
        }

        private static object PathValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return item;
            // A report's rows are DataRows, whose columns the grid binds as "[column name]", with ^ before
            // each of , [ ] ^ in the name.
            if (item is System.Data.DataRow row && path.StartsWith("["))
                return row[Regex.Replace(path.Substring(1, path.Length - 2), @"\^(.)", "$1")];
            foreach (var part in path.Split('.'))
            {
                if (item == null)
                    return null;
                item = item.GetType().GetProperty(part)?.GetValue(item, null);
            }
            return item;
        }
    }
}

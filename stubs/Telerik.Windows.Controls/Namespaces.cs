// Stand-in for further Telerik UI for WPF namespaces that the client imports (time bar, tree list view,
// spreadsheet model and utilities); each holds the type that names it.
namespace Telerik.Windows.Controls.TimeBar
{
    public class IntervalBase
    {
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    public class TreeListViewRow
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Utilities
{
    public static class NameConverter
    {
    }
}

// Stand-in for Crystal Reports' shared types (CrystalDecisions.Shared): export formats and page requests.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { PortableDocFormat, Text }

    public class ReportPageRequestContext
    {
    }
}

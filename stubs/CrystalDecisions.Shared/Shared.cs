// Stand-in for Crystal Reports' shared types (CrystalDecisions.Shared): export formats and page requests.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        NoFormat, CrystalReport, RichText, WordForWindows, Excel, PortableDocFormat, HTML32, HTML40, ExcelRecord,
        Text, CharacterSeparatedValues, TabSeperatedText, EditableRTF, Xml, RPTR, ExcelWorkbook
    }

    public class ReportPageRequestContext
    {
    }
}

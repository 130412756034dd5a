using System.Collections.Generic;
using System.IO;
using TaxDeed.WPF.ClientServices;
using ViewModelExportGridToFileFormat;
using Xunit;

namespace TaxDeed.WPF.Tests
{
    // The client's rules that run without a window (WPF itself is not on this machine).
    public class ClientRulesTests
    {
        [Fact]
        public void Grid_export_writes_a_header_line_then_one_quoted_csv_line_per_row()
        {
            string path = Path.GetTempFileName();
            ViewModelExportGridToFile.WriteCSV(path, new List<string> { "Case", "Owner, Name" },
                new List<IList<object>> { new List<object> { 12, "Smith, \"Jo\"" }, new List<object> { null, "two\nlines" } });
            Assert.Equal("Case,\"Owner, Name\"\r\n12,\"Smith, \"\"Jo\"\"\"\r\n,\"two\nlines\"\r\n", File.ReadAllText(path).Replace(System.Environment.NewLine, "\r\n"));
            File.Delete(path);
        }

        [Fact]
        public void Mask_is_not_reapplied_while_the_same_box_gets_shorter()
        {
            var props = new TextBoxProperties();
            Assert.False(props.IsLengthGettingShorter("txtParcel", 5));
            Assert.True(props.IsLengthGettingShorter("txtParcel", 4));
            Assert.False(props.IsLengthGettingShorter("txtOther", 3));
        }
    }
}

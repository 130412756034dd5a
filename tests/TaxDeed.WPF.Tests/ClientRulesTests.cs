using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Events;
using ViewModelExportGridToFileFormat;
using Xunit;

namespace TaxDeed.WPF.Tests
{
    // The client's rules that run without a window (WPF itself is not on this machine).
    public class ClientRulesTests
    {
        [Fact]
        public void Startup_services_give_the_view_models_a_new_event_aggregator_that_delivers_client_events()
        {
            ServiceLoader.LoadRuntimeServices();
            var aggregator = ServiceContainer.Instance.GetService<IEventAggregator>();
            bool? received = null;
            aggregator.GetEvent<RefreshCaseLabel>().Subscribe(v => received = v, true);
            aggregator.GetEvent<RefreshCaseLabel>().Publish(true);
            Assert.True(received);

            ServiceLoader.LoadRuntimeServices();
            Assert.NotSame(aggregator, ServiceContainer.Instance.GetService<IEventAggregator>());
        }

        [Fact]
        public void Grid_export_writes_a_header_line_then_one_quoted_csv_line_per_row()
        {
            string path = Path.GetTempFileName();
            ViewModelExportGridToFile.WriteCSV(path, new List<string> { "Case", "Owner, Name" },
                new List<IList<object>> { new List<object> { 12, "Smith, \"Jo\"" }, new List<object> { null, "two\nlines" } });
            string nl = System.Environment.NewLine;
            Assert.Equal("Case,\"Owner, Name\"" + nl + "12,\"Smith, \"\"Jo\"\"\"" + nl + ",\"two\nlines\"" + nl, File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void Grid_export_reads_a_report_column_whose_name_the_grid_escaped()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Owner, [Name] ^1");
            table.Rows.Add("Smith");
            var pathValue = typeof(ViewModelExportGridToFile).GetMethod("PathValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Assert.Equal("Smith", pathValue.Invoke(null, new object[] { table.Rows[0], "[Owner^, ^[Name^] ^^1]" }));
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

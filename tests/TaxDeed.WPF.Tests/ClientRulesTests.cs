/*
 * Exercises client rules of the WPF application that need no window: service startup and lookup,
 * grid export to CSV, the text-box mask length check and the audit window's field comparison.
 * Private members are invoked by reflection. The audit view model is built without running any
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.ServiceLocator;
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
            // The loader fills the shared ServiceContainer.Instance, which the next line then
            // resolves from.
            ServiceLoader.LoadRuntimeServices();
            var aggregator = ServiceContainer.Instance.GetService<IEventAggregator>();
            // The value starts as null so that an event that is never delivered fails Assert.True
            // instead of reading as false.
            bool? received = null;
            // Passing true keeps a strong reference to the lambda, so it cannot be collected
            // before Publish.
            aggregator.GetEvent<RefreshCaseLabel>().Subscribe(v => received = v, true);
            aggregator.GetEvent<RefreshCaseLabel>().Publish(true);
            Assert.True(received);

            // A second load must register a fresh aggregator rather than reuse the first one.
            ServiceLoader.LoadRuntimeServices();
            Assert.NotSame(aggregator, ServiceContainer.Instance.GetService<IEventAggregator>());
        }

        private interface ISampleService { }
        private class SampleService : ISampleService { }

        [Fact]
        public void Service_locator_resolves_a_registered_service_by_its_type()
        {
            var locator = new UnityServiceLocator();
            locator.Register<ISampleService, SampleService>();
            Assert.IsType<SampleService>(locator.Get(typeof(ISampleService)));
        }

        [Fact]
        public void Grid_export_writes_a_header_line_then_one_quoted_csv_line_per_row()
        {
            // GetTempFileName creates an empty file, and the test expects WriteCSV to replace its
            // contents.
            string path = Path.GetTempFileName();
            ViewModelExportGridToFile.WriteCSV(path, new List<string> { "Case", "Owner, Name" },
                new List<IList<object>> { new List<object> { 12, "Smith, \"Jo\"" }, new List<object> { null, "two\nlines" } });
            string nl = System.Environment.NewLine;
            // "Owner, Name" is quoted because it holds a comma. Smith, "Jo" is quoted with each
            // inner quote doubled. 12 stays bare, and null becomes an empty field. The embedded \n
            // stays raw inside quotes, while each record ends with Environment.NewLine.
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
            // The path is wrapped in brackets, and ^ escapes the next character. So ^, gives a
            // comma, ^[ and ^] give brackets, and ^^ gives ^, which turns the path into the column
            // name Owner, [Name] ^1.
            Assert.Equal("Smith", pathValue.Invoke(null, new object[] { table.Rows[0], "[Owner^, ^[Name^] ^^1]" }));
        }

        [Fact]
        public void Mask_is_not_reapplied_while_the_same_box_gets_shorter()
        {
            var props = new TextBoxProperties();
            // The first call for a box has no earlier length to compare with, so it is false. It
            // records 5, and then 4 counts as shorter.
            Assert.False(props.IsLengthGettingShorter("txtParcel", 5));
            Assert.True(props.IsLengthGettingShorter("txtParcel", 4));
            // Lengths are kept per box name, so txtOther starts fresh.
            Assert.False(props.IsLengthGettingShorter("txtOther", 3));
        }

        [Fact]
        public void Audit_window_shows_a_field_that_the_new_values_no_longer_hold()
        {
            var type = typeof(TaxDeed.WPF.Utility.ViewModelBase).Assembly.GetType("TaxDeed.WPF.ViewModels.Windows.ViewModelAuditWindow");
            // No constructor runs, so GetAuditItems has to work from its arguments alone.
            object vm = FormatterServices.GetUninitializedObject(type);
            var audit = new Audit { TableName = "CaseFee", Action = "U", CreateDate = new DateTime(2026, 1, 2),
                OldValue = "<CaseFee><Description>Recording</Description><Amount>10.00</Amount></CaseFee>",
                NewValue = "<CaseFee><Description>Recording</Description></CaseFee>" };
            var items = ((IEnumerable<AuditItem>)type.GetMethod("GetAuditItems", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { audit, "CaseFee", new Dictionary<long, string>() })).ToList();
            // Description and Amount give two items. Amount is only in OldValue, so its From is
            // 10.00 and its To is null.
            Assert.Equal(2, items.Count);
            Assert.Equal("10.00", items[1].From);
            Assert.Null(items[1].To);
        }
    }
}

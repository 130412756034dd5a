// Stand-in for the WinForms report viewer (Microsoft.Reporting.WinForms), a report renderer: a plain WinForms
// control whose LocalReport keeps its definition path, parameters and data sources; rendering needs the
// renderer, which is not here, and says so.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum PageCountMode { Estimate, Actual }

    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    public sealed class Warning
    {
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value) : this(name, new[] { value }) { }
        /// <summary>
        /// The values are dropped in this stub; the library's ReportParameter keeps them in Values.
        /// </summary>
        public ReportParameter(string name, string[] values) { Name = name; }

        public string Name { get; }
    }

    public sealed class ReportParameterInfo
    {
        public string Name { get; internal set; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue) { Name = name; }
        public string Name { get; }
    }

    public class RenderingCompleteEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public sealed class LocalReport
    {
        internal const string NoRenderer = "The report renderer is not installed on this machine.";
        private readonly Dictionary<string, ReportParameter> _parameters = new Dictionary<string, ReportParameter>(StringComparer.OrdinalIgnoreCase);

        public string ReportPath { get; set; }
        public bool EnableExternalImages { get; set; }
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        public IList<ReportParameterInfo> GetParameters() => _parameters.Values.Select(p => new ReportParameterInfo { Name = p.Name }).ToList();

        public void SetParameters(ReportParameter parameter) => _parameters[parameter.Name] = parameter;

        public IList<string> GetDataSourceNames() => DataSources.Select(d => d.Name).ToList();

        public byte[] Render(string format) => throw new NotSupportedException(NoRenderer);

        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
            => throw new NotSupportedException(NoRenderer);
    }

    public class ReportViewer : UserControl
    {
        public LocalReport LocalReport { get; } = new LocalReport();
        public PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
        public PageCountMode PageCountMode { get; set; }
        public int CurrentPage { get; set; }
        public bool ShowRefreshButton { get; set; } = true;

        public event CancelEventHandler RenderingBegin;
        public event RenderingCompleteEventHandler RenderingComplete;

        /// <summary>
        /// Always 0 here, as nothing is rendered; the library counts the rendered pages.
        /// </summary>
        public int GetTotalPages() => 0;

        public int GetTotalPages(out PageCountMode pageCountMode)
        {
            pageCountMode = PageCountMode;
            return 0;
        }

        public void RefreshReport()
        {
            var begin = new CancelEventArgs();
            RenderingBegin?.Invoke(this, begin);
            if (begin.Cancel) return;
            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs { Exception = new NotSupportedException(LocalReport.NoRenderer) });
        }
    }
}

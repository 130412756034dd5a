// Stand-in for the Crystal Reports engine (CrystalDecisions.CrystalReports.Engine), a report renderer: the
// document keeps the formula texts and printer it is given; rendering, export and printing need the
// renderer, which is not here, and say so.
using System;
using System.Collections.Generic;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class FormulaFieldDefinition
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class DataDefinition
    {
        public List<FormulaFieldDefinition> FormulaFields { get; } = new List<FormulaFieldDefinition>();
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; }
    }

    public class FormatEngine
    {
        public int GetLastPageNumber(ReportPageRequestContext reqContext)
            => throw new NotSupportedException(ReportDocument.NoRenderer);
    }

    public class ReportDocument : IDisposable
    {
        internal const string NoRenderer = "The Crystal Reports renderer is not installed on this machine.";

        public List<ReportDocument> Subreports { get; } = new List<ReportDocument>();
        public DataDefinition DataDefinition { get; } = new DataDefinition();
        public PrintOptions PrintOptions { get; } = new PrintOptions();
        public FormatEngine FormatEngine { get; } = new FormatEngine();

        /// <summary>
        /// Load only checks that the file exists and reads nothing, so FormulaFields and Subreports
        /// stay empty, unlike Crystal Reports, which loads the report's definitions.
        /// </summary>
        public void Load(string filename)
        {
            if (!System.IO.File.Exists(filename)) throw new System.IO.FileNotFoundException("Report file not found.", filename);
        }

        /// <summary>
        /// The data source is ignored here.
        /// </summary>
        public void SetDataSource(object dataSet) { }

        public void ExportToDisk(ExportFormatType formatType, string fileName) => throw new NotSupportedException(NoRenderer);

        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN) => throw new NotSupportedException(NoRenderer);

        public void Close() { }

        public void Dispose() { }
    }
}

/*
 * Defines a Prism event whose payload pairs a DataTable with an integer index, both given to the
 * constructor and still settable afterwards.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class OpenReportCases : CompositePresentationEvent<OpenReportCasesPayload>
    {
    }

    public class OpenReportCasesPayload
    {
        public OpenReportCasesPayload(System.Data.DataTable data, int index)
        {
            Data = data;
            Index = index;
        }

        public System.Data.DataTable Data { get; set; }
        public int Index { get; set; }
    }
}

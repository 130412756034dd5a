/*
 * Defines a Prism event type that hands subscribers a ReportParms object.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class OpenReportWithParms : CompositePresentationEvent<ReportParms>
    {
    }
}

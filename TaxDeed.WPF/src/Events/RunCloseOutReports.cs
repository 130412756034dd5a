namespace TaxDeed.WPF.Events
{
    using Microsoft.Practices.Prism.Events;
    using TaxDeed.Domain.Entities;

    /// <summary>
    /// The run close out reports.
    /// </summary>
    public class RunCloseOutReports : CompositePresentationEvent<CloseOut>
    {
    }
}

/*
 * Holds a single CheckRequest, handed over as a parameter object.
 */
using Unity;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class ApprovalQueueParms
    {
        public CheckRequest CheckRequest { get; set; }
    }
}

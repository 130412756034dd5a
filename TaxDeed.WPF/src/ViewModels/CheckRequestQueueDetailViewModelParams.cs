/*
 * Pairs a CheckRequestQueue with a CheckRequest so both travel together as one parameter object.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class CheckRequestQueueDetailViewModelParams
    {
        public CheckRequestQueue CheckRequestQueue { get; set; }
        public CheckRequest CheckRequest { get; set; }
    }
}

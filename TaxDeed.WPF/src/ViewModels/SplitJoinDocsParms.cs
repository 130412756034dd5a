/*
 * Carries the case and starting document handed to SplitJoinDocsViewModel through its Parms
 * setter.
 */
#region

using TaxDeed.Domain.Entities;

#endregion

namespace TaxDeed.WPF.ViewModels
{
    public class SplitJoinDocsParms
    {
        public Case CaseItem { get; set; }
        public Document SelectedDocument { get; set; }
    }
}

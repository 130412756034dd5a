/*
 * All is the zero value, so an unset field of this type reads as All.
 */
namespace TaxDeed.WPF.ViewModels
{
    public enum ReportFilterEnum
    {
        All,
        Reports,
        Searches
    }
}

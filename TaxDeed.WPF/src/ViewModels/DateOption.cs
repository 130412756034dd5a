/*
 * Three date choices with the default values 0, 1 and 2.
 */
namespace TaxDeed.WPF.ViewModels
{
    #region DateOption

    public enum DateOption
    {
        Today,
        Original,
        Custom
    }
    #endregion
}

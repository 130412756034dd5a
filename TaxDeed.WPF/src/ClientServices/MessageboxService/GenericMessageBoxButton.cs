/*
 * Button sets a MessageBoxPrompt can show, and the results clicking those buttons returns.
 */
namespace TaxDeed.WPF.ClientServices.MessageboxService
{
    public enum GenericMessageBoxButton
    {
        Ok,
        OkCancel,
        YesNo
    }

    public enum GenericMessageBoxResult
    {
        Ok,
        Cancel,
        Yes,
        No
    }
}

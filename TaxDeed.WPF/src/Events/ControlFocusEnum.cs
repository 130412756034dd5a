/*
 * Named focus targets: case sections numbered 0 to 10, Case_PartyAddress fixed at 100, and
 * ALL_FirstControl at 999.
 */
namespace TaxDeed.WPF.Events
{
    public enum ControlFocusEnum
    {
        Case_General,
        Case_Party,
        Case_Document,
        Case_Note,
        Case_DR513,
        Case_Task,
        Case_Fee,
        Case_Receipt,
        Case_CheckRequest,
        Case_Ledger,
        Case_Claim,
        Case_PartyAddress = 100,
        ALL_FirstControl = 999,
    }
}

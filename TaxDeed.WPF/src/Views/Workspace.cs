/*
 * Identifiers for application areas, numbered by default from Home at 0 upward. The numbers follow
 * declaration order, so inserting a member mid-list shifts every later value, and anything stored
 * as an integer would then read as a different workspace. The Admin entries are not contiguous.
 */
namespace TaxDeed.WPF.Views
{
    public enum Workspace
    {
        Home,
        Cases,
        CaseDetail,
        Search,
        Reports,
        Accounting,
        Preferences,
        Admin,
        Admin_DocumentTypes,
        Admin_PartyType,
        Admin_Reports,
        Admin_SequenceNumbers,
        Admin_Sheriffs,
        Admin_Statuses,
        Admin_LoadTests,
        Admin_Users,
        Admin_Rights,
        Admin_Roles,
        Admin_Fees,
        Admin_GLNumbers,
        Admin_PaymentTypes,
        Admin_Settings,
        Admin_TaskType,
        Admin_AuctionDates,
        Admin_ActionHeader,
        Admin_PartyLookup,
        CurrentCase,
        Receipt,
        CheckRequest,
        Auction,
        Admin_ReceiptType,
        Admin_CheckRequestType,
        Admin_ZipCode,
        Admin_LookupList,
        Admin_NoteType,
        Admin_Endorsement,
        Admin_ApprovalLevel,
        Admin_ClaimStatus,
    }
}

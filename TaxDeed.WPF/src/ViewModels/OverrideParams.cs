/*
 * Carries an override request into the override dialog and its result back out; the ids and extras
 * are copied into the audit log entry.
 */
namespace TaxDeed.WPF.ViewModels
{
  public class OverrideParams
  {
    public bool OverrideSucceeded { get; set; }
    public string Prompt { get; set; }
    public string Permissions { get; set; }
    public System.Int64 ReceiptId { get; set; }
    public System.Int64 CheckRequestId { get; set; }
    public System.Int64 CaseId { get; set; }
    public System.Int64 DocumentId { get; set; }
    public string Extra1 { get; set; }
    public string Extra2 { get; set; }
    public bool ForceOverride { get; set; }
  }
}

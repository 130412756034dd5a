/*
 * Holds the criteria for searching a check request queue and has no behavior of its own. Date and
 * amount criteria come in start/end or from/to pairs of nullable values, so any bound can stay
 * null. CheckRequestTypeId and CheckRequestNumber are plain longs that default to 0 and cannot be
 * null.
 */
using System;


namespace TaxDeed.Domain.Entities
{
  public class CheckRequestQueueSearchFilter
  {
    public string CheckName { get; set; }
    public DateTime? CreateDateStart { get; set; }
    public DateTime? CreateDateEnd { get; set; }
    public DateTime? ExportDateStart { get; set; }
    public DateTime? ExportDateEnd { get; set; }
    public DateTime? VoidDateStart { get; set; }
    public DateTime? VoidDateEnd { get; set; }
    public DateTime? PostDateStart { get; set; }
    public DateTime? PostDateEnd { get; set; }
    public decimal? CheckAmountFrom { get; set; }
    public decimal? CheckAmountTo { get; set; }
    public string CheckNumber { get; set; }

    public long CheckRequestTypeId { get; set; }
    public long CheckRequestNumber { get; set; }
    public string CaseNumber { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }

    public ApproveType ApproveType { get; set; }
  }
}

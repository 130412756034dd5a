// Stand-in for the Dalvaza records system's business layer: receipt post parameters and the fee rules
// (the overage and shortage checks follow the same settings as the project's own FeeCalculation).
using System.Collections.Generic;
using System.Linq;

namespace Dalvaza.Domain.MainModule.Entities.Business
{
    public enum ReceiptGLOperation { NONE, POST }

    public class ReceiptPostParams
    {
        public string Location { get; set; }
        public Receipt Receipt { get; set; }
        public List<Order> Orders { get; set; } = new List<Order>();
        public Order Order { get { return Orders.Count == 0 ? null : Orders[0]; } }
        public long LoggedInUser { get; set; }
        public ReceiptGLOperation GLOperation { get; set; }
        public bool ComingFromWeb { get; set; }
        public string PostExceptionMessage { get; set; }
        public int RetriesPerformed { get; set; }
        public bool BadStateError { get; set; }
        public bool DataReloaded { get; set; }

        public decimal TotalFees() { return Orders.Where(o => o != null).SelectMany(o => o.Documents).Sum(d => d.TotalFees()); }
        public decimal TotalPayments() { return Receipt == null ? 0M : Receipt.ReceiptPayments.Sum(p => p.PaymentAmount); }
        public decimal Balance() { return TotalFees() - TotalPayments(); }
        public decimal OverPaymentAmount() { return TotalPayments() - TotalFees(); }
    }

    public class ERecordProcess
    {
        public static ERecordProcess CreateNew(List<Setting> settings, List<DocumentType> docTypes, List<Agent> agents) { return new ERecordProcess(); }
    }

    public static class FeeCalculation
    {
        public static List<Fee> Fees { get; set; }
        public static List<DocumentTypeFee> DocTypeFees { get; set; }
        public static List<PaymentType> PaymentTypes { get; set; }
        public static List<Setting> Settings { get; set; }
        public static List<Rate> Rates { get; set; }
        public static List<Jurisdiction> Jurisdictions { get; set; }
        public static List<JurisdictionRate> JurisdictionRates { get; set; }

        static decimal Value(string key) { decimal d; decimal.TryParse(new Setting.Retriever(Settings).GetPreference(key), out d); return d; }
        static bool FeeMissing(string code) { return !Fees.Any(f => f.Code.NullSafeTrim().ToLower() == code.ToLower()); }
        static bool PaymentMissing(string code) { return !PaymentTypes.Any(p => p.ProgramControl.NullSafeTrim().ToLower() == code.ToLower()); }

        public static void CheckDocumentFee(DocumentFee fee) { }
        public static void DocumentTypeChanged(Order order, Document doc, long oldDocTypeId, long newDocTypeId) { }
        public static void PrePost(ReceiptPostParams entity) { }

        public static decimal MinAllowedShortage() { return Value("MinAllowedShortage"); }
        public static decimal MaxAllowedShortage() { return Value("MaxAllowedShortage"); }
        public static decimal MaxCashRefundFromCheck() { return Value("MaxCashRefundFromCheck"); }
        public static decimal MaxOverageAmount() { return Value("MaxOverageAmount"); }
        public static bool AreShortagesAllowed() { return MaxAllowedShortage() > 0; }
        public static bool AreMinShortagesAllowed() { return MinAllowedShortage() > 0; }
        public static bool DoesOutofRangeShortageExist(ReceiptPostParams entity) { return entity.Balance() > 0 && !(entity.Balance() <= MaxAllowedShortage() && AreShortagesAllowed()); }
        public static bool OverageAmountExceeded(ReceiptPostParams entity) { return entity.OverPaymentAmount() > MaxOverageAmount(); }
        public static bool IsOverage(ReceiptPostParams entity) { return entity.OverPaymentAmount() > 0 && entity.OverPaymentAmount() <= MaxOverageAmount(); }
        public static bool IsCheckRefund(ReceiptPostParams entity) { return OverageAmountExceeded(entity) && entity.OverPaymentAmount() > 0; }
        public static bool IsCashRefund(ReceiptPostParams entity, bool fullCheck) { return entity.OverPaymentAmount() > 0 && entity.OverPaymentAmount() <= MaxCashRefundFromCheck(); }
        public static bool IsShortagePaymentMissing() { return PaymentMissing("ShortagePayment"); }
        public static bool IsCashRefundPaymentMissing() { return PaymentMissing("CashRefundPayment"); }
        public static bool IsCheckRefundFeeMissing() { return FeeMissing("CheckRefundFee"); }
        public static bool IsCheckRefundWritingFeeMissing() { return FeeMissing("CheckRefundWritingFee"); }
        public static bool IsOverPaymentFeeMissing() { return FeeMissing("OverPaymentFee"); }
        public static bool IsCashRefundFeeMissing() { return FeeMissing("CashRefundFee"); }
    }
}

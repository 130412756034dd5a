// Stand-in for the Dalvaza records system's domain entities (orders, documents, fees, settings, search), only the members TaxDeedLink uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvaza.Domain.MainModule.Entities
{
    public static class StringExtensions
    {
        public static string NullSafeTrim(this string s) { return (s ?? "").Trim(); }
        public static bool IsEmpty(this string s) { return string.IsNullOrWhiteSpace(s); }
    }

    public class Entity { public long Id { get; set; } }
    public class DocumentType : Entity { }
    public class DocumentTypeFee : Entity { }
    public class Rate : Entity { }
    public class Jurisdiction : Entity { }
    public class JurisdictionRate : Entity { }
    public class Book : Entity { public string Code { get; set; } }
    public class Fee : Entity { public string Code { get; set; } }
    public class PaymentType : Entity { public string ProgramControl { get; set; } public long? GLNumberId { get; set; } }
    public class Agent : Entity { public bool? CanEscrowPayment { get; set; } public decimal? EscrowBalance { get; set; } public decimal? MinAllowedEscrowBalance { get; set; } }
    public class WebUser : Entity { public bool IsSubscriber { get; set; } }

    public class Setting : Entity
    {
        public string SettingKey { get; set; }
        public string SettingValue { get; set; }

        public class Retriever
        {
            public Retriever(List<Setting> prefs) { Prefs = prefs; }
            public List<Setting> Prefs { get; set; }
            public string GetPreference(string key)
            {
                Setting s = Prefs.FirstOrDefault(t => t.SettingKey.NullSafeTrim().ToLower() == key.ToLower());
                return s == null ? "" : s.SettingValue.NullSafeTrim();
            }
            public string GetDefaultBookTypeCode() { return GetPreference("DefaultBookTypeCode"); }
            public bool GetECommerce() { return GetPreference("ECommerce").ToLower() == "true"; }
            public string GetWebSubscriberCopyFee() { return GetPreference("WebSubscriberCopyFee"); }
            public string GetWebUserCopyFee() { return GetPreference("WebUserCopyFee"); }
        }
    }

    public class DocumentFee : Entity
    {
        public static DocumentFee CreateNew() { return new DocumentFee(); }
        public long? FeeId { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitAmount { get; set; }
    }

    public class Document : Entity
    {
        DocumentDTO _source, _childSource;
        public DocumentType DocType { get; set; }
        public long DocumentTypeId { get; set; }
        public long? ParentDocId { get; set; }
        public long? SearchDocumentId { get; set; }
        public bool IsChildDoc { get { return ParentDocId.HasValue; } }
        public bool ActingAsSearchDocData { get; set; }
        public List<DocumentFee> DocumentFees { get; } = new List<DocumentFee>();
        public bool IsSearchDoc() { return SearchDocumentId.HasValue; }
        public DocumentDTO Source() { return _source; }
        public DocumentDTO ChildDocSource() { return _childSource; }
        public void SetInnerSource(DocumentDTO dto) { _source = dto; }
        public void SetChildDocInnerSource(DocumentDTO dto) { _childSource = dto; }
        public void UpdatePropsFromSearchDoc() { }
        public void UpdateFees() { }
        public decimal TotalFees() { return DocumentFees.Sum(f => f.Quantity * f.UnitAmount); }
    }

    public class DocumentDTO
    {
        public Document Document { get; set; }
        public static DocumentDTO GetDTOFromDomainEntity(Document doc) { return new DocumentDTO { Document = doc }; }
    }

    public class Order : Entity
    {
        public long? AgentId { get; set; }
        public bool DataInGoodState { get; set; }
        public List<Document> Documents { get; } = new List<Document>();
        public Document AddSearchDocument(long id)
        {
            Document d = new Document { SearchDocumentId = id };
            Documents.Add(d);
            return d;
        }
        public void DeleteDocument(Document doc) { Documents.Remove(doc); }
    }

    public class Receipt : Entity
    {
        public string ProcessMessage { get; set; }
        public List<Business.Aggregates.Payment.ReceiptPayment> ReceiptPayments { get; } = new List<Business.Aggregates.Payment.ReceiptPayment>();
    }

    public enum SearchTypeEnum { INSTRUMENT, BOOKPAGE }
    public enum ImagePageSize { OriginalSize }
    public enum ImageRequestLocation { Web }
    public enum RightConstants { None }

    public class SearchFilter
    {
        public SearchTypeEnum SearchType { get; set; }
        public long BookType { get; set; }
        public string BookTypeDesc { get; set; }
        public string Book { get; set; }
        public string Page { get; set; }
        public string InstrumentNumber { get; set; }
    }

    public class SearchResult { public long DocumentId { get; set; } }
}

namespace Dalvaza.Domain.MainModule.Entities.Business.Aggregates.Payment
{
    public class CreditCardInformation { public string CardNumber { get; set; } }

    public class ReceiptPayment : Entity
    {
        public static ReceiptPayment CreateNew() { return new ReceiptPayment(); }
        public long PaymentTypeId { get; set; }
        public long? GLNumberId { get; set; }
        public decimal PaymentAmount { get; set; }
        public int Seq { get; set; }
        public CreditCardInformation CreditInfo { get; set; }
    }
}

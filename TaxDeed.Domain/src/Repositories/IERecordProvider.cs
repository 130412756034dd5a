/*
 * Contract for a provider that submits a document with its e-record and case, and receives an
 * e-record, each returning its own result type.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IERecordProvider
    {
        ERecordSubmitReturn SubmitDocument(ERecord erecord, Document doc, Case caseInfo);
        ERecordReceiveReturn ReceiveDocument(ERecord erecord);
    }
}

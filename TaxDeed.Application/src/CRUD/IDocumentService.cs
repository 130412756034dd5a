/*
 * Declares CRUD operations for Document entities, an Init taking the logged-in user id, and fetch
 * and modify variants that update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IDocumentService
	{
        List<Document> GetAll();
        List<Document> GetAllAndUpdateDBCopy();
        Document ModifyAndUpdateDBCopy(Document entity);
		void Modify(Document entity);
        void Delete(Document entity);
        void Add(Document entity);
        Document ById(long Id);
        void Init(long loggedinUserId);
	}
}

/*
 * Declares CRUD operations for DocumentType entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IDocumentTypeService
	{
        List<DocumentType> GetAll();
        List<DocumentType> GetAllAndUpdateDBCopy();
        DocumentType ModifyAndUpdateDBCopy(DocumentType entity);
		void Modify(DocumentType entity);
        void Delete(DocumentType entity);
        void Add(DocumentType entity);
        DocumentType ById(long Id);
        void Init(long loggedinUserId);
	}
}

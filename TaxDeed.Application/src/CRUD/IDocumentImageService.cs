/*
 * Declares CRUD operations for DocumentImage entities: an Init for the logged-in user id, plus
 * fetch and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IDocumentImageService
	{
        List<DocumentImage> GetAll();
        List<DocumentImage> GetAllAndUpdateDBCopy();
        DocumentImage ModifyAndUpdateDBCopy(DocumentImage entity);
		void Modify(DocumentImage entity);
        void Delete(DocumentImage entity);
        void Add(DocumentImage entity);
        DocumentImage ById(long Id);
        void Init(long loggedinUserId);
	}
}

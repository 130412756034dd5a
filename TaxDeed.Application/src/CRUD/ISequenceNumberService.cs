using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Sequence number access. Each write method commits through the unit of work.
	/// </summary>
	public interface ISequenceNumberService
	{
        List<SequenceNumber> GetAllAndUpdateDBCopy();
        SequenceNumber ModifyAndUpdateDBCopy(SequenceNumber entity);
        void Delete(SequenceNumber entity);
        void Add(SequenceNumber entity);
        void Init(long loggedinUserId);
	}
}

/*
 * Offers CRUD for Party entities through IPartyRepository, saving through its UnitofWork after
 * each write. ModifyAndUpdateDBCopy calls UpdateDBCopy on success. If Save throws, it restores the
 * earlier DBSynch snapshot. It also clears the Party reference on any new addresses that already
 * carry a parent key, then rethrows the exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class PartyService : IPartyService
	{
		private IPartyRepository _repository;
		private Int64 _loggedinUserId;
		public PartyService(IPartyRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<Party> GetAll()
		{
			return _repository.GetAll();
		}

		public List<Party> GetAllAndUpdateDBCopy() 
		{

			List<Party> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public Party ModifyAndUpdateDBCopy(Party entity) 
		{
			Party currentData = entity.DBSynch?.Copy();
			if(entity.Id == 0) 
			{
				_repository.Add(entity);
			}
			else 
			{
				_repository.Modify(entity);
			}
			try
			{
				_repository.UnitofWork.Save();
				entity.UpdateDBCopy();
			}
			catch
			{
				entity.DBSynch = currentData;

				// Example: an address with Id 0 and PartyId 7 has its Party reference set to null.
				// An address with Id 0 and a null PartyId reads as 0 through GetValueOrDefault and
				// is left as is, and so is any address with a non-zero Id.
				entity.PartyAddresses.Where(t => t.Id == 0 && t.PartyId.GetValueOrDefault() > 0).ToList().ForEach(t => t.Party = null);
				throw;
			}
			return entity;
		}
		public void Modify(Party entity)
		{
			if(entity.Id == 0) 
			{
				_repository.Add(entity);
			}
			else 
			{
				_repository.Modify(entity);
			}
			_repository.UnitofWork.Save();
		}

		public void Delete(Party entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(Party entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Party ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

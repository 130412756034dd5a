/*
 * Provides create, read, update and delete for PartyAddress records by passing each call to the
 * injected repository and saving through its UnitofWork. Init passes the logged-in user id down to
 * the repository. Add, Modify, Delete and ModifyAndUpdateDBCopy each call Save before returning.
 * The DBCopy variants call UpdateDBCopy on entities after a read or a successful save.
 */
using System;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class PartyAddressService : IPartyAddressService
	{
		private IPartyAddressRepository _repository;
		private Int64 _loggedinUserId;
		public PartyAddressService(IPartyAddressRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<PartyAddress> GetAll()
		{
			return _repository.GetAll();
		}

		public List<PartyAddress> GetAllAndUpdateDBCopy() 
		{

			List<PartyAddress> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public PartyAddress ModifyAndUpdateDBCopy(PartyAddress entity) 
		{
			// The snapshot is taken before Add or Modify and before Save so that a failed Save can
			// put the entity's DBSynch back. If DBSynch is null, the snapshot is null too, and
			// null is what gets restored.
			PartyAddress currentData = entity.DBSynch?.Copy();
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
				throw;
			}
			return entity;
		}
		public void Modify(PartyAddress entity)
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

		public void Delete(PartyAddress entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(PartyAddress entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public PartyAddress ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

/*
 * Handles PartyType records for the application layer. Each call is forwarded to
 * IPartyTypeRepository, and every add, modify or delete is saved right away. Init must supply the
 * logged-in user id, which is passed on to the repository.
 */
using System;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class PartyTypeService : IPartyTypeService
	{
		private IPartyTypeRepository _repository;
		private Int64 _loggedinUserId;
		public PartyTypeService(IPartyTypeRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<PartyType> GetAll()
		{
			return _repository.GetAll();
		}

		public List<PartyType> GetAllAndUpdateDBCopy() 
		{

			// The list is loaded first, and UpdateDBCopy is then called on each item. If the
			// repository returns an empty list, no entity is touched and that empty list is
			// returned.
			List<PartyType> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public PartyType ModifyAndUpdateDBCopy(PartyType entity) 
		{
			PartyType currentData = entity.DBSynch?.Copy();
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
		public void Modify(PartyType entity)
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

		public void Delete(PartyType entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(PartyType entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public PartyType ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

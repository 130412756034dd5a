/*
 * Handles ReceiptType records through IReceiptTypeRepository, and each add, modify or delete is
 * saved at once. ModifyAndUpdateDBCopy calls UpdateDBCopy after a successful save. On failure it
 * restores the DBSynch snapshot and clears the ReceiptType reference on new fee rows that already
 * carry a ReceiptTypeId, then rethrows.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class ReceiptTypeService : IReceiptTypeService
	{
		private IReceiptTypeRepository _repository;
		private Int64 _loggedinUserId;
		public ReceiptTypeService(IReceiptTypeRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<ReceiptType> GetAll()
		{
			return _repository.GetAll();
		}

		public List<ReceiptType> GetAllAndUpdateDBCopy() 
		{

			List<ReceiptType> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public ReceiptType ModifyAndUpdateDBCopy(ReceiptType entity) 
		{
			ReceiptType currentData = entity.DBSynch?.Copy();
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

				// Example: a fee with Id 0 and ReceiptTypeId 3 has its ReceiptType reference
				// cleared. A fee with Id 0 and no ReceiptTypeId reads as 0 and is skipped, as is
				// any fee with a non-zero Id.
				entity.ReceiptTypeFees.Where(t => t.Id == 0 && t.ReceiptTypeId.GetValueOrDefault() > 0).ToList().ForEach(t => t.ReceiptType = null);
				throw;
			}
			return entity;
		}
		public void Modify(ReceiptType entity)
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

		public void Delete(ReceiptType entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(ReceiptType entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public ReceiptType ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

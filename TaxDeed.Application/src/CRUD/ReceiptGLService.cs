/*
 * Provides list, lookup, add, modify and delete operations for ReceiptGL entities over
 * IReceiptGLRepository. Each write saves through the repository's UnitofWork. The DBCopy methods
 * also call UpdateDBCopy. Init passes the user id to the repository.
 */
using System;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class ReceiptGLService : IReceiptGLService
	{
		private IReceiptGLRepository _repository;
		private Int64 _loggedinUserId;
		public ReceiptGLService(IReceiptGLRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<ReceiptGL> GetAll()
		{
			return _repository.GetAll();
		}

		public List<ReceiptGL> GetAllAndUpdateDBCopy() 
		{

			List<ReceiptGL> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public ReceiptGL ModifyAndUpdateDBCopy(ReceiptGL entity) 
		{
			ReceiptGL currentData = entity.DBSynch?.Copy();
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
		public void Modify(ReceiptGL entity)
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

		public void Delete(ReceiptGL entity)
		{
			// The deletion is saved immediately, so each call commits on its own. Removing several
			// rows this way costs one Save per row.
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(ReceiptGL entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public ReceiptGL ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

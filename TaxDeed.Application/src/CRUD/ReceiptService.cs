/*
 * Manages Receipt entities through IReceiptRepository. Every write is saved through the UnitofWork
 * before returning. ModifyAndUpdateDBCopy chooses Add or Modify by Id and calls UpdateDBCopy on
 * success. On a failed save it restores the DBSynch snapshot and clears the Receipt reference on
 * new ReceiptGL and ReceiptPayment children that already hold a ReceiptId, then rethrows.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public  class ReceiptService : IReceiptService
	{
		private IReceiptRepository _repository;
		private Int64 _loggedinUserId;
		public ReceiptService(IReceiptRepository repository)
		{
			_repository = repository;
		}
		public void Init(Int64 loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<Receipt> GetAll()
		{
			return _repository.GetAll();
		}

		public List<Receipt> GetAllAndUpdateDBCopy() 
		{

			List<Receipt> list = _repository.GetAll();
			list.ForEach(t => t.UpdateDBCopy());
			return list;
		}
		public Receipt ModifyAndUpdateDBCopy(Receipt entity) 
		{
			Receipt currentData = entity.DBSynch?.Copy();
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

				// Example: a ReceiptGL with Id 0 and ReceiptId 12 has its Receipt reference
				// cleared. A child with Id 0 and a null ReceiptId counts as 0 and is kept as is.
				entity.ReceiptGLs.Where(t => t.Id == 0 && t.ReceiptId.GetValueOrDefault() > 0).ToList().ForEach(t => t.Receipt = null);
				// ReceiptPayments get the same cleanup, filtered on their own. ToList collects the
				// matches before ForEach changes them.
				entity.ReceiptPayments.Where(t => t.Id == 0 && t.ReceiptId.GetValueOrDefault() > 0).ToList().ForEach(t => t.Receipt = null);
				throw;
			}
			return entity;
		}
		public void Modify(Receipt entity)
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

		public void Delete(Receipt entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(Receipt entity) 
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Receipt ById(Int64 Id)
		{
			return _repository.ById(Id);
		}
	}
}

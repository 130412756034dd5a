/*
 * Delegates Report reads and writes to the injected repository, and each write calls
 * UnitofWork.Save straight after its Add, Modify or Delete. Init forwards the user id to the
 * repository. ModifyAndUpdateDBCopy snapshots DBSynch before saving, calls UpdateDBCopy once the
 * save succeeds, and restores the snapshot if the save throws.
 */
using System.Collections.Generic;
using System.Linq;

using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
    public class ReportService
        : IReportService
    {
        IReportRepository _repository;
        long _loggedinUserId;

        public ReportService(IReportRepository repository)
        {
            _repository = repository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }

        /// <summary>
        /// Gets all the Report entity details
        /// </summary>
        public List<Report> GetAll()
        {
            return _repository.GetAll();
        }

        /// <summary>
        /// UpdateDBCopy runs on every loaded Report before the list is returned; an empty list
        /// comes back unchanged.
        /// </summary>
        public List<Report> GetAllAndUpdateDBCopy()
        {
            var entities = _repository.GetAll();
            entities.ForEach(t => t.UpdateDBCopy());
            return entities;
        }


        public Report ModifyAndUpdateDBCopy(Report entity)
        {
            // The snapshot is taken before Add or Modify so a failed save can put it back; a null
            // DBSynch yields null here.
            var old = entity.DBSynch?.Copy();

            if (entity.Id == 0)
                _repository.Add(entity);
            else
                _repository.Modify(entity);

            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
            }
            catch
            {
                entity.DBSynch = old;

                // Only new parameters (Id 0) with ReportId above 0 lose their Report reference: Id
                // 0 with ReportId 7 is cleared, but a null ReportId reads as 0 and is skipped. The
                // bare throw then rethrows the original exception.
                entity.ReportParameters.Where(t => t.Id == 0 && t.ReportId.GetValueOrDefault() > 0).ToList().ForEach(t => t.Report = null);
                throw;
            }

            return entity;
        }

        public void Modify(Report entity)
        {
            if (entity.Id == 0)
                _repository.Add(entity);
            else
                _repository.Modify(entity);

            _repository.UnitofWork.Save();
        }

        public void Delete(Report entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }

        public void Add(Report entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }

        public Report ById(long Id)
        {
            return _repository.ById(Id);
        }
    }
}

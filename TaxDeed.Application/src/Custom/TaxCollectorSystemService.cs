/*
 * Passes tax collector lookups straight through to the tax collector repository; Init must run
 * first so both repositories receive the logged-in user id.
 */
using System.Collections.Generic;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.Application.Custom
{
    /// <summary>
    /// Looks up tax collector records by certificate number and tax collector number.
    /// </summary>
    public class TaxCollectorSystemService : ITaxCollectorSystemService
    {
        private ITaxCollectorSystemRepository _taxCollectorSystemRepository;
        private ISettingRepository _settingRepository;
		private long _loggedinUserId;

        public TaxCollectorSystemService(ITaxCollectorSystemRepository taxCollectorSystemRepository, ISettingRepository settingRepository)
        {
            this._taxCollectorSystemRepository = taxCollectorSystemRepository;
            this._settingRepository = settingRepository;
        }

		/// <summary>
		/// Call before GetTaxCollector so the repository queries run for the logged-in user.
		/// </summary>
		public void Init(long loggedinUserId)
        {
			_loggedinUserId = loggedinUserId;
			_taxCollectorSystemRepository.Init(loggedinUserId);
			_settingRepository.Init(loggedinUserId);
        }
		#region Query Methods

        /// <summary>
        /// Both numbers reach the repository unchanged, so all matching rules come from the
        /// repository.
        /// </summary>
        public List<TaxCollector> GetTaxCollector(string certNumber, string taxCollectorNumber)
        {
            return _taxCollectorSystemRepository.GetTaxCollector(certNumber, taxCollectorNumber);
        }


		#endregion
    }
}

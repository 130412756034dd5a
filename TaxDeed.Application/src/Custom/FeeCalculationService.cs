/*
 * Wraps fee calculation and fee import for one logged-in user. Fees, payment types and settings
 * are held in static members of FeeCalculation, which the calculation calls read, so they are
 * shared by every instance of this service. Init fills them when empty or when a reload is
 * requested; Refresh only sets a flag that the next Init applies. ImportFee inserts or overwrites
 * a fee by code, keeps the ids of existing disbursements matched by variable name, and can add
 * missing GL numbers through a cached GL list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.Custom
{
    public class FeeCalculationService : IFeeCalculationService
    {
        private IFeeRepository _feeRepository;
        private IPaymentTypeRepository _paymentTypeRepository;
        private ISettingRepository _settingRepository;
        private IGLNumberRepository _glNumberRepository;
        private long _loggedinUserId;
        List<GLNumber> _gls;
        public FeeCalculationService(IFeeRepository feeRepository, IPaymentTypeRepository paymentTypeRepository,
            ISettingRepository settingRepository, IGLNumberRepository glNumberRepository)
        {
            _feeRepository = feeRepository;
            _paymentTypeRepository = paymentTypeRepository;
            _settingRepository = settingRepository;
            _glNumberRepository = glNumberRepository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _feeRepository.Init(loggedinUserId);
            _paymentTypeRepository.Init(loggedinUserId);
            _settingRepository.Init(loggedinUserId);
            _glNumberRepository.Init(loggedinUserId);
            // Passing the shared Refresh flag as reload makes a pending Refresh() force a full
            // reload here.
            this.InitFeeCalculation(FeeCalculation.Refresh);
        }

        /// <summary>
        /// if fee needs to get recalculated then set this to true.
        /// </summary>
        public void Refresh()
        {
            FeeCalculation.Refresh = true;
        }

        /// <summary>
        /// The shared Reload flag is consumed here: it forces one reload and is then cleared.
        /// Otherwise each collection is loaded only when it is null or empty, so an empty fee table
        /// is queried again on every Init. Refresh is cleared at the end whether or not anything
        /// was loaded.
        /// </summary>
        private void InitFeeCalculation(bool reload = false)
        {
            if (FeeCalculation.Reload)
            {
                reload = true;
                FeeCalculation.Reload = false;
            }
            if ((FeeCalculation.Fees == null || FeeCalculation.Fees.Count == 0) | reload)
            {
                FeeCalculation.Fees = _feeRepository.GetAll();
            }
            if ((FeeCalculation.PaymentTypes == null || FeeCalculation.PaymentTypes.Count == 0) | reload)
            {
                FeeCalculation.PaymentTypes = _paymentTypeRepository.GetAll();
            }
            if ((FeeCalculation.Settings == null || FeeCalculation.Settings.Count == 0) | reload)
            {
                FeeCalculation.Settings = _settingRepository.GetAll();
            }
            FeeCalculation.Refresh = false;
        }

        public void CheckCaseFee(CaseFee fee)
        {
            FeeCalculation.CheckCaseFee(fee);
        }

        /// <summary>
        /// update one fee of the case.
        /// </summary>
        public void UpdateCaseFee(Case caseitem, CaseFee caseFee)
        {
            FeeCalculation.UpdateCaseFee(caseitem, caseFee);
        }

        /// <summary>
        /// updates case fees according to counts
        /// </summary>
        public void UpdateCaseFees(Case caseitem)
        {
            FeeCalculation.UpdateCaseFees(caseitem);
        }

        public List<Fee> GetFees()
        {
            // A null Active counts as false, so only fees explicitly marked active are returned.
            return _feeRepository.GetAll().Where(t => t.Active.GetValueOrDefault(false) == true).ToList();
        }


        /// <summary>
        /// Finds an existing fee by code, trimmed and compared through ToLower. With no match, the
        /// imported fee is added as new, with its own id and every disbursement id set to 0. With a
        /// match, the imported fee replaces it under the existing Id; each disbursement matched by
        /// VariableName keeps its existing Id and GLNumberId, and unmatched ones get Id 0.
        /// </summary>
        public void ImportFee(FeeDTO dto, bool importGLs)
        {
            var fee = FeeDTO.GetDomainEntityFromDTOWithGL(dto);
            //look for existing fee with same code
            var existingFee = _feeRepository.GetAll().Where(t => t.Code.NullSafeTrim().ToLower() == dto.Code.NullSafeTrim().ToLower()).FirstOrDefault();
            if (existingFee == null)
            {
                existingFee = fee;
                existingFee.Id = 0;
                foreach (var fdToImport in existingFee.FeeDisbursements)
                {
                    fdToImport.FeeId = 0;
                    fdToImport.Id = 0;
                }
            }
            else
            {
                //modify existing fee
                foreach (var fdToImport in fee.FeeDisbursements)
                {
                    // SingleOrDefault throws if the existing fee holds two disbursements whose
                    // variable names compare equal.
                    var existingFd = existingFee.FeeDisbursements.SingleOrDefault(t => t.VariableName.CompareValue() == fdToImport.VariableName.CompareValue());
                    if (existingFd == null)
                    {
                        fdToImport.Id = 0;
                    }
                    else
                    {
                        fdToImport.Id = existingFd.Id;
                        // The existing GL link is kept unless the GL import below sets a new one.
                        fdToImport.GLNumberId = existingFd.GLNumberId;
                    }
                }
                var existingFeeId = existingFee.Id;
                existingFee = fee;
                existingFee.Id = existingFeeId;
                foreach (var fd in existingFee.FeeDisbursements)
                {
                    fd.FeeId = existingFeeId;
                }
            }

            if (importGLs)
            {
                //import GL numbers of the disbursements
                foreach (var fd in existingFee.FeeDisbursements)
                {
                    if (fd.GL != null)
                    {

                        // Gls() is cached for the life of the service, so a GL added here is also
                        // added to the list and reused by later disbursements with the same number.
                        var existingGl = Gls().SingleOrDefault(t => t.GLNumber1.CompareValue() == fd.GL.GLNumber1.CompareValue());
                        // A GL number not yet stored is inserted with Id 0 and saved right away,
                        // so its new Id can be assigned to the disbursement.
                        if (existingGl == null)
                        {
                            existingGl = fd.GL;
                            existingGl.Id = 0;
                            _glNumberRepository.Add(existingGl);
                            _glNumberRepository.UnitofWork.Save();
                            Gls().Add(existingGl);

                            fd.GLNumberId = existingGl.Id;
                        }
                        else
                        {
                            fd.GLNumberId = existingGl.Id;
                        }
                    }
                }
            }

            // Id 0 means no fee with this code existed, so the fee is inserted. Otherwise the
            // imported values overwrite the stored fee.
            if (existingFee.Id == 0)
            {
                _feeRepository.Add(existingFee);
            }
            else
            {
                _feeRepository.Modify(existingFee);
            }
            this._feeRepository.UnitofWork.Save();
        }

        /// <summary>
        /// Loads GL numbers once per service instance. Later additions made elsewhere are not seen.
        /// </summary>
        public List<GLNumber> Gls()
        {
            if (this._gls == null)
            {
                _gls = this._glNumberRepository.GetAll();
            }
            return this._gls;
        }
    }
}

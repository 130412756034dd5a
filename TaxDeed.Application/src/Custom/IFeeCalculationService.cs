/*
 * Declares fee handling: checking one CaseFee, updating one or all of a case's fees, importing a
 * FeeDTO with optional GLs, listing Fee definitions and a parameterless Refresh.
 */
using System.Collections.Generic;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface IFeeCalculationService
	{
		void CheckCaseFee(CaseFee fee);
		void UpdateCaseFees(Case caseitem);
		void UpdateCaseFee(Case caseitem, CaseFee caseFee);
		void ImportFee(FeeDTO dto, bool importGLs);
		void Init(long loggedinUserId);
		void Refresh();
		List<Fee> GetFees();
	}
}

using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Report parameter access.
	/// </summary>
	public interface IReportParameterService
	{
        void Init(Int64 loggedinUserId);
	}
}

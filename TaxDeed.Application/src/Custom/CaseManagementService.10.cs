using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
    }
}

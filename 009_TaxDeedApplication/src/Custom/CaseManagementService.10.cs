using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using Algorithm = TaxDeed.Infrastructure.CrossCutting.Utilities.Algorithm;
using IFileSystemService = TaxDeed.Infrastructure.CrossCutting.Utilities.FileSystem.IFileSystemService;
using IOUtility = TaxDeed.Infrastructure.CrossCutting.Utilities.IO.IOUtility;
using NameUtility = TaxDeed.Domain.Entities.NameUtility;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
    }
}

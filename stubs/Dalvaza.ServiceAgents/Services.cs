// Stand-in for the Dalvaza records system's application service contracts, only the calls TaxDeedLink makes.
using System.Collections.Generic;
using Dalvaza.Domain.MainModule.Entities;
using Dalvaza.Domain.MainModule.Entities.Business;

namespace Dalvaza.Application.MainModule
{
    public interface IAbbreviationApplicationService { }
    public interface IAlphaIndexService { }
}
namespace Dalvaza.Application.MainModule.BookTypeManagement { public interface IBookTypeManagementService { } }
namespace Dalvaza.Application.MainModule.DocumentTypeManagement { public interface IDocumentTypeManagementService { List<DocumentType> GetDocumentTypes(); } }
namespace Dalvaza.Application.MainModule.ExportManagementService { public interface IExportService { } }
namespace Dalvaza.Application.MainModule.FeeManagementService { public interface IFeeManagementService { List<Fee> GetAllFees(); } }
namespace Dalvaza.Application.MainModule.GlobalService
{
    public interface IGlobalService
    {
        List<T> GetAll<T>();
        T GetById<T>(long id);
    }
}
namespace Dalvaza.Application.MainModule.OrderManagementService
{
    public interface IOrderService
    {
        Document GetDocumentById(long id);
        Order GetOrder(long id);
        Receipt GetReceiptForOrder(long orderId);
        ReceiptPostParams SaveOrderReceipt(ReceiptPostParams entity);
        byte[][] GetDocumentImagePages(Document doc, ImagePageSize size, ImageRequestLocation location, int width, int height, string watermark, object options);
    }
}
namespace Dalvaza.Application.MainModule.QueryManagementService { public interface IQueryManagementservice { } }
namespace Dalvaza.Application.MainModule.RightsManagementService
{
    public interface IRightsManagementService
    {
        WebUser GetByEMail(string email);
        bool DoesHavePermission(string permission, long userId);
        List<Agent> GetAllAgents();
    }
}
namespace Dalvaza.Application.MainModule.RoleManagementService { public interface IRoleManagementService { } }
namespace Dalvaza.Application.MainModule.SearchManagementService { public interface ISearchService { List<SearchResult> GetSearchResults(SearchFilter filter); } }
namespace Dalvaza.Application.MainModule.WorkerService { public interface IWorkerService { } }

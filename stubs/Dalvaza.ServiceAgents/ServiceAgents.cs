// Stand-in for the Dalvaza records system's server and its client proxies. Recorded documents are kept as
// page image files (one file per page, taken in name order) in the folder that the RecordsFolder setting
// names (relative to the program's folder): <RecordsFolder>/<instrument number>/ or
// <RecordsFolder>/<book type>/<book>/<page>/. The appSettings are served as the system's settings.
// Card payments answer declined.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dalvaza.Application.MainModule;
using Dalvaza.Application.MainModule.BookTypeManagement;
using Dalvaza.Application.MainModule.DocumentTypeManagement;
using Dalvaza.Application.MainModule.ExportManagementService;
using Dalvaza.Application.MainModule.FeeManagementService;
using Dalvaza.Application.MainModule.GlobalService;
using Dalvaza.Application.MainModule.OrderManagementService;
using Dalvaza.Application.MainModule.QueryManagementService;
using Dalvaza.Application.MainModule.RightsManagementService;
using Dalvaza.Application.MainModule.RoleManagementService;
using Dalvaza.Application.MainModule.SearchManagementService;
using Dalvaza.Application.MainModule.WorkerService;
using Dalvaza.Domain.MainModule.Entities;
using Dalvaza.Domain.MainModule.Entities.Business;

namespace Dalvaza.ServiceAgents
{
    public interface IDalvazaPresentationServices : IAbbreviationApplicationService, IBookTypeManagementService, IDocumentTypeManagementService,
        IFeeManagementService, IOrderService, IQueryManagementservice, IRoleManagementService, ISearchService, IExportService,
        IRightsManagementService, IGlobalService, IWorkerService, IAlphaIndexService { }

    public static class ProxyLocator
    {
        public static IDalvazaPresentationServices Current = new RecordsFolderService();
        public static IDalvazaPresentationServices Service() { return Current; }
    }

    public class RecordsFolderService : IDalvazaPresentationServices
    {
        readonly Dictionary<long, string> _found = new Dictionary<long, string>();

        string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["RecordsFolder"] ?? "Records"); } }

        public virtual List<T> GetAll<T>()
        {
            if (typeof(T) == typeof(Setting))
                return ConfigurationManager.AppSettings.AllKeys.Select(k => new Setting { SettingKey = k, SettingValue = ConfigurationManager.AppSettings[k] }).Cast<T>().ToList();
            if (typeof(T) == typeof(Book) && Directory.Exists(Root))
                return Directory.GetDirectories(Root).Select((d, i) => new Book { Id = i + 1, Code = Path.GetFileName(d) }).Cast<T>().ToList();
            return new List<T>();
        }
        public T GetById<T>(long id) { return GetAll<T>().FirstOrDefault(t => (t as Entity).Id == id); }

        public List<SearchResult> GetSearchResults(SearchFilter filter)
        {
            string folder = filter.SearchType == SearchTypeEnum.BOOKPAGE ? Path.Combine(Root, filter.BookTypeDesc, filter.Book, filter.Page) : Path.Combine(Root, filter.InstrumentNumber);
            if (!Directory.Exists(folder)) return new List<SearchResult>();
            _found[_found.Count + 1] = folder;
            return new List<SearchResult> { new SearchResult { DocumentId = _found.Count } };
        }
        public Document GetDocumentById(long id) { return new Document { Id = id }; }
        public byte[][] GetDocumentImagePages(Document doc, ImagePageSize size, ImageRequestLocation location, int width, int height, string watermark, object options)
        {
            string[] files = Directory.GetFiles(_found[doc.Id]).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return files.Length == 0 ? null : files.Select(File.ReadAllBytes).ToArray();
        }

        public virtual ReceiptPostParams SaveOrderReceipt(ReceiptPostParams entity)
        {
            if (entity.Receipt.ReceiptPayments.Any(p => p.CreditInfo != null)) entity.Receipt.ProcessMessage = "Declined";
            return entity;
        }
        public virtual Order GetOrder(long id) { return new Order { Id = id }; }
        public virtual Receipt GetReceiptForOrder(long orderId) { return new Receipt { Id = orderId }; }
        public List<DocumentType> GetDocumentTypes() { return GetAll<DocumentType>(); }
        public List<Fee> GetAllFees() { return GetAll<Fee>(); }
        public WebUser GetByEMail(string email) { return null; }
        public bool DoesHavePermission(string permission, long userId) { return false; }
        public List<Agent> GetAllAgents() { return GetAll<Agent>(); }
    }

    public class DalvazaConnection
    {
        public string FriendlyConnectionName { get; set; }
        public string UserName { get; set; }
        public long UserID { get; set; }
        public bool IsWebUserLoggedOn { get; set; }
        public WebUser LoggedinWebUser() { return null; }
        public string ToXML()
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(DalvazaConnection)).Serialize(w, this);
            return w.ToString();
        }
    }

    public class GlobalConnectionSingleton
    {
        static readonly GlobalConnectionSingleton instance = new GlobalConnectionSingleton();
        public static GlobalConnectionSingleton GetInstance() { return instance; }
        public DalvazaConnection ActiveConnection { get; private set; }
        public DalvazaConnection Logon(DalvazaConnection connection, bool useWindowsLogin) { return ActiveConnection = connection; }
        public void SetActiveConnectionFromXML(string xml) { ActiveConnection = (DalvazaConnection)new XmlSerializer(typeof(DalvazaConnection)).Deserialize(new StringReader(xml)); }
    }
}

/*
 * Hands out application services tied to the logged-on connection: each accessor resolves a Unity
 * registration named by ConnectionSingleton.Instance.ActiveConnection.ConnectionKey, calls Init
 * with that connection's UserID (and, for some services, its image service endpoint address), then
 * returns it. Logon is the entry point; it works from the connection passed in and stores it as
 * the shared active connection only when the attempt succeeds. The getters and LogOff read that
 * active connection on every call, so they depend on it having been set. A later successful Logon
 * sends all following accesses to the new key and user. The class holds no fields; state lives in
 * ConnectionSingleton.Instance and IoCFactory.Instance.
 */
using System.Data.SqlClient;
using Unity;
using TaxDeed.Application.CRUD;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent.IOC;

namespace TaxDeed.ServiceAgent
{
	/// <summary>
	/// Every member is static, so nothing needs to be constructed or disposed, and callers share
	/// the one active connection and container reached through the two singletons.
	/// </summary>
	public class ServiceLocator
	{
		#region CRUD Services
		/// <summary>
		/// Resolve&lt;T&gt;(name) is Unity's named lookup, and the name used is the ConnectionKey.
		/// So the container must hold an IAccountingLinkService registered under exactly that key;
		/// if it does not, Unity throws a resolution exception rather than returning null.
		/// </summary>
		public static IAccountingLinkService AccountingLinkService
		{
			get 
			{
				// Reading ConnectionKey and UserID here assumes ActiveConnection has already been
				// set. Within this class, only a successful Logon sets it.
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IAccountingLinkService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				// Init runs on every get, not once per object, so each access returns an object
				// just initialised with the UserID that is current at that moment.
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Each property repeats these three steps. To add a service, copy this shape with the new
		/// interface in both the property type and the Resolve call. Then register that interface
		/// in the container under each connection key that should offer it.
		/// </summary>
		public static IActionDetailService ActionDetailService
		{
			get 
			{
				// Example: if a successful Logon stores a connection keyed K1, this line resolves
				// the K1 registration. After a later successful Logon with a connection keyed K2,
				// the same line resolves the K2 registration, with no change needed by the caller.
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IActionDetailService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Nothing here catches or checks anything, so an exception from Resolve or from Init
		/// reaches the code that read the property.
		/// </summary>
		public static IActionHeaderService ActionHeaderService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IActionHeaderService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// The accessors are get-only. Swapping in a different implementation is done through the
		/// container registration for the key, not through this class.
		/// </summary>
		public static IApprovalLevelService ApprovalLevelService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IApprovalLevelService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// A caller that keeps the returned reference across a change of active connection still
		/// holds what the container gave for the old key. That object was initialised with the old
		/// UserID, so read the property again to get the new one.
		/// </summary>
		public static IAuctionDateService AuctionDateService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IAuctionDateService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IAuditService AuditService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IAuditService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Because every read performs a Resolve and an Init, code that calls several methods in a
		/// row can store the result in a local variable. This avoids repeating that work for each
		/// call.
		/// </summary>
		public static ICaseService CaseService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICaseAuctionDateService CaseAuctionDateService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseAuctionDateService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Every getter in the CRUD Services region uses the one-argument Init with only the
		/// UserID. The two-argument form, which adds the image service endpoint address, appears
		/// only among the custom services further down.
		/// </summary>
		public static ICaseCheckRequestService CaseCheckRequestService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseCheckRequestService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICaseCheckRequestFeeService CaseCheckRequestFeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseCheckRequestFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICaseFeeService CaseFeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICaseFeeDisbursementService CaseFeeDisbursementService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseFeeDisbursementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// The generic argument to Resolve alone decides which interface's registration is looked
		/// up. The var result is then returned as the property type, so the two must stay
		/// compatible for the getter to compile.
		/// </summary>
		public static ICaseReceiptService CaseReceiptService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseReceiptService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICaseReceiptFeeService CaseReceiptFeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseReceiptFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICheckRequestService CheckRequestService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICheckRequestService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICheckRequestQueueService CheckRequestQueueService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICheckRequestQueueService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICheckRequestQueueApprovalService CheckRequestQueueApprovalService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICheckRequestQueueApprovalService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICheckRequestTypeService CheckRequestTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICheckRequestTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICheckRequestTypeFeeService CheckRequestTypeFeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICheckRequestTypeFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Named registrations are kept per interface. The same ConnectionKey can therefore map
		/// IClaimService and IClaimStatusService to unrelated implementations, and each interface
		/// needs its own registration under that key.
		/// </summary>
		public static IClaimService ClaimService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IClaimService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IClaimStatusService ClaimStatusService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IClaimStatusService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ICloseOutService CloseOutService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICloseOutService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IDocumentService DocumentService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IDocumentService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IDocumentImageService DocumentImageService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IDocumentImageService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IDocumentTypeService DocumentTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IDocumentTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IEndorsementService EndorsementService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IEndorsementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// This accessor passes only the UserID to Init. ERecordManagementService below also passes
		/// the active connection's image service endpoint address.
		/// </summary>
		public static IERecordService ERecordService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IERecordService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IFeeService FeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IFeeDisbursementService FeeDisbursementService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IFeeDisbursementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IGLNumberService GLNumberService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IGLNumberService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ILogInfoService LogInfoService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ILogInfoService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ILookupListService LookupListService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ILookupListService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IMailNumberService MailNumberService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IMailNumberService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static INoteService NoteService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<INoteService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static INoteTypeService NoteTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<INoteTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IPartyService PartyService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPartyService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IPartyAddressService PartyAddressService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPartyAddressService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IPartyLookupService PartyLookupService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPartyLookupService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IPartyTypeService PartyTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPartyTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IPaymentTypeService PaymentTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPaymentTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReceiptService ReceiptService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReceiptService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReceiptGLService ReceiptGLService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReceiptGLService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReceiptPaymentService ReceiptPaymentService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReceiptPaymentService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReceiptTypeService ReceiptTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReceiptTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReceiptTypeFeeService ReceiptTypeFeeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReceiptTypeFeeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// IRedactService and IRedactionManagementService are separate interfaces with separate
		/// registrations, so resolving one never yields the other. They are also initialised
		/// differently: this one with the UserID alone.
		/// </summary>
		public static IRedactService RedactService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRedactService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReportService ReportService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReportService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IReportParameterService ReportParameterService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReportParameterService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IRightService RightService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRightService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IRoleService RoleService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRoleService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IRoleRightService RoleRightService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRoleRightService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IRoleUserService RoleUserService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRoleUserService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Two reads of this property may return the same object or different ones, depending on
		/// the lifetime the interface was registered with in the container. This class makes no
		/// promise either way.
		/// </summary>
		public static ISequenceNumberService SequenceNumberService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ISequenceNumberService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ISettingService SettingService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ISettingService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ISheriffService SheriffService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ISheriffService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IStatusService StatusService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IStatusService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ITaskService TaskService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ITaskService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ITaskTypeService TaskTypeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ITaskTypeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static ITaxCollectorService TaxCollectorService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ITaxCollectorService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IUserService UserService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IUserService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IUserPreferenceService UserPreferenceService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IUserPreferenceService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IVersionInfoService VersionInfoService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IVersionInfoService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		public static IWorkStationService WorkStationService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IWorkStationService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		/// <summary>
		/// Last of the CRUD accessors. All of them share the requirement of an active connection
		/// and differ only in which interface they resolve.
		/// </summary>
		public static IZipCodeService ZipCodeService
		{
			get 
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IZipCodeService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService; 
			}
		}
		#endregion CRUD Services

		#region Tests
		/// <summary>
		/// Returns what ConnectionSingleton.Instance.Connections holds, with no container lookup
		/// and no Init. Reading it does not touch ActiveConnection.
		/// </summary>
		public static TaxDeedConnections Connections
		{
			get
			{
				return ConnectionSingleton.Instance.Connections;
			}
		}
		#endregion Tests
		#region Custom Services
		/// <summary>
		/// Signs in with a caller-supplied connection. On success, that connection becomes the
		/// active one that all the other accessors in this class read.
		/// </summary>
		public static TaxDeedConnection Logon(TaxDeedConnection connection)
		{
			// Uses the argument's ConnectionKey instead of ActiveConnection's, so this call works
			// even when no active connection has been stored yet, unlike the property getters.
			var theService = IoCFactory.Instance.CurrentContainer.Resolve<ILogonService>(connection.ConnectionKey);
			// Init receives both the UserID and the image service endpoint address from the
			// argument, the same two-argument form the LogonService property uses with the active
			// connection.
			theService.Init(connection.UserID, connection.imageservice_endpoint_address);
			// The parameter is replaced by whatever Logon returns. The success flag checked next,
			// and the object stored and returned, therefore come from the service's answer, not
			// from the caller's original object.
			connection = theService.Logon(connection);
			// Example: if LoginAttempResult is false, ActiveConnection keeps its previous value. A
			// failed attempt made while another connection is active therefore leaves later
			// getters using that earlier connection.
			if (connection.LoginAttempResult)
			{
				ConnectionSingleton.Instance.ActiveConnection = connection;
			}
			// The connection is returned whether or not the attempt succeeded, so the caller can
			// read LoginAttempResult to learn the outcome.
			return connection;
		}
		/// <summary>
		/// Resolves the logon service for the active connection and calls LogOff on it without
		/// calling Init first. This method does not itself change ActiveConnection.
		/// </summary>
		public static void LogOff()
		{
			var theService = IoCFactory.Instance.CurrentContainer.Resolve<ILogonService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
			theService.LogOff();
		}
		/// <summary>
		/// The custom services use the same resolve-then-Init order as the CRUD ones. Ten of them
		/// pass only the UserID: Accounting, AuctionDateManagement, FeeCalculation,
		/// PartyManagement, Permission, RecentCase, Search, Test, TaxCollectorSystem and
		/// UserPreferenceManagement.
		/// </summary>
		public static IAccountingService AccountingService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IAccountingService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
                return theService;
			}
		}

        public static IAuctionDateManagementService AuctionDateManagementService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IAuctionDateManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
                return theService;
			}
		}

        /// <summary>
        /// Uses the two-argument Init, passing the active connection's
        /// imageservice_endpoint_address with the UserID. ERecordManagement, ImageManagement,
        /// LogonService, OnlineAuction, ReportRunner and RedactionManagement use the same form.
        /// </summary>
        public static ICaseManagementService CaseManagementService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ICaseManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                // The endpoint address is read from the active connection on each get. After a
                // successful Logon with a connection holding a different address, the next access
                // receives that new address.
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
                return theService;
			}
		}
        public static IERecordManagementService ERecordManagementService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IERecordManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
                return theService;
			}
		}
        public static IFeeCalculationService FeeCalculationService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IFeeCalculationService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
                return theService;
			}
		}
        public static IImageManagementService ImageManagementService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IImageManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
                return theService;
			}
		}
        /// <summary>
        /// Unlike Logon, this getter needs an active connection, because its key, UserID and
        /// endpoint address all come from ActiveConnection. The first sign-in has to go through
        /// Logon.
        /// </summary>
        public static ILogonService LogonService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ILogonService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
                return theService;
			}
		}
        public static IPartyManagementService PartyManagementService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPartyManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
                return theService;
			}
		}
        public static IPermissionService PermissionService
        {
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IPermissionService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
                theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
                return theService;
			}
		}
		/// <summary>
		/// Needs an IOnlineAuctionService registered under the active ConnectionKey. Like the other
		/// two-argument services, it is also handed the image service endpoint address.
		/// </summary>
		public static IOnlineAuctionService OnlineAuctionService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IOnlineAuctionService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
				return theService;
			}
		}
		public static IRecentCaseService RecentCaseService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRecentCaseService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService;
			}
		}
		public static IReportRunnerService ReportRunnerService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IReportRunnerService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
				return theService;
			}
		}
		public static ISearchService SearchService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ISearchService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService;
			}
		}
		/// <summary>
		/// Although it sits in the Custom Services region rather than the Tests region, it is
		/// resolved and initialised like the other services. It therefore also needs a registration
		/// under the active ConnectionKey.
		/// </summary>
		public static ITestService TestService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ITestService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService;
			}
		}
		public static ITaxCollectorSystemService TaxCollectorSystemService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<ITaxCollectorSystemService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService;
			}
		}
		public static IUserPreferenceManagementService UserPreferenceManagementService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IUserPreferenceManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID);
				return theService;
			}
		}
		/// <summary>
		/// Last accessor in the class. Like the other management services that take the endpoint
		/// address, it is initialised with both the UserID and imageservice_endpoint_address from
		/// the active connection.
		/// </summary>
		public static IRedactionManagementService RedactionManagementService
		{
			get
			{
				var theService = IoCFactory.Instance.CurrentContainer.Resolve<IRedactionManagementService>(ConnectionSingleton.Instance.ActiveConnection.ConnectionKey);
				theService.Init(ConnectionSingleton.Instance.ActiveConnection.UserID, ConnectionSingleton.Instance.ActiveConnection.imageservice_endpoint_address);
				return theService;
			}
		}
		#endregion Custom Services
	}
}

/*
 * Keeps application-wide state for the WPF client in static members. Lookup lists such as users,
 * task types, payment types, endorsements, statuses and zip codes are fetched from ServiceLocator
 * services on first read and kept until Clear or a narrower reset sets them back to null. The
 * class also holds session values such as login flags, the active case id and report selections.
 * The prompt helpers show a Telerik RadWindow prompt whose Closed handler writes trimmed text into
 * one shared static field; each helper reads that field after RadWindow.Prompt returns.
 * Endorsement printing uses the cached PaymentTypes and Endorsements to pick receipt payments and
 * prints a clerk stamp for each one.
 */
using CrystalDecisions.CrystalReports.Engine;
using Telerik.Windows.Controls;
using System.Printing;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Printing;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TaxDeed.WPF
{
	public static class Singleton
	{
		/// <summary>
		/// Built from Users on first read and reset by Clear together with _users, so the two stay
		/// in step after a reset.
		/// </summary>
		private static Dictionary<long, User> _usersDictionary = null;
		private static List<User> _users;
		private static List<TaskType> _taskTypes;
		private static List<PaymentType> _paymentTypes;
		private static List<Endorsement> _endorsements;
		private static List<PartyLookup> _partyLookups;
		private static List<PartyType> _partyTypes;
		private static List<NoteType> _noteTypes;
		private static List<Status> _statuses;
		private static List<Status> _statusesActive;
		private static List<ClaimStatus> _claimStatuses;
		private static List<DocumentType> _documentTypes;
		private static List<ZipCode> _zipcodes;
		private static System.Collections.ObjectModel.ObservableCollection<string> _states;

		public static bool LoggedIn { get; set; }
		public static string ConnectionInfo { get; set; }
		public static bool TaxLinkVisible { get; set; }
		public static bool PropLinkVisible { get; set; }

		public static Int64 ActiveCaseId { get; set; }
		public static bool NeedToReloadCase { get; set; }

		public static Int64 SelectedReportId { get; set; }
		public static System.Collections.ObjectModel.ObservableCollection<Report> Reports { get; set; }

		public static ReportDocument ReportSource { get; set; }
		public static System.Data.DataTable ReportData { get; set; }

		public static bool AllowPreferencesView { get; set; }

		/// <summary>
		/// Shared by every InputBox variant and OnPromptClosed; each variant sets it back to ""
		/// before prompting, so a cancelled or blank prompt yields "" rather than the previous
		/// answer.
		/// </summary>
		static string _inputResult = "";
		public static string NewCaseNumber { get; set; }

		#region User Methods

		private static User _loggedInUser { get; set; }
		public static User LoggedInUser
		{
			// Loads the user for the active connection's UserID on first read and falls back to an
			// empty User, so this getter never returns null. Setting null only forces a reload on
			// the next read.
			get
			{
				if (_loggedInUser == null)
				{
					_loggedInUser = ServiceLocator.UserService.ById(ConnectionSingleton.Instance.ActiveConnection.UserID);
				}
				if (_loggedInUser == null)
				{
					_loggedInUser = new User();
				}
				return _loggedInUser;

			}
			set
			{
				_loggedInUser = value;
			}
		}

		public static List<User> Users
		{
			get
			{
				if (_users == null)
				{
					_users = ServiceLocator.UserService.GetAll();
				}
				return _users;
			}
		}

		public static Dictionary<long, User> UsersDictionary
		{
			get
			{
				// Dictionary.Add throws on a repeated key, so this build expects each Id in Users
				// to be unique.
				if (_usersDictionary == null)
				{
					_usersDictionary = new Dictionary<long, User>();
					foreach (var item in Users)
					{
						_usersDictionary.Add(item.Id, item);
					}
				}
				return _usersDictionary;
			}
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing, so callers must check the result.
		/// </summary>
		public static User GetUserByID(Int64 id)
		{
			if (UsersDictionary.ContainsKey(id))
			{
				return UsersDictionary[id];
			}
			return null;
		}

		#endregion

		#region TaskType Methods

		public static List<TaskType> TaskTypes
		{
			get
			{
				if (_taskTypes == null)
				{
					_taskTypes = ServiceLocator.TaskTypeService.GetAll();
				}
				return _taskTypes;
			}
		}


		#endregion

		#region PaymentType Methods

		public static List<PaymentType> PaymentTypes
		{
			get
			{
				if (_paymentTypes == null)
				{
					_paymentTypes = ServiceLocator.PaymentTypeService.GetAll();
				}
				return _paymentTypes;
			}
		}
		#endregion

		#region Endorsement Methods

		public static List<Endorsement> Endorsements
		{
			get
			{
				if (_endorsements == null)
				{
					_endorsements = ServiceLocator.EndorsementService.GetAll();
				}
				return _endorsements;
			}
		}
		#endregion

		#region PartyLookup Methods

		public static List<PartyLookup> PartyLookups
		{
			get
			{
				if (_partyLookups == null)
				{
					_partyLookups = ServiceLocator.PartyLookupService.GetAll();
				}
				return _partyLookups;
			}
		}
		#endregion

		#region PartyType Methods

		public static List<PartyType> PartyTypes
		{
			get
			{
				if (_partyTypes == null)
				{
					_partyTypes = ServiceLocator.PartyTypeService.GetAll();
				}
				return _partyTypes;
			}
		}
		#endregion

		#region NoteType Methods

		public static List<NoteType> NoteTypes
		{
			get
			{
				if (_noteTypes == null)
				{
					_noteTypes = ServiceLocator.NoteTypeService.GetAll();
				}
				return _noteTypes;
			}
		}
		#endregion

		#region Status Methods

		public static List<Status> Statuses
		{
			get
			{
				if (_statuses == null)
				{
					_statuses = ServiceLocator.StatusService.GetAll();
				}
				return _statuses;
			}
		}

		public static List<Status> StatusesActive
		{
			get
			{
				// Makes its own GetAll call and keeps only entries whose Active is true; it is
				// cached separately and does not reuse _statuses.
				if (_statusesActive == null)
				{
					_statusesActive = ServiceLocator.StatusService.GetAll().Where(m => m.Active == true).ToList();
				}
				return _statusesActive;
			}
		}

		#endregion

		#region ClaimStatus Methods

		public static List<ClaimStatus> ClaimStatuses
		{
			get
			{
				if (_claimStatuses == null)
				{
					_claimStatuses = ServiceLocator.ClaimStatusService.GetAll();
				}
				return _claimStatuses;
			}
		}
		#endregion

		#region DocumentType Methods

		public static List<DocumentType> DocumentTypes
		{
			get
			{
				if (_documentTypes == null)
				{
					_documentTypes = ServiceLocator.DocumentTypeService.GetAll();
				}
				return _documentTypes;
			}
		}
		#endregion

		#region ZipCode Methods

		public static bool NeedToLoadZips
		{
			// Counts an empty list as not loaded, matching the check in ZipCodes, so an empty
			// service result is fetched again on the next read.
			get
			{
				if (_zipcodes == null || _zipcodes.Count == 0)
				{
					return true;
				}

				return false;
			}
		}

		public static List<ZipCode> ZipCodes
		{
			get
			{
					// Refetches whenever the cached list is null or empty, not only on first use.
					if (_zipcodes == null || _zipcodes.Count == 0)
					{
						_zipcodes = ServiceLocator.ZipCodeService.GetAll();
					}
				return _zipcodes;
			}
		}

		public static List<ZipCode> GetZipCodes(string zipcode)
		{
			// Matches ZipCode1 by exact string equality and can return several entries for one
			// code; an unknown code gives an empty list.
			return ZipCodes.Where(t => t.ZipCode1 == zipcode).ToList();
		}
		#endregion

		#region States

		public static ObservableCollection<string> GetStates()
		{
			// Built once and the same instance is returned on every call, so all callers share it
			// and any change one caller makes is seen by the others.
			if (_states == null)
			{
				_states = new ObservableCollection<string>();
				_states.Add("AA");
				_states.Add("AB");
				_states.Add("AE");
				_states.Add("AK");
				_states.Add("AL");
				_states.Add("AP");
				_states.Add("AR");
				_states.Add("AS");
				_states.Add("AZ");
				_states.Add("BC");
				_states.Add("CA");
				_states.Add("CO");
				_states.Add("CT");
				_states.Add("DC");
				_states.Add("DE");
				_states.Add("FL");
				_states.Add("FM");
				_states.Add("GA");
				_states.Add("GU");
				_states.Add("HI");
				_states.Add("ID");
				_states.Add("IL");
				_states.Add("IN");
				_states.Add("IA");
				_states.Add("KS");
				_states.Add("KY");
				_states.Add("LA");
				_states.Add("MA");
				_states.Add("MB");
				_states.Add("MD");
				_states.Add("ME");
				_states.Add("MH");
				_states.Add("MI");
				_states.Add("MN");
				_states.Add("MP");
				_states.Add("MS");
				_states.Add("MO");
				_states.Add("MT");
				_states.Add("NB");
				_states.Add("NC");
				_states.Add("NE");
				_states.Add("NH");
				_states.Add("NJ");
				_states.Add("NL");
				_states.Add("NM");
				_states.Add("NS");
				_states.Add("NT");
				_states.Add("NU");
				_states.Add("NV");
				_states.Add("NY");
				_states.Add("ND");
				_states.Add("OH");
				_states.Add("OK");
				_states.Add("ON");
				_states.Add("OR");
				_states.Add("PA");
				_states.Add("PE");
				_states.Add("PR");
				_states.Add("PW");
				_states.Add("QC");
				_states.Add("RI");
				_states.Add("SC");
				_states.Add("SD");
				_states.Add("SK");
				_states.Add("TN");
				_states.Add("TX");
				_states.Add("UT");
				_states.Add("VT");
				_states.Add("VA");
				_states.Add("VI");
				_states.Add("WA");
				_states.Add("WV");
				_states.Add("WI");
				_states.Add("WY");
			}

			return _states;
		}
		#endregion


		#region Init / Clear Methods

		/// <summary>
		/// Resets cached lookups and session values so the next read of each property goes back to
		/// the services. It also resets caches held on other types and sets FeeCalculation.Reload.
		/// </summary>
		public static void Clear()
		{
			// Empties the existing list before dropping the reference, so any caller still holding
			// the list returned by ZipCodes sees it empty.
			if (_zipcodes != null) { _zipcodes.Clear(); }
			_zipcodes = null;
			_users = null;
			_usersDictionary = null;
			_loggedInUser = null;
			LoggedIn = false;
			ConnectionInfo = "";
			TaxLinkVisible = false;
			PropLinkVisible = false;
			ActiveCaseId = 0;
			SelectedReportId = 0;
			Reports = null;
			ReportSource = null;
			ReportData = null;
			AllowPreferencesView = false;
			NeedToReloadCase = false;
			NewCaseNumber = "";
			_taskTypes = null;
			_paymentTypes = null;
			_endorsements = null;
			_noteTypes = null;
			_documentTypes = null;
			_partyLookups = null;
			_claimStatuses = null;
			_partyTypes = null;
			_statuses = null;
			CheckRequest.ApprovalLevels = null;
			CheckRequestType.Items = null;
			PartyType.Items = null;
			ReceiptType.Items = null;
			FeeCalculation.Reload = true;
			ReportsViewModel.AllReportsCache = null;
			_retriever = null;
		}

		#endregion

		private static Retriever _retriever;

		/// <summary>
		/// Wraps every setting returned by the service in one Retriever, created on first read and
		/// reused until Clear or ClearSettings.
		/// </summary>
		public static Retriever Setting
		{
			get
			{
				if (_retriever == null)
				{
					_retriever = new Retriever(ServiceLocator.SettingService.GetAll());
				}
				return _retriever;
			}
		}

		public static void ClearSettings()
		{
			// Nulling first makes the Setting read below build a new Retriever from fresh service
			// data before the receipt number format is copied onto Receipt.
			_retriever = null;
			Receipt.ReceiptNumberDisplayFormat = Setting.ReceiptNumberDisplayFormatEnum;
		}

		/// <summary>
		/// Drops only the party lookup cache; the next read of PartyLookups refetches it and the
		/// other lists stay as they are.
		/// </summary>
		public static void ClearPartyLookups()
		{
			_partyLookups = null;
		}

		/// <summary>
		/// Redaction defaults to true and is replaced only when the document has a type id above 0
		/// and the service returns a type with Id above 0. A type whose Redaction is null gives
		/// false through GetValueOrDefault, while a document with type id 0 stays true.
		/// </summary>
		public static void SetRequiresRedactionOnDocument(Document doc)
		{
			if (doc != null)
			{
				doc.RequiresRedaction = true;
				if (doc.DocumentTypeId > 0)
				{
					var documentType = ServiceLocator.DocumentTypeService.ById((long)doc.DocumentTypeId);
					if (documentType != null && documentType.Id > 0)
					{
						doc.RequiresRedaction = documentType.Redaction.GetValueOrDefault();
					}
				}
			}
		}

		/// <summary>
		/// Returns the trimmed prompt text, or "" when the prompt is cancelled or left blank. With
		/// no owner given, the main window owns the dialog.
		/// </summary>
		public static string InputBox(string title, string message, string defaultValue = "", System.Windows.Controls.ContentControl owner = null)
		{
			_inputResult = "";
			DialogParameters dlg = new DialogParameters();
			dlg.Content = message;
			dlg.Header = title;
			dlg.DefaultPromptResultValue = defaultValue;
			dlg.Closed += new System.EventHandler<WindowClosedEventArgs>(OnPromptClosed);
			if (owner == null)
			{
				dlg.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				dlg.Owner = owner;
			}

			dlg.Theme = new Expression_DarkTheme();
			RadWindow.Prompt(dlg);
			return _inputResult;
		}

		/// <summary>
		/// A failed TryParse leaves val at 0, so blank, cancelled and non-numeric input such as
		/// "abc" all return 0.
		/// </summary>
		public static double InputBoxAsDouble(string title, string message, string defaultValue = "", System.Windows.Controls.ContentControl owner = null)
		{
			_inputResult = "";
			DialogParameters dlg = new DialogParameters();
			dlg.Content = message;
			dlg.Header = title;
			dlg.DefaultPromptResultValue = defaultValue;
			dlg.Closed += new EventHandler<WindowClosedEventArgs>(OnPromptClosed);
			if (owner == null)
			{
				dlg.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				dlg.Owner = owner;
			}

			dlg.Theme = new Expression_DarkTheme();
			RadWindow.Prompt(dlg);
			double val = 0;
			double.TryParse(_inputResult, out val);
			return val;
		}

		/// <summary>
		/// Same flow as InputBoxAsDouble: any text that long.TryParse rejects returns 0.
		/// </summary>
		public static long InputBoxAsLong(string title, string message, string defaultValue = "", System.Windows.Controls.ContentControl owner = null)
		{
			_inputResult = "";
			DialogParameters dlg = new DialogParameters();
			dlg.Content = message;
			dlg.Header = title;
			dlg.DefaultPromptResultValue = defaultValue;
			dlg.Closed += new EventHandler<WindowClosedEventArgs>(OnPromptClosed);
			if (owner == null)
			{
				dlg.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				dlg.Owner = owner;
			}

			dlg.Theme = new Expression_DarkTheme();
			RadWindow.Prompt(dlg);
			long val = 0;
			long.TryParse(_inputResult, out val);
			return val;
		}

		/// <summary>
		/// Same flow again: text that int.TryParse rejects returns 0, which callers cannot tell
		/// apart from an entered zero; the overload below reports that difference.
		/// </summary>
		public static int InputBoxAsInt(string title, string message, string defaultValue = "", System.Windows.Controls.ContentControl owner = null)
		{
			_inputResult = "";      
			DialogParameters dlg = new DialogParameters();
			dlg.Content = message;
			dlg.Header = title;
			dlg.DefaultPromptResultValue = defaultValue;
			dlg.Closed += new EventHandler<WindowClosedEventArgs>(OnPromptClosed);
			if (owner == null)
			{
				dlg.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				dlg.Owner = owner;
			}

			dlg.Theme = new Expression_DarkTheme();
			RadWindow.Prompt(dlg);
			int val = 0;
			int.TryParse(_inputResult, out val);
			return val;
		}


		public static int InputBoxAsInt(string title, string message, out bool zeroEntered, string defaultValue = "", System.Windows.Controls.ContentControl owner = null)
		{

            _inputResult = "";            
            DialogParameters dlg = new DialogParameters();
			dlg.Content = message;
			dlg.Header = title;
			dlg.DefaultPromptResultValue = defaultValue;
			dlg.Closed += new EventHandler<WindowClosedEventArgs>(OnPromptClosed);
			if (owner == null)
			{
				dlg.Owner = System.Windows.Application.Current.MainWindow;
			}
			else
			{
				dlg.Owner = owner;
			}

			dlg.Theme = new Expression_DarkTheme();
			RadWindow.Prompt(dlg);
			int val = 0;
			int.TryParse(_inputResult, out val);

			// zeroEntered is true only when the text is non-empty and made up entirely of '0'
			// characters. For example, "000" parses to 0 and leaves "" after Replace, so it is
			// true. "abc" also gives 0 but leaves "abc", so it is false, and "0.0" leaves ".", so
			// it is false too.
			zeroEntered = false;
			if (val == 0 && !_inputResult.IsEmpty() && _inputResult.Contains("0") && _inputResult.Replace("0", "").IsEmpty())
			{
				zeroEntered = true;
			}
			return val;
		}

		/// <summary>
		/// Stores the trimmed text only when it is non-blank; otherwise _inputResult keeps the ""
		/// its caller set.
		/// </summary>
		static void OnPromptClosed(object sender, WindowClosedEventArgs e)
		{
			if ((e.PromptResult != null) && (e.PromptResult.NullSafeTrim() != string.Empty))
			{
				_inputResult = e.PromptResult.NullSafeTrim();
			}
		}

		/// <summary>
		/// Returns true when at least one payment qualified and was sent to PrintEndorsement. A
		/// payment qualifies when its payment type is found in PaymentTypes, has an EndorsementId
		/// above 0, and that endorsement is in Endorsements with an Id above 0.
		/// </summary>
		public static bool PrintEndorsements(Case caseItem, Receipt receipt)
		{
			bool result = false;
			foreach (var payment in receipt.ReceiptPayments)
			{
				// A null PaymentTypeId becomes 0 here, so such a payment can only match a payment
				// type whose Id is 0.
				PaymentType paymentType = PaymentTypes.FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault());
				if (paymentType != null)
				{
					if (paymentType.EndorsementId > 0)
					{
						Endorsement endorsement = Endorsements.FirstOrDefault(t => t.Id == paymentType.EndorsementId);
						if (endorsement != null && endorsement.Id > 0)
						{
							PrintEndorsement(caseItem, receipt, payment);
							result = true;
						}
					}
				}
			}
			return result;
		}

		public static void PrintEndorsement(Case caseItem, Receipt receipt, ReceiptPayment payment)
		{
			// The CheckPrinter setting wins when it is non-empty; otherwise the full name of the
			// local default print queue is used.
			string printer = "";
			if (!Settings.Default.CheckPrinter.IsEmpty())
			{
				printer = Settings.Default.CheckPrinter;
			}
			else
			{
				printer = LocalPrintServer.GetDefaultPrintQueue().FullName;
			}
			var imageStampInfo = ServiceLocator.ImageManagementService.GetClerkStamp(caseItem, null, null, EndorsementStampType.ReceiptPayment, receipt, payment, false);
			if (imageStampInfo != null)
			{
				// Split is given the characters of "||", so it splits on every single '|' and
				// RemoveEmptyEntries drops the empty piece between a pair. For example, "A||B"
				// gives ["A","B"], and "A|B" also splits into two lines.
				var lines = imageStampInfo.AnnotationText.Split("||".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
				// The using block disposes the PrintItem after PrintToPrinter returns or throws.
				// If GetClerkStamp returned null, nothing is printed.
				using (PrintItem item = new PrintItem(lines, printer))
				{
					item.SetParameters(imageStampInfo.CreateStampSettings(SaveFormat.Tif, Setting));
					item.PrintToPrinter();
				}
			}
		}
	}
}

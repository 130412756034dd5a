/*
 * Runs the WPF client's lifetime: the constructor hooks startup, exit and three
 * unhandled-exception sources, then App_Startup logs workstation details, restores user settings
 * from isolated storage, retries exception logs left unsent, sets up the IoC container and runtime
 * services, applies the Telerik theme and initialises ImageGear. Every unhandled exception goes to
 * HandleException, which skips two known reporting-library errors, records the rest to a local XML
 * file and the log service, and shows either a field-length message or an exception viewer. On
 * exit the settings are written back to the same isolated-storage file, the session is logged off
 * and a staged updater executable is moved into place.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using ImageGear.Core;
using System.Diagnostics;
using System.IO;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.ServiceLocator;
using TaxDeed.WPF.ClientServices.MessageboxService;
using Unity;
using Telerik.Windows.Controls;
using System.IO.IsolatedStorage;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using ImageGear.Evaluation;
using ImageGear.Formats.Advanced;
using ImageGear.Formats.Office;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Views;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF
{
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Factory passed to AddFormat; if it returns null, nothing is registered.
		/// </summary>
		public delegate IImGearFormat InsertDelegate();
		public delegate void InitializeDelegate();

		/// <summary>
		/// Handlers are attached before anything else, so exceptions raised later during startup
		/// reach HandleException; the shortcut rename is best-effort and its errors are swallowed
		/// so construction never fails because of it.
		/// </summary>
		public App()
		{
			Startup += App_Startup;
			Exit += new ExitEventHandler(App_Exit);
			Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			// Covers exceptions raised on Windows Forms message loops, which the WPF dispatcher
			// hook does not see.
			System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(UnhandledThreadExceptionCather);

			try
			{
				string userProfilePath = System.Environment.GetEnvironmentVariable("USERPROFILE");
				// Renames only when the old shortcut exists; if the new name already exists,
				// File.Move throws and the empty catch leaves both files as they are.
				if (File.Exists(userProfilePath + "\\desktop\\Checkmark.lnk"))
				{
					File.Move(userProfilePath + "\\desktop\\Checkmark.lnk", userProfilePath + "\\desktop\\TaxSmart.lnk");
				}
			}
			catch { }
		}

		/// <summary>
		/// Settings are saved before LogOff, so they are already written even if logging off
		/// throws.
		/// </summary>
		private void App_Exit(object sender, ExitEventArgs e)
		{
			TraceLogging.LogInfo("$$$$$ Client Ending... $$$$$");
			SaveStorage();
			if (Singleton.LoggedIn)
			{
				ServiceLocator.LogOff();
			}
			try
			{
				// The staged updater1.exe replaces updater.exe only at exit; the old file is
				// deleted first because File.Move does not overwrite an existing target.
				string assemblyLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

				if (!assemblyLocation.EndsWith("\\"))
					assemblyLocation += "\\";

				if (File.Exists(assemblyLocation + "\\updater1.exe"))
				{
					if (File.Exists(assemblyLocation + "\\updater.exe"))
					{
						File.Delete(assemblyLocation + "\\updater.exe");
					}
					File.Move(assemblyLocation + "\\updater1.exe", assemblyLocation + "\\updater.exe");
				}
			}
			catch { }

			TraceLogging.LogInfo("$$$$$ Client End $$$$$");
		}

		private void App_Startup(object sender, StartupEventArgs e)
		{
			TraceLogging.LogInfo("$$$$$ Client Start " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " $$$$$");

			//Record Workstation Info
			WorkStation wsInfo = new WorkStation();
			WorkStation.UpdateInfo(wsInfo);
			TraceLogging.LogInfo(wsInfo.ToXML());

			InitStorage();

			// Runs before InitializeIoc and swallows all of its own errors, so a log that cannot
			// be sent now stays in the unsent folder for a later start.
			CheckUnSentExceptions();

			//Resolve required IoC service 
			ClientServices.ServiceLocator.Bootstrapper.InitializeIoc();

			//Load runtime required / optional services
			ServiceLoader.LoadRuntimeServices();

			//----------------------------------------
			//Telerik style
			//----------------------------------------
			StyleManager.ApplicationTheme = new Expression_DarkTheme();
			InitImGear();
		}

		/// <summary>
		/// Each line is "name,value", split at the first comma only, so string values may contain
		/// commas; lines without a comma or naming an unknown setting are skipped. For example
		/// "MainWindowTop,120.5" is parsed as a Double because that setting is declared Double;
		/// types other than Boolean, Int32, Double and String keep their defaults.
		/// </summary>
		private void InitStorage()
		{
			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();

			try
			{
				if (store.FileExists("TaxDeed.Settings.txt"))
				{
					IsolatedStorageFileStream filestream = new IsolatedStorageFileStream("TaxDeed.Settings.txt", FileMode.Open, store);

					using (StreamReader sr = new StreamReader(filestream))
					{
						while (!sr.EndOfStream)
						{
							string[] tokens = sr.ReadLine().Split(new char[] { ',' }, 2);
							if (tokens.Length < 2 || TaxDeed.WPF.Properties.Settings.Default.Properties[tokens[0]] == null)
								continue;

							switch (TaxDeed.WPF.Properties.Settings.Default.Properties[tokens[0]].PropertyType.ToString())
							{
								case "System.Boolean":
									TaxDeed.WPF.Properties.Settings.Default[tokens[0]] = Convert.ToBoolean(tokens[1]);
									break;
								case "System.Int32":
									TaxDeed.WPF.Properties.Settings.Default[tokens[0]] = Convert.ToInt32(tokens[1]);
									break;
								case "System.Double":
									TaxDeed.WPF.Properties.Settings.Default[tokens[0]] = Convert.ToDouble(tokens[1]);
									break;
								case "System.String":
									TaxDeed.WPF.Properties.Settings.Default[tokens[0]] = tokens[1];
									break;
								default:
									break;
							}
						}
					}
				}
			}
			catch (FileNotFoundException ex)
			{
			}
		}
		/// <summary>
		/// FileMode.Create truncates any earlier file, so every setting is rewritten on each exit
		/// using ToString, the text InitStorage parses back on the next start.
		/// </summary>
		private void SaveStorage()
		{
			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();

			IsolatedStorageFileStream filestream = new IsolatedStorageFileStream("TaxDeed.Settings.txt", FileMode.Create, store);

			using (StreamWriter sr = new StreamWriter(filestream))
			{
				foreach (System.Configuration.SettingsProperty dataSetting in TaxDeed.WPF.Properties.Settings.Default.Properties)
				{
					sr.WriteLine("{0},{1}", dataSetting.Name, TaxDeed.WPF.Properties.Settings.Default[dataSetting.Name].ToString());
				}
			}
		}

		void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			HandleException((Exception)e.ExceptionObject, e.IsTerminating);
		}
		private void UnhandledThreadExceptionCather(object sender, ThreadExceptionEventArgs e)
		{
			HandleException(e.Exception, false);
		}
		void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// Prevent default unhandled exception processing
			e.Handled = true;

			HandleException(e.Exception, false);
		}

		/// <summary>
		/// Messages matching "value cannot be null" or "visualchildrencount" whose stack trace
		/// mentions SAPBusinessObjects are only traced. Everything else is logged first, so even
		/// the field-length case is recorded before its friendly message replaces the exception
		/// viewer.
		/// </summary>
		public void HandleException(Exception ex, bool shuttingDown)
		{
			//CrystalReport1.rpt Print(Tax Deed PDF) - This causes an Error
			if (ex.Message.CompareValue().IndexOf("Value cannot be null".ToLower()) > -1 && ex.StackTrace.IndexOf("SAPBusinessObjects") > -1)
			{
				TraceLogging.LogInfo("Ignoring Crystal Error: " + ex.Message);
				return;
			}
			//Visual Child Count caught statements
			if (ex.Message.CompareValue().IndexOf("VisualChildrenCount".ToLower()) > 0 && ex.StackTrace.IndexOf("SAPBusinessObjects") > -1)
			{
				TraceLogging.LogInfo("Ignoring Crystal Error: " + ex.Message);
				return;
			}

			LogException(ex);
			// The test runs on ex.ToString(), which includes inner exceptions, so a validation
			// message wrapped inside another exception still matches.
			if (ex.ToString().CompareValue().Contains("must be a string or array type with a maximum length of"))
			{
				ShowFriendlyFieldLengthMessage(ex);
				return;
			}
			ExceptionViewer exeptionViewer = new ExceptionViewer("An unhandled exception occurred in Tax Deed", ex);
			exeptionViewer.ShowDialog();
		}

		/// <summary>
		/// Keeps only lines starting with "The field" from the message and from one level of inner
		/// exception; for example "The field Name must be a string or array type with a maximum
		/// length of '50'." becomes "Name has maximum length of '50'.". Deeper inner exceptions are
		/// not read.
		/// </summary>
		public void ShowFriendlyFieldLengthMessage(Exception ex)
		{
			//"test, test, test must be a string or array type with a maximum length of"

			String msg = "The following field(s) are too long:\n\n";
			foreach (string line in ex.Message.Split('\n'))
			{
				if (line.StartsWith("The field"))
					msg += line.Replace("must be a string or array type with a", "has").Replace("The field ", "") + "\n\n";
			}
			if (ex.InnerException != null)
				foreach (string line in ex.InnerException.Message.Split('\n'))
				{
					if (line.StartsWith("The field"))
						msg += line.Replace("must be a string or array type with a", "has").Replace("The field ", "") + "\n\n";
				}

			MessageBoxService messageBoxService = new MessageBoxService();
			messageBoxService.Show(msg, "Invalid Field Lengths");
		}

		/// <summary>
		/// The exception is traced, saved as XML in the unsent folder, then sent to the log
		/// service; only after Add succeeds is a copy saved to the sent folder and the unsent file
		/// deleted, so a failed send leaves the file for CheckUnSentExceptions at the next start.
		/// </summary>
		public void LogException(Exception ex)
		{
			try
			{
				TraceLogging.LogInfo("!!!!!!! Exception !!!!!!!!");
				TraceLogging.LogInfo(ex.ToString());
				TraceLogging.LogInfo("!!!!!!!!!!!!!!!!!!!!!!!!!!");
			}
			catch { }

			LogInfo log = LogInfo.CreateNew(ex, ConnectionSingleton.Instance.ActiveConnection.UserID);

			string localAppDataPath = "";
			localAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			string localAppDataTaxDeedUnSentPath = localAppDataPath + "\\TaxDeed\\Local Exceptions UnSent\\";
			string localAppDataTaxDeedSentPath = localAppDataPath + "\\TaxDeed\\Local Exceptions Sent\\";

			string fileName = "";

			// The same file name is used in both folders, which lets CheckUnSentExceptions match
			// an unsent file with its sent copy; the random part separates exceptions logged
			// within the same second.
			fileName = log.LogTime.Value.ToString("yyyyMMdd hhmmss") + " " + (new Random().Next() * 10000).ToString("0000") + ".xml";

			try
			{
				if (!Directory.Exists(localAppDataTaxDeedUnSentPath))
					Directory.CreateDirectory(localAppDataTaxDeedUnSentPath);
				log.SaveToXML(localAppDataTaxDeedUnSentPath + fileName);
			}
			catch (Exception exTemp) { }
			try
			{
				ServiceLocator.LogInfoService.Add(log);


				try
				{
					if (!Directory.Exists(localAppDataTaxDeedSentPath))
						Directory.CreateDirectory(localAppDataTaxDeedSentPath);
					log.SaveToXML(localAppDataTaxDeedSentPath + fileName);
					File.Delete(localAppDataTaxDeedUnSentPath + fileName);
				}
				catch (Exception exTemp) { }
			}
			catch (Exception exTemp) { }
		}

		private void CheckUnSentExceptions()
		{
			try
			{
				string localAppDataPath = "";
				// Both folder strings are built while localAppDataPath is still empty, so they
				// hold only the relative part and are prefixed with the real path where used.
				string localAppDataTaxDeedUnSentPath = localAppDataPath + "\\TaxDeed\\Local Exceptions UnSent\\";
				string localAppDataTaxDeedSentPath = localAppDataPath + "\\TaxDeed\\Local Exceptions Sent\\";
				localAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

				LogInfo log = null;
				if (System.IO.Directory.Exists(localAppDataPath + localAppDataTaxDeedUnSentPath))
				{
					foreach (string filePathName in System.IO.Directory.GetFiles(localAppDataPath + localAppDataTaxDeedUnSentPath))
					{
						// A file whose name already exists in the sent folder is skipped and left
						// in place. Otherwise it is sent only when its Id is 0, then copied to the
						// sent folder and removed from the unsent one.
						if (!File.Exists(localAppDataPath + localAppDataTaxDeedSentPath + Path.GetFileName(filePathName)))
						{
							// LoadXML sits outside the per-file try, so a file that fails to load
							// ends the scan through the outer catch.
							log = LogInfo.LoadXML(File.ReadAllText(filePathName));
							try
							{
								if (log.Id == 0)
								{
									ServiceLocator.LogInfoService.Add(log);
								}


								try
								{
									if (!Directory.Exists(localAppDataPath + localAppDataTaxDeedSentPath))
										Directory.CreateDirectory(localAppDataPath + localAppDataTaxDeedSentPath);
									log.SaveToXML(localAppDataPath + localAppDataTaxDeedSentPath + Path.GetFileName(filePathName));
									File.Delete(filePathName);
								}
								catch (Exception exTemp) { }
							}
							catch (Exception exTemp) { }
						}
					}
				}
			}
			catch (Exception exTemp) { }
		}
		/// <summary>
		/// The license is chosen by machine name: the evaluation license on listed development
		/// workstations and the deployment license elsewhere. Formats and the DOCX filter are then
		/// registered and ImageGear warnings go to the WinForms handler. Any exception is traced
		/// and shown in a message box, and startup continues.
		/// </summary>
		public void InitImGear()
		{
			TraceLogging.LogInfo("InitImGear - Start");
			bool useDevelopmentKey = false;
			try
			{
				useDevelopmentKey = true;
				if (useDevelopmentKey)
				{
					string computerName = Environment.MachineName;
					if (computerName != null && ((computerName.ToUpper().IndexOf("DEVHOST-A1") > -1) || (computerName == "MEETINGROOMPC") || (computerName).ToLower() == "devhost-b2"))
						useDevelopmentKey = true;
					else
						useDevelopmentKey = false;
				}

				if (useDevelopmentKey)
					UseDevelopmentLicense();
				else
					UseDeploymentLicense();

				ImGearCommonFormats.Initialize();
				ImGearCameraRawFormats.Initialize();
				ImGearCommonFormats.Initialize();
				ImGearAdvancedFormats.Initialize();

				AddFormat(ImGearOffice.CreateWordFormat, "DOCX");

				ImGearWarning.AddWarning = ImGearWinForms.AddWarning;
				TraceLogging.LogInfo("InitImGear - End");
			}
			catch (Exception ex)
			{
				TraceLogging.LogInfo("InitImGear - Exception: " + ex.ToString());
				if (ex.ToString().ToLower().Trim().IndexOf("license") > -1)
				{
					if (useDevelopmentKey)
						System.Windows.MessageBox.Show(ex.ToString());
					else
						System.Windows.MessageBox.Show(ex.ToString());
				}
				else
				{
					System.Windows.MessageBox.Show(ex.ToString());
				}
			}
		}

		/// <summary>
		/// A missing native DLL or any other failure disables only this format with a warning, so
		/// the remaining initialisation carries on.
		/// </summary>
		public static void AddFormat(InsertDelegate dlgt, string formatName)
		{
			try
			{
				IImGearFormat format = dlgt();
				if (format != null)
				{
					ImGearFileFormats.Filters.Add(format);
				}
			}
			catch (DllNotFoundException)
			{
				System.Windows.MessageBox.Show(string.Format("{0} DLL can not be found. {0} image support will be disabled.", formatName),
					"Warning");
			}
			catch (Exception)
			{
				System.Windows.MessageBox.Show(string.Format("Failed to initialize {0} format. {0} image support will be disabled.",
					formatName), "Warning");
			}
		}

		/// <summary>
		/// The solution name depends on process bitness: IntPtr.Size is 8 in a 64-bit process and 4
		/// in a 32-bit one.
		/// </summary>
		public void UseDevelopmentLicense()
		{
			try
			{
				ImGearEvaluationManager.Initialize();
				if (IntPtr.Size == 8)
				{
					ImGearLicense.SetSolutionName("AccuSoft 5-41-19");
				}
				else
				{
					ImGearLicense.SetSolutionName("AccuSoft 5-40-19");
				}
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.ToString());
			}
		}

		/// <summary>
		/// Failures are shown but not rethrown, so InitImGear still goes on to initialise the
		/// formats.
		/// </summary>
		public void UseDeploymentLicense()
		{
			try
			{
				ImGearLicense.SetSolutionName("Example Licensee");
				ImGearLicense.SetSolutionKey(0, 0, 0, 0);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.ToString());
			}
		}
	}
}

/*
 * Supplies the case screen's lookup lists, address and sheriff lookups, fee list filtering and
 * navigation commands. Party types, statuses, countries and states are loaded on first read and
 * cached in backing fields, and their setters raise PropertyChanged. The zip and city commands
 * read the selected case or party address, query Singleton's zip-code data, and either fill in
 * city, state or sheriff or report the ambiguity in a message box. Commands that leave the screen
 * or switch case call Save first, and the case-number prompt hands the actual open to _timerAction
 * and Timer. FeeList returns every case fee, or a filtered summary set when ShowSummaryFees is
 * off.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TaxDeed.WPF.Views;
using System.ComponentModel;
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using TaxDeed.WPF.ClientServices;
using Unity;
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows;
using System.IO;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using Timer = System.Windows.Forms.Timer;
using TaxDeed.ServiceAgent;
using System.Reflection;
using System.Security.Cryptography;
using TaxDeed.Domain;
using System.Windows.Shapes;

namespace TaxDeed.WPF.ViewModels
{
	public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Loaded on the first get from PartyTypeService: only types whose Active is non-null and
		/// true, sorted by Description. Later reads return the same cached collection until the
		/// setter replaces it.
		/// </summary>
		public ObservableCollection<PartyType> PartyTypes
		{
			get
			{
				if (_partyTypes == null)
				{
					_partyTypes = new ObservableCollection<PartyType>(ServiceLocator.PartyTypeService.GetAll().Where(t => t.Active.HasValue && t.Active.Value).OrderBy(t => t.Description));
				}
				return _partyTypes;
			}
			set
			{
				_partyTypes = value;
				PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
			}
		}

		/// <summary>
		/// Same lazy load as PartyTypes. GetValueOrDefault treats a null Active as inactive, so
		/// those statuses are left out.
		/// </summary>
		public ObservableCollection<Status> Statuses
		{
			get
			{
				if (_statuses == null)
				{
					_statuses = new ObservableCollection<Status>(ServiceLocator.StatusService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Description));
                }
				return _statuses;
			}
			set
			{
				_statuses = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Statuses"));
			}
		}

		/// <summary>
		/// Each read builds a new DelegateCommand around SetSheriffFromZipcode.
		/// </summary>
		public ICommand SetSheriffFromZipcodeCommand
		{
			get { return new DelegateCommand(SetSheriffFromZipcode); }
		}
		
		/// <summary>
		/// Finds the county for the selected address's zip and sets the address's SheriffId to the
		/// sheriff for that county. It stops with a message when the zip is blank, when no zip code
		/// matches, when the matches span more than one county, or when no sheriff (or only one
		/// with Id 0) is found.
		/// </summary>
		private void SetSheriffFromZipcode()
		{
			if(SelectedPartyAddress == null)
			{
				return;
			}
			if(SelectedPartyAddress.Zip.IsEmpty())
			{
				_messageBoxService.Show("Cannot lookup county when zipcode is not entered.", "Missing Zipcode");
				return;
			}

			// Only the first five characters of the trimmed zip are compared, so "32801-1234"
			// matches a ZipCode1 of "32801".
			var zips = Singleton.ZipCodes.Where(t => t.ZipCode1 == SelectedPartyAddress.Zip.NullSafeTrim().Left(5)).ToList();
			if (zips == null || zips.Count == 0)
			{
				_messageBoxService.Show("No Matching Counties found for ZipCode = " + SelectedPartyAddress.Zip.NullSafeTrim().Left(5), "Zipcode not found");
				return;
			}
			List<string> counties = new List<string>();
			List<string> countieslist = new List<string>();
			bool ismorethanonecounty = false;
			// Collects the distinct trimmed county names and flags a difference. For example,
			// matches in Orange, Orange and Seminole give counties [Orange, Seminole] with the
			// flag set, while Orange, Orange gives [Orange] with the flag clear.
			foreach (var zip in zips)
			{
				if (counties.Count == 0)
				{
					counties.Add(zip.County.NullSafeTrim());
				}
				else
				{
					countieslist.Clear();
					foreach (var county in counties)
					{
						if (county != zip.County.NullSafeTrim())
						{
							ismorethanonecounty = true;
							countieslist.Add(zip.County.NullSafeTrim());
						}
					}
					foreach (var cntylist in countieslist)
					{
						if (!counties.Contains(cntylist))
						{
							counties.Add(cntylist);
						}
					}
				}
			}
			if (ismorethanonecounty)
			{
				_messageBoxService.Show("There is more than one county for ZipCode = " + SelectedPartyAddress.Zip.NullSafeTrim().Left(5) + "\r\n\r\n" + String.Join("\r\n", counties.ToArray()), "More Than One County");
				return;
			}

			
			// counties[0] always exists here because zips is non-empty and the first loop pass
			// adds an entry. The county comparison is trimmed and case-insensitive.
			var sheriff = Sheriffs.FirstOrDefault(t => t.County.NullSafeTrim().ToLower() == counties[0].NullSafeTrim().ToLower());
			if(sheriff == null || sheriff.Id == 0)
            {
				_messageBoxService.Show("Could not find Sheriff for county = " + counties[0], "Counld Not Find Sheriff");
				return;
            }
			SelectedPartyAddress.SheriffId = sheriff.Id;
			PartyAddressSheriffPostingChanged();
		}
		
		/// <summary>
		/// LookupZipCommand and LookupCityZipCommand share LookupZip; the city variant forces the
		/// city field to be read as a zip.
		/// </summary>
		public ICommand LookupZipCommand
		{
			get { return new DelegateCommand(LookupZip); }
		}
		public ICommand LookupCityZipCommand
		{
			get { return new DelegateCommand(LookupCityZip); }
		}
		private void LookupCityZip()
		{
			LookupZip(true);
		}
		private void LookupZip()
		{
			LookupZip(false);
		}
		/// <summary>
		/// Fills PropertyCity and PropertyState from the zip cache. A zip lookup runs only when the
		/// city is blank. When the zip is blank, or fromcity is true, the first five characters of
		/// the city field are used as the zip, but only if they are all digits.
		/// </summary>
		private void LookupZip(bool fromcity = false)
		{
			//look up by zip
			if (SelectedCase == null)
			{
				return;
			}
			string zip = SelectedCase.PropertyZip.NullSafeTrim().Left(5);
			if (zip.IsEmpty() || fromcity)
			{
				zip = SelectedCase.PropertyCity.NullSafeTrim().Left(5);
				int i = 0;
				foreach (char c in zip)
				{
					// Any non-digit ends the lookup. A city such as "Miami" returns at 'M', while
					// "32801" typed into the city field passes.
					if (!int.TryParse(c.ToString(), out i))
					{
						return;
					}
				}
				// An empty city has no characters, so it passes the digit loop; this check is what
				// stops it.
				if (zip.IsEmpty())
				{
					return;
				}
				fromcity = true;
			}
			// For example, zip "32801" with city "Orlando" returns here, so a zip lookup never
			// overwrites a city that is already filled in.
			if (fromcity == false && SelectedCase.PropertyCity.IsNotEmpty())
			{
				return;
			}
			
			//enter busy
			if (Singleton.NeedToLoadZips)
			{
				IsBusy = true;
				IsBusy = true;
				DoEvents();
			}
			try
			{
				//check if caches empty, if so, load them
				var matchingcodes= Singleton.GetZipCodes(zip);
				if(matchingcodes == null || matchingcodes.Count == 0)
                {
					return;
                }
				// With exactly one match, city and state are written. A city-field lookup also
				// moves the digits into PropertyZip, so a city of "32801" becomes the matched city
				// name and the zip becomes "32801".
				if (matchingcodes.Count == 1)
				{
					SelectedCase.PropertyCity = matchingcodes[0].City;
					SelectedCase.PropertyState = matchingcodes[0].State;
					//if cityzip, update the zip to match the city
					if (fromcity)
					{
						SelectedCase.PropertyZip = zip;
					}
				}
				else
				{
					// With several matches nothing is changed; each match is listed as "City, ST
					// zip" on its own line.
					string cities = "";
					foreach (var matchingcode in matchingcodes)
					{
						cities = cities + matchingcode.City + ", " + matchingcode.State + "  " + matchingcode.ZipCode1 + "\r\n";
					}
					_messageBoxService.Show("More than one match was found:\r\n\r\n" + cities, "Multiple Matches Found");
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		public ICommand LookupPartyZipCommand
		{
			get { return new DelegateCommand(LookupPartyZip); }
		}
		public ICommand LookupPartyCityZipCommand
		{
			get { return new DelegateCommand(LookupPartyCityZip); }
		}
		private void LookupPartyCityZip()
		{
			LookupPartyZip(true);
		}
		private void LookupPartyZip()
		{
			LookupPartyZip(false);
		}
		/// <summary>
		/// Mirrors LookupZip against SelectedPartyAddress's Zip, City and State instead of the
		/// case's property fields.
		/// </summary>
		private void LookupPartyZip(bool fromcity = false)
		{
			//look up by zip
			if (SelectedPartyAddress == null)
			{
				return;
			}
			string zip = SelectedPartyAddress.Zip.NullSafeTrim().Left(5);
			if (zip.IsEmpty() || fromcity)
			{
				zip = SelectedPartyAddress.City.NullSafeTrim().Left(5);
				int i = 0;
				foreach (char c in zip)
				{
					if (!int.TryParse(c.ToString(), out i))
					{
						return;
					}
				}
				if (zip.IsEmpty())
				{
					return;
				}
				fromcity = true;
			}
			if (fromcity == false && SelectedPartyAddress.City.IsNotEmpty())
			{
				return;
			}
			//enter busy
			if (Singleton.NeedToLoadZips)
			{
				IsBusy = true;
				IsBusy = true;
				DoEvents();
			}
			try
			{

				//check if caches empty, if so, load them
				var matchingcodes = Singleton.GetZipCodes(zip);
				if (matchingcodes == null || matchingcodes.Count == 0)
				{
					return;
				}
				if (matchingcodes.Count == 1)
				{
					SelectedPartyAddress.City = matchingcodes[0].City;
					SelectedPartyAddress.State = matchingcodes[0].State;
					//if cityzip, update the zip to match the city
					if (fromcity)
					{
						SelectedPartyAddress.Zip = zip;
					}
				}
				else
				{
					string cities = "";
					foreach (var matchingcode in matchingcodes)
					{
						cities = cities + matchingcode.City + ", " + matchingcode.State + "  " + matchingcode.ZipCode1 + "\r\n";

					}
					_messageBoxService.Show("More than one match was found:\r\n\r\n" + cities, "Multiple Matches Found");
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Built once from Country.GetCountries() on the first read.
		/// </summary>
		public ObservableCollection<Country> Countries
		{
			get
			{
				if (_countries == null)
				{
					_countries = new ObservableCollection<Country>(Country.GetCountries());
				}
				return _countries;
			}
			set
			{
				_countries = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Countries"));
			}
		}

		/// <summary>
		/// The collection returned by Singleton.GetStates() is stored as is rather than copied into
		/// a new one.
		/// </summary>
		public ObservableCollection<string> States
		{
			get
			{
				if (_states == null)
				{
					_states = Singleton.GetStates();
				}
				return _states;
			}
			set
			{
				_states = value;
				PropertyChanged(this, new PropertyChangedEventArgs("States"));
			}
		}


		/// <summary>
		/// ShowCalcCommand writes the fee's calculation log to a text file; ShowCalc2Command shows
		/// it in a message box.
		/// </summary>
		public ICommand ShowCalcCommand
		{
			get { return new SimpleDelegateCommand(ShowCalc); }
		}
		private void ShowCalc()
		{
			ShowCalc(true);
		}

		public ICommand ShowCalc2Command
		{
			get { return new SimpleDelegateCommand(ShowCalc2); }
		}
		private void ShowCalc2()
		{
			ShowCalc(false);
		}
		/// <summary>
		/// Does nothing without a selected fee. For notepad, the log goes to a temporary name with
		/// ".txt" appended. Any existing file of that name is deleted first, and the path is then
		/// passed to Process.Start.
		/// </summary>
		private void ShowCalc(bool notepad = false)
		{
			//show calculation log
			if (SelectedCaseFee == null)
			{
				return;
			}
			if (notepad)
			{
				//show text in notepad
				string filename = System.IO.Path.GetTempFileName() + ".txt";
				if (File.Exists(filename))
				{
					File.Delete(filename);
				}
				File.WriteAllText(filename, SelectedCaseFee.CalcLog);
                System.Diagnostics.Process.Start(filename);
			}
			else
			{
				_messageBoxService.Show(SelectedCaseFee.CalcLog, "Calculation Details");
			}
		}

		
		/// <summary>
		/// The setter also stores the value in the user settings and saves them at once. It raises
		/// FeeList as well, so bindings re-read the full or filtered list.
		/// </summary>
		public bool ShowSummaryFees
		{
			get => _showSummaryFees;
			set
			{
				_showSummaryFees = value;
				Properties.Settings.Default.ShowSummaryFees = value;
				Properties.Settings.Default.Save();
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("ShowSummaryFees"));
					PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
				}
			}
		}

		/// <summary>
		/// Returns null without a case, and every CaseFee when ShowSummaryFees is on. Otherwise
		/// each read builds a new collection filtered by ProgramControl. "Redeemed" below means
		/// StatusId, with null taken as 0, equals StatIdForRedeem.
		/// </summary>
		public ICollection<CaseFee> FeeList
		{
			get
			{
				if(SelectedCase == null)
                {
					return null;
                }

				//if showsummary, return all fees
				if(ShowSummaryFees)
                {
					return SelectedCase.CaseFees;
                }
				else
                {
					ObservableCollection<CaseFee> filteredfees = new ObservableCollection<CaseFee>();

					foreach (var caseFee in SelectedCase.CaseFees)
					{
						//controls what fees are seen on the DR513 Summary Tab
						switch (caseFee.ProgramControl.CompareValue()) //use this to ignore case
						{
							// On a redeemed case these fees appear only once paid or disbursed.
							// Otherwise they also appear when GetAlwaysIncludeRedeemFee is on and
							// the case has an auctionpayment or landsavailabletotal above zero, or
							// a strucktotal fee id. For example, an unpaid dr513.18 on an
							// unredeemed case with auctionpayment 500 shows only while that
							// setting is on.
							case "dr513.18":    //include if redeem protect amount
							case "dr513.18.1":     //include if reinstated protect amount
							case "dr513.18.2":     //include if repurchases protect amount
								if (SelectedCase.StatusId.GetValueOrDefault() == SelectedCase.StatIdForRedeem)
								{
									if (caseFee.HasBeenPaid || caseFee.HasBeenDisbursed)
									{
										filteredfees.Add(caseFee);
									}
								}
								else
								{
									if (caseFee.HasBeenPaid || caseFee.HasBeenDisbursed ||
										(Setting.GetAlwaysIncludeRedeemFee() && (SelectedCase.TotalFee("auctionpayment") > 0 ||
										                                        SelectedCase.TotalFee("landsavailabletotal") > 0 ||
										                                        SelectedCase.GetCaseFeeIdByProgramControl("strucktotal") > 0)))
									{
										filteredfees.Add(caseFee);
									}
								}
								
								break;

							case "dr513.19.2":     //only include if already paid the fee

								if (caseFee.HasBeenPaid || caseFee.HasBeenDisbursed)
								{
									filteredfees.Add(caseFee);
								}
								break;


							// These always appear unless the case is redeemed; on a redeemed case
							// they appear only once paid or disbursed.
							case "auctionclerkfee":
							case "auctionregistryfee":
							case "auctionpayment":
							case "recording":
							case "docstampsdeed":
								//include these not if redeemed
								if (SelectedCase.StatusId.GetValueOrDefault() == SelectedCase.StatIdForRedeem)
								{
									if (caseFee.HasBeenPaid || caseFee.HasBeenDisbursed)
									{
										filteredfees.Add(caseFee);
									}
								}
								else
								{
									filteredfees.Add(caseFee);
								}
								break;

							// The codes from here down to openingbidamount are never shown on the
							// summary list.
							case "dr513.13":
								break;


							case "dr513.14":
								break;

							case "dr513.15":
								break;

							case "dr513.16":
								break;

							case "dr513.17":
								break;

							case "dr513.12.99":    //adj sheriff gross
								break;

							case "dr513.19":
								break;

							case "dr513.19.1":
								break;

							case "landsavailableinterest":
								break;

							case "omittedtaxes":
								break;

							case "openingbidamount":
								break;
							// Any code not listed above is always shown.
							default:
								filteredfees.Add(caseFee);
								break;
						}
					}
					return filteredfees;
				}
			}
			set
			{
				//just to get the binding to work right ... is changed in Show Summary option
			}
		}

		public ICommand SubmitCheckRequestCommand
		{
			get { return new SimpleDelegateCommand(SubmitCheckRequest); }
		}

		private void SubmitCheckRequest()
		{
		}
		
		public ICommand ShowPartyLookupAdminCommand
		{
			get { return new DelegateCommand(ShowPartyLookupAdmin); }
		}
		
		/// <summary>
		/// Acts only on the Parties tab, and saves the case before moving to the party lookup admin
		/// workspace.
		/// </summary>
		private void ShowPartyLookupAdmin()
		{
			if (TabIndex == (int)TabIndexEnum.Partys)
			{
				Save();
				NavigationController.NavigateToWorkspace(Workspace.Admin_PartyLookup);
			}
		}

		public ICommand NextItemCommand
		{
			get { return new DelegateCommand(NextItem); }
		}

		/// <summary>
		/// Selects the item after the current selection in the collection for the active tab,
		/// matching with Equals. If the selection is the last item, or is not found, nothing
		/// changes. For example, notes [A, B, C] with B selected move to C, and with C selected
		/// stay on C. Other tabs are ignored.
		/// </summary>
		private void NextItem()
		{
			bool foundmatch = false;
			switch ((TabIndexEnum)TabIndex)
			{
				case (TabIndexEnum.Partys):
					foreach (var item in SelectedCase.Parties)
					{
						if (foundmatch == true)
						{
							SelectedParty = item;
							TabIndex = TabIndex; //force it to switch tabs to get u both
							return;
						}
						if (item.Equals(SelectedParty))
						{
							foundmatch = true;
						}
					}
					break;
				case (TabIndexEnum.Notes):
					foundmatch = false;
					foreach (var item in SelectedCase.Notes)
					{
						if (foundmatch == true)
						{
							SelectedNote = item;
							return;
						}
						if (item.Equals(SelectedNote))
						{
							foundmatch = true;
						}
					}
					break;
				case (TabIndexEnum.Tasks):
					foundmatch = false;
					foreach (var item in SelectedCase.Tasks)
					{
						if (foundmatch == true)
						{
							SelectedTask = item;
							return;

						}
						if (item.Equals(SelectedTask))
						{
							foundmatch = true;
						}
					}
					break;
				case (TabIndexEnum.Claims):
					foundmatch = false;
					foreach (var item in SelectedCase.Claims)
					{
						if (foundmatch == true)
						{
							SelectedClaim = item;
							return;
						}
						if (item.Equals(SelectedClaim))
						{
							foundmatch = true;
						}
					}
					break;
			}
		}

		public ICommand PrevItemCommand
		{
			get { return new DelegateCommand(PrevItem); }
		}

		/// <summary>
		/// Walks the active tab's collection, remembering the previous item, and selects it when
		/// the current item equals the selection. For example, notes [A, B, C] with B selected move
		/// to A. When the first item is selected, or nothing matches, the selection is left alone.
		/// </summary>
		private void PrevItem()
		{
			Party lastitem = null;
			switch ((TabIndexEnum)TabIndex)
			{
				case (TabIndexEnum.Partys):
					foreach (var item in SelectedCase.Parties)
					{
						if (lastitem != null && item.Equals(SelectedParty))
						{
							SelectedParty = lastitem;
							TabIndex = TabIndex; //force it to switch tabs to get u both
							return;
						}
						lastitem = item;
					}
					break;
				case (TabIndexEnum.Notes):
					Note lastnote = null;
					foreach (var item in SelectedCase.Notes)
					{
						if (lastnote != null && item.Equals(SelectedNote))
						{
							SelectedNote = lastnote;
							return;
						}
						lastnote = item;
					}
					break;
				case (TabIndexEnum.Tasks):
					TaxDeed.Domain.Entities.Task lasttask = null;
					foreach (var item in SelectedCase.Tasks)
					{
						if (lasttask != null && item.Equals(SelectedTask))
						{
							SelectedTask = lasttask;
							return;
						}
						lasttask = item;
					}
					break;
				case (TabIndexEnum.Claims):
					Claim lastclaim = null;
					foreach (var item in SelectedCase.Claims)
					{
						if (lastclaim != null && item.Equals(SelectedClaim))
						{
							SelectedClaim = lastclaim;
							return;
						}
						lastclaim = item;
					}
					break;
			}
		}
		
		/// <summary>
		/// The command can run only while PartySelectedAndNotALookup is true.
		/// </summary>
		public ICommand AddUpdatePartyLookupCommand
		{
			get
			{
				return new DelegateCommand(AddUpdatePartyLookup
				                           , () =>
				                             {
					                             return PartySelectedAndNotALookup;
				                             }
					);
			}
		}

		/// <summary>
		/// Works only on the Parties tab. It rejects parties with a SheriffId above zero and
		/// parties with a blank name, each with a message. It then requires the
		/// AddAndUpdatePartyLookup right before the confirm-and-save step.
		/// </summary>
		private void AddUpdatePartyLookup()
		{
			if (TabIndex == (int)TabIndexEnum.Partys)
			{
				if (SelectedParty == null)
				{
					return;
				}
				//cannot add sheriff to this lookup
				if (SelectedParty.SheriffId.GetValueOrDefault() > 0)
                {
					_messageBoxService.Show( "Sheriffs cannot be added to Party Lookups, they belong to the Sheriff Table", "Cannnot Update");
					return;
				}
				if (SelectedParty.PartyName.IsEmpty())
				{
					_messageBoxService.Show("Party Name cannot be blank.", "Cannot Update");
					return;
				}
				if (HasPermision(RightConstants.AddAndUpdatePartyLookup, "Add And Update Party Lookup"))
				{
					AddUpdatePartyLookup(SelectedParty);
				}
			}
		}

		/// <summary>
		/// After the user confirms, loads the linked PartyLookup, or creates a new one when
		/// PartyLookupId is null or 0. Text fields are copied trimmed and uppercased, while Fax,
		/// Phone and Country are copied unchanged. Code repeats the name, so " county bank " gives
		/// "COUNTY BANK" for both. The address comes from the party's First* fields.
		/// </summary>
		private void AddUpdatePartyLookup(Party party)
		{
			if (_messageBoxService.Show("Are you sure you want to update this party information in Admin-Party Lookups?",
			                            "Confirm Update", MessageboxService.GenericMessageBoxButton.YesNo) ==
			    MessageboxService.GenericMessageBoxResult.No)
			{
				return;
			}
			
			//get from lookups or create new
			PartyLookup lookup = null;
			if (party.PartyLookupId.GetValueOrDefault() == 0)
			{
				lookup = PartyLookup.CreateNew();
			}
			else
			{
				lookup = ServiceLocator.PartyLookupService.ById(party.PartyLookupId.GetValueOrDefault());
			}
			lookup.PartyTypeId = party.PartyTypeId.GetValueOrDefault();
			lookup.CareOf = party.CareOf.NullSafeTrim().ToUpper();
			lookup.Email = party.Email.NullSafeTrim().ToUpper();
			lookup.Fax = party.Fax;
			lookup.PartyName = party.PartyName.NullSafeTrim().ToUpper();
			lookup.Code = lookup.PartyName;
			lookup.Phone = party.Phone;
			lookup.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
			lookup.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
			lookup.City = party.FirstCity.NullSafeTrim().ToUpper();
			lookup.State = party.FirstState.NullSafeTrim().ToUpper();
			lookup.Zip = party.FirstZip.NullSafeTrim().ToUpper();
			lookup.Country = party.FirstCountry;
			ServiceLocator.PartyLookupService.ModifyAndUpdateDBCopy(lookup);

			//reload everything, in case another user has added parties to the list
			Singleton.ClearPartyLookups();
			// A new lookup's Id is read after ModifyAndUpdateDBCopy and linked to the party. The
			// case is then saved so that link persists; updating an already linked lookup does not
			// save the case.
			if (party.PartyLookupId.GetValueOrDefault() == 0)
			{
				party.PartyLookupId = lookup.Id;
				Save();
			}
			PropertyChanged(this, new PropertyChangedEventArgs("PartyTypeHasLookups"));
		}

		public ICommand SaveCommand
		{
			get { return new DelegateCommand(Save); }
		}

		/// <summary>
		/// Logs around CaseManagementService.Save. If the save throws, IsBusy is still cleared, but
		/// the end log is skipped and the exception propagates. With no case loaded, only a message
		/// is shown.
		/// </summary>
		private void Save()
		{
			TraceLogging.LogInfo("Save Case - Start", SelectedCase);
			try
			{
				IsBusy = true;
				DoEvents();
				if (SelectedCase != null)
				{
					ServiceLocator.CaseManagementService.Save(SelectedCase);
				}
				else
				{
					_messageBoxService.Show("Case Not Saved", "Case was not Created");
				}
			}
			finally
			{
				IsBusy = false;
			}
			TraceLogging.LogInfo("Save Case - End", SelectedCase);
		}


		public ICommand MarkCaseCheckRequestDirtyCommand
		{
			get { return new DelegateCommand(MarkCaseCheckRequestDirty); }
		}
		private void MarkCaseCheckRequestDirty()
		{
			// Ignored while _selectingCaseCheckRequest is set, so only calls made outside that
			// state mark the check request dirty.
			if(_selectingCaseCheckRequest == false)
			{
				SelectedCaseCheckRequest.Dirty = true;
			}
		}

		public ICommand MarkCaseReceiptDirtyCommand
		{
			get { return new DelegateCommand(MarkCaseReceiptDirty); }
		}
		private void MarkCaseReceiptDirty()
		{
			// Marks the receipt dirty only when neither the receipt nor the receipt payment
			// selection flag is set.
			if (_selectingCaseReceipt == false && _selectingReceiptPayment == false)
			{
				SelectedCaseReceipt.Dirty = true;
			}
		}

		public ICommand ShowHomeCommand
		{
			get { return new SimpleDelegateCommand(ShowHome); }
		}

		/// <summary>
		/// ShowHome and ShowMenu save the case before leaving it.
		/// </summary>
		public void ShowHome()
		{
			Save();
			NavigationController.NavigateToWorkspace(Workspace.Home);
		}

		public ICommand ShowMenuCommand
		{
			get { return new SimpleDelegateCommand(ShowMenu); }
		}

		public void ShowMenu()
		{
			Save();
			NavigationController.ShowNavigationMenu();
		}

		public ICommand NewCaseCommand
		{
			get { return new DelegateCommand(NewCase); }
		}

		/// <summary>
		/// _newCase is set and not reset here, so later calls return at once while it stays true.
		/// Otherwise the case is saved before CreateNewCase is published.
		/// </summary>
		private void NewCase()
		{
			if (_newCase)
			{
				return;
			}
			_newCase = true;
			Save();
			GetEvent<CreateNewCase>().Publish(true);
		}

		public ICommand NavigatetoCaseListCommand
		{
			get { return new DelegateCommand(NavigatetoCaseList); }
		}
		/// <summary>
		/// The flag blocks re-entry during the save and navigation and is cleared once navigation
		/// returns.
		/// </summary>
		private void NavigatetoCaseList()
		{
			if (_navigatingToCaseList)
			{
				return;
			}
			_navigatingToCaseList = true;
			Save();
			NavigationController.NavigateToWorkspace(Workspace.Cases);
			_navigatingToCaseList = false;
		}

		public ICommand LookupByCaseNumberCommand
		{
			get { return new DelegateCommand(LookupByCaseNumber); }
		}
		/// <summary>
		/// Opens a Telerik prompt owned by the main window; the entered text is handled in
		/// OnPromptClosedCaseNumber.
		/// </summary>
		private void LookupByCaseNumber()
		{
			//bring up prompt for case number
			RadWindow.Prompt(new DialogParameters()
			                 {
				                 Content = "Open Case by Case Number", Closed = OnPromptClosedCaseNumber
				                 , Owner = System.Windows.Application.Current.MainWindow
				                 , Theme = new Expression_DarkTheme()
			                 });
			
		}
		/// <summary>
		/// A null or empty prompt result, such as a cancel, does nothing. Otherwise a case-number
		/// search runs with formatting enabled. No result shows a message, one result queues that
		/// case to open, and several results open the Search workspace and publish the number
		/// there.
		/// </summary>
		private void OnPromptClosedCaseNumber(object sender, WindowClosedEventArgs e)
		{
			if (e.PromptResult != null && e.PromptResult != string.Empty)
			{
				string casenumber = e.PromptResult;
				SearchFilter filter = new SearchFilter();
				filter.SearchType = SearchTypeEnum.CaseNumber;
				filter.CaseNumber = casenumber;
				filter.FormatCaseNumberForSearch = true;
				try
				{
					IsBusy = true;
					var results = ServiceLocator.SearchService.GetSearchResults(filter);
					if (results.Count == 0)
					{
						// IsBusy is cleared before the modal message so the busy state does not
						// cover it; the finally block clears it again.
						IsBusy = false;
						System.Windows.Forms.MessageBox.Show("Cannot open Case, Case Number was not found.", "Invalid Case Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
					}
					else if (results.Count == 1)
					{
						// The case is not opened inside the prompt's Closed handler. The id and
						// NotifyCaseListViewToOpenCase are stored for _timerAction, and then Timer
						// is started.
						_caseListCaseToOpen = results[0].CaseId;
						_timerAction = NotifyCaseListViewToOpenCase;
						Timer.Start();
					}
					else
					{
						Save();
						NavigationController.NavigateToWorkspace(Workspace.Search);
						GetEvent<OpenSearchForCaseNumber>().Publish(casenumber);
					}
				}

				finally
				{
					IsBusy = false;
				}
			}
		}
		/// <summary>
		/// Used through _timerAction: saves the current case, then publishes the stored
		/// _caseListCaseToOpen id.
		/// </summary>
		private void NotifyCaseListViewToOpenCase()
		{
			Save();
			GetEvent<LookupAndOpenCaseFromDetails>().Publish(_caseListCaseToOpen);
		}


		/// <summary>
		/// Each read wraps AddAction in a new DelegateCommand.
		/// </summary>
		public ICommand AddActionCommand
		{
			get { return new DelegateCommand(AddAction); }
		}
	}
}

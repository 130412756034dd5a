/*
 * Keeps a case's sheriff parties, sheriff posting addresses, fee amounts and fee dates in step
 * with edits made in the case screen, and fills a check request's payee from the case's parties.
 * Sheriff ids gathered from the case's posting flag and party addresses drive AddSheriffsIfNeeded,
 * which adds or removes sheriff parties and then calls AddRemoveSheriffAddressesAsNeeded to match
 * certified-mail addresses to each sheriff's posting count. Fee edits flow into UpdateCaseFees,
 * which may save first, recomputes fees on the case and raises change notifications. Flags such as
 * _updatingCaseFees, _selectingCaseFee, _reloading and _duplicatingParties make these handlers
 * return early while other work is under way, and settings are read through one lazily built
 * retriever.
 */
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TaxDeed.Domain.Entities;
using System.Drawing;
using System.Printing;
using System.Windows.Input;
using TaxDeed.Domain.Repositories;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using CrystalDecisions.Shared;
using System.Data;
using Telerik.Windows.Data;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using GridView = System.Windows.Controls.GridView;

namespace TaxDeed.WPF.ViewModels
{
	public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
	{

		/// <summary>
		/// Chooses the party whose name and address are copied into the selected check request. For
		/// a sheriff-type request it takes the first sheriff party, in case order, that has no
		/// posted sheriff check request tied to it; if there is none, or the request is of another
		/// type, it takes the last party of the request's party type. When the type lookup gives 0
		/// or no party matches, every payee field is cleared to an empty string or 0.
		/// </summary>
		private void SetPartyOnCasesForCheckRequest()
		{
			var partyTypeId = GetPartyTypeForCheckRequest(SelectedCaseCheckRequest.CheckRequest);
			if (partyTypeId > 0)
			{
				Party party = null;
				if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
				{
					// Example: sheriff parties A and B, where A already has a posted sheriff check
					// request; A is passed over and B is chosen.
					var sheriffParties = SelectedCase.Parties.Where(t =>
						t.SheriffId.GetValueOrDefault() > 0);
					foreach (var sheriffParty in sheriffParties)
					{
						var hasSheriffCheckRequest = false;
						foreach (var caseCheckRequest in SelectedCase.CaseCheckRequests)
						{
							// The PartyId > 0 test stops requests with no party (PartyId 0) from
							// matching a new sheriff party whose Id is still 0.
							if (IsCheckRequestSheriffType(caseCheckRequest.CheckRequest) && caseCheckRequest.CheckRequest.IsPosted() 
							                                                             && caseCheckRequest.PartyId == sheriffParty.Id  
							                                                             && caseCheckRequest.PartyId > 0)
							{
								hasSheriffCheckRequest = true;
								break;
							}
								
						}
						if (hasSheriffCheckRequest == false)
						{
							party = sheriffParty;
						}
						// Breaking here makes the first eligible sheriff party win.
						if(party != null)
						{ break;}
					}

					// Every sheriff party already has a posted request, so the last party of the
					// type is used instead.
					if (party == null)
					{
						party = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == partyTypeId);
					}
				}
				else
				{
					party = SelectedCase.Parties.LastOrDefault(t => t.PartyTypeId == partyTypeId);
				}
				if (party != null)
				{
					SelectedCaseCheckRequest.PartyId = party.Id;
					SelectedCaseCheckRequest.CheckRequest.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
					SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = party.CareOf.NullSafeTrim().ToUpper();
					// In this mode both address lines go into Address1, e.g. "123 MAIN ST" and
					// "SUITE 4" become "123 MAIN ST SUITE 4"; the outer trim drops the joining
					// space when the second line is empty, and Address2 is left blank.
					if (EnforcePeopleSoftFields)
					{
						SelectedCaseCheckRequest.CheckRequest.Address1 =
							(party.FirstAddress1.NullSafeTrim().ToUpper() + " " + party.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
						SelectedCaseCheckRequest.CheckRequest.Address2 = "";
					}
					else
					{
						SelectedCaseCheckRequest.CheckRequest.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
						SelectedCaseCheckRequest.CheckRequest.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
					}
					
					SelectedCaseCheckRequest.CheckRequest.City = party.FirstCity.NullSafeTrim().ToUpper();
					SelectedCaseCheckRequest.CheckRequest.State = party.FirstState.NullSafeTrim().ToUpper();
					SelectedCaseCheckRequest.CheckRequest.Zip = party.FirstZip.NullSafeTrim().ToUpper();
					SelectedCaseCheckRequest.CheckRequest.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
					SelectedCaseCheckRequest.CheckRequest.PartyId = party.Id;
					// Only sheriff-type requests keep a SheriffId; all others get 0, even when the
					// chosen party has one.
					if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
					{
						SelectedCaseCheckRequest.CheckRequest.SheriffId = party.SheriffId;
					}
					else
					{
						SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
					}

				}
				else
				{
					SelectedCaseCheckRequest.PartyId = 0;
					SelectedCaseCheckRequest.CheckRequest.ReceiptName = "";
					SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = "";
					SelectedCaseCheckRequest.CheckRequest.Address1 = "";
					SelectedCaseCheckRequest.CheckRequest.Address2 = "";
					SelectedCaseCheckRequest.CheckRequest.City = "";
					SelectedCaseCheckRequest.CheckRequest.State = "";
					SelectedCaseCheckRequest.CheckRequest.Zip = "";
					SelectedCaseCheckRequest.CheckRequest.PartyLookupId = 0;
					SelectedCaseCheckRequest.CheckRequest.PartyId = 0;
					SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;				
				}
			}
			else
			{
				SelectedCaseCheckRequest.PartyId = 0;
				SelectedCaseCheckRequest.CheckRequest.ReceiptName = "";
				SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = "";
				SelectedCaseCheckRequest.CheckRequest.Address1 = "";
				SelectedCaseCheckRequest.CheckRequest.Address2 = "";
				SelectedCaseCheckRequest.CheckRequest.City = "";
				SelectedCaseCheckRequest.CheckRequest.State = "";
				SelectedCaseCheckRequest.CheckRequest.Zip = "";
				SelectedCaseCheckRequest.CheckRequest.PartyLookupId = 0;
				SelectedCaseCheckRequest.CheckRequest.PartyId = 0;
				SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
			}
		}

		public bool EnforcePeopleSoftFields
		{
			get { return Setting.EnforcePeopleSoftFieldLengths; }
		}

		public ICommand LocalSheriffCommand
		{
			// Each read returns a new command instance that wraps LocalSheriff.
			get { return new SimpleDelegateCommand(LocalSheriff); }
		}

		public bool CanEditAddressAndNotALookup
		{
			// True only when an address is selected, the current party is not an applicant, and
			// the selected party has no sheriff (SheriffId null or 0).
			get { return SelectedPartyAddress != null && !IsCurrentPartyAnApplicant && SelectedParty.SheriffId.GetValueOrDefault(0) == 0; }
		}
		public bool CanEditAddress
		{
			get { return SelectedPartyAddress != null; }
		}

		/// <summary>
		/// Sets the selected address's sheriff to the configured local sheriff, then calls
		/// PartyAddressSheriffPostingChanged so the dependent sheriff handling runs; with no
		/// selected address nothing happens.
		/// </summary>
		private void LocalSheriff()
		{
			if (SelectedPartyAddress == null)
			{
				return;
			}
			SelectedPartyAddress.SheriffId = Setting.Getlocalsheriffid();
			PartyAddressSheriffPostingChanged();
		}


		/// <summary>
		/// Syncs sheriff parties with the sheriffs the case refers to. sheriffValuesUsed keeps the
		/// full set; sheriffValues then loses each id already held by a sheriff party, leaving only
		/// ids that need a new party. Example: posting on with local id 5, addresses naming 5 and
		/// 9, and a party for 9; the used set is {5, 9} and one party is created for 5.
		/// </summary>
		private void AddSheriffsIfNeeded()
		{
			if (_duplicatingParties)
			{
				return;
			}
			var sheriffValues = new List<long>();
			var sheriffValuesUsed = new List<long>();
			if (SelectedCase.SheriffPosting == true)
			{
				// The local sheriff counts as referenced whenever sheriff posting is on, even if
				// no address names it.
				sheriffValues.Add(Setting.Getlocalsheriffid());
			}
			foreach (var party in SelectedCase.Parties)
			{
				foreach (var partyAddress in party.PartyAddresses)
				{
					if (partyAddress.SheriffId > 0)
					{
						if (!sheriffValues.Contains(partyAddress.SheriffId.GetValueOrDefault()))
						{
							sheriffValues.Add(partyAddress.SheriffId.Value);
						}
					}
				}
			}
			foreach (var sheriff in sheriffValues)
			{
				sheriffValuesUsed.Add(sheriff);
			}
			foreach (var party in SelectedCase.Parties.Where(t => t.SheriffId.HasValue && t.SheriffId.Value > 0))
			{
				sheriffValues.Remove(party.SheriffId.Value);
			}
			var foundParty = (Party)null;
			var newPartyAddress = (PartyAddress)null;
			var foundSheriff = (Sheriff)null;
			// Every new party gets the party type whose ProgramControl value is "sheriff".
			var sheriffType = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "sheriff");
			foreach (var sheriffId in sheriffValues)
			{
				// Ids with no matching sheriff record produce no party.
				foundSheriff = ServiceLocator.SheriffService.ById(sheriffId);
				if (foundSheriff != null)
				{
					foundParty = Party.CreateNew();
					foundParty.SheriffId = foundSheriff.Id;
					SelectedCase.Parties.Add(foundParty);
					foundParty.PartyTypeId = sheriffType.Id;
					foundParty.PartyLookupId = 0;
					foundParty.Address1 = foundSheriff.Address1.NullSafeTrim().ToUpper();
					foundParty.Address2 = foundSheriff.Address2.NullSafeTrim().ToUpper();
					foundParty.Business = true;
					foundParty.CareOf = foundSheriff.AttentionTo.NullSafeTrim().ToUpper();
					foundParty.City = foundSheriff.City.NullSafeTrim().ToUpper();
					foundParty.Email = foundSheriff.Email.NullSafeTrim().ToUpper();
					foundParty.Fax = foundSheriff.Fax;
					foundParty.PartyName = foundSheriff.SheriffName.NullSafeTrim().ToUpper();
					foundParty.Phone = foundSheriff.Phone;
					foundParty.State = foundSheriff.State.NullSafeTrim().ToUpper();
					foundParty.TaxNumber = "";
					foundParty.Zip = foundSheriff.Zip.NullSafeTrim().ToUpper();
					// Each new sheriff party gets one address copied from the sheriff record; for
					// a sheriff other than the local one, certified mail takes the configured
					// default.
					newPartyAddress = PartyAddress.CreateNew(SelectedCase);
					foundParty.PartyAddresses.Add(newPartyAddress);
					newPartyAddress.Address1 = foundSheriff.Address1.NullSafeTrim().ToUpper();
					newPartyAddress.Address2 = foundSheriff.Address2.NullSafeTrim().ToUpper();
					newPartyAddress.City = foundSheriff.City.NullSafeTrim().ToUpper();
					newPartyAddress.State = foundSheriff.State.NullSafeTrim().ToUpper();
					newPartyAddress.Zip = foundSheriff.Zip.NullSafeTrim().ToUpper();
					newPartyAddress.Country = "";
					if (foundParty.SheriffId != Setting.Getlocalsheriffid())
					{
						newPartyAddress.CertifiedMail = Setting.DefaultNonLocalSheriffCertifiedMail;
					}
				}
			}
			// A sheriff party is queued for removal only when its sheriff id is not in the used
			// set and no case receipt or case check request points at it by PartyId; the flag
			// starts true for each party and any such reference sets it false.
			var toBeDeleted = new List<Party>();
			var recieptOrCheckRequestExists = false;
			foreach (var sheriffParty in SelectedCase.Parties.Where(t => t.SheriffId.HasValue && t.SheriffId.Value > 0))
			{
				recieptOrCheckRequestExists = true;
				foreach (var receipt in SelectedCase.CaseReceipts)
				{
					if (receipt.PartyId == sheriffParty.Id)
					{
						recieptOrCheckRequestExists = false;
					}
				}
				foreach (var caseCheckRequest in SelectedCase.CaseCheckRequests)
				{
					if (caseCheckRequest.PartyId == sheriffParty.Id)
					{
						recieptOrCheckRequestExists = false;
					}
				}
				if (sheriffValuesUsed.Contains(sheriffParty.SheriffId.Value) == false && recieptOrCheckRequestExists)
				{
					toBeDeleted.Add(sheriffParty);
				}
			}
			// Removal waits until the loop over SelectedCase.Parties has finished, so the
			// collection is not changed while it is being enumerated.
			while (toBeDeleted.Count > 0)
			{
				SelectedCase.Parties.Remove(toBeDeleted[0]);
				toBeDeleted.Remove(toBeDeleted[0]);
			}
			AddRemoveSheriffAddressesAsNeeded();
		}



		/// <summary>
		/// For each sheriff party other than the case's local sheriff, makes the number of
		/// certified-mail addresses equal SelectedCase.SheriffPostingCountForSheriff. Example: 3
		/// certified addresses and a count of 1 lose the last two; 0 addresses and a count of 2
		/// gain two copied from the party's own address. Nothing runs while the
		/// AddSheriffAddressesForPostings setting is off.
		/// </summary>
		private void AddRemoveSheriffAddressesAsNeeded()
		{
			if (Setting.AddSheriffAddressesForPostings == false)
			{
				return;
			}
			var partyAddressCount = 0L;
			var sheriffPostingCount = 0L;
			foreach (var party in SelectedCase.Parties.Where(t => t.SheriffId.HasValue && t.SheriffId.Value > 0 && t.SheriffId.Value != SelectedCase.LocalSheriffId))
			{
				partyAddressCount = 0;
				foreach (var partyAddress in party.PartyAddresses.Where(t => t.CertifiedMail.GetValueOrDefault() == true))
				{
					partyAddressCount++;
				}
				sheriffPostingCount = SelectedCase.SheriffPostingCountForSheriff(party.SheriffId.GetValueOrDefault());
				if (partyAddressCount != sheriffPostingCount)
				{
					while (partyAddressCount > sheriffPostingCount)
					{
						// The last certified-mail address in the list is removed.
						party.PartyAddresses.Remove(party.PartyAddresses.Last(t => t.CertifiedMail.GetValueOrDefault() == true));
						partyAddressCount--;
					}
					while (partyAddressCount < sheriffPostingCount)
					{
						// The counter goes up for each new address whatever CertifiedMail ends up
						// as.
						var partyAddress = PartyAddress.CreateNew(SelectedCase);
						party.PartyAddresses.Add(partyAddress);
						partyAddress.Address1 = party.Address1.NullSafeTrim().ToUpper();
						partyAddress.Address2 = party.Address2.NullSafeTrim().ToUpper();
						partyAddress.City = party.City.NullSafeTrim().ToUpper();
						partyAddress.State = party.State.NullSafeTrim().ToUpper();
						partyAddress.Zip = party.Zip.NullSafeTrim().ToUpper();
						partyAddress.Country = "";
						if (party.SheriffId != Setting.Getlocalsheriffid())
						{
							partyAddress.CertifiedMail = Setting.DefaultNonLocalSheriffCertifiedMail;
						}
						partyAddressCount++;
					}
					// Notifications and the fee recompute run only for parties whose count had to
					// change.
					party.OnAddressChange();
					PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddress"));
					PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
					CheckMailFees();
					UpdateCaseFees();
				}
			}
		}

		private void UpdateSheriffAddresses(Party sheriff, int count)
		{
			
		}


		/// <summary>
		/// Built on first read from all settings returned by SettingService and cached in
		/// _retriever, so later reads reuse that snapshot for as long as _retriever holds it.
		/// </summary>
		private Setting.Retriever Setting
		{
			get
			{
				if (_retriever == null)
				{
					_retriever = new Setting.Retriever(ServiceLocator.SettingService.GetAll());
				}
				return _retriever;
			}
		}
		
		public ICommand HighBidChangedCommand
		{
			get { return new DelegateCommand(HighBidChanged); }
		}

		/// <summary>
		/// Ignored while reloading. If any fee has Id 0 the case is saved first;
		/// CaseManagementService.HighBidChanged then works on the case, and fees, FeeList and the
		/// case number and status are refreshed in that order.
		/// </summary>
		private void HighBidChanged()
		{
			if (_reloading)
			{
				return;
			}
			foreach (var caseFee in SelectedCase.CaseFees)
			{
				if (caseFee.Id == 0)
				{
					Save();
					break;
				}
			}
			ServiceLocator.CaseManagementService.HighBidChanged(SelectedCase);
			UpdateCaseFees();
			PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
			UpdateCaseNumberAndStatus();
		}

		public ICommand FeeAmountChangedCommand
		{
			get { return new SimpleDelegateCommand(FeeAmountChanged); }
		}

		private void FeeAmountChanged()
		{
			// Returns early while a fee is being selected, so a selection is not handled as an
			// amount edit.
			if (_selectingCaseFee)
			{
				return;
			}
			CheckToSaveFeesIfNeeded();
			SelectedCase.UpdateFees();
			UpdateCaseFeesTotal();
		}

		/// <summary>
		/// Saves the case only when at least one fee is unsaved (Id 0) and at least one fee has a
		/// formula that needs saved fees; if every fee has an Id, nothing is saved. A null case
		/// does nothing.
		/// </summary>
		private void CheckToSaveFeesIfNeeded()
		{
			if (SelectedCase == null)
			{
				return;
			}
			var needsSaving = false;
			foreach (var caseFee in SelectedCase.CaseFees)
			{
				if (caseFee.Id == 0)
				{
					needsSaving = true;
					break;
				}
			}

			if (needsSaving == true)
			{
				foreach (var caseFee in SelectedCase.CaseFees)
				{
					if (caseFee.HasFormulaThatRequiresFeeToBeSaved() == true)
					{
						Save();
						break;
					}
				}
			}
		}

		public ICommand UpdateCaseFeesTotalCommand
		{
			get { return new SimpleDelegateCommand(UpdateCaseFeesTotal); }
		}
		/// <summary>
		/// Raises the total-change notifications on the case and the selected fee, refreshes
		/// receipt balances, then announces CaseFeeOverriden.
		/// </summary>
		private void UpdateCaseFeesTotal()
		{
			if (SelectedCase != null)
			{
				SelectedCase.OnTotalFeesChange();
			}
			if (SelectedCaseFee != null)
			{
				SelectedCaseFee.OnTotalFeesChange();
			}

			UpdateReceiptBalanceAmounts();
			
			PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeOverriden"));
		}

		/// <summary>
		/// Refreshes the selected fee's paid and disbursed state and raises the three dependent
		/// flags, but only when PropertyChanged has subscribers.
		/// </summary>
		private void UpdateCaseFeesPaidDisbursed()
		{
			if (SelectedCaseFee != null)
			{
				SelectedCaseFee.OnTotalFeesPaidDisbursed();
			}
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeSelectedHasTotalVariable"));
				PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursed"));
				PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursedAndNotCritical"));
			}
		}

		public ICommand UpdateCaseFeesCommand
		{
			get { return new SimpleDelegateCommand(UpdateCaseFees); }
		}

		
		private void CheckMailFees()
		{
			
		}
		
		/// <summary>
		/// The save check runs before the guard, so it can happen even when the recompute is
		/// skipped. _updatingCaseFees is held true around the body, so calls that come back in
		/// while it runs return without recomputing; after UpdateFees, the base, opening and credit
		/// bid values are copied from the case's computed amounts.
		/// </summary>
		private void UpdateCaseFees()
		{
			CheckToSaveFeesIfNeeded();
			if (_updatingCaseFees == false && _checkingMailFees == false &&
			    _selectingCaseFee == false)
			{
				_updatingCaseFees = true;
				if (SelectedCase != null)
				{
					SelectedCase.UpdateFees();
					SelectedCase.BaseBid = SelectedCase.dr513_17;
					SelectedCase.OpeningBid = SelectedCase.OpeningBidAmount;
					SelectedCase.BidCredit = SelectedCase.BidCreditAmount;
				}
				UpdateCaseFeesTotal();
				if (SelectedCase != null)
				{
					foreach (var caseFee in SelectedCase.CaseFees)
					{
						caseFee.OnTotalFeesPaidDisbursed();
					}
				}
				_updatingCaseFees = false;
			}
		}

		public ICommand UpdateDatesCheckCommand
		{
			get { return new SimpleDelegateCommand(UpdateDatesCheck); }
		}
		/// <summary>
		/// The trigger setting chooses the date: 1 application, 2 certification, 3 received; any
		/// other value leaves dates alone, but fees are still recomputed. A missing date arrives as
		/// DateTime.MinValue.
		/// </summary>
		private void UpdateDatesCheck()
		{
			switch (Setting.GetUpdateApplicantBillFeeDatesTrigger())
			{
				case (1):
					UpdateApplicationBillFeesDates(SelectedCase.ApplicationDate.GetValueOrDefault());
					break;
				case (2):
					UpdateApplicationBillFeesDates(SelectedCase.CertificationDate.GetValueOrDefault());
					break;
				case (3):
					UpdateApplicationBillFeesDates(SelectedCase.ReceivedDate.GetValueOrDefault());
					break;
			}
			UpdateCaseFees();
		}


		/// <summary>
		/// Uses the same 1, 2, 3 trigger mapping, but for one newly added fee.
		/// </summary>
		private void UpdateAddedFeeDate(CaseFee fee)
		{
			switch (Setting.GetUpdateApplicantBillFeeDatesTrigger())
			{
				case (1):
					UpdateAddedFeeDate(fee, SelectedCase.ApplicationDate.GetValueOrDefault());
					break;
				case (2):
					UpdateAddedFeeDate(fee, SelectedCase.CertificationDate.GetValueOrDefault());
					break;
				case (3):
					UpdateAddedFeeDate(fee, SelectedCase.ReceivedDate.GetValueOrDefault());
					break;
			}
		}

		/// <summary>
		/// Acts only when SynchFeeDatesForNewFees is on. A missing or MinValue date falls back to
		/// the fee's CreateDate, or to the current time when CreateDate is also MinValue.
		/// </summary>
		private void UpdateAddedFeeDate(CaseFee fee, DateTime? date)
		{
			if (Setting.SynchFeeDatesForNewFees == false)
			{
				return;
			}
			if (date.GetValueOrDefault() == DateTime.MinValue)
			{
				if (fee.CreateDate == DateTime.MinValue)
				{
					fee.FeeDate = DateTime.Now;
				}
				else
				{
					fee.FeeDate = fee.CreateDate;
				}
			}
			else
			{
				fee.FeeDate = date;
			}
		}

		private void UpdateApplicationBillFeesDates(DateTime? date)
		{
			// Dates before 1 Jan 1753 become null and then take the fallback below; e.g.
			// 0001-01-01 gives the fee its CreateDate.
			if (date.HasValue && date.Value < new DateTime(1753, 1, 1))
			{
				date = null;
			}
			// The fee with ProgramControl "dr513.19.2" is the anchor; if it is absent or unsaved
			// (Id 0), no dates change.
			var applicationBillFee = SelectedCase.CaseFees.FirstOrDefault(t => t.ProgramControl.CompareValue() == "dr513.19.2");
			var feeId = (long)0;
			if (applicationBillFee != null)
			{
				feeId = applicationBillFee.Id;
			}
			if (feeId == 0)
			{
				return;
			}
			var bypass = Singleton.Setting.SynchFeeDatesForNewFees;
			// With the bypass off, only fees whose Id is at most the anchor's are updated: with
			// anchor 40, fees 12 and 40 change but 41 does not. With SynchFeeDatesForNewFees on,
			// every fee is included.
			foreach (var fee in SelectedCase.CaseFees.Where(t => t.Id <= feeId || bypass))
			{
				// Paid or disbursed fees keep their dates, and "dr513.19.1" and
				// "landsavailableinterest" fees are skipped.
				if (fee.HasBeenPaidOrDisbursed == false)
				{
					switch (fee.ProgramControl.CompareValue())
					{
						case ("dr513.19.1"):
							continue;
						case ("landsavailableinterest"):
							continue;
						default:
							if (date.GetValueOrDefault() == DateTime.MinValue)
							{
								if (fee.CreateDate == DateTime.MinValue)
								{
									fee.FeeDate = DateTime.Now;
								}
								else
								{
									fee.FeeDate = fee.CreateDate;
								}
							}
							else
							{
								fee.FeeDate = date;
							}
							break;
					}
				}
			}
		}

		public ICommand UpdateCertifiedAmountCommand
		{
			get { return new SimpleDelegateCommand(UpdateCertifiedAmount); }
		}

		private void UpdateCertifiedAmount()
		{
			// A null Line6 counts as 0; e.g. Line7 150 and Line6 20 give 130.
			SelectedCase.TotalCertified = SelectedCase.Line7 - SelectedCase.Line6.GetValueOrDefault();
			UpdateCaseFees();
		}

		public ICommand UpdateLine7Command
		{
			get { return new DelegateCommand(UpdateLine7); }
		}

		private void UpdateLine7()
		{
			// Null lines count as 0, so Line1 100, Line6 20 and the rest null give Line7 120, and
			// then TotalCertified 100.
			SelectedCase.Line7 = SelectedCase.Line1.GetValueOrDefault(0) +
								 SelectedCase.Line2.GetValueOrDefault(0) +
								 SelectedCase.Line3.GetValueOrDefault(0) +
								 SelectedCase.Line4.GetValueOrDefault(0) +
								 SelectedCase.Line5.GetValueOrDefault(0) +
								 SelectedCase.Line6.GetValueOrDefault(0);
			UpdateCertifiedAmount();
		}

		public bool ShowPartyAddressSequence
		{
			get { return Singleton.Setting.ShowPartyAddressSequence; }
		}

		/// <summary>
		/// Always the opposite of ShowPartyAddressSequence, read from the same setting.
		/// </summary>
		public bool NotShowPartyAddressSequence
		{
			get { return Singleton.Setting.ShowPartyAddressSequence == false; }
		}

		public ICommand RunMethodCommand
		{
			// Each read returns a new command instance that wraps RunMethod.
			get { return new DelegateCommand(RunMethod); }
		}
	}
}

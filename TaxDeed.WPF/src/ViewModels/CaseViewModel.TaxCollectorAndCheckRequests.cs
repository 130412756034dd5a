/*
 * Handles the tax-collector and check-request side of the case screen: pulling one tax collector
 * record into the selected case, opening the property appraiser and tax collector web links, and
 * adding, selecting, editing and deleting the case's check requests. Each command property returns
 * a new command that calls a private handler. The handlers change SelectedCase or
 * SelectedCaseCheckRequest and then raise PropertyChanged for the derived flags the view binds to.
 * While the check request setter raises its notifications, _selectingCaseCheckRequest is true.
 * UpdateCheckRequestParty returns early while that flag or _reloading is set, so rebinding during
 * a selection change does not rewrite the request's payee fields.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.ViewModels
{
	public partial class CaseViewModel : Utility.ViewModelBase, INotifyPropertyChanged
	{
		#region Private Members

		/// <summary>
		/// Blanks every field of SelectedParty, clears its lookup id and leaves exactly one blank
		/// address, then re-raises the lookup-dependent flags and recalculates case fees.
		/// </summary>
		private void ClearParty()
		{
			SelectedParty.PartyLookupId = 0;
			SelectedParty.Address1 = "";
			SelectedParty.Address2 = "";
			SelectedParty.Business = false;
			SelectedParty.CareOf = "";
			SelectedParty.City = "";
			SelectedParty.Email = "";
			SelectedParty.Fax = "";
			SelectedParty.PartyName = "";
			SelectedParty.Phone = "";
			SelectedParty.State = "";
			SelectedParty.TaxNumber = "";
			SelectedParty.Zip = "";
			// Always removes the second item until only the first address is left. For example,
			// three addresses lead to two removals, and the first address survives.
			while (SelectedParty.PartyAddresses.Count > 1)
			{
				SelectedParty.PartyAddresses.Remove(SelectedParty.PartyAddresses.ElementAt(1));
			}
			// An empty address list gets a new address, so the ElementAt(0) below always has an
			// item to clear.
			if (SelectedParty.PartyAddresses.Count == 0)
			{
				SelectedParty.PartyAddresses.Add(PartyAddress.CreateNew(SelectedCase));
			}
			var pa = SelectedParty.PartyAddresses.ElementAt(0);
			pa.Address1 = "";
			pa.Address2 = "";
			pa.City = "";
			pa.State = "";
			pa.Zip = "";
			pa.Country = "";
			// PartyLookupId is now 0, so the flags that depend on "is a lookup" change and are
			// re-announced.
			PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
			PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotFirstApplicantorSheriff"));
			PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
			UpdateCaseFees();

		}

		#endregion

		#region Public Commands

		/// <summary>
		/// The command is built without a can-execute delegate. The handler therefore repeats the
		/// receipts and check-requests test itself.
		/// </summary>
		public ICommand PullTaxCollectorDataCommand
		{
			get { return new Utility.DelegateCommand(PullTaxCollectorData); }
		}

		/// <summary>
		/// Pulling is allowed only while the case has no receipts and no check requests.
		/// </summary>
		public bool CanPullTaxCollectorData()
		{
			if (SelectedCase.CaseReceipts.Count > 0 || SelectedCase.CaseCheckRequests.Count > 0)
			{
				return false;
			}  
			return true;
		}

		private void PullTaxCollectorData()
		{
			if (SelectedCase.CaseReceipts.Count > 0 || SelectedCase.CaseCheckRequests.Count > 0)
			{
				_messageBoxService.Show("Cannot pull in Tax Collector Data - This Case already has Receipts or Check Requests.", "Cannot bring in Tax Collector Data");
				return;
			}

			List<TaxCollector> taxCol;
			// IsBusy is set and DoEvents runs before the blocking service call. The finally block
			// clears IsBusy even if the call throws, and the exception still propagates.
			try
			{
				IsBusy = true;
				DoEvents();
				taxCol = ServiceAgent.ServiceLocator.TaxCollectorSystemService.GetTaxCollector(SelectedCase.CertificateNumber, SelectedCase.TaxCollectorNumber);
			}
			finally
			{
				IsBusy = false;
			}
			
			// Exactly one record is required. Zero records or several records each show a message
			// and change nothing.
			if (taxCol == null || taxCol.Count == 0)
			{
				_messageBoxService.Show("No Tax Collector Information Found", "Tax Collector Information Not Found");
				return;
			}

			if (taxCol.Count > 1)
			{
				_messageBoxService.Show("More than one Tax Collector record Found", "Cannot Pull in Tax Collector Information");
				return;
			}

			var lines = taxCol[0];
			try
			{
				IsBusy = true;
				DoEvents();

				// Each field is copied only when the source has a value. Empty strings, null or
				// zero amounts, unset dates and false or null flags leave the case's current value
				// in place. So a pull can set Homestead to true but never clear it, and a Line3 of
				// null reads as 0M and is skipped.
				if (!lines.TaxCollectorNumber.IsEmpty())
				{
					SelectedCase.TaxCollectorNumber = lines.TaxCollectorNumber.ToUpper();
				}
				if (!lines.TaxCertificateNumber.IsEmpty())
				{
					SelectedCase.TaxCertificateNumber = lines.TaxCertificateNumber.ToUpper();
				}
				if (!lines.ParcelID.IsEmpty())
				{
					SelectedCase.ParcelID = lines.ParcelID.ToUpper();
				}
				// new DateTime() equals the value GetValueOrDefault returns for a null date, so
				// this test covers both null and an unset date.
				if (lines.IssuedDate.GetValueOrDefault() != new DateTime())
				{
					SelectedCase.IssuedDate = lines.IssuedDate;
				}

				if (lines.ApplicationDate.GetValueOrDefault() != new DateTime())
				{
					SelectedCase.ApplicationDate = lines.ApplicationDate;
				}
				if (lines.CertificationDate.GetValueOrDefault() != new DateTime())
				{
					SelectedCase.CertificationDate = lines.CertificationDate;
				}
				if (lines.Line1.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line1 = lines.Line1;
				}
				if (lines.Line2.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line2 = lines.Line2;
				}
				if (lines.Line3.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line3 = lines.Line3;
				}
				if (lines.Line4.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line4 = lines.Line4;
				}
				if (lines.Line5.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line5 = lines.Line5;
				}
				if (lines.Line6.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line6 = lines.Line6;
				}
				if (lines.Line7.GetValueOrDefault() != 0M)
				{
					SelectedCase.Line7 = lines.Line7;
				}
				if (lines.AssessedValue.GetValueOrDefault() != 0M)
				{
					SelectedCase.AssessedValue = lines.AssessedValue;
				}
				if (lines.Homestead.GetValueOrDefault())
				{
					SelectedCase.Homestead = lines.Homestead;
				}
				if (lines.CountyHeld.GetValueOrDefault())
				{
					SelectedCase.CountyHeld = lines.CountyHeld;
				}
				if (lines.VacantProperty.GetValueOrDefault())
				{
					SelectedCase.VacantProperty = lines.VacantProperty;
				}
				if ((!lines.PropertyAddress1.IsEmpty()))
				{
					SelectedCase.PropertyAddress1 = lines.PropertyAddress1.ToUpper();
				}
				if ((!lines.PropertyAddress2.IsEmpty()))
				{
					SelectedCase.PropertyAddress2 = lines.PropertyAddress2.ToUpper();
				}
				if ((!lines.PropertyCity.IsEmpty()))
				{
					SelectedCase.PropertyCity = lines.PropertyCity.ToUpper();
				}
				if ((!lines.PropertyState.IsEmpty()))
				{
					SelectedCase.PropertyState = lines.PropertyState.ToUpper();
				}
				if ((!lines.PropertyZip.IsEmpty()))
				{
					SelectedCase.PropertyZip = lines.PropertyZip.ToUpper();
				}
				if ((!lines.FullLegal.IsEmpty()))
				{
					SelectedCase.FullLegal = lines.FullLegal.ToUpper();
				}
				// Outstanding taxes and the redemption fee go into the case's fee list through
				// UpdateFee, keyed by these fee codes, rather than into case properties.
				if (lines.OutstandingTaxes.GetValueOrDefault() != 0M)
				{
					SelectedCase.UpdateFee("dr513.16", lines.OutstandingTaxes.GetValueOrDefault());
				}
				if (lines.RedemptionFee.GetValueOrDefault() != 0M)
				{
					SelectedCase.UpdateFee("dr513.18", lines.RedemptionFee.GetValueOrDefault());
				}
			}
			finally
			{
				// This runs even if a copy above throws, so dependent dates and the certified
				// amount reflect whatever fields were copied.
				UpdateDatesCheck();
				UpdateCertifiedAmount();
				IsBusy = false;
			}
		}

		/// <summary>
		/// Both flags read settings directly and raise no change notification, so they reflect the
		/// setting as of the view's last read.
		/// </summary>
		public bool ShowSurplusFields
		{
			get
			{
				return Setting.ShowSurplusFields;
			}
		}

		public bool ShowTaxCollectorPullInData
		{
			get
			{
				return Setting.ShowTaxCollectorPullInData;
			}
		}

		/// <summary>
		/// The auction date calculation is done entirely by the case management service on
		/// SelectedCase.
		/// </summary>
		private void AutoSetAuctionDate()
		{
			ServiceAgent.ServiceLocator.CaseManagementService.AutoSetAuctionDate(SelectedCase);

		}


		public ICommand ViewPropertyAppraiserSiteCommand
		{
			get
			{
				return new Utility.SimpleDelegateCommand(ViewPropertyAppraiserSite);
			}
		}

		/// <summary>
		/// SetLinkInfo builds the link from the case's current data. An empty link is reported as a
		/// missing parcel ID; otherwise the link is handed to Process.Start.
		/// </summary>
		private void ViewPropertyAppraiserSite()
		{
			ServiceAgent.ServiceLocator.CaseManagementService.SetLinkInfo(SelectedCase);
			if (SelectedCase.PropertyAppraiserLink.IsEmpty())
			{
				_messageBoxService.Show("Please Enter the ParcelID first to view this link", "ParcelID Missing");
				return;
			}
			System.Diagnostics.Process.Start(SelectedCase.PropertyAppraiserLink);
		}

		/// <summary>
		/// The setter raises a notification only when a handler is attached. The same pattern is
		/// used for TaxLinkVisible.
		/// </summary>
		public Visibility PropLinkVisible
		{
			get
			{
				return _propLinkVisible;
			}
			set
			{
				_propLinkVisible = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("PropLinkVisible"));
				}
			}
		}

		public ICommand ViewTaxCollectorSiteCommand
		{
			get
			{
				return new Utility.SimpleDelegateCommand(ViewTaxCollectorSite);
			}
		}

		private void ViewTaxCollectorSite()
		{
			ServiceAgent.ServiceLocator.CaseManagementService.SetLinkInfo(SelectedCase);
			if (SelectedCase.TaxCollectorLink.IsEmpty())
			{
				// The configured link template decides the message. If its compared form contains
				// "taxcollectornumber", the missing input is reported as the tax collector number;
				// otherwise it is reported as the parcel ID.
				if (Setting.GetTaxCollectorLink().CompareValue().IndexOf("taxcollectornumber") > -1)
				{
					_messageBoxService.Show("Please Enter the Tax Collector Number first to view this link", "Tax Collector Number Missing");
					return;
				}
				_messageBoxService.Show("Please Enter the ParcelID first to view this link", "ParcelID Missing");
				return;
			}
			System.Diagnostics.Process.Start(SelectedCase.TaxCollectorLink);
		}

		public Visibility TaxLinkVisible
		{
			get
			{
				return _taxLinkVisible;
			}
			set
			{
				_taxLinkVisible = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("TaxLinkVisible"));
				}
			}
		}


		#region CheckRequests

		public ICommand OpenCheckRequestInCheckRequestScreenCommand
		{
			get
			{
				return new Utility.DelegateCommand(OpenCheckRequestInCheckRequestScreen);
			}
		}
		/// <summary>
		/// Opening a request requires a selected request with a nonzero id. The test runs again
		/// after Save, so the navigation and the published id use the selection as it stands after
		/// saving.
		/// </summary>
		private void OpenCheckRequestInCheckRequestScreen()
		{
			if (null == SelectedCaseCheckRequest || (SelectedCaseCheckRequest.CheckRequestId ?? 0L) == 0L) return;

			Save();

			if (null == SelectedCaseCheckRequest || (SelectedCaseCheckRequest.CheckRequestId ?? 0L) == 0L) return;
			// Navigation happens before the id is published, so the check request workspace is
			// active when the OpenCheckRequest event carries the id to it.
			NavigationController.NavigateToWorkspace(Views.Workspace.CheckRequest);
			this.GetEvent<OpenCheckRequest>().Publish((long)SelectedCaseCheckRequest.CheckRequestId);
		}

		#region caseLevel


		/// <summary>
		/// The getter selects the first check request whenever nothing is selected. Setting the
		/// property to null therefore only lasts until the next read if the case has any requests.
		/// </summary>
		public CaseCheckRequest SelectedCaseCheckRequest
		{
			get
			{
				if (_selectedCaseCheckRequest == null && SelectedCase != null && SelectedCase.CaseCheckRequests != null && SelectedCase.CaseCheckRequests.Count > 0)
				{
					_selectedCaseCheckRequest = SelectedCase.CaseCheckRequests.ElementAt(0);
				}
				return _selectedCaseCheckRequest;
			}
			set
			{
				// Notifications are raised only when handlers exist and a case is loaded. The
				// try/finally ensures _selectingCaseCheckRequest is reset even if a handler
				// throws.
				_selectedCaseCheckRequest = value;
				if (PropertyChanged != null)
				{
					if (_selectedCase != null)
					{
						try
						{
							_selectingCaseCheckRequest = true;
							PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseCheckRequest"));
							PropertyChanged(this, new PropertyChangedEventArgs("CaseCheckRequestSelected"));
							PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
							PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
							PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestMultiCase"));
							PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
							PropertyChanged(this, new PropertyChangedEventArgs("HasItemInCheckRequestQueue"));
							PropertyChanged(this, new PropertyChangedEventArgs("DoesNotHaveItemInCheckRequestQueue"));
							PropertyChanged(this, new PropertyChangedEventArgs("PeopleSoftEditText"));
							PropertyChanged(this, new PropertyChangedEventArgs("PassesPeopleSoftFieldLengths"));
							PropertyChanged(this, new PropertyChangedEventArgs("NotPassesPeopleSoftFieldLengths"));
						}
						finally
						{
							_selectingCaseCheckRequest = false;
						}

					}
				}
			}
		}

		/// <summary>
		/// Method form of CaseCheckRequestSelected, used as the can-execute delegate of
		/// DeleteCheckRequestCommand.
		/// </summary>
		public bool IsCaseCheckRequestSelected()
		{
			return CaseCheckRequestSelected;
		}
		public bool CaseCheckRequestSelected
		{
			get
			{
				return SelectedCaseCheckRequest != null;
			}
		}
		public ICommand AddCheckRequestCommand
		{
			get
			{
				return new Utility.DelegateCommand(AddCheckRequest);
			}
		}

		/// <summary>
		/// The service creates the request for the case. Assigning it raises the selection
		/// notifications, and the ControlFocus event asks the view to focus the check request
		/// control.
		/// </summary>
		private void AddCheckRequest()
		{
			CaseCheckRequest check = ServiceAgent.ServiceLocator.CaseManagementService.CreateCheckRequest(SelectedCase);

			SelectedCaseCheckRequest = check;
			this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_CheckRequest, this));


		}


		public ICommand EditDetailsCommand
		{
			get
			{
				return new Utility.DelegateCommand(EditDetails);
			}
		}
		/// <summary>
		/// Works only when the selected entry has a check request. After the detail window returns,
		/// the PeopleSoft flags are re-announced and the request is marked dirty, since its fields
		/// may have changed.
		/// </summary>
		private void EditDetails()
		{
            if (SelectedCaseCheckRequest == null || (SelectedCaseCheckRequest.CheckRequest == null)) return;
			CheckRequestQueueDetailViewModelParams parms = new CheckRequestQueueDetailViewModelParams();
			parms.CheckRequest = SelectedCaseCheckRequest.CheckRequest;
			parms = NavigationController.ShowCheckRequestQueueDetailWindow(parms);
			RefreshPeopleSoftFields();
			MarkCaseCheckRequestDirty();

		}

		public string PeopleSoftEditText
		{
			get
			{
				// A missing selection or check request counts as passing, so the button shows the
				// edit caption rather than the fix caption.
				if (SelectedCaseCheckRequest?.CheckRequest?.PassesPeopleSoftFieldLengths ?? true)  return "Edit PeopleSoft Fields";
				return "Fix PeopleSoft Fields";
			}
		}

		public ICommand RefreshPeopleSoftFieldsCommand
		{
			get
			{
				return new Utility.DelegateCommand(RefreshPeopleSoftFields);
			}
		}

		private void RefreshPeopleSoftFields()
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("PeopleSoftEditText"));
				PropertyChanged(this, new PropertyChangedEventArgs("PassesPeopleSoftFieldLengths"));
				PropertyChanged(this, new PropertyChangedEventArgs("NotPassesPeopleSoftFieldLengths"));
			}
		}

		public bool PassesPeopleSoftFieldLengths
		{
			get
			{
			  // The same null-as-passing rule applies here, so NotPassesPeopleSoftFieldLengths is
			  // false when nothing is selected.
			  if (SelectedCaseCheckRequest?.CheckRequest?.PassesPeopleSoftFieldLengths ?? true) return true; 
			  return false;
			}
		}
		public bool NotPassesPeopleSoftFieldLengths
		{
			get
			{
				return !PassesPeopleSoftFieldLengths;
			}
		}

		public bool EnforcePeopleSoftFieldLengths
		{
			get
			{
				return Singleton.Setting.EnforcePeopleSoftFieldLengths;
			}
		}

		public ICommand DeleteCheckRequestCommand
		{
			get
			{
				return new Utility.DelegateCommand(DeleteCheckRequest, IsCaseCheckRequestSelected);
			}
		}

		/// <summary>
		/// An entry without a check request is removed with no prompt. Multi-case requests, and
		/// requests that are posted, revised or voided, are refused. Every other request needs a
		/// Yes confirmation.
		/// </summary>
		private void DeleteCheckRequest()
		{
			if (SelectedCaseCheckRequest == null) return;
			if (SelectedCaseCheckRequest.CheckRequest != null)
			{
				if (SelectedCaseCheckRequest.CheckRequest.IsMultiCase)
				{
					_messageBoxService.Show("This is part of a multi-case check request and cannot be edited within a case.", "Cannot Delete");
					return;
				}
				if (SelectedCaseCheckRequest.CheckRequest.IsPosted() || SelectedCaseCheckRequest.CheckRequest.IsRevised() || SelectedCaseCheckRequest.CheckRequest.IsVoided())
				{
					_messageBoxService.Show("Check Request cannot be deleted once it has been posted, use void instead.", "Cannot Delete");
					return;
				}
				if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedCaseCheckRequest.LedgerNote + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
				{
					return;
				}
			}
			SelectedCase.CaseCheckRequests.Remove(SelectedCaseCheckRequest);
		}

		public ICommand CheckRequestFeeRowEditCompleteCommand
		{
			get
			{
				return new Utility.DelegateCommand(CheckRequestFeeRowEditComplete);
			}
		}
		/// <summary>
		/// Each completed fee row edit marks the request dirty. If the request's note is empty, it
		/// is filled with the trimmed, uppercased description of the first case fee whose id
		/// matches the row's CaseFeeId.
		/// </summary>
		private void CheckRequestFeeRowEditComplete()
		{
			if (SelectedCaseCheckRequest == null ||  SelectedCaseCheckRequest.CheckRequest == null  ||    SelectedCaseCheckRequestFee == null) return;
			MarkCaseCheckRequestDirty();

			if (!SelectedCaseCheckRequest.CheckRequest.Note.IsEmpty()) return;

			foreach (CaseFee fee in SelectedCase.CaseFees)
			{
				if (fee.Id == SelectedCaseCheckRequestFee.CaseFeeId)
				{
					SelectedCaseCheckRequest.CheckRequest.Note = fee.Description.NullSafeTrim().ToUpper();
					return;
				}
			}


		}
		public ICommand UpdateCheckRequestPartyCommand
		{
			get
			{
				return new Utility.DelegateCommand(UpdateCheckRequestParty);
			}
		}

		/// <summary>
		/// Copies the chosen party's name, care-of and first address into the check request,
		/// uppercased and trimmed. A sheriff-type request then has its paid-by fee link refreshed,
		/// whether or not a party was found.
		/// </summary>
		private void UpdateCheckRequestParty()
		{
			if (_reloading) return;
			if (_selectingCaseCheckRequest) return;
			//CheckRequest mods
			if (SelectedCaseCheckRequest.PartyId.GetValueOrDefault(0L) > 0L)
			{
				// LastOrDefault means that if the case holds several parties with the same id, the
				// last one in the list is used.
				Party party = SelectedCase.Parties.LastOrDefault(t => t.Id == SelectedCaseCheckRequest.PartyId.GetValueOrDefault(0L));
				if (party != null)
				{
					SelectedCaseCheckRequest.CheckRequest.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
					SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = party.CareOf.NullSafeTrim().ToUpper();
					if (EnforcePeopleSoftFields)
					{
						// With EnforcePeopleSoftFields on, both address lines are joined into
						// Address1 and Address2 is blanked. For example, "123 MAIN ST" and "" give
						// "123 MAIN ST", because the trailing space is trimmed.
						SelectedCaseCheckRequest.CheckRequest.Address1 = (party.FirstAddress1.NullSafeTrim().ToUpper() + " " + party.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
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
					SelectedCaseCheckRequest.CheckRequest.PartyId = party.Id;
					SelectedCaseCheckRequest.CheckRequest.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
					// A sheriff id is kept only on sheriff-type requests; any other request gets
					// 0.
					if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
					{
						SelectedCaseCheckRequest.CheckRequest.SheriffId = party.SheriffId;
					}
					else
					{
						SelectedCaseCheckRequest.CheckRequest.SheriffId = 0L;
					}
				}
			}
			if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
			{
				ServiceAgent.ServiceLocator.CaseManagementService.UpdateCheckRequestPaidByFeeLink(SelectedCase, SelectedCaseCheckRequest, false, false); 
			}
			RefreshPeopleSoftFields();

		}

		/// <summary>
		/// Builds posting parameters for a new check request. They cover only this case, the user's
		/// saved location and the active connection's user id.
		/// </summary>
		private CheckRequestPostParms GetCheckRequestEntity()
		{
			CheckRequestPostParms parms = new CheckRequestPostParms();
			parms.Location = ServiceAgent.ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
			parms.CheckRequest = SelectedCaseCheckRequest.CheckRequest;
			parms.Cases.Add(SelectedCase);
			parms.LoggedInUser = ServiceAgent.ConnectionSingleton.Instance.ActiveConnection.UserID;
			parms.GLOperation = CheckRequestGLOperation.NewCheckRequest;
			return parms;
		}


		/// <summary>
		/// Posting is gated by CanPostCheckRequest, which the command consults before running
		/// PostCheckRequest.
		/// </summary>
		public ICommand PostCheckRequestCommand
		{
			get
			{
				return new Utility.DelegateCommand(PostCheckRequest, CanPostCheckRequest);
			}
		}




        #endregion


        #endregion





        #endregion
	}
}

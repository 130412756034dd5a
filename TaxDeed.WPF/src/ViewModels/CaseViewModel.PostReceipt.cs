/*
 * Validates the selected case receipt and, when every check passes, posts it through
 * CaseManagementService.ProcessReceipt, then refreshes fee lists and bound properties. A re-entry
 * flag blocks overlapping calls, and checks run in a fixed order: permission, location,
 * already-paid fees, each payment, party, name, fee items, zero balance, then the
 * applicant-disbursement check request. The first failing check shows a message and returns false.
 * The entity built by GetReceiptEntity carries the GL operation, auto-disburse flag and post-date
 * override to the service. If processing throws, the case is reloaded and the entered payment data
 * is copied back onto the reloaded payments; a failure during that recovery shuts the application
 * down.
 */
namespace TaxDeed.WPF.ViewModels
{
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using TaxDeed.WPF.ClientServices.MessageboxService;
    using TaxDeed.ServiceAgent;
    using TaxDeed.Domain;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Entities.Custom;
	using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
    using TaxDeed.WPF.Views;
    using TaxDeed.WPF.Events;
	using Telerik.Windows.Controls;
	using static Domain.Entities.Setting;
	using Microsoft.Practices.Prism.Events;
	using Unity;
	using Application = System.Windows.Application;
	using MessageBox = System.Windows.MessageBox;

	public partial class CaseViewModel : TaxDeed.WPF.Utility.ViewModelBase, INotifyPropertyChanged
	{
		#region Members

		/// <summary>
		/// Returns true when ProcessReceipt completes, or when it throws a CreditCardException that
		/// is handled below; validation failures return false.
		/// comingFromChangeSaleDateDepositUpdate skips only the permission check. A non-null
		/// postDateOvveride is stored on the entity in place of calling ContinuePost. Any other
		/// exception is rethrown after the reload.
		/// </summary>
		private bool PostReceipt(bool autoDisburseEvenIfPriorPosted, PostDateOverride postDateOvveride = null, bool comingFromChangeSaleDateDepositUpdate = false)
		{
			// A second call made while a post is still running, such as one raised from the UI
			// during processing, is refused with false and no message.
			if (_postingReceipt)
			{
				return false;
			}

			// The flag is set before the try so that the outer finally clears it on every exit,
			// including each early return and a rethrown exception.
			_postingReceipt = true;

			try
			{
				if (!comingFromChangeSaleDateDepositUpdate && !HasPermision(RightConstants.Receipt, "Post Receipt", false))
				{
					return false;
				}
				// Posting needs a location preference; without one the user is taken to the
				// Preferences workspace.
				if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
				{
					_messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
					NavigationController.NavigateToWorkspace(Workspace.Preferences);
					return false;
				}

				// For each Paid For Item, every case fee is scanned, and posting stops if the item
				// points at a fee already marked paid. A null CaseFeeId becomes 0, so it matches
				// only a case fee whose Id is 0.
				foreach (var rf in SelectedCaseReceipt.CaseReceiptFees)
				{
					foreach (var f in SelectedCase.CaseFees)
					{
						if (f.Id == rf.CaseFeeId.GetValueOrDefault() && f.HasBeenPaid)
						{
							_messageBoxService.Show("This Receipt contains a fee which was been paid on another Receipt.", "Cannot Post");
							return false;
						}
					}
				}

				// Payment checks below read this entity, while the party and Paid For Item checks
				// read SelectedCaseReceipt directly.
				var receiptEntity = GetReceiptEntity();

				if (receiptEntity.Receipt.ReceiptPayments.Count == 0)
				{
					_messageBoxService.Show("Cannot Post: A Receipt needs at least one payment", "Cannot Post");
					return false;
				}
				// Payments are checked in list order and the first bad one stops the post. The
				// escrow-deposit lookup and the escrow-fee party check inside this loop run once
				// per payment.
				foreach (var payment in receiptEntity.Receipt.ReceiptPayments)
				{
					if (payment.PaymentTypeId.GetValueOrDefault() == 0)
					{
						_messageBoxService.Show("Cannot Post: Payment Type not Selected.", "Cannot Post");
						return false;
					}
					if (payment.PaymentAmount.GetValueOrDefault() <= 0)
					{
						_messageBoxService.Show("Cannot Post: All Payments must have Amounts greater than zero.", "Cannot Post");
						return false;
					}

					// Card details are demanded only while the receipt has no number yet
					// (ReceiptNumber 0).
					if (receiptEntity.Receipt.ReceiptNumber == 0)
					{
						var pmtType = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault());
						if (pmtType != null && pmtType.ProgramControl.CompareValue() == "creditonline" && payment.CreditInfo == null)
						{
							_messageBoxService.Show("Cannot Post: Credit Card Info Not Filled Out.", "Cannot Post");
							return false;
						}
					}

					var escrowDepositReceiptType = ServiceLocator.ReceiptTypeService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "escrowdeposit");
					// True only when an escrowdeposit receipt type exists, its Id is positive and
					// the receipt's type matches it.
					bool isEscrowDepositReceiptType = escrowDepositReceiptType != null && escrowDepositReceiptType.Id > 0 && receiptEntity.Receipt.ReceiptTypeId.GetValueOrDefault() == escrowDepositReceiptType.Id;
					PaymentType pymtType = null;

					pymtType = PaymentTypesAll.FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault());
					// An escrow payment is refused on an escrow deposit receipt. The party's
					// lookup must also allow escrow and keep the balance at or above its minimum
					// after this payment. Example: balance 500, minimum 100: a payment of 450
					// leaves 50 and is refused, while 400 leaves 100 and passes. A null balance
					// counts as 0.
					if (pymtType != null && pymtType.ProgramControl.CompareValue() == "escrow")
					{
						if (isEscrowDepositReceiptType)
						{
							_messageBoxService.Show("Cannot Post: Cannot use an Escrow Payment to Pay for Escrow Despoit", "Cannot Post");
							return false;
						}
						PartyLookup partyLookupToCheck = null;
						Party party = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseReceipt.PartyId.GetValueOrDefault());
						if (party != null && party.PartyLookupId > 0)
						{
							partyLookupToCheck = ServiceLocator.PartyLookupService.ById(party.PartyLookupId.GetValueOrDefault());
						}
						if (partyLookupToCheck == null
						    || !partyLookupToCheck.CanEscrowPayment.GetValueOrDefault()
						    || ((partyLookupToCheck.EscrowBalance ?? 0) - payment.PaymentAmount.GetValueOrDefault()) < partyLookupToCheck.MinAllowedEscrowBalance.GetValueOrDefault())
						{
							_messageBoxService.Show("Cannot Post: Party cannot make escrow payments or does not have enough funds in escrow.", "Cannot Post");
							return false;
						}
					}
					// A check payment is blocked only when the party has a lookup with BadCheck
					// set; a party without a lookup passes.
					if (pymtType != null && pymtType.ProgramControl.CompareValue() == "check")
					{
						PartyLookup partyLookupToCheck = null;
						Party party = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseReceipt.PartyId.GetValueOrDefault());
						if (party != null && party.PartyLookupId > 0)
						{
							partyLookupToCheck = ServiceLocator.PartyLookupService.ById(party.PartyLookupId.GetValueOrDefault());
						}
						if (partyLookupToCheck != null)
						{
							if (partyLookupToCheck.BadCheck.GetValueOrDefault())
							{
								_messageBoxService.Show("Cannot Post: Party cannot make check payments.", "Cannot Post");
								return false;
							}
						}
					}
					
					// Any non-zero escrow fee total, positive or negative, requires a party lookup
					// that allows escrow.
					if (FeeCalculation.TotalReceiptEscrowFees(receiptEntity) != 0)
					{
						PartyLookup partyLookupToCheck = null;
						Party party = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseReceipt.PartyId.GetValueOrDefault());
						if (party != null && party.PartyLookupId > 0)
						{
							partyLookupToCheck = ServiceLocator.PartyLookupService.ById(party.PartyLookupId.GetValueOrDefault());
						}
						if (partyLookupToCheck == null
						    || !partyLookupToCheck.CanEscrowPayment.GetValueOrDefault())
						{
							_messageBoxService.Show("Cannot Post: Party is not marked to allow escrow.", "Cannot Post");
							return false;
						}
					}
				}
				// A null PartyId counts as 0 and is refused.
				if (SelectedCaseReceipt.PartyId.GetValueOrDefault() == 0)
				{
					_messageBoxService.Show("Cannot Post: Party is missing on receipt.", "Cannot Post");
					return false;
				}
				if (receiptEntity.Receipt.ReceiptName.IsEmpty())
				{
					_messageBoxService.Show("Cannot Post: Name is missing on receipt.", "Cannot Post");
					return false;
				}
				if (SelectedCaseReceipt.CaseReceiptFees.Count == 0)
				{
					_messageBoxService.Show("Cannot Post: At least one Paid For Item must be assigned to the receipt.", "Cannot Post");
					return false;
				}
				// Each Paid For Item must name a fee; a null CaseFeeId counts as 0.
				foreach (var cf in SelectedCaseReceipt.CaseReceiptFees)
				{
					if (cf.CaseFeeId.GetValueOrDefault() == 0)
					{
						_messageBoxService.Show("Cannot Post: All Paid For Items must select a fee.", "Cannot Post");
						return false;
					}
				}

				decimal totalPayment = receiptEntity.TotalPayments();
				decimal totalFees = receiptEntity.TotalFees();
				// Posting requires Balance() to be exactly zero; any remainder, positive or
				// negative, blocks it.
				decimal negatedBalance = receiptEntity.Balance() * decimal.MinusOne;
				if (negatedBalance != 0)
				{
					_messageBoxService.Show("Cannot Post: Balance must be zero.", "Cannot Post");
					return false;
				}

				
				// The payment type named in the ApplicantPayAuctionFromFundsPaymentType setting is
				// matched on ProgramControl after NullSafeTrimToLower on both sides. The nested
				// checks apply only when that type exists, the receipt has such a payment, the
				// receipt type is BuyerAuctionPayment and the payment is already saved.
				var applicantPayAuctionFromFundsPaymentType = PaymentTypesAll.FirstOrDefault(t=> t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());
				if (applicantPayAuctionFromFundsPaymentType != null && applicantPayAuctionFromFundsPaymentType.Id > 0)
				{
					if 
					(
						SelectedCaseReceipt
						.Receipt
						.ReceiptPayments
						.Any(t=>t.PaymentTypeId.GetValueOrDefault() == applicantPayAuctionFromFundsPaymentType.Id) 
					)
					{
						var receiptTypeForThisReceipt 
						= 
						ReceiptTypes
						.FirstOrDefault(t=> t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId )
						;
						if 
						( 
							receiptTypeForThisReceipt
							?.ProgramControl
							?.NullSafeTrimToLower() 
							== 
							"BuyerAuctionPayment".NullSafeTrimToLower() 
						)
						{
							var receiptPayment = 
							SelectedCaseReceipt
							.Receipt
							.ReceiptPayments
							.FirstOrDefault(t=>t.PaymentTypeId.GetValueOrDefault() == applicantPayAuctionFromFundsPaymentType.Id);

							// A payment with Id 0 has not been saved yet and skips the
							// check-request validation.
							if 
							(
								receiptPayment != null 
								&& 
								receiptPayment.Id > 0
							)
							{
								// The matching check request is the first one on the case of this
								// type that has no CashierDate yet.
								var disbursementUsedForPurchaseAtCheckRequestType = 
									CheckRequestTypes
										.FirstOrDefault
											(x =>
												x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower()
											);
								CaseCheckRequest applicantAuctionDisburserCheckRequest = null;
								if 
								(
									disbursementUsedForPurchaseAtCheckRequestType != null 
									&& 
									disbursementUsedForPurchaseAtCheckRequestType.Id > 0
									&&
									SelectedCase 
										.CaseCheckRequests
										.Any
											(t =>
												t
													.CheckRequest
													.CashierDate
													.HasValue == false 
												&& 
												t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == disbursementUsedForPurchaseAtCheckRequestType.Id
											)
								)
								{
									applicantAuctionDisburserCheckRequest
									=
									SelectedCase 
										.CaseCheckRequests
										.FirstOrDefault
										(t=>
											t
												.CheckRequest
												.CashierDate
												.HasValue == false
											&& 
											t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == disbursementUsedForPurchaseAtCheckRequestType.Id
										);
									// The pending request's Amount may not exceed
									// EscrowBalanceBefore, and the payment must equal Amount
									// exactly. Example: balance 1,000 and Amount 800 pass the
									// first test; a payment of 800 passes, 750 fails. With
									// nullable operands, a null on either side makes the
									// comparison here false, while a null Amount against a valued
									// payment makes the test below fail.
									if 
									( 
										applicantAuctionDisburserCheckRequest
										.CheckRequest
										.Amount
										>
										applicantAuctionDisburserCheckRequest
										.CheckRequest
										.EscrowBalanceBefore 
									)
									{
										_messageBoxService.Show(string.Format("Disbursment Used For Purchase Amount exceeds {0}."
											,
												applicantAuctionDisburserCheckRequest
												.CheckRequest
												.EscrowBalanceBefore
												.GetValueOrDefault()
												.ToString("c")
											)
											,"Check Request Amount Invalid"
											,GenericMessageBoxButton.Ok
										);				
										return false;
									}

									if (receiptPayment.PaymentAmount != applicantAuctionDisburserCheckRequest.CheckRequest.Amount)
									{
										_messageBoxService.Show(string.Format("Payment Amount Used to offset Disbursment Amount does not match Check Request Amount: {0}."
											,
												applicantAuctionDisburserCheckRequest
												.CheckRequest
												.Amount
												.GetValueOrDefault()
												.ToString("c")
											)
											,"Payment Amount Invalid"
											,GenericMessageBoxButton.Ok
										);				
										return false;
									}


								}
								else
								{
									// Reached when the check request type is not configured or the
									// case has no pending request of that type.
									_messageBoxService.Show(
										"Cannot find Disbursement Used for Purchase Check Request, please remove the disbursement payment and re-apply 'Pay Using Applicant Disbursement Funds'."
										,"Missing Check Request"
										,GenericMessageBoxButton.Ok
										);
									return false;
								}
								
							}
						}

					}
				}

				// These values travel on the entity to ProcessReceipt.
				receiptEntity.GLOperation = ReceiptGLOperation.PostReceipt;
				receiptEntity.AutoDisburseEvenIfPriorPosted = autoDisburseEvenIfPriorPosted;
				// ContinuePost can still abort before anything is sent; with an override that step
				// is skipped.
				if (postDateOvveride == null)
				{
					if (!ContinuePost(receiptEntity))
					{
						return false;
					}
				}
				else
				{
					receiptEntity.PostDateOverride = postDateOvveride;
				}

				try
				{
					// Read before processing: a receipt that already has a PriorCashierDate was
					// posted earlier, so the auction reminder below appears only on a first post.
					bool posted = receiptEntity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue;
					// IsBusy is cleared by the finally below on success, on a handled card failure
					// and on a rethrow.
					IsBusy = true;
					DoEvents();
					receiptEntity.CheckForAuctionDepositReceipt = true;
					ServiceLocator.CaseManagementService.ProcessReceipt(receiptEntity);
					
					// Fee paid/disbursed state is refreshed before the fee list itself.
					UpdateCaseFeesPaidDisbursed();
					UpdateCaseFees();
					if (!posted)
					{
						// The reminder needs no auction date, the ShowAuctionDateReminder setting
						// on, and a receipt of the applicantbill type.
						if (SelectedCase.AuctionDateId.GetValueOrDefault() == 0 && Setting.ShowAuctionDateReminder)
						{
							if (receiptEntity.Receipt.ReceiptTypeId.GetValueOrDefault() == ReceiptTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicantbill").Id)
							{
								_messageBoxService.Show("Auction Date Needs to be set.", "Auction Date Reminder");
							}
						}
					}
				}
				catch (CreditCardException cex)
				{
					// Unlike the general catch, this path does not rethrow. After the reload and
					// restore it continues to the refresh below, and the method returns true.
					_messageBoxService.Show(cex.ProcessMessage, "Credit Card Issue");
					try
					{
						// Snapshot of each payment's entered card, NSF and reference data, keyed
						// by payment id, taken before ReLoad discards it. CreditInfo is cloned so
						// that the reload cannot alter the saved copy. Unsaved payments (id 0)
						// cannot be matched after the reload and are not kept.
						Dictionary<long, PaymentInformation> oldPmtInfo = new Dictionary<long, PaymentInformation>();
						if (receiptEntity.Receipt != null && receiptEntity.Receipt.ReceiptPayments != null)
						{
							foreach (var rp in receiptEntity.Receipt.ReceiptPayments)
							{
								if (rp.Id != 0)
								{
									oldPmtInfo.Add(rp.Id, new PaymentInformation() { NSF= rp.NSF, ProcessNSFOrUnNSFCheck = rp.ProcessNSFOrUnNSFCheck, CreditInfo = rp.CreditInfo?.Clone(), ReferenceNumber = rp.ReferenceNumber, AuthorizationCode = rp.AuthorizationCode});
								}
							}
						}

						// The id is used after ReLoad to find the same receipt among the reloaded
						// CaseReceipts.
						long id = receiptEntity.Receipt.Id;
						// After the reload, the saved values are written back by property name
						// onto the payments of the reloaded receipt. Every PaymentInformation property
						// must therefore have a same-named settable property on ReceiptPayment, or
						// the copy throws and the app shuts down.
						ReLoad();

						// If no reloaded receipt has that id, p stays null, the loop below runs
						// over an empty sequence and nothing is restored.
						Receipt p = null;
						foreach (var cr in SelectedCase.CaseReceipts)
						{
							if (cr.ReceiptId.GetValueOrDefault() == id)
							{
								p = cr.Receipt;
								break;
							}
						}

						// TypeAccessor gives get and set by property name. PaymentInformation's
						// full property list drives the copy, so a property not filled in the
						// snapshot writes whatever a new PaymentInformation holds.
						var acr = TypeAccessor.Create(typeof(PaymentInformation));
						var acrp = TypeAccessor.Create(typeof(ReceiptPayment));
						PropertyInfo[] pii = typeof(PaymentInformation).GetProperties();
						foreach (var rp in p?.ReceiptPayments ?? Enumerable.Empty<ReceiptPayment>())
						{
							// Payments missing from the snapshot keep their reloaded values.
							if (oldPmtInfo.ContainsKey(rp.Id))
							{
								var oldInfo = oldPmtInfo[rp.Id];
								foreach (var pi in pii)
								{
									acrp[rp, pi.Name] = acr[oldInfo, pi.Name];
								}
							}
						}
					}
					catch (Exception exm)
					{
						// Any failure while reloading or restoring is logged, the user is told,
						// and shutdown is requested before returning false.
						TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exm.ToString());
						_messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
						Application.Current.Shutdown();
						return false;
					}
				}
				catch (Exception ex)
				{
					// This is the same recovery as the card path, but once it succeeds the
					// original exception is rethrown to the caller.
					try
					{
						Dictionary<long, PaymentInformation> oldPmtInfo = new Dictionary<long, PaymentInformation>();
						if (receiptEntity.Receipt != null && receiptEntity.Receipt.ReceiptPayments != null)
						{
							foreach (var rp in receiptEntity.Receipt.ReceiptPayments)
							{
								if (rp.Id != 0)
								{
									oldPmtInfo.Add(rp.Id, new PaymentInformation() { NSF= rp.NSF, ProcessNSFOrUnNSFCheck = rp.ProcessNSFOrUnNSFCheck, CreditInfo = rp.CreditInfo?.Clone(), ReferenceNumber = rp.ReferenceNumber, AuthorizationCode = rp.AuthorizationCode});
								}
							}
						}

						long id = receiptEntity.Receipt.Id;
						ReLoad();

						Receipt p = null;
						foreach (var cr in SelectedCase.CaseReceipts)
						{
							if (cr.ReceiptId.GetValueOrDefault() == id)
							{
								p = cr.Receipt;
								break;
							}
						}

						var acr = TypeAccessor.Create(typeof(PaymentInformation));
						var acrp = TypeAccessor.Create(typeof(ReceiptPayment));
						PropertyInfo[] pii = typeof(PaymentInformation).GetProperties();
						foreach (var rp in p?.ReceiptPayments ?? Enumerable.Empty<ReceiptPayment>())
						{
							if (oldPmtInfo.ContainsKey(rp.Id))
							{
								var oldInfo = oldPmtInfo[rp.Id];
								foreach (var pi in pii)
								{
									acrp[rp, pi.Name] = acr[oldInfo, pi.Name];
								}
							}
						}
					}
					catch (Exception exm)
					{
						TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exm.ToString());
						_messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
						Application.Current.Shutdown();
						return false;
					}
					// Reached only after a successful reload; a failed reload has already returned
					// false.
					throw ex;
				}
				finally
				{
					IsBusy = false;
				}
				// After a successful or card-failed post, the selected check request is cleared
				// and bindings re-read the edit-state, fee list and visibility properties that
				// depend on the receipt's posted state.
				SelectedCaseCheckRequest = null;
				PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
				PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
				PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
				PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
				PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
				PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
				PropertyChanged(this, new PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
				// Escrow balances may have changed through the post, so the party escrow data is
				// flagged for reload after the automatic disbursement check.
				CheckToProcessAutoApplicantDisbursement();
				FlagPartyEscrowToReload(true);

				return true;
			}
			finally
			{
				// Clears the re-entry flag on every exit, so a validation failure does not block
				// the next attempt.
				_postingReceipt = false;
			}
		}

		#endregion Members
	}
}

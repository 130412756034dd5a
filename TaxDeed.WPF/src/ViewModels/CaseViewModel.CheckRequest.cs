/*
 * Runs the selected check request of a case through posting, revising, voiding, un-voiding and
 * printing, and handles selection and payment-type lookups for case receipts. Each action builds a
 * CheckRequestPostParms with GetCheckRequestEntity, then checks approval-queue state, a user right
 * and ContinuePost, sets a GLOperation, and passes the parameters to the case management service's
 * ProcessCheckRequest. After that call it refreshes the case fee data. If processing fails, the
 * case is reloaded and the error is rethrown; if the reload also fails, the application logs the
 * error and shuts down. Which actions are allowed is worked out on demand from
 * SelectedCaseCheckRequest, so the PropertyChanged notifications raised after each action are
 * enough for bound views to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel
    {

        #region Post/Revise/Void/Unvoid/PrintCheckRequestCommand

        /// <summary>
        /// Checks the selected request one rule at a time and stops at the first failure with a
        /// message, then posts it. The _postingCheckRequst flag makes any nested call return at
        /// once until the outer finally clears it. Every early return still passes through that
        /// finally.
        /// </summary>
        private void PostCheckRequest()
        {
            if (_postingCheckRequst) { return; }
            _postingCheckRequst = true;
            try
            {
                // The command can fire even when the request is not postable. This repeats the
                // CanExecute rule: posted, voided and multi-case requests are rejected.
                if (!CanPostCheckRequest()) { return; }

                // A user location preference is needed before any posting. Without one, the user
                // is sent to the Preferences workspace instead.
                if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
                {
                    _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                    NavigationController.NavigateToWorkspace(Views.Workspace.Preferences);
                    return;
                }

                // If the permission check returns false, the post is dropped without any further
                // message from this method.
                if (this.HasPermision(RightConstants.PostCheckRequest, "Post Check Request") == false) { return; }

                // checkRequest keeps a direct reference so EscrowBalanceBefore can be cleared on
                // the same object after validation.
                var checkRequestParams = GetCheckRequestEntity();
                var checkRequest = checkRequestParams.CheckRequest;

                // Party and Amount are read from SelectedCaseCheckRequest, while the name and
                // address fields are read from the built entity. GetValueOrDefault makes a null
                // PartyId fail the same way as 0.
                if (this.SelectedCaseCheckRequest.PartyId.GetValueOrDefault() == 0)
                {
                    _messageBoxService.Show("Cannot Post: Party is missing on Check Request.", "Cannot Post");
                    return;
                }

                // Name and first address line are required for every party.
                if (checkRequestParams.CheckRequest.ReceiptName.IsEmpty())
                {
                    _messageBoxService.Show("Cannot Post: Name is missing on Check Request.", "Cannot Post");
                    return;
                }

                if (checkRequestParams.CheckRequest.Address1.IsEmpty())
                {
                    _messageBoxService.Show("Cannot Post: Address is missing on Check Request.", "Cannot Post");
                    return;
                }

                // City, State and Zip are only required when the party is not foreign. A foreign
                // party may leave all three empty.
                if (checkRequestParams.CheckRequest.City.IsEmpty() && SelectedCaseCheckRequest.IsForeignParty == false)
                {
                    _messageBoxService.Show("Cannot Post: City is missing on Check Request.", "Cannot Post");
                    return;
                }

                if (checkRequestParams.CheckRequest.State.IsEmpty() && SelectedCaseCheckRequest.IsForeignParty == false)
                {
                    _messageBoxService.Show("Cannot Post: State is missing on Check Request.", "Cannot Post");
                    return;
                }

                if (checkRequestParams.CheckRequest.Zip.IsEmpty() && SelectedCaseCheckRequest.IsForeignParty == false)
                {
                    _messageBoxService.Show("Cannot Post: Zip is missing on Check Request.", "Cannot Post");
                    return;
                }


                // A null Amount counts as 0, so a missing amount is rejected the same way as a
                // zero or negative one.
                if (this.SelectedCaseCheckRequest.Amount.GetValueOrDefault() <= 0)
                {
                    _messageBoxService.Show("Cannot Post: Check Amount must be greater than zero.", "Cannot Post");
                    return;
                }

                // The date counts as unset when it is null and also when it equals
                // DateTime.MinValue.
                if (!checkRequestParams.CheckRequest.RequestDate.HasValue || checkRequestParams.CheckRequest.RequestDate == DateTime.MinValue)
                {
                    _messageBoxService.Show("Cannot Post: Request Date not filled out.", "Cannot Post");
                    return;
                }

                // The request needs at least one fee row that pays it.
                if (SelectedCaseCheckRequest.CaseCheckRequestFees.Count == 0)
                {
                    _messageBoxService.Show("Cannot Post: A Paid By Fee be assigned to the check request.", "Cannot Post");
                    return;
                }

                // Every fee row must point at a fee. One row with a null or 0 CaseFeeId blocks the
                // whole post.
                foreach (var checkRequestFee in SelectedCaseCheckRequest.CaseCheckRequestFees)
                {
                    if (checkRequestFee.CaseFeeId.GetValueOrDefault() == 0)
                    {
                        _messageBoxService.Show("Cannot Post: Paid By Fee Not Selected.", "Cannot Post");
                        return;
                    }
                }

                // Adds up the amount each paying fee has left to disburse. Example: fees with
                // 300.00 and 150.00 left give 450.00, so a 500.00 request takes the low-funds
                // branch below.
                decimal amountAvailableToDisburse = 0;
                foreach (var checkRequestFee in SelectedCaseCheckRequest.CaseCheckRequestFees)
                {
                    if (checkRequestFee.CaseFeeId > 0)
                    {
                        amountAvailableToDisburse += SelectedCase.AmountLeftToDisburseToCheckRequest(checkRequestFee.CaseFeeId.GetValueOrDefault());
                    }
                }

                // Only an amount strictly above the available total is caught. A request of
                // exactly 450.00 against 450.00 available goes through.
                if (amountAvailableToDisburse < SelectedCaseCheckRequest.Amount.GetValueOrDefault())
                {
                    // The setting picks between a Yes/No warning, where Yes carries on, and a hard
                    // stop that always returns.
                    if (Setting.GetCheckRequestWarningForLowFunds())
                    {
                        if (this._messageBoxService.Show("Check Request Amount should Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amountAvailableToDisburse.ToString("c") + "\n\nDo you wish to continue?", "Warning", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
                        {
                            return;
                        }
                    }
                    else
                    {
                        this._messageBoxService.Show("Check Request Amount cannot Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amountAvailableToDisburse.ToString("c"), "Cannot Post");
                        return;
                    }
                }

                // The operation is set before ContinuePost so that call gets the complete
                // parameters.
                checkRequestParams.GLOperation = CheckRequestGLOperation.Post;

                // If ContinuePost returns false, the post is dropped before anything is sent to
                // the service.
                if (ContinuePost(checkRequestParams) == false)
                {
                    return;
                }
                // Cleared on the object being posted once all checks above have passed.
                checkRequest.EscrowBalanceBefore = 0;
               
                // When queue entries exist, the latest one (the last in collection order) is
                // fetched again from the service. If it is not approved-and-valid, the parameters
                // are marked with an Add queue action. Otherwise the action stays as
                // GetCheckRequestEntity left it.
                CheckRequestQueue queueItem = null;
                if (this.HasItemInCheckRequestQueue)
                {
                    //we know what it is - just update it and recheck it.
                    queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    queueItem.UpdateDBCopy();
                    if(queueItem != null && (queueItem.IsApprovedAndValid == false)) {
                        checkRequestParams.QueueItemAction = QItemAction.Add;
    }
                }

                // IsBusy is set and DoEvents is called before the synchronous service call. The
                // finally clears IsBusy on success, on failure and on the shutdown return.
                try
                {
                    IsBusy = true;
                    DoEvents();
                    ServiceLocator.CaseManagementService.ProcessCheckRequest(checkRequestParams);
                    // Fee data is refreshed only after processing succeeds: paid/disbursed amounts
                    // first, then the fee list.
                    this.UpdateCaseFeesPaidDisbursed();
                    this.UpdateCaseFees();
                }
                catch (Exception ex)
                {

                    // On failure the case is reloaded so the view model matches stored data, and
                    // then the original exception is rethrown. If the reload itself throws, the
                    // application logs the error, tells the user, shuts down and returns without
                    // rethrowing.
                    try
                    {
                        this.ReLoad();
                    }
                    catch(Exception ex2)
                    {
                        TaxDeed.Domain.TraceLogging.LogInfo($"SHUTDOWN Due To Failure To Reload Case: " + ex2.ToString());
                        _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                        System.Windows.Application.Current.Shutdown();

                        return;

                    }
                    throw ex;


                }

                finally
                {
                    IsBusy = false;
                }

                // These getters are computed from current state, so the notifications are all that
                // bound controls need to re-read the posted, editable and queue state.
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditCheckRequest"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanNotEditCheckRequest"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HasItemInCheckRequestQueue"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DoesNotHaveItemInCheckRequestQueue"));
                // This is reached only after successful processing, because every failure path
                // returns or throws earlier.
                this.FlagPartyEscrowToReload(false);
            }
            finally
            {
                // Clears the guard on every way out, including validation returns and rethrown
                // exceptions.
                _postingCheckRequst = false;
            }
        }


        /// <summary>
        /// Method form of CanEditCheckRequest for use where a bool-returning delegate is needed.
        /// </summary>
        public bool IsCheckRequesteEditable() { return this.CanEditCheckRequest; }

        /// <summary>
        /// Editable means exactly the same as postable: not posted, not voided and not multi-case.
        /// </summary>
        public bool CanEditCheckRequest
        {
            get
            {
                return CanPostCheckRequest();
            }
        }

        /// <summary>
        /// Posted here means CheckRequestNumber &gt; 0. This test is separate from the IsPosted()
        /// check used by CanPostCheckRequest.
        /// </summary>
        public bool CheckRequestHasBeenPosted
        {
            get
            {
                if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null) { return false; }
                return (SelectedCaseCheckRequest.CheckRequest.CheckRequestNumber > 0);

            }
        }


        public bool CanNotEditCheckRequest
        {
            get
            {
                return !CanPostCheckRequest();
            }
        }

        /// <summary>
        /// With no selected request or no CheckRequest, this returns false, which makes
        /// CanNotEditCheckRequest true.
        /// </summary>
        bool CanPostCheckRequest()
        {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null) { return false; }
            return (!SelectedCaseCheckRequest.CheckRequest.IsPosted() &&
                    !SelectedCaseCheckRequest.CheckRequest.IsVoided() &&
                    !SelectedCaseCheckRequest.CheckRequest.IsMultiCase);
        }


        /// <summary>
        /// Only posted single-case requests can be revised. VoidCheckRequestCommand uses the same
        /// predicate.
        /// </summary>
        public bool CanReviseCheckRequest()
        {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null) { return false; }
            return (SelectedCaseCheckRequest.CheckRequest.IsPosted() && !SelectedCaseCheckRequest.CheckRequest.IsMultiCase);
        }

        /// <summary>
        /// Only voided single-case requests can be un-voided.
        /// </summary>
        public bool CanUnVoidCheckRequest()
        {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null) { return false; }
            return (SelectedCaseCheckRequest.CheckRequest.IsVoided() && !SelectedCaseCheckRequest.CheckRequest.IsMultiCase);
        }

        /// <summary>
        /// Each read of the property returns a new DelegateCommand that wraps the same methods.
        /// </summary>
        public ICommand ReviseCheckRequestCommand
        {
            get { return new DelegateCommand(ReviseCheckRequest, CanReviseCheckRequest); }
        }
        /// <summary>
        /// When queue entries exist, revising first needs OkToReviseORVoid to pass. It then needs
        /// AllowReviseAndVoidingItemsInApprovalQueue, and the latest entry must not be
        /// approved-and-valid; in that case the queue action becomes Update. In every other case
        /// the else branch shows a reason and returns. With the setting off, any queued request is
        /// blocked.
        /// </summary>
        private void ReviseCheckRequest()
        {
            CheckRequestPostParms checkRequestParams = this.GetCheckRequestEntity();

            CheckRequestQueue queueItem = null;
            if (HasItemInCheckRequestQueue)
            {


                // OkToReviseORVoid reads the first queue entry, while the rest of this method uses
                // the last one.
                if(this.OkToReviseORVoid() == false)
                {
                    _messageBoxService.Show("This check is in the Approval Queue and was approved and is past the valid date and cannot be voided here.\n\nVoid the check in the Approval Queue.", "Cannot Perform Action");
                    return;
                }


                //we know what it is - just update it and recheck it.
                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                {
                    queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    queueItem.UpdateDBCopy();
                }

                // queueItem is still null when the setting is off, so that case always goes to the
                // else branch.
                if (queueItem != null && (queueItem.IsApprovedAndValid == false))
                {
                    checkRequestParams.QueueItemAction = QItemAction.Update;
                }
                else
                {
                        // Fetches the latest entry again only to choose a message. Every path in
                        // this branch returns.
                        queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                        bool isVoid = false;
                        bool isDeneid = false;

                        if(queueItem != null)
                        {
                            isVoid = queueItem.IsVoid;
                            isDeneid = queueItem.IsDenied;
                        }

                        // Void is checked before denied, so an entry that is both gets the void
                        // message.
                        if(isVoid )
                        {
                            _messageBoxService.Show("This check was voided in the Approval Queue and cannot be revised.\n\nVoid this check request here and then post a new check.", "Cannot Perform Action");
                            return;
                        }
                        if (isDeneid)
                        {
                            _messageBoxService.Show("This check was denied in the Approval Queue and cannot be revised.\n\nVoid this check request here and then post a new check.", "Cannot Perform Action");
                            return;
                        }
                        _messageBoxService.Show("This check is in the Approval Queue and cannot be revised.\n\nVoid the request in the Approval Queue to void this check and then post a new check.", "Cannot Perform Action");
                        return;
                }
            }


            // The revise right is checked with ShowOverrideAuditWindow passed in, unlike the post
            // right check.
            if (this.HasPermision(RightConstants.ReviseCheckRequest, "Revise Check Request",
                                 Setting.ShowOverrideAuditWindow) == false)
            {
                return;
            }


            // From here on, the steps match PostCheckRequest: ContinuePost, the busy call, fee
            // refresh, recovery on failure, and notifications.
            checkRequestParams.GLOperation = CheckRequestGLOperation.Revise;

            if (ContinuePost(checkRequestParams) == false)
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessCheckRequest(checkRequestParams);
                this.UpdateCaseFeesPaidDisbursed();
                this.UpdateCaseFees();

            }
            catch (Exception ex)
            {


                    try
                    {
                        this.ReLoad();
                    }
                    catch(Exception ex2)
                    {
                        TaxDeed.Domain.TraceLogging.LogInfo($"SHUTDOWN Due To Failure To Reload Case: " + ex2.ToString());
                        _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                        System.Windows.Application.Current.Shutdown();

                        return;

                    }
                    throw ex;


            }
            finally
            {
                IsBusy = false;
            }

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));

            this.FlagPartyEscrowToReload(false);
        }

        /// <summary>
        /// Decides from the first queue entry whether a queued request may be revised or voided in
        /// this screen. No entries, a null or unsaved (Id 0) entry, or a voided entry all allow it.
        /// With PreventApprovedCheckRequestsFromBeingDeniedVodied on, any approved entry blocks it.
        /// Otherwise it is blocked only while the entry is approved-and-valid. Example: an entry
        /// approved but no longer valid gives true with the setting off and false with it on.
        /// </summary>
        public Boolean OkToReviseORVoid()
        {
            // With no selection, the ?. chain gives null, null == 0 is false, and queueItem below
            // becomes null, so the method returns true.
            if (this.SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.Count == 0) return true;

            var queueItem = this.SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.ElementAt(0);
            
            if(queueItem == null || queueItem.Id == 0 || queueItem.IsVoid) return true;

            if (Singleton.Setting.PreventApprovedCheckRequestsFromBeingDeniedVodied)
            { 
                if(queueItem.Approved.GetValueOrDefault()) return false;                
            }

                     
            return !queueItem.IsApprovedAndValid;

        }

        /// <summary>
        /// A null selection, CheckRequest or queue count falls back to 0, which gives false.
        /// </summary>
        public bool HasItemInCheckRequestQueue
        {
            get
            {
                return (this.SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.Count ?? 0) > 0;
            }
        }

        public bool DoesNotHaveItemInCheckRequestQueue
        {
            get
            {
                return !HasItemInCheckRequestQueue;
            }
        }

        /// <summary>
        /// Returns true when there is no queue list or it is empty. Otherwise it returns true only
        /// if no entry is approved-and-valid. It returns false when nothing is selected.
        /// </summary>
        public bool CanReviseVoidUnVoidCheckRequestInQueue()
        {
            //everything else will allow revising, but this function will allow for custom logic.
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null) { return false; }

            if (SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues == null) return true;
            if (SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.Count == 0) return true;
            return SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.All(x => x.IsApprovedAndValid == false);
        }

        /// <summary>
        /// Works from the entry r alone. The result is true when r has approval levels and a
        /// relevant level exists: the current level for a denied entry, or the next level for one
        /// still awaiting approval. A voided entry always gives false.
        /// </summary>
        bool UserCanApproveRefund(CheckRequestQueue r)
        {
            bool canApproveItem = false;


            if (r.ApprovalLevels != null && r.ApprovalLevels.Count > 0)
            {
                ApprovalLevel al = null;
                if (r.IsDenied)
                {
                    al = r.CurrentApprovalLevel();
                }
                else if (HasOutstandingApprovals(r))
                {
                    al = r.NextApprovalLevel();

                }

                if (al != null)
                {
                    canApproveItem = true;
                }
            }

            return canApproveItem && !r.IsVoid;
        }

        /// <summary>
        /// An entry has outstanding approvals while NextApprovalLevel returns a level.
        /// </summary>
        private bool HasOutstandingApprovals(CheckRequestQueue r)
        {

            return (r.NextApprovalLevel() != null);
        }



        /// <summary>
        /// Uses the revise predicate, so only posted single-case requests can be voided.
        /// </summary>
        public ICommand VoidCheckRequestCommand
        {
            get { return new DelegateCommand(VoidCheckRequest, CanReviseCheckRequest); }
        }
        /// <summary>
        /// The queue handling follows ReviseCheckRequest with one difference. In the else branch,
        /// the void goes ahead when the latest entry is denied or voided, and the queue action is
        /// left unchanged. Any other state, or a null entry, blocks the void with a message.
        /// </summary>
        private void VoidCheckRequest()
        {
            CheckRequestPostParms checkRequestParams = this.GetCheckRequestEntity();
            CheckRequestQueue queueItem = null;

            if (HasItemInCheckRequestQueue)
            {
                if (this.OkToReviseORVoid() == false)
                {
                    _messageBoxService.Show("This check is in the Approval Queue and was approved and is past the valid date and cannot be voided here.\n\nVoid the check in the Approval Queue.", "Cannot Perform Action");
                    return;
                }

                //we know what it is - just update it and void it
                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                {
                    queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    queueItem.UpdateDBCopy();
                }

                if (queueItem != null && (queueItem.IsApprovedAndValid == false))
                {
                    checkRequestParams.QueueItemAction = QItemAction.Update;
                }
                else
                {
                        queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                        bool allVoid = false;

                        if (queueItem != null)
                        {
                            if (queueItem.IsDenied || queueItem.IsVoid)
                            {
                                allVoid = true;
                            }
                        }

                        if (!allVoid)
                        {
                            _messageBoxService.Show("This check is in the Approval Queue and cannot be voided here.\n\nVoid the request in the Approval Queue to void this check.", "Cannot Perform Action");
                            return;
                        }
                }
            }

            // Same right check as revising, using the void right.
            if (this.HasPermision(RightConstants.VoidCheckRequest, "Void Check Request",
                                 Setting.ShowOverrideAuditWindow) == false)
            {
                return;
            }


            // The remaining steps match PostCheckRequest; only the GL operation differs.
            checkRequestParams.GLOperation = CheckRequestGLOperation.Void;

            if (ContinuePost(checkRequestParams) == false)
            {
                return;
            }


            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessCheckRequest(checkRequestParams);
                this.UpdateCaseFeesPaidDisbursed();
                this.UpdateCaseFees();
            }
            catch (Exception ex)
            {


                    try
                    {
                        this.ReLoad();
                    }
                    catch(Exception ex2)
                    {
                        TaxDeed.Domain.TraceLogging.LogInfo($"SHUTDOWN Due To Failure To Reload Case: " + ex2.ToString());
                        _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                        System.Windows.Application.Current.Shutdown();

                        return;

                    }
                    throw ex;


            }
            finally
            {
                IsBusy = false;
            }
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
            this.FlagPartyEscrowToReload(false);
        }


        public ICommand UnVoidCheckRequestCommand
        {
            get { return new DelegateCommand(UnVoidCheckRequest, CanUnVoidCheckRequest); }
        }
        /// <summary>
        /// Un-voiding has no OkToReviseORVoid check. With queue entries, it goes ahead only when
        /// AllowReviseAndVoidingItemsInApprovalQueue is on and the latest entry is not
        /// approved-and-valid, and then it marks the queue action Add. With no queue entries, the
        /// queue action stays as built.
        /// </summary>
        private void UnVoidCheckRequest()
        {
            var checkRequestParams = this.GetCheckRequestEntity();
            CheckRequestQueue queueItem = null;

            if (this.HasItemInCheckRequestQueue)
            {
                //we know what it is - just update it and recheck it.
                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                {
                    queueItem = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    queueItem.UpdateDBCopy();
                }

                if (queueItem != null && (queueItem.IsApprovedAndValid == false))
                {
                    checkRequestParams.QueueItemAction = QItemAction.Add;
                }
                else
                {
                    _messageBoxService.Show("This check is in the Approval Queue and cannot be un-voided here.\n\nUn-void the request in the Approval Queue to un-void this check.", "Cannot Perform Action");
                    return;
                }
            }



            // Same right check as revising, using the un-void right.
            if (this.HasPermision(RightConstants.UnVoidCheckRequest, "Un-Void Check Request",
                                    Setting.ShowOverrideAuditWindow) == false)
            {
                return;
            }


            // The remaining steps match PostCheckRequest; only the GL operation differs.
            checkRequestParams.GLOperation = CheckRequestGLOperation.UnVoid;

            if (ContinuePost(checkRequestParams) == false)
            {
                return;
            }


            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessCheckRequest(checkRequestParams);
                this.UpdateCaseFeesPaidDisbursed();
                this.UpdateCaseFees();
            }
            catch (Exception ex)
            {


                    try
                    {
                        this.ReLoad();
                    }
                    catch(Exception ex2)
                    {
                        TaxDeed.Domain.TraceLogging.LogInfo($"SHUTDOWN Due To Failure To Reload Case: " + ex2.ToString());
                        _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                        System.Windows.Application.Current.Shutdown();

                        return;

                    }
                    throw ex;


            }
            finally
            {
                IsBusy = false;
            }
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
            this.FlagPartyEscrowToReload(false);
        }

        /// <summary>
        /// Printing is allowed whenever a case check request is selected, whatever its posted or
        /// voided state.
        /// </summary>
        public ICommand PrintCheckRequestCommand
        {
            get { return new DelegateCommand(PrintCheckRequest, this.IsCaseCheckRequestSelected); }
        }

        private void PrintCheckRequest()
        {
            // Opens the report named checkrequest, with the request Id passed as the
            // checkrequestid parameter.
            ShowReport("checkrequest", "checkrequestid", this.SelectedCaseCheckRequest.CheckRequest.Id.ToString());
        }

        public ICommand UpdateCheckRequestAmountCommand
        {
            get { return new DelegateCommand(UpdateCheckRequestAmount); }
        }

        /// <summary>
        /// Copies the case-level Amount onto the shared CheckRequest. The copy is skipped while the
        /// view model is reloading or switching the selected request, so changes driven by those
        /// updates are not written back.
        /// </summary>
        private void UpdateCheckRequestAmount()
        {
            if (_reloading) { return; }
            if (this.SelectedCaseCheckRequest == null) { return; }
            if (_selectingCaseCheckRequest == true) { return; }

            this.SelectedCaseCheckRequest.CheckRequest.Amount = this.SelectedCaseCheckRequest.Amount;


            // PropertyChanged is null when nothing is subscribed, so it is checked before raising.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestMultiCase"));
            }


        }

        /// <summary>
        /// Returns false when no request or CheckRequest is selected.
        /// </summary>
        public bool CheckRequestMultiCase
        {
            get
            {
                if (this.SelectedCaseCheckRequest == null || this.SelectedCaseCheckRequest.CheckRequest == null)
                {
                    return false;
                }

                return this.SelectedCaseCheckRequest.CheckRequest.IsMultiCase;
            }
        }
        #endregion

        #region SelectedCaseReceipt
        public ICommand OpenReceiptInReceiptScreenCommand
        {
            get { return new DelegateCommand(OpenReceiptInReceiptScreen); }
        }

        /// <summary>
        /// Saves the case before leaving for the receipt workspace. The selection is checked again
        /// after Save, because the receipt may no longer be selected or have an id. Navigation
        /// happens first, then the OpenReceipt event carries the receipt id.
        /// </summary>
        private void OpenReceiptInReceiptScreen()
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.ReceiptId.GetValueOrDefault() == 0)
            {
                return;
            }

            Save();

            if (SelectedCaseReceipt == null || SelectedCaseReceipt.ReceiptId.GetValueOrDefault() == 0)
            {
                return;
            }

            NavigationController.NavigateToWorkspace(Views.Workspace.Receipt);
            this.GetEvent<OpenReceipt>().Publish(SelectedCaseReceipt.ReceiptId.GetValueOrDefault());



        }
        /// <summary>
        /// The getter falls back to the first case receipt and stores it when nothing is selected.
        /// Setting null therefore does not last while the case has receipts: the next read picks
        /// the first one again. The setter raises its notifications only when there are subscribers
        /// and a case is loaded.
        /// </summary>
        public CaseReceipt SelectedCaseReceipt {

            get
            {
                if (_selectedCaseReceipt == null && SelectedCase != null && SelectedCase.CaseReceipts != null && SelectedCase.CaseReceipts.Count > 0)
                {
                    _selectedCaseReceipt = SelectedCase.CaseReceipts.ElementAt(0);

                }
                return _selectedCaseReceipt;
            }
            set
            {

                _selectedCaseReceipt = value;
                if (PropertyChanged != null && _selectedCase != null)
                {

                    try
                    {
                        // The flag stays true while dependent notifications and balance updates
                        // run. The finally clears it even if a handler throws.
                        _selectingCaseReceipt = true;
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCaseReceipt"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseReceiptSelected"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedReceiptPayment"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditReceipt"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanNotEditReceipt"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditReceiptPayment"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
                        // Receipt balances are recalculated after the notifications for the new
                        // selection have been raised.
                        this.UpdateReceiptBalanceAmounts();
                    }
                    finally
                    {

                        _selectingCaseReceipt = false;
                    }
                }
            }
        }

        /// <summary>
        /// Method form of CaseReceiptSelected for use where a bool-returning delegate is needed.
        /// </summary>
        public bool IsCaseReceiptSelected()
        {
            return this.CaseReceiptSelected;
        }

        /// <summary>
        /// Because the getter falls back to the first receipt, this is true whenever the loaded
        /// case has any receipts.
        /// </summary>
        public bool CaseReceiptSelected
        {
            get
            {
                return SelectedCaseReceipt != null;
            }
        }

        /// <summary>
        /// Looks up the payment type of the selected payment in FeeCalculation.PaymentTypes. It
        /// returns true only when ProgramControl, after CompareValue, equals creditonline. A
        /// missing payment, a null or 0 PaymentTypeId, or an id with no match all give false.
        /// </summary>
        public bool PaymentIsOnLineCreditCard
        {
            get
            {

                if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                {
                    return false;
                }


                var paymentType = TaxDeed.Domain.Entities.FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());

                if (paymentType == null)
                {
                    return false;
                }

                return paymentType.ProgramControl.CompareValue() == "creditonline";

            }
        }

        /// <summary>
        /// Uses the same lookup as PaymentIsOnLineCreditCard but returns ProgramControl after
        /// CompareValue. It returns an empty string when no payment or matching type exists.
        /// </summary>
        public string SelectedPaymentType
        {
            get
            {

                if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                {
                    return "";
                }


                var paymentType = TaxDeed.Domain.Entities.FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());

                if (paymentType == null)
                {
                    return "";
                }

                return paymentType.ProgramControl.CompareValue();

            }
        }




        #endregion
    }
}

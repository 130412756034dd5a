/*
 * Backs the fee, note, claim, task and party-address editing of a case screen: command getters
 * wrap private handlers that change the collections of SelectedCase and then raise PropertyChanged
 * so bound controls re-read dependent flags. Each Selected* getter falls back to the first item of
 * its collection when nothing is chosen yet, and each setter raises notifications only once a case
 * is loaded. Fee changes feed back through ServiceLocator.FeeCalculationService and
 * UpdateCaseFees, so deletions, edits, task completion and new addresses all end with a fee
 * recalculation. Claims hand off to the check-request part of the class, and private flags such as
 * _completingTask and _addressBeingSelected stop handlers from re-running while a change is still
 * being applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.ServiceAgent;
using System.Windows;
using TaxDeed.WPF.Events;


namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase
    {
        #region Fees

        /// <summary>
        /// Removes SelectedCaseFee after a fixed chain of refusals: the DR-513 protection, then any
        /// receipt or check request that uses the fee, then (unless skipPermCheck is true) the
        /// user's confirmation and the Modify Fees right. Every refusal shows a message and returns
        /// before anything is removed, so the case is left untouched.
        /// </summary>
        private void DeleteCaseFee(bool skipPermCheck)
        {
            // Fees whose program control matches one of the listed values are held back. One such
            // fee must stay on the case, but extra copies of the same control may be deleted.
            switch (SelectedCaseFee.ProgramControl.CompareValue())
            {
                case "dr513.8":
                case "dr513.9":
                case "dr513.10":
                case "dr513.12":
                case "dr513.12.99":
                case "dr513.13":
                case "dr513.14":
                case "dr513.15":
                case "dr513.16":
                case "dr513.17":
                case "dr513.18":
                case "dr513.19.1":
                case "dr513.19.2":

                    // When only one fee carries this control value, it falls to the else branch
                    // and can never be deleted.
                    int count = SelectedCase.CaseFees.Where(t => t.ProgramControl.CompareValue() == SelectedCaseFee.ProgramControl.CompareValue()).Count();
                    if (count > 1)
                    {
                        // Only the first fee in collection order with the matching control is
                        // protected. Example: two "dr513.9" fees with Ids 5 and 8. Selecting 8
                        // meets Id 5 first, breaks and carries on to deletion; selecting 5 hits
                        // the message and returns.
                        foreach (CaseFee fee in SelectedCase.CaseFees)
                        {
                            if (fee.ProgramControl.CompareValue() == SelectedCaseFee.ProgramControl.CompareValue())
                            {
                                // This break only leaves the foreach. Control then reaches the
                                // switch's own break and goes on to the receipt checks.
                                if (fee.Id != SelectedCaseFee.Id)
                                    break;

                                _messageBoxService.Show("Cannot delete this fee, it is required for DR-513 Calculations.", "Cannot Delete");
                                return;
                            }
                        }
                    }
                    else
                    {
                        _messageBoxService.Show("Cannot delete this fee, it is required for DR-513 Calculations.", "Cannot Delete");
                        return;
                    }

                    break;
                default:
                    break;
            }

            // A fee referenced by any receipt line cannot be removed. The first receipt found is
            // named in the message.
            foreach (CaseReceipt caseReceipt in SelectedCase.CaseReceipts)
            {
                foreach (CaseReceiptFee caseReceiptFee in caseReceipt.CaseReceiptFees)
                {
                    if (caseReceiptFee.CaseFeeId == SelectedCaseFee.Id)
                    {
                        string message = "";
                        // The receipt number is shown only when it is present and positive. For
                        // example, receipt 42 with note "Deposit" gives " # 42 Deposit", while a
                        // missing number gives just " Deposit".
                        if (caseReceipt.Receipt.ReceiptNumber != null && caseReceipt.Receipt.ReceiptNumber > 0)
                        {
                            message += " # " + caseReceipt.Receipt.ReceiptNumber;
                        }

                        message += " " + caseReceipt.Receipt.Note;

                        _messageBoxService.Show("Cannot delete fee that is on receipt: " + message, "Cannot Delete");
                        return;
                    }
                } //end foreach
            } //end foreach

            // The same rule and message format apply to check requests: a fee already placed on
            // one blocks the deletion.
            foreach (CaseCheckRequest crq in SelectedCase.CaseCheckRequests)
            {
                foreach (CaseCheckRequestFee ccrqf in crq.CaseCheckRequestFees)
                {
                    if (ccrqf.CaseFeeId == SelectedCaseFee.Id)
                    {
                        string message = "";
                        if (crq.CheckRequest.CheckRequestNumber != null && crq.CheckRequest.CheckRequestNumber > 0)
                        {
                            message += " # " + crq.CheckRequest.CheckRequestNumber;
                        }

                        message += " " + crq.CheckRequest.Note;

                        _messageBoxService.Show("Cannot delete fee that is on check request: " + message, "Cannot Delete");
                        return;
                    }
                } //end foreach
            } //end foreach



            // Passing true skips both the confirmation prompt and the Modify Fees permission
            // check. The receipt and check-request guards above still apply.
            if (!skipPermCheck) //this can be used to auto delete fees on a check request much easier
            {
                if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedCaseFee.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                    return;

                if (!HasPermision(RightConstants.ModifyFees, "Modify Fees"))
                    return;
            }

            // Recalculation runs only after the fee is removed from the case. FeeList is raised so
            // the bound fee list re-reads the collection.
            SelectedCase.CaseFees.Remove(SelectedCaseFee);

            UpdateCaseFees();
            PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("FeeList"));
        }

        /// <summary>
        /// Invoked when you press edit fees
        /// </summary>
        public ICommand EditCaseFeeCommand
        {
            // A new command object is built on every read of the property.
            get { return new SimpleDelegateCommand(EditCaseFee); }
        }

        /// <summary>
        /// Rechecks the selected fee when it has been changed and refreshes the totals
        /// </summary>
        private void EditCaseFee()
        {
            // Returns at once while _selectingCaseFee is set, so a selection change is not treated
            // as an edit.
            if (_selectingCaseFee)
                return;

            if (SelectedCaseFee != null)
            {
                // Nothing is recalculated unless the fee reports unsaved changes.
                if (SelectedCaseFee.Dirty)
                {
                    // The edited fee is checked first, then the whole case's fees are
                    // recalculated, then the totals. After that, every fee-dependent flag is
                    // raised so the detail panel re-evaluates its enabled and visible state.
                    ServiceLocator.FeeCalculationService.CheckCaseFee(SelectedCaseFee);
                    ServiceLocator.FeeCalculationService.UpdateCaseFees(SelectedCase);
                    UpdateCaseFeesTotal();

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCaseFee")); //this causes selectedcasefee to fire the property changed event 
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeSelected"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeSelectedHasOneVariable"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeSelectedHasOneVariableAndMoreThanOneDetail"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeSelectedHasTotalVariable"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursed"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursedAndNotCritical"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CaseFeeOverriden"));
                    }
                }
            }
        }

        public ICommand UnOverrideFeeCommand
        {
            get { return new SimpleDelegateCommand(UnOverrideFee); }
        }

        /// <summary>
        /// Clears the manual override on the selected fee so that the calculation service sets its
        /// amount again. Fees already paid or disbursed are refused before the permission prompt is
        /// ever shown.
        /// </summary>
        private void UnOverrideFee()
        {
            if (SelectedCaseFee != null)
            {
                if (SelectedCaseFee.HasBeenPaidOrDisbursed)
                {
                    _messageBoxService.Show("This fee has been paid on a receipt or disbursed on a check request and cannot be changed.", "Cannot Change Fee");
                    return;
                }

                if (!HasPermision(RightConstants.ModifyFees, "Modify Fees"))
                    return;

                SelectedCaseFee.MarkFeeUnOverriden();
                ServiceLocator.FeeCalculationService.UpdateCaseFees(SelectedCase);
                UpdateCaseFeesTotal();
            }
        }
        #endregion

        #region Notes


        /// <summary>
        /// Stays true whenever the case has any note, because the SelectedNote getter falls back to
        /// the first one.
        /// </summary>
        public bool NoteSelected
        {
            get { return (SelectedNote != null); }
        }

        public Note SelectedNote
        {
            get
            {
                // When nothing is selected, the first note is picked silently. No PropertyChanged
                // is raised for this implicit choice.
                if (_selectedNote == null && SelectedCase != null && SelectedCase.Notes != null && SelectedCase.Notes.Count > 0)
                {
                    _selectedNote = SelectedCase.Notes.ElementAt(0);
                }

                return _selectedNote;
            }
            set
            {
                // The field is stored even when no case is loaded. Notifications are sent only
                // once _selectedCase is set.
                _selectedNote = value;

                if (PropertyChanged != null && _selectedCase != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedNote"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NoteSelected"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditNoteDescription"));
                }
            }
        }


        /// <summary>
        /// Gets the _add note delegate command.
        /// </summary>
        /// <value>The _add note delegate command.</value>
        public ICommand AddNoteCommand
        {
            get { return new SimpleDelegateCommand(AddNote); }
        }

        /// <summary>
        /// Adds the note.
        /// </summary>
        private void AddNote()
        {
            // The selection dialog returns its parameters. If NoteSet is false, the add is
            // cancelled and no note is created.
            SelectNoteParms noteParms = new SelectNoteParms();
            noteParms = NavigationController.ShowSelectNoteWindow(noteParms);
            if (!noteParms.NoteSet)
                return;

            Note note = new Note();
            note.NoteDate = DateTime.Now;
            note.Description = "";
            note.DisplayOnWeb = false;

            // A chosen note type with a positive Id fixes the description to the type's text.
            // Otherwise the note starts blank and free to edit, which is what
            // CanEditNoteDescription checks.
            if (noteParms.NoteType != null && noteParms.NoteType.Id > 0)
            {
                note.Description = noteParms.NoteType.Description;
                note.NoteTypeId = noteParms.NoteType.Id;
            }


            SelectedCase.Notes.Add(note);
            SelectedNote = note;

            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Note, this));
        }

        public bool CanEditNoteDescription
        {
            get
            {
                // Only notes with no type, meaning a null or 0 NoteTypeId, have an editable
                // description.
                if (SelectedNote != null)
                    return SelectedNote.NoteTypeId.GetValueOrDefault() == 0;
                else
                    return false;
            }
        }

        /// <summary>
        /// Gets the _delete note delegate command.
        /// </summary>
        /// <value>The _delete note delegate command.</value>
        public ICommand DeleteNoteCommand
        {
            get { return new SimpleDelegateCommand(DeleteNote); }
        }

        /// <summary>
        /// Deletes the note.
        /// </summary>
        private void DeleteNote()
        {
            // Answering No leaves the note in place. Any other result removes it from the case.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedNote.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                return;

            SelectedCase.Notes.Remove(SelectedNote);
        }


        #endregion

        #region Claims


        /// <summary>
        /// Gets or sets the claim statuses.
        /// </summary>
        /// <value>The claim statuses.</value>
        public ObservableCollection<ClaimStatus> ClaimStatuses
        {
            get
            {
                if (_claimStatuses == null)
                {
                    // Loaded from the service once and sorted by description. Later reads reuse
                    // the cached collection until the setter replaces it.
                    _claimStatuses = new ObservableCollection<ClaimStatus>(ServiceLocator.ClaimStatusService.GetAll().OrderBy(t => t.Description));
                }

                return _claimStatuses;
            }
            set
            {
                // Replacing the list raises ClaimStatuses so that bound pickers rebind to it.
                _claimStatuses = value;
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ClaimStatuses"));
            }
        }

        public bool ClaimSelected
        {
            get { return (SelectedClaim != null); }
        }

        /// <summary>
        /// Gets or sets the selected claim.
        /// </summary>
        /// <value>The selected claim.</value>
        public Claim SelectedClaim
        {
            get
            {
                // Like SelectedNote, this falls back to the first claim of the case without
                // raising a notification.
                if (_selectedClaim == null && SelectedCase != null && SelectedCase.Claims != null && SelectedCase.Claims.Count > 0)
                {
                    _selectedClaim = SelectedCase.Claims.ElementAt(0);
                }

                return _selectedClaim;
            }
            set
            {
                _selectedClaim = value;

                // CanCreateClaimCheckRequest is raised along with the selection, because it
                // depends on the status of the selected claim.
                if (PropertyChanged != null && _selectedCase != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedClaim"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ClaimSelected"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanCreateClaimCheckRequest"));
                }
            }
        }

        /// <summary>
        /// Gets the _add claim delegate command.
        /// </summary>
        /// <value>The _add claim delegate command.</value>
        public ICommand AddClaimCommand
        {
            get { return new SimpleDelegateCommand(AddClaim); }
        }

        /// <summary>
        /// Adds the claim.
        /// </summary>
        private void AddClaim()
        {
            // Starts a new claim at the status whose programcontrol, trimmed and lower-cased, is
            // "received". If no such status exists, ClaimStatusId stays null.
            TaxDeed.Domain.Entities.Claim claim = new TaxDeed.Domain.Entities.Claim();

            claim.ReceivedDate = DateTime.Now;
            claim.Description = "";
            // FirstOrDefault with ?.Id yields null instead of throwing when the status list has no
            // match.
            claim.ClaimStatusId = ClaimStatuses.FirstOrDefault(t => t.programcontrol.NullSafeTrimToLower() == "received")?.Id;

            SelectedCase.Claims.Add(claim);
            SelectedClaim = claim;

            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Claim, this));
        }

        /// <summary>
        /// Gets the _create claim check request delegate command.
        /// </summary>
        /// <value>The _create claim check request delegate command.</value>
        public ICommand CreateClaimCheckRequestCommand
        {
            get { return new DelegateCommand(CreateClaimCheckRequest); }
        }

        /// <summary>
        /// Creates the claim check request.
        /// </summary>
        private void CreateClaimCheckRequest()
        {
            // Switches to the check-request tab, adds a check request, and fills it from the
            // selected claim. Each value is set and then followed by its own update call, so
            // dependent fields recalculate in order: type, then amount, then party. Finally the
            // claim moves to the "disbursed" status, or to null if that status is missing.
            TabIndex = (int)TabIndexEnum.CheckRequest;//go to surplus fund check request tab before create the check request
            AddCheckRequest();
            // SelectedCaseCheckRequest is now not null

            // Set the check request type to the surplus fund type.
            SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "surplusfunds")?.Id;
            // Has to run right after the type is set, before the amount and the party are filled
            // in.
            CheckRequestChanged();

            // The request amount is copied from the claim, and UpdateCheckRequestAmount then
            // propagates it.
            SelectedCaseCheckRequest.Amount = SelectedClaim.Amount;
            UpdateCheckRequestAmount();

            // The payee is copied from the claim's party, and UpdateCheckRequestParty applies that
            // change.
            SelectedCaseCheckRequest.PartyId = SelectedClaim.PartyId;
            UpdateCheckRequestParty();

            // Set the status of the claim to DISBURSED.
            SelectedClaim.ClaimStatusId = ClaimStatuses.FirstOrDefault(t => t.programcontrol.NullSafeTrimToLower() == "disbursed") != null ? ClaimStatuses.FirstOrDefault(t => t.programcontrol.NullSafeTrimToLower() == "disbursed").Id : default(long?);
        }

        /// <summary>
        /// Gets the refresh _create claim check request delegate command.
        /// </summary>
        /// <value>The refresh _create claim check request delegate command.</value>
        public ICommand RefreshCreateClaimCheckRequestCommand
        {
            get { return new DelegateCommand(RefreshCreateClaimCheckRequest); }
        }
        /// <summary>
        /// Refreshes the create claim check request.
        /// </summary>
        public void RefreshCreateClaimCheckRequest()
        {
            // Public, so other code can make the UI re-read CanCreateClaimCheckRequest after the
            // claim's status changes elsewhere.
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanCreateClaimCheckRequest"));
        }

        /// <summary>
        /// Gets a value indicating whether this instance can create claim check request.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can create claim check request; otherwise, <c>false</c>.
        /// </value>
        public bool CanCreateClaimCheckRequest
        {
            get
            {
                // True only when the selected claim has a positive status that equals the id of
                // the "approved" status.
                if (SelectedClaim != null && SelectedClaim.ClaimStatusId > 0)
                {
                    // If no status has the "approved" control value, the comparison is made
                    // against null and the result is false.
                    if (SelectedClaim.ClaimStatusId == ClaimStatuses.FirstOrDefault(t => t.programcontrol.NullSafeTrimToLower() == "approved")?.Id)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the _delete claim delegate command.
        /// </summary>
        /// <value>The _delete claim delegate command.</value>
        public ICommand DeleteClaimCommand
        {
            get { return new SimpleDelegateCommand(DeleteClaim); }
        }

        /// <summary>
        /// Deletes the claim.
        /// </summary>
        private void DeleteClaim()
        {
            // Removes the selected claim only after the user confirms. There is no status or
            // permission check here.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedClaim.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                return;

            SelectedCase.Claims.Remove(SelectedClaim);
        }


        #endregion

        #region Tasks


        public bool TaskSelected
        {
            get { return (SelectedTask != null); }
        }

        public TaxDeed.Domain.Entities.Task SelectedTask
        {
            get
            {
                // Falls back to the first task when none is chosen, the same way as for notes and
                // claims.
                if (_selectedTask == null && SelectedCase != null && SelectedCase.Tasks != null && SelectedCase.Tasks.Count > 0)
                {
                    _selectedTask = SelectedCase.Tasks.ElementAt(0);
                }

                return _selectedTask;
            }
            set
            {
                // _completingTask stays true while the selection notifications are raised. Any
                // CompleteTask call triggered during that time returns at once instead of
                // prompting the user.
                _completingTask = true;
                _selectedTask = value;

                if (PropertyChanged != null && _selectedCase != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedTask"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TaskSelected"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditTaskDescription"));
                }
                // The flag is cleared without try/finally. A handler that throws here would leave
                // it set.
                _completingTask = false;
            }
        }


        /// <summary>
        /// Gets the _add task delegate command.
        /// </summary>
        /// <value>The _add task delegate command.</value>
        public ICommand AddTaskCommand
        {
            get { return new SimpleDelegateCommand(AddTask); }
        }

        /// <summary>
        /// Adds the task.
        /// </summary>
        private void AddTask()
        {
            // Builds a task from the type chosen in the dialog. If the dialog returns without
            // TaskSet, nothing is added.
            SelectTaskParms taskParms = new SelectTaskParms();
            taskParms = NavigationController.ShowSelectTaskWindow(taskParms);
            if (!taskParms.TaskSet)
                return;

            TaxDeed.Domain.Entities.Task task = new TaxDeed.Domain.Entities.Task();
            if (taskParms.TaskType != null && taskParms.TaskType.Id > 0)
            {
                task.Description = taskParms.TaskType.Description;
                task.TaskTypeId = taskParms.TaskType.Id;
            }

            task.Completed = false;
            task.CreateDate = DateTime.Now;
            // The sequence is taken before the add, so a case with 3 tasks gives the new task 4.
            task.Sequence = (SelectedCase.Tasks.Count + 1);

            SelectedCase.Tasks.Add(task);

            // The due date is set after the task joins the case, from the chosen type and the
            // case's SaleDate.
            task.SetDueDate(taskParms.TaskType, SelectedCase.SaleDate);

            SelectedTask = task;

            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Task, this));
        }

        public bool CanEditTaskDescription
        {
            get
            {
                // Tasks with a type keep the type's description. Only untyped tasks, with a null
                // or 0 TaskTypeId, allow editing it.
                if (SelectedTask != null)
                    return SelectedTask.TaskTypeId.GetValueOrDefault() == 0;
                else
                    return false;
            }
        }

        /// <summary>
        /// Gets the _delete task delegate command.
        /// </summary>
        /// <value>The _delete task delegate command.</value>
        public ICommand DeleteTaskCommand
        {
            get { return new SimpleDelegateCommand(DeleteTask); }
        }

        /// <summary>
        /// Deletes the task.
        /// </summary>
        private void DeleteTask()
        {
            // Removes the selected task once the user confirms. The sequence numbers of the other
            // tasks are not changed here.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedTask.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                return;

            SelectedCase.Tasks.Remove(SelectedTask);
        }

        /// <summary>
        /// Gets the _complete task delegate command.
        /// </summary>
        /// <value>The _complete task delegate command.</value>
        public ICommand CompleteTaskCommand
        {
            get { return new SimpleDelegateCommand(CompleteTask); }
        }

        /// <summary>
        /// Completes the task.
        /// </summary>
        private void CompleteTask()
        {
            // Reads Completed as the state the user has just asked for: true means complete, false
            // means un-complete. A refused prompt or a missing right puts the flag back to its
            // earlier value.
            if (SelectedTask == null)
                return;

            // Re-entrant calls are ignored, including those raised while SelectedTask is being
            // set.
            if (_completingTask)
                return;

            _completingTask = true;

            try
            {
                // In both branches, the Complete Task right is checked only when the
                // RequireCompleteTasksRight setting is on.
                if (SelectedTask.Completed == true)
                {

                    // Answering No sets Completed back to false and returns. The finally block
                    // still clears the guard flag.
                    if (_messageBoxService.Show("Are you sure you want to complete this Task?", "Comfirm Complete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                    {
                        SelectedTask.Completed = false;
                        return;
                    }
                    if (Singleton.Setting.RequireCompleteTasksRight && !HasPermision(TaxDeed.Domain.Entities.RightConstants.CompleteTask, "Complete Task"))
                    {
                        SelectedTask.Completed = false;
                        return;
                    }

                    // Records who completed the task and when, using the user of the active
                    // connection.
                    SelectedTask.CompletedByDate = DateTime.Now;
                    SelectedTask.CompletedByUserId = ConnectionSingleton.Instance.ActiveConnection.UserID;
                }
                else
                {
                    // Un-completing asks for confirmation and, when the setting requires it, the
                    // same right.
                    if (_messageBoxService.Show("Are you sure you want to un-complete this Task?", "Comfirm Un-Complete", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.No)
                    {
                        SelectedTask.Completed = true;
                        return;
                    }

                    if (Singleton.Setting.RequireCompleteTasksRight && !HasPermision(TaxDeed.Domain.Entities.RightConstants.CompleteTask, "Complete Task"))
                    {
                        SelectedTask.Completed = true;
                        return;
                    }

                    // Un-completing clears the stamp: the date becomes null and the user id
                    // becomes 0.
                    SelectedTask.CompletedByDate = null;
                    SelectedTask.CompletedByUserId = 0;
                }

                // Runs only after the completed state and its stamp are final.
                SelectedTask.OnCompletedChange();
            }
            finally
            {
                _completingTask = false;
            }

            // Reached only when the try block ends without returning, so a cancelled or refused
            // change does not recalculate the fees.
            UpdateCaseFees();

        }
        #endregion

        #region Addresses


        public PartyAddress SelectedPartyAddress
        {
            get
            {
                // Defaults to the first address of the selected party. It needs both a case and a
                // party to be selected.
                if (_selectedPartyAddress == null && SelectedCase != null && SelectedParty != null && SelectedCase.Parties != null && SelectedParty.PartyAddresses.Count > 0)
                {
                    _selectedPartyAddress = SelectedParty.PartyAddresses.ElementAt(0);
                }

                return _selectedPartyAddress;
            }
            set
            {
                // _addressBeingSelected is true only while the SelectedPartyAddress notification
                // runs. The finally block clears it even if a handler throws.
                _selectedPartyAddress = value;

                if (PropertyChanged != null && _selectedCase != null)
                {
                    _addressBeingSelected = true;
                    try
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedPartyAddress"));
                    }
                    finally
                    {
                        _addressBeingSelected = false;
                    }
                    // Raised after the flag is cleared, so handlers of CanEditAddress see a
                    // completed selection.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditAddress"));
                }
            }
        }

        /// <summary>
        /// Gets the _add party address delegate command.
        /// </summary>
        /// <value>The _add party address delegate command.</value>
        public ICommand AddPartyAddressCommand
        {
            get { return new SimpleDelegateCommand(AddPartyAddress); }
        }

        /// <summary>
        /// Adds the party address.
        /// </summary>
        private void AddPartyAddress()
        {
            if (SelectedParty == null)
                return;

            // Requires a selected party. The new address takes the mail defaults from Setting,
            // then lets the party type's own defaults replace them when that type is found with a
            // positive Id.
            PartyAddress partyAddress = PartyAddress.CreateNew(SelectedCase);

            partyAddress.RegularMail = Setting.GetDefaultRegularMail(); //set a couple of defaults
            partyAddress.CertifiedMail = Setting.GetDefaultCertifiedMail();

            // GetValueOrDefault means a null default on the party type replaces the setting with
            // the type's default value; it does not keep the setting's value.
            if (SelectedParty.PartyTypeId.GetValueOrDefault() > 0)
            {
                PartyType pt = PartyTypes.FirstOrDefault(t => t.Id == SelectedParty.PartyTypeId.GetValueOrDefault());
                if (pt != null && pt.Id > 0)
                {
                    partyAddress.RegularMail = pt.DefaultRegularMail.GetValueOrDefault();
                    partyAddress.CertifiedMail = pt.DefaultCertifiedMail.GetValueOrDefault();
                }
            }

            // The new address is added and selected before the mail fees are checked and the case
            // fees recalculated, so both of those steps see it.
            SelectedParty.PartyAddresses.Add(partyAddress);
            SelectedPartyAddress = partyAddress;
            // Raised directly as well, because the SelectedPartyAddress setter sends
            // CanEditAddress only when a case is loaded and never sends
            // CanEditAddressAndNotALookup.
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditAddress"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
            CheckMailFees();
            UpdateCaseFees();

            this.GetEvent<ControlFocus>().Publish(TaxDeed.WPF.Events.ControlFocusAction.CreateControlFocus(TaxDeed.WPF.Events.ControlFocusEnum.Case_PartyAddress, this));
        }

        /// <summary>
        /// Gets the focus party name command.
        /// </summary>
        /// <value>The focus party name command.</value>
        public ICommand FocusPartyNameCommand
        {
            get { return new DelegateCommand(FocusPartyName); }
        }

        /// <summary>
        /// Focuses the name of the party.
        /// </summary>
        private void FocusPartyName()
        {
            // Publishes a ControlFocus event so the view can move keyboard focus to the party name
            // field.
            this.GetEvent<ControlFocus>().Publish(TaxDeed.WPF.Events.ControlFocusAction.CreateControlFocus(TaxDeed.WPF.Events.ControlFocusEnum.Case_Party, this));
        }

        /// <summary>
        /// Gets the focus party address command.
        /// </summary>
        /// <value>The focus party address command.</value>
        public ICommand FocusPartyAddressCommand
        {
            get { return new DelegateCommand(FocusPartyAddress); }
        }

        /// <summary>
        /// Focuses the party address.
        /// </summary>
        private void FocusPartyAddress()
        {
            // Publishes a ControlFocus event so the view can move keyboard focus to the party
            // address field.
            this.GetEvent<ControlFocus>().Publish(TaxDeed.WPF.Events.ControlFocusAction.CreateControlFocus(TaxDeed.WPF.Events.ControlFocusEnum.Case_PartyAddress, this));
        }

        /// <summary>
        /// Gets the duplicate party address command.
        /// </summary>
        /// <value>The duplicate party address command.</value>
        public ICommand DuplicatePartyAddressCommand
        {
            // Like the other commands here, this getter returns a new command wrapping
            // DuplicatePartyAddress each time it is read.
            get { return new SimpleDelegateCommand(DuplicatePartyAddress); }
        }
        #endregion
    }
}

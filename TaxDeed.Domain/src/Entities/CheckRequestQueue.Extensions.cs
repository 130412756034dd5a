/*
 * Keeps the state of a queued check request: it fills its fields from a CheckRequest and its
 * cases, works out its status and checks it against PeopleSoft field lengths, and runs the
 * approve, deny, void and valid-date bypass steps. Approval history is the
 * CheckRequestQueueApprovals collection. The record with the highest Id is treated as the latest
 * decision, and each level counts as passed once it has an ACCEPTED record. ApprovalLevels and
 * NextApprovalLevel decide where the request stands in the level chain, and the Process methods
 * read them before and after changing the history. Each Process method then sets StatusString so
 * that PropertyChanged listeners see the new text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    public partial class CheckRequestQueue
    {
        #region Constructors
        public static CheckRequestQueue CreateNew()
        {
            // Approved is set to false here, so a new request starts unapproved rather than with a
            // null flag.
            var cr = new CheckRequestQueue();
            cr.Approved = false;

            return cr;
        }

        public void UpdateFields(CheckRequest cr, List<Case> Cases, Setting.Retriever settings)
        {
            // UpdateFields resets the creation date each time it runs, so ApprovalDays counts from
            // the last call of this method.
            CreateDate = DateTime.Now;
            CreateByUserId = 0;

            // When PeopleSoft lengths are enforced, Address1 and Address2 are joined with a space
            // into Address1 and passed through NullSafeTrim, and Address2 is left unset. Without
            // enforcement both lines are copied as they are.
            if (settings.EnforcePeopleSoftFieldLengths)
            {
                CheckName = cr.ReceiptName;
                Address1 = StringExtensions.NullSafeTrim(cr.Address1 + " " + cr.Address2);
            }
            else
            {
                CheckName = cr.ReceiptName;
                Address1 = cr.Address1;
                Address2 = cr.Address2;
            }

            CheckNameLine2 = cr.CheckNameLine2;
            CheckNameLine3 = cr.CheckNameLine3;
            CheckNameLine4 = cr.CheckNameLine4;
            CheckNameCareOf = cr.CheckNameCareOf;

            // CR.PhoneNumber
            if (cr.PartyId.GetValueOrDefault() > 0)
            {
                // Searches the parties of each case for the first one whose Id equals PartyId. If
                // no party matches, or PartyId is null or 0, PhoneNumber keeps its earlier value.
                bool foundMatch = false;
                foreach (var c in Cases)
                {
                    foreach (var p in c.Parties)
                    {
                        if (cr.PartyId.GetValueOrDefault() == p.Id)
                        {
                            PhoneNumber = p.Phone;
                            foundMatch = true;
                            break;
                        }
                    }
                    // The inner break only leaves the party loop, so this flag stops the case loop
                    // too.
                    if (foundMatch) break;
                }
            }

            City = cr.City;
            State = cr.State;
            Zip = cr.Zip;



            Amount = cr.Amount;

            // CashierDate
            PostDate = cr.CashierDate;

            Location = cr.Location;

            CheckRequestTypeId = cr.CheckRequestTypeId;


            CheckRequestNumber = cr.CheckRequestNumber.GetValueOrDefault();
            // The case numbers are joined with ", " and passed through Left(900). Cases is
            // enumerated here and in the phone search, so it must not be null.
            CaseNumber = string.Join(", ", Cases.Select(t => t.CaseNumber).ToArray()).Left(900);
            TaxCertificateNumber = string.Join(", ", Cases.Select(t => t.TaxCertificateNumber).ToArray()).Left(900);




            Note = cr.Note;
        }

        /// <summary>
        /// The bare CreateNew must run first so that Approved starts as false before the fields are
        /// copied in.
        /// </summary>
        public static CheckRequestQueue CreateNew(CheckRequest cr, List<Case> Cases, Setting.Retriever settings)
        {
            var result = CreateNew();
            result.UpdateFields(cr, Cases, settings);
            return result;
        }
        #endregion

        #region Properties
        /// <summary>
        /// CheckRequestType.Items here names the Items list on the CheckRequestType type, not this
        /// property. The property returns null when the type id is null or 0, when the list is
        /// empty, or when no item has that id.
        /// </summary>
        public CheckRequestType CheckRequestType
        {
            get
            {
                if (CheckRequestTypeId.GetValueOrDefault() > 0
                    && CheckRequestType.Items != null
                    && CheckRequestType.Items.Count > 0
                    )
                {
                    return CheckRequestType.Items.FirstOrDefault(t => t.Id == CheckRequestTypeId.GetValueOrDefault());
                }
                return null;
            }
        }

        /// <summary>
        /// Example: the type requires 3 approval days and the request was created 2 calendar days
        /// ago, so 2 &gt;= 3 fails. An unknown type always fails, and a type whose ApprovalDays is
        /// null passes at once.
        /// </summary>
        public bool PassesApprovalDays
        {
            get
            {
                if (CheckRequestType == null) return false;
                return ApprovalDays >= CheckRequestType.ApprovalDays.GetValueOrDefault();
            }
        }

        public int ApprovalDays
        {
            get
            {
                // Only dates are compared, so the time of day does not count. A request created at
                // 23:59 counts as 1 day old at 00:01 the next day.
                var dt = DateTime.Now;
                dt = dt.Date;

                return dt.Subtract(CreateDate.Date).Days;


            }
        }

        /// <summary>
        /// Each limit is a trimmed length, so surrounding spaces do not count. The address lines
        /// are not checked here.
        /// </summary>
        public bool PassesPeopleSoftFieldLengths
        {
            get
            {
                if (StringExtensions.NullSafeTrim(CheckName).Length > 40) return false;
                if (StringExtensions.NullSafeTrim(CheckNameLine2).Length > 40) return false;
                if (StringExtensions.NullSafeTrim(CheckNameLine3).Length > 55) return false;
                if (StringExtensions.NullSafeTrim(CheckNameLine4).Length > 55) return false;
                if (StringExtensions.NullSafeTrim(CheckNameCareOf).Length > 55) return false;
                if (StringExtensions.NullSafeTrim(City).Length > 30) return false;
                if (StringExtensions.NullSafeTrim(State).Length > 2) return false;
                if (StringExtensions.NullSafeTrim(Zip).Length > 10) return false;
                return true;
            }
        }

        public string FieldSizeInfo
        {
            get
            {
                if (!PassesPeopleSoftFieldLengths)
                    return "Invalid Field Sizes";
                else
                    return "";
            }
        }

        /// <summary>
        /// FieldSizeInfo is computed and raises no event of its own, so callers run this after
        /// changing a checked field so that bound views read it again.
        /// </summary>
        public void OnFieldSizeInfoChange()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FieldSizeInfo"));
        }
        #endregion

        #region Copies
        public CheckRequestQueue CopyWithoutIDs()
        {
            // The Id of the copy is cleared, and so are the Id and CheckRequestQueueId of each
            // approval in its collection. The copy and its history then hold no key of the source
            // row.
            var result = Copy();
            result.Id = 0;

            foreach (var approval in result.CheckRequestQueueApprovals)
            {
                approval.Id = 0;
                approval.CheckRequestQueueId = 0;
            }

            return result;
        }
        #endregion

        #region ApprovedAndValid
        /// <summary>
        /// compare dates as well as ApprovedFlag
        /// </summary>
        public bool IsApprovedAndValid
        {
            get
            {
                // A null ValidDate becomes DateTime.MinValue, which is never later than today, so
                // it never blocks. A future ValidDate blocks unless ByPassValidDate is true.
                if (ValidDate.GetValueOrDefault().Date > DateTime.Now.Date)
                {
                    if (!ByPassValidDate.GetValueOrDefault())
                        return false;
                }
                return Approved.GetValueOrDefault();
            }
        }
        #endregion

        #region All about approals

        #region ApprovalLevels
        /// <summary>
        /// Each call builds a new list of the levels for this request's type, ordered by
        /// ApprovalRank from lowest to highest. A null rank sorts as 0, so it comes first.
        /// </summary>
        public List<ApprovalLevel> ApprovalLevels
        {
            get
            {
                if (CheckRequest.ApprovalLevels == null)
                    return null;

                return CheckRequest.ApprovalLevels.Where(t => t.CheckRequestTypeId.GetValueOrDefault() == CheckRequestTypeId.GetValueOrDefault()).OrderBy(t => t.ApprovalRank.GetValueOrDefault()).ToList();
            }
        }
        #endregion

        #region Status

        public eRefundStatus Status
        {
            get
            {
                // Later checks overwrite earlier ones, so DENIED wins over APPROVED, and APPROVED
                // wins over VOID. IsApproved and IsDenied are both false on a void request, so a
                // void request reports VOID.
                eRefundStatus result = eRefundStatus.PENDING;

                if (IsVoid)
                    result = eRefundStatus.VOID;

                if (IsApproved)
                    result = eRefundStatus.APPROVED;

                if (IsDenied)
                    result = eRefundStatus.DENIED;


                // No Status: PENDING, APPROVED, DENIED, VOID
                return result;
            }
        }

        /// <summary>
        /// StatusString is a stored value, not computed. Its setter raises PropertyChanged, and the
        /// Process methods assign it to refresh bound views.
        /// </summary>
        string _statusString = null;
        public string StatusString
        {
            get { return _statusString; }
            set
            {
                _statusString = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("StatusString"));
            }
        }

        // were messing with dates as well (Applies only to already approved and denied)
        public string StatusStringWithApprovals()
        {
            // Builds the display text. Pending requests name the next level, and approved or
            // denied requests show the date of the latest approval record by Id.
            string result = null;


            switch (Status)
            {
                case eRefundStatus.PENDING:
                    result = StatusWithApprovals();
                    break;
                case eRefundStatus.APPROVED:
                    // The date comes from the CreateDate of the approval with the highest Id. If
                    // there are no approval records, the current date is shown instead.
                    DateTime approvedDate = DateTime.MinValue;
                    if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
                        approvedDate = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault().CreateDate;
                    if (approvedDate == DateTime.MinValue) approvedDate = DateTime.Now;

                    result = string.Format("APPROVED - {0}", approvedDate.ToShortDateString());
                    // The bypass text takes precedence, so a bypassed request never shows the
                    // waiting-for-valid-date text, even when ValidDate is in the future.
                    if (ByPassValidDate.GetValueOrDefault())
                        result = string.Format("APPROVED - Bypassed Valid Date - {0}", approvedDate.ToShortDateString());
                    else if (ValidDate.GetValueOrDefault().Date > DateTime.Now.Date)
                        result = string.Format("APPROVED - Waiting for Valid Date {0}", ValidDate.GetValueOrDefault().ToShortDateString());
                    break;
                case eRefundStatus.DENIED:
                    // The denial text is the trimmed comment of the latest record, which may hold
                    // several lines appended by UpdateApprovalComment.
                    string comment = "";
                    if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
                        comment = CheckRequestQueueApprovals.OrderByDescending(x => x.Id)
                            .FirstOrDefault().Comment.NullSafeTrim();

                    DateTime deniedDate = DateTime.MinValue;
                    if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
                        deniedDate = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault().CreateDate;
                    if (deniedDate == DateTime.MinValue) deniedDate = DateTime.Now;

                    result = string.Format("DENIED - {0} - {1}", deniedDate.ToShortDateString(), comment);
                    break;
                case eRefundStatus.VOID:
                    result = string.Format("VOID - {0}", VoidDate.GetValueOrDefault().ToShortDateString());
                    break;
            }



            return result;
        }

        /// <summary>
        /// Returns plain "PENDING" when the type has no levels or every level is passed. Otherwise
        /// the next level's description is shown in upper case.
        /// </summary>
        public string StatusWithApprovals()
        {
            var result = "PENDING";

            if (ApprovalLevels != null && ApprovalLevels.Count > 0)
            {
                var approvalLevel = NextApprovalLevel();
                if (approvalLevel != null)
                    result = string.Format("PENDING APPROVAL - {0}", approvalLevel.Description.ToUpper());
            }

            return result;
        }
        #endregion Status



        #region NextApprovalLevel
        /// <summary>
        /// Levels are walked in rank order, and the first one without an ACCEPTED record is
        /// returned if its MaxAmount covers Amount. Example: levels have MaxAmount 1000 and 5000
        /// and Amount is 3000, so the first is skipped and the second is returned. After it is
        /// accepted, the method returns null, which the Process methods read as fully approved. A
        /// denied request always gets null.
        /// </summary>
        public ApprovalLevel NextApprovalLevel()
        {
            ApprovalLevel result = null;
            if (!IsDenied && ApprovalLevels != null && ApprovalLevels.Count() > 0)
            {
                foreach (var c in ApprovalLevels)
                {
                    // The status match ignores case, so "accepted" also counts. A REJECTED record
                    // does not mark its level as passed.
                    var t = CheckRequestQueueApprovals.FirstOrDefault(x =>
                        x.ApprovalLevelId == c.Id
                        && string.Equals(x.Status, "ACCEPTED", StringComparison.CurrentCultureIgnoreCase)
                        );

                    if (t == null)
                    {
                        if (c.MaxAmount >= Amount)
                        {
                            result = c;
                            break;
                        }
                    }
                }
            }
            return result;
        }


        #endregion NextApprovalLevel



        public bool IsExported
        {
            get
            {
                return ExportDate.HasValue;
            }
        }

        public bool IsVoid
        {
            get
            {
                return VoidDate.HasValue;
            }
        }

        public bool IsCombined
        {
            get
            {
                return CombineToId.GetValueOrDefault() > 0;
            }
        }

        /// <summary>
        /// The flag only counts while the request is not void, so voiding hides the approval
        /// without clearing Approved.
        /// </summary>
        public bool IsApproved
        {
            get
            {
                return Approved.GetValueOrDefault() && !IsVoid;
            }
        }

        /// <summary>
        /// Only the latest record by Id decides. An earlier rejection followed by a later
        /// acceptance is not a denial.
        /// </summary>
        public bool IsDenied
        {
            get
            {
                bool result = false;
                if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
                {
                    var lastApproval = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault();
                    result = lastApproval != null && string.Equals(lastApproval.Status, "REJECTED", StringComparison.CurrentCultureIgnoreCase);
                }
                return result && !IsVoid;
            }
        }


        /// <summary>
        /// True only for an approved, non-void, non-denied request that still has an empty
        /// CheckNumber.
        /// </summary>
        public bool PendingCheckNumber
        {
            get
            {
                return CheckNumber.IsEmpty() && !IsVoid && !IsDenied && IsApproved;
            }
        }

        public bool HasApprovalChildren
        {
            get
            {
                return CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0;
            }
        }

        /// <summary>
        /// Unlike HasApprovalChildren, this reads Count directly, so it expects a non-null
        /// collection. It is also false while the request is denied.
        /// </summary>
        public bool HasApprovals
        {
            get
            {
                return !IsDenied && CheckRequestQueueApprovals.Count > 0;
            }
        }

        /// <summary>
        /// Uses the latest record by CreateDate, not by Id. The result is null when there are no
        /// records, or when that record's level does not belong to the levels of this type.
        /// </summary>
        public ApprovalLevel CurrentApprovalLevel()
        {
            ApprovalLevel result = null;
            if (ApprovalLevels != null && ApprovalLevels.Count() > 0)
            {
                var lastApprovalLevelId = CheckRequestQueueApprovals.OrderBy(x => x.CreateDate).LastOrDefault()?.ApprovalLevelId;
                if (lastApprovalLevelId.GetValueOrDefault() > 0)
                {
                    result = ApprovalLevels.FirstOrDefault(x => x.Id == lastApprovalLevelId.GetValueOrDefault());
                }

            }
            return result;
        }

        /// <summary>
        /// Only checked while not denied. Any one ACCEPTED record on any level makes it true.
        /// </summary>
        public bool HasAtLeastOneApproval
        {
            get
            {
                if (HasApprovals)
                {
                    return CheckRequestQueueApprovals.Any(t => t.Status.NullSafeTrimToUpper() == "ACCEPTED");
                }
                return false;
            }
        }

        /// <summary>
        /// Every record's comment must contain "auto approval" after lowering, as the "Auto
        /// Approval" comments written by ProcessAuto do. A single manual record makes it false.
        /// </summary>
        public bool IsAutoApproved
        {
            get
            {
                if (HasApprovals)
                {
                    return CheckRequestQueueApprovals.All(t => t.Comment.NullSafeTrimToLower().Contains("auto approval"));
                }
                return false;
            }
        }

        /// <summary>
        /// The denial runs first, so with both flags set the approve loop reverses that denial and
        /// then accepts each remaining level in turn.
        /// </summary>
        public void ProcessAuto(bool autoDeny, bool autoApprove)
        {
            if (autoDeny)
            {
                ProcessDeny("Auto Denial");
            }

            if (autoApprove)
            {
                while (!Approved.GetValueOrDefault())
                {
                    // NextApprovalLevel returns null while denied, so the !IsDenied guard keeps
                    // the loop going long enough to reverse a denial. It stops once no level is
                    // left, which keeps ProcessApprove from being called when it would make no
                    // change.
                    if (ApprovalLevels == null || ApprovalLevels.Count == 0 || (!IsDenied && NextApprovalLevel() == null))
                        break;

                    ProcessApprove("Auto Approval", true);
                }
            }
        }

        /// <summary>
        /// Levels are passed one per call. Each call either turns the latest rejection into an
        /// acceptance or adds an ACCEPTED record for the next level. Approved is set only when no
        /// level is left.
        /// </summary>
        public void ProcessApprove(string comment, bool autoApproved = false)
        {
            if (ApprovalLevels != null && ApprovalLevels.Count > 0)
            {
                // only 1 reason should be used as an approval.
                // so we will just modify the last approval.. if one exists
                CheckRequestQueueApproval newApproval = null;
                // REVERSING A DENIED COMMAND
                bool denialReversed = false;
                // A denial is reversed by reusing the latest record: a note is appended to its
                // comment, and its status is changed to ACCEPTED below. No new record is added.
                if (IsDenied)
                {
                    // we have been denied

                    newApproval = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault();
                    UpdateApprovalComment(newApproval, string.Format("REVERSED DENIAL - {0}. {1}", DateTime.Now.ToShortDateString(), comment));
                    // just change the comment... REVERSE
                    denialReversed = true;
                }
                else
                {
                    // If every level is already passed, no record is made, and only the denial
                    // flags below are cleared.
                    var nextLevel = NextApprovalLevel();
                    if (nextLevel != null)
                    {
                        // there is another level where this user will be applicable

                        newApproval = new CheckRequestQueueApproval();
                        newApproval.CreateDate = DateTime.Now;
                        newApproval.ApprovalLevelId = nextLevel.Id;
                        newApproval.Comment = comment;
                    }
                }

                // These are cleared whenever the type has levels, even when no record is added.
                Denied = false;
                DeniedDate = null;


                // add this to the approval children
                if (newApproval != null)
                {
                    newApproval.Status = "ACCEPTED";
                    // The Contains check stops the reused record from being added a second time.
                    if (!CheckRequestQueueApprovals.Contains(newApproval))
                    {
                        CheckRequestQueueApprovals.Add(newApproval);
                    }

                    // This check runs after the new record is in the collection, so accepting the
                    // last open level makes NextApprovalLevel return null.
                    if (NextApprovalLevel() == null)
                    {
                        Approved = true;
                        ApprovedDate = DateTime.Now;
                    }

                    // Assigning StatusString raises its own PropertyChanged, and the two events
                    // below also refresh views of the history.
                    StatusString = StatusStringWithApprovals();


                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestQueueApprovals"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HasApprovalChildren"));
                    }


                }
            }
        }

        /// <summary>
        /// Denial is recorded on the latest existing record, or on a new record when there is none.
        /// The request ends with Approved false and Denied true.
        /// </summary>
        public void ProcessDeny(string comment)
        {
            if (ApprovalLevels != null && ApprovalLevels.Count > 0)
            {
                // only 1 reason should be used as an approval.
                // so we will just modify the last approval.. if one exists
                CheckRequestQueueApproval newApproval = null;
                // REVERSING A DENIED COMMAND
                if (HasApprovals)
                {
                    // When no level is left open, the request may already be fully approved, so
                    // that approval is cleared along with the change below.
                    if (NextApprovalLevel() == null)
                    {
                        // since this is the last approval level.. then we can revese the approval
                        // because of a denial.

                        if (Approved.GetValueOrDefault())
                        {
                            Approved = false;
                            ApprovedDate = null;
                        }
                    }

                    // The latest record gets a note appended, and its status becomes REJECTED
                    // below. A level that was accepted therefore counts as open again.
                    newApproval = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault();
                    UpdateApprovalComment(newApproval, string.Format("REVERSED APPROVAL - {0}. {1}", DateTime.Now.ToShortDateString(), comment));
                }
                else
                {
                    // This branch also runs for a request that is already denied.
                    // NextApprovalLevel then returns null, and the new REJECTED record goes on the
                    // first level.
                    var nextLevel = NextApprovalLevel();
                    if (nextLevel == null && ApprovalLevels != null && ApprovalLevels.Count > 0)
                    {
                        // just use the first level

                        TraceLogging.LogInfo("ProcessDeny - null Approval Level");
                        nextLevel = ApprovalLevels[0];
                    }

                    newApproval = new CheckRequestQueueApproval();
                    newApproval.CreateDate = DateTime.Now;
                    newApproval.ApprovalLevelId = nextLevel.Id;
                    newApproval.Comment = comment;
                }

                // These are set whether or not a record was changed, so calling ProcessDeny always
                // leaves the request unapproved and denied.
                Approved = false;
                ApprovedDate = null;

                Denied = true;
                DeniedDate = DateTime.Now;

                // add this to the approval children
                if (newApproval != null)
                {
                    newApproval.Status = "REJECTED";
                    if (!CheckRequestQueueApprovals.Contains(newApproval))
                    {
                        CheckRequestQueueApprovals.Add(newApproval);
                    }

                    if (Approved.GetValueOrDefault())
                    {
                        Approved = false;
                        ApprovedDate = null;
                    }
                    StatusString = StatusStringWithApprovals();

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckRequestQueueApprovals"));
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HasApprovalChildren"));
                    }
                }
            }
        }

        /// <summary>
        /// Void state lives only in VoidDate. IsVoid, IsApproved and IsDenied read it, and
        /// assigning StatusString here raises the change event.
        /// </summary>
        public void ProcessVoid(DateTime dt, long userID)
        {
            VoidDate = dt;
            VoidByUserId = userID;
            StatusString = StatusStringWithApprovals();
        }

        /// <summary>
        /// Clearing VoidDate brings back whatever approval or denial state the flags and records
        /// still hold.
        /// </summary>
        public void ProcessUnVoid()
        {
            VoidDate = null;
            VoidByUserId = null;
            StatusString = StatusStringWithApprovals();
        }

        /// <summary>
        /// The bypass lets an approved request with a future ValidDate pass IsApprovedAndValid. The
        /// note is appended to the latest record only when one exists.
        /// </summary>
        public void SetByPassValidDate(string comment)
        {
            ByPassValidDate = true;

            CheckRequestQueueApproval lastApproval = null;
            if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
            {
                lastApproval = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault();
            }

            if (lastApproval != null)
            {
                UpdateApprovalComment(lastApproval, string.Format("ByPass Valid Date - {0}. {1}", DateTime.Now.ToShortDateString(), comment));
            }
            // trigger visual update
            StatusString = StatusStringWithApprovals();
        }

        /// <summary>
        /// Clearing the bypass makes a future ValidDate block IsApprovedAndValid again. The status
        /// text goes back to waiting for the valid date.
        /// </summary>
        public void ClearByPassValidDate(string comment)
        {
            ByPassValidDate = false;

            CheckRequestQueueApproval lastApproval = null;
            if (CheckRequestQueueApprovals != null && CheckRequestQueueApprovals.Count > 0)
            {
                lastApproval = CheckRequestQueueApprovals.OrderByDescending(x => x.Id).FirstOrDefault();
            }

            if (lastApproval != null)
            {
                UpdateApprovalComment(lastApproval, string.Format("Clear ByPass Valid Date - {0}. {1}", DateTime.Now.ToShortDateString(), comment));
            }
            // trigger visual update
            StatusString = StatusStringWithApprovals();
        }

        /// <summary>
        /// A new line separates the new note from existing text, so no separator is added when the
        /// comment is empty. Example: "Ok" becomes "Ok", then a new line, then "REVERSED DENIAL - "
        /// followed by the date and the comment.
        /// </summary>
        private void UpdateApprovalComment(CheckRequestQueueApproval ra, string newComment)
        {
            if (!string.IsNullOrEmpty(ra.Comment))
                ra.Comment += Environment.NewLine;

            ra.Comment += newComment;
        }
        #endregion
    }
}

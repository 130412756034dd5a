/*
 * Enumerations shared across the domain: image save formats, right names, search kinds, task
 * completion filters, status program controls, refund states, due-date units, case types, interest
 * start points and ledger entry kinds. Several enums give one value more than one name, and those
 * aliases compare equal and parse to the same number. Members without an explicit value count up
 * from zero in declaration order.
 */
namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Tif is also an alias of BlackAndWhite, so Tiff, Tif and BlackAndWhite all equal 0; GrayScale
    /// is 1 and Color is 2.
    /// </summary>
    public enum SaveFormat
    {
        BlackAndWhite,
        GrayScale,
        Color,
        /// <summary>
        /// The plain TIFF the stamper writes by default (0: black and white, CCITT4).
        /// </summary>
        Tiff = BlackAndWhite, Tif = BlackAndWhite
    }

    /// <summary>
    /// No member has an explicit number, so RedactDocument is 0 and PostOrder is 1; inserting a
    /// member anywhere but the end shifts the number of every member after it. The lower-case names
    /// at the end are ordinary members, and Enum.Parse without ignoreCase matches names exactly as
    /// cased.
    /// </summary>
    public enum RightConstants
    {
        RedactDocument,
        PostOrder,
        AllowOneTimeOrigDayRevision,
        IsChiefCashiers,
        CreateCaseLoadTest,
        CaseWorkspace,
        SearchWorkspace,
        ReportsWorkspace,
        AccountingWorkspace,
        PreferencesWorkspace,
        AdministrationWorkspace,
        CloseoutReports,
        PostReceipt,
        ReviseReceipt,
        VoidReceipt,
        UnVoidReceipt,
        PostCheckRequest,
        ReviseCheckRequest,
        VoidCheckRequest,
        UnVoidCheckRequest,
        ReceiptWorkspace,
        CheckRequestWorkspace,
        AuctionWorkspace,
        ModifyFees,
        Admin_AuctionDates,
        Admin_DocumentType,
        Admin_PartyLookups,
        Admin_PartyTypes,
        Admin_Sheriffs,
        Admin_Statuses,
        Admin_Settings,
        Admin_Users,
        Admin_Rights,
        Admin_Roles,
        Admin_SequenceNumbers,
        Admin_Reports,
        Admin_TaskTypes,
        Admin_LoadTests,
        Admin_Fees,
        Admin_FeeActions,
        Admin_GLNumbers,
        Admin_PaymentTypes,
        Admin_ReceiptTypes,
        Admin_CheckRequests,
        ChangeCaseNumber,
        PickAccountingDate,
        AddAndUpdatePartyLookup,
        Admin_ZipCodes,
        CountyLogo,
        UserSignatureUpload,
        Admin_LookupList,
        DeleteAndReplaceImage,
        WebViewOriginalImages,
        WebViewHiddenImage,
        WebViewImage,
        ViewOriginalImages,
        RestoreOriginalImages,
        MoveImages,
        NSF,
        UnNSF,
        Admin_NoteTypes,
        Admin_Endorsements,
        Admin_ApprovalLevels,
        ApprovalQueueWorkspace,
        DeleteAndReplaceImageWithPrompt,
        AddImage,
        AddImageWithPrompt,
        MoveImagesWithPrompt,
        Admin_ClaimStatuses,
        CompleteTask,
        ApproveChecksBeforeApprovalDate,
        ChangeTaskDueDatesInBulk,
        UnReconcile,
        WebViewSurplus,
        // Right names written by the upgrade steps and checked by the services.
        Reader, Redactor, NewRedactor,
        CaseDocumentImageManager, GlobalReportSearch, CreateDeposits,
        Administrator, COS_DeleteDocument, COS_DeleteDocumentImages, CreateNewCase, Maintenance, Post_AntiqueAuctions, Receipt,
        defaultoverride, redepref, repostref,
        returncheckrequest, returnchk, returnreceipt, stoppaymentcheckrequest, voidchk
    }

    /// <summary>
    /// Each alias shares its target's number, so ByParcelID, Parcel and ParcelID are all 2 and
    /// compare equal. Enum.Parse accepts any alias name, but ToString on an aliased value may
    /// return any of its names, so code that needs a fixed name should compare values, not strings.
    /// </summary>
    public enum SearchTypeEnum
    {
        Unknown = 0,
        CertificateNumber,
        ParcelID,
        CaseNumber,
        Applicant,
        Owner,
        LandsAvailable,
        SaleDate,
        SaleDateRange,
        Status,
        EntryDateRange,
        TaxCollectorNumber,
        Surplus,
        AllPartyTypes,
        PropertyAddress,
        NonZeroLedger,
        NoAuctionDate,
        TaskType,
        NoteType,
        Claim,
        RedeemedWithoutApplicantBill,

        // The same searches under the names the search screens and the search repository use.
        TaxCertificateNumber = CertificateNumber, ByCertificateNumber = CertificateNumber, Certificate = CertificateNumber, Taxcertificate = CertificateNumber,
        ByParcelID = ParcelID, Parcel = ParcelID,
        ByCaseNumber = CaseNumber, FileNumber = CaseNumber, Case = CaseNumber,
        ApplicantName = Applicant, ByApplicant = Applicant,
        OwnerName = Owner, ByOwner = Owner,
        PostSale = LandsAvailable,
        Auction = SaleDate, ByAuctionDate = SaleDate, DateSelection = SaleDate,
        ByStatus = Status,
        ByEntryDate = EntryDateRange, EntryDate = EntryDateRange, MOBPropertyAddress = EntryDateRange,
        ByTaxCollectorNumber = TaxCollectorNumber, Taxcollector = TaxCollectorNumber,
        SurplusFunds = Surplus, HasSurplus = Surplus,
        PartyName = AllPartyTypes, ByAnyParty = AllPartyTypes,
        ByPropertyAddress = PropertyAddress,
        CountyHoldingSurplus = NonZeroLedger,
        NoSaleDate = NoAuctionDate,
        Tasks = TaskType, ByTaskType = TaskType,
        NoteSearch = NoteType, ByNoteType = NoteType,
        ClaimSearch = Claim, ByClaimStatus = Claim,
        OwnerRedeemedAndApplicantNotBillyetX = RedeemedWithoutApplicantBill, RedeemedBeforeBilling = RedeemedWithoutApplicantBill, RedeemedNoAppBill = RedeemedWithoutApplicantBill
    }

    /// <summary>
    /// Incomplete and ExcludeCompleted are 0, OnlyCompleted is 1 and AllTasks is 2; a switch cannot
    /// list two names for the same value, because the compiler rejects duplicate case labels.
    /// </summary>
    public enum SearchCompletedType
    {
        NotCompleted,
        Completed,
        All,
        Incomplete = NotCompleted, ExcludeCompleted = NotCompleted,
        OnlyCompleted = Completed,
        AllTasks = All
    }

    /// <summary>
    /// Values run from New (0) to Advertising (8) in declaration order.
    /// </summary>
    public enum StatusProgramControl
    {
        New,
        Sale,
        Sold,
        Redeemed,
        LandsAvailable,
        Pulled,
        // Matched by name against Status.ProgramControl, so these are members of their own.
        LOLA,
        SoldToThirdParty,
        Advertising
    }

    /// <summary>
    /// PENDING is 0, APPROVED 1, DENIED 2 and VOID 3.
    /// </summary>
    public enum eRefundStatus
    {
        PENDING, APPROVED, DENIED, VOID
    }
    
    /// <summary>
    /// Units of time are 1 to 4, and weekdays are 10 to 16 starting at Sunday, so a weekday minus
    /// 10 gives the matching System.DayOfWeek number; for example, Wednesday gives 13 - 10 = 3.
    /// Unkown (0) is the default.
    /// </summary>
    public enum TaskTypeDueDateEnum
    {
        Unkown = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
        Sunday = 10,
        Monday = 11,
        Tueday = 12,
        Wednesday = 13,
        Thursday = 14,
        Friday = 15,
        Saturday = 16
    }

    /// <summary>
    /// Normal: (usually after the sale)
    /// Escrow: (Before sale)
    /// Misc: (Batch Fees and CheckRequests)
    /// </summary>
    public enum TheCaseType
    {
        Normal,
        Escrow,
        Misc,
        /// <summary>
        /// Deed is an alias of Normal (0) and Lien an alias of Misc (2); Escrow alone is 1.
        /// </summary>
        Deed = Normal,
        Lien = Misc,
    }

    /// <summary>
    /// Setting ReAdvertisingFeeInterestMonthChoice: where the months of re-advertising fee
    /// interest are counted from, always up to the sale date.
    /// </summary>
    public enum ReAdvertisingFeeInterestMonthChoiceType
    {
        /// <summary>
        /// The explicit values 0 to 3 keep each choice's number fixed even if members are
        /// reordered.
        /// </summary>
        ApplicationToSaleDate = 0,
        CertificationToSaleDate = 1,
        ReceivedToSaleDate = 2,
        FeeAddedToSaleDate = 3
    }

    /// <summary>
    /// ILedger.LedgerType: a receipt (0) is a credit, a check request a debit (see Ledger.BalanceAdjustment).
    /// </summary>
    public enum LedgerType
    {
        /// <summary>
        /// The explicit values keep Receipt at 0 and CheckRequest at 1.
        /// </summary>
        Receipt = 0,
        CheckRequest = 1
    }
}

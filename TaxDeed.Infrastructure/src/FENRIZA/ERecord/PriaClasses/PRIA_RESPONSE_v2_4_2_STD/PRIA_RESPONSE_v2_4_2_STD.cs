namespace FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum ElectronicSignatureTypeEnumerated
    {
        Text,

        Digital,

        EncodedEmbeded,

        EncodedExternal,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_AliasTypeEnumerated
    {
        FormerlyKnownAs,

        NowKnownAs,

        AlsoKnownAs,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_BuildingStatusTypeEnumerated
    {
        Complete,

        Existing,

        Other,

        Proposed,

        SubjectToAlteration,

        SubjectToAlterationImprovementRepairAndRehabilitation,

        SubstantiallyRehabilitated,

        UnderConstruction,

        Incomplete,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_ConsiderationTypeEnumerated
    {
        SalePrice,

        Judgment,

        Lien,

        AttorneysFee,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_ContactPointRoleTypeEnumerated
    {
        Home,

        Mobile,

        Other,

        Work,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_ContactPointTypeEnumerated
    {
        Email,

        Fax,

        Other,

        Phone,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_LandUseTypeEnumerated
    {
        Residential,

        Income,

        Commercial,

        Industrial,

        Vacant,

        Agricultural,

        PublicAndSemipublic,

        Recreational,

        TransportationAndUtility,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_MaritalStatusTypeEnumerated
    {
        Married,

        NotProvided,

        Divorced,

        Separated,

        Unknown,

        Unmarried,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_NonPersonEntityDetailOrganizationTypeEnumerated
    {
        Corporation,

        JointVenture,

        LimitedLiabilityCompany,

        LimitedPartnership,

        NonProfitCorporation,

        Other,

        Partnership,

        SoleProprietorship,

        Trust,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_NotaryCertificateSignerIdentificationTypeEnumerated
    {
        ProvidedIdentification,

        PersonallyKnown,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PRIAResponseType_Enumerated
    {
        RecordDocuments,

        Status,

        FeeQuote,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_ParcelIdentificationTypeEnumerated
    {
        ParcelIdentificationNumber,

        TaxMapIdentifier,

        TaxParcelIdentifier,

        AssessorUnformattedIdentifier,

        TorrensCertificateIdentifier,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PaymentMethodType_Enumerated
    {
        ACH,

        OnAccount,

        CreditCard,

        DebitCard,

        Other,

        Voucher,

        Wire,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PlattedLandTypeEnumerated
    {
        Subdivision,

        Condominium,

        Timeshare,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PreferredResponseFormatEnumerated
    {
        Other,

        PCL,

        PDF,

        Text,

        TIFF,

        XML,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PreferredResponseMethodEnumerated
    {
        Fax,

        File,

        FTP,

        HTTP,

        HTTPS,

        Mail,

        MessageQueue,

        Other,

        SMTP,

        VAN,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PropertyCurrentOccupancyTypeEnumerated
    {
        Abandoned,

        AdverseOccupied,

        OwnerOccupied,

        RemovedOrDestroyed,

        TennantOccupied,

        Unknown,

        Vacant,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PropertyLegalDescriptionTypeEnumerated
    {
        LongLegal,

        MetesAndBounds,

        Other,

        ShortLegal,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_PropertyRightsTypeEnumerated
    {
        CommunityProperty,

        FeeSimple,

        JointTenants,

        Leasehold,

        Other,

        TenantsInCommon,

        Unassigned,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordableDocumentAssociatedDocumentBookTypeEnumerated
    {
        Plat,

        Deed,

        Mortgage,

        Maps,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordableDocumentTypeEnumerated
    {
        AbstractOfJudgment,

        AffadavitOfDeath,

        Assignment,

        AssignmentOfMortgage,

        AssignmentOfDeedOfTrust,

        BargainAndSaleDeed,

        BlanketAssignment,

        Deed,

        DeedOfTrust,

        FederalTaxLien,

        Judgment,

        ModificationAgreementOrConsolidationAgreement,

        Mortgage,

        Other,

        PartialSatisfactionOfLien,

        PowerOfAttorney,

        QuitClaimDeed,

        Reconveyance,

        ReleaseOfLien,

        ReleaseOfFederalTaxLien,

        ReleaseOfStateTaxLien,

        ReleaseOfTreasurersTaxLien,

        SatisfactionOfLien,

        SatisfactionOfMortgage,

        SecurityInstrument,

        SignatureAffidavit,

        StateTaxLien,

        SubordinateLienAgreement,

        SubstitutionOfTrustee,

        TreasurersTaxLien,

        WarrantyDeed,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordingEndorsementVolumeTypeEnumerated
    {
        Plat,

        Deed,

        Mortgage,

        Maps,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordingErrorSeverityType_Enumerated
    {
        Warning,

        NonFatal,

        Fatal,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordingErrorType_Enumerated
    {
        DTDValidation,

        Signature,

        Image,

        BusinessRule,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_RecordingTransactionIdentifierType_Enumerated
    {
        CourtCase,

        Recorder,

        TitleEscrow,

        Other,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    public enum PRIA_UnplattedLandDescriptionTypeEnumerated
    {
        GovernmentSurvey,

        LandGrant,

        MetesAndBounds,

        NativeAmericanLandIdentifier,

        RancheroIdentifier,

        TownshipIdentifier,

        Other,
    }
}

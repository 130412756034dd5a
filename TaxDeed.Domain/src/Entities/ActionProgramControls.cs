using System;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Collection of Action Items for the Action Program
    /// </summary>
    public enum ActionProgramControls
    {
        //0
        AfterAuction = 0,
        //1
        ReAdvertise,
        //2
        LandAvailable,
        //3
        StruckToApplicant,
        //4
        ReAdvertiseDeposit,
        //5
        SurplusClerkandMailFees,
        //6
        readdallcasefees,
        // Matched by name against ActionHeader.ProgramControl.
        Bid, LandsSale, PostponedDatePostedOnWebsite, Published, Redeemed, SatisfiedInFull, TaxDeedMailing, Struck, StruckOffFees,
    }
}

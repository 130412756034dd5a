using System;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Summary description for AccountingLink.
    /// </summary>
    public enum AccountingLinkType
	{		
		/// <summary>
		/// DoNothing = 0 is the default for an unset value.
		/// </summary>
		DoNothing				=0,
		UpdateCheckNumberAndDate=1,
		Void					=2,
		Change					=UpdateCheckNumberAndDate,
		CommentOnly				=DoNothing
	}
}

/*
 * Holds a post date, cashier id and override flag. CreateNew fills all three, and
 * CreateNewNotOverriden sets only the flag, leaving the date and cashier at their defaults.
 */
using System;

namespace TaxDeed.Domain.Entities
{
    public class PostDateOverride
	{
		public DateTime PostDate { get; set; }

		public long CashierID { get; set; }

		public bool Overriden { get; set; }

		public int PostingRule { get; set; }

		/// <summary>
		/// PostingRule is not assigned here and stays 0.
		/// </summary>
		public static PostDateOverride CreateNew(DateTime postDate, long cashierID, bool overrided)
		{
			PostDateOverride postDateOverride = new PostDateOverride();
			postDateOverride.Overriden = overrided;
			postDateOverride.PostDate = postDate;
			postDateOverride.CashierID = cashierID;
			return postDateOverride;
		}

		public static PostDateOverride CreateNewNotOverriden()
		{
			PostDateOverride postDateOverride = new PostDateOverride();
			postDateOverride.Overriden = false;
			return postDateOverride;
		}
	}
}

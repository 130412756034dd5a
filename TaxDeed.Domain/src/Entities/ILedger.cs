/*
 * A read-only view of one ledger line: its date, party, note, credit and debit amounts, type code,
 * description and receipt GL entries.
 */
using System;
using System.Collections.ObjectModel;

namespace TaxDeed.Domain.Entities
{
	/// <summary>
	/// Summary description for ILedger.
	/// </summary>
    public interface ILedger
	{
		DateTime LedgerDate{ get;}
		String LedgerParty{ get;}
		String LedgerNote{get;}
		decimal LedgerCredit{ get;}
		decimal LedgerDebit{ get;}
		int LedgerType { get; }
		String LedgerDescription{ get;}
		ObservableCollection<ReceiptGL> GLs { get; }
	}
}

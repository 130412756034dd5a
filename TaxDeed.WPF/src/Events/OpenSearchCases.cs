/*
 * Prism aggregator event carrying a list of search results plus an index into it. The payload
 * keeps the caller's list reference, so later changes to that list show through.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.Events
{
    #region OpenSearchCases
	public class OpenSearchCases : CompositePresentationEvent<OpenSearchCasesPayload>
	{
        public OpenSearchCases()
		{
		}
	}

    public class OpenSearchCasesPayload
    {
        public OpenSearchCasesPayload(List<SearchResult> data, int index)
        {
            Data = data;
            Index = index;
        }

        public List<SearchResult> Data { get; set; }
        public int Index { get; set; }
    }
    #endregion
}

/*
 * Declares case and task searches through their own filter types, plus zip code lookup by a
 * zipcode string or a parameterless FL list.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface ISearchService
	{
		List<SearchResult> GetSearchResults(SearchFilter searchFilter);
		List<TaskSearchResult> GetTaskSearchResults(TaskSearchFilter filter);
		void Init(long loggedinUserId);
		List<ZipCode> GetZipCodes(string zipcode);
		List<ZipCode> GetFLZipCodes();
	}
}

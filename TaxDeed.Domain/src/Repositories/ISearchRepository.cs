/*
 * Search queries set up by Init with a user id. Filtered searches return results or task results,
 * zip codes can be matched by a string, and a separate call lists FL zip codes.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ISearchRepository
    {
        List<SearchResult> GetSearchResults(SearchFilter searchFilter);
        void Init(long loggedinUserId);

        List<ZipCode> GetZipCodes(string zipcode);
        List<ZipCode> GetFLZipCodes();
        List<TaskSearchResult> GetTaskSearchResults(TaskSearchFilter filter);
    }
}

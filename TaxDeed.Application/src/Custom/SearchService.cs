/*
 * Runs property and task searches through the search repository, after loading all settings into a
 * retriever attached to the filter. It also rewrites user-typed case numbers into the configured
 * format. The static formatter splits the input on a dash, pads the sequence part through
 * GetFormattedSeq, widens or shortens the year, and orders the parts the way year and seq appear
 * in the format. A year the user left out is filled with the current year.
 */
using System.Collections.Generic;
using System;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.Application.Custom
{
    public class SearchService : ISearchService
    {
        private ISearchRepository _searchRepository;
        private ISettingRepository _settingRepository;

		private long _loggedinUserId;

        public SearchService(ISearchRepository searchRepository, ISettingRepository settingRepository)
        {
            this._searchRepository = searchRepository;
            this._settingRepository = settingRepository;
        }

		public void Init(long loggedinUserId)
        {
			_loggedinUserId = loggedinUserId;
			_searchRepository.Init(loggedinUserId);
			_settingRepository.Init(loggedinUserId);
        }
		#region Query Methods
        public List<ZipCode> GetFLZipCodes()
        {
            return _searchRepository.GetFLZipCodes();
        }
        
        public List<ZipCode> GetZipCodes(string zipcode)
        {
            return _searchRepository.GetZipCodes(zipcode);
        }

        /// <summary>
        /// Settings are reloaded from the repository on every search call.
        /// </summary>
        public List<SearchResult> GetSearchResults(SearchFilter searchFilter)
        {
            var settings = _settingRepository.GetAll();
            Setting.Retriever settingRetriever = new Setting.Retriever(settings);
            searchFilter.Settings = settingRetriever;


            // Case numbers are reformatted only for case-number searches that request it. A
            // leading backslash skips formatting, and all leading backslashes are stripped, so the
            // rest is searched exactly as typed.
            if (searchFilter.SearchType == SearchTypeEnum.CaseNumber && searchFilter.FormatCaseNumberForSearch)
            {
                #region "TempFormatCaseNumber"
                if (searchFilter.CaseNumber.StartsWith("\\"))
                {
                    //leading backslash: search the case number as entered
                    searchFilter.CaseNumber = searchFilter.CaseNumber.TrimStart('\\');
                }
                else
                {

                    var cnFormatSetting = settingRetriever.GetCaseNumberFormat();

                    var formattedCaseNumber = GetFormattedCaseNumber(searchFilter.CaseNumber, cnFormatSetting);

                    TraceLogging.LogInfo("CaseNumber Format: Orig=" + searchFilter.CaseNumber + " Formatted=" + formattedCaseNumber);

                    searchFilter.CaseNumber = formattedCaseNumber;
                }
                #endregion
            }

            // The result cap always comes from the MaxSearchResults setting and overwrites any
            // value the caller put on the filter.
            searchFilter.MaxRecords = searchFilter.Settings.MaxSearchResults;

            return _searchRepository.GetSearchResults(searchFilter);
        }

        /// <summary>
        /// Task searches get the same settings retriever, but no case-number handling and no result
        /// cap here.
        /// </summary>
        public  List<TaskSearchResult> GetTaskSearchResults(TaskSearchFilter filter)
        {
            var settings = _settingRepository.GetAll();
            Setting.Retriever settingRetriever = new Setting.Retriever(settings);
            filter.Settings = settingRetriever;

            return _searchRepository.GetTaskSearchResults(filter);
        }



        #region Statics For Run At ANY TIME of logic
        /// <summary>
        /// The format is matched case-insensitively by substring. A dash in it selects the split
        /// path, the relative position of "year" and "seq" sets the order, and "2dyear" asks for a
        /// two-digit year. Example: format {year}-{6dseq} with input 23-45 gives 2023-000045.
        /// </summary>
        public static string GetFormattedCaseNumber(string input, string format)
        {
            string output = input;

            string year = "";
            string seq = "";


            if (format.IndexOf("-") > -1)
            {
                var tempCaseInputSplit = input.Split('-');

                // The input has exactly one dash. The part on the year side of the format is taken
                // as the year and the other part as the sequence.
                if (tempCaseInputSplit.Length == 2)
                {
                    if (format.ToLower().IndexOf("year") < format.ToLower().IndexOf("seq"))
                    {
                        year = tempCaseInputSplit[0];
                        seq = SearchService.GetFormattedSeq(tempCaseInputSplit[1], format);

                        // Without 2dyear, one- and two-digit years are widened into the 2000s (9
                        // becomes 2009, 23 becomes 2023), and other lengths are left alone. With
                        // 2dyear, any year that is not already two characters long is reduced with
                        // Right(2).
                        if (year.Length != 4 && format.ToLower().IndexOf("2dyear") == -1)
                        {
                            if (year.Length == 2)
                            {
                                //23--->2023

                                year = "20" + year;
                            }
                            if (year.Length == 1)
                            {
                                //3--->2003

                                year = "200" + year;
                            }

                        }
                        else if (year.Length != 2 && format.ToLower().IndexOf("2dyear") > -1)
                        {
                            year = year.Right(2);
                        }

                        output = year + "-" + seq;
                    }
                    else
                    {
                        // Same handling for formats with the sequence first, e.g. {6dseq}-{year}
                        // with 45-23 gives 000045-2023.
                        year = tempCaseInputSplit[1];
                        seq = SearchService.GetFormattedSeq(tempCaseInputSplit[0], format);

                        if (year.Length != 4 && format.ToLower().IndexOf("2dyear") == -1)
                        {
                            if (year.Length == 2)
                            {
                                //23--->2023

                                year = "20" + year;
                            }
                            if (year.Length == 1)
                            {
                                //3--->2003

                                year = "200" + year;
                            }

                        }
                        else if (year.Length != 2 && format.ToLower().IndexOf("2dyear") > -1)
                        {
                            year = year.Right(2);
                        }

                   

                        output = seq + "-" + year;
                    }
                }
                else
                {
                    //handle change of format and case saved prior
                    if (format.ToLower().IndexOf("2dyear") == -1)
                    {
                        year = DateTime.Now.ToString("yyyy");
                    }
                    else
                    {
                        year = DateTime.Now.ToString("yy");
                    }

                    // Here the input had no dash, or several, so the whole input is treated as the
                    // sequence and the current year is supplied. For example, 45 with
                    // {year}-{6dseq} becomes the current four-digit year, a dash and 000045.
                    if (format.ToLower().IndexOf("year") < format.ToLower().IndexOf("seq"))
                    {
                        output = year + "-" + SearchService.GetFormattedSeq(output, format);
                    }
                    else
                    {
                        output = SearchService.GetFormattedSeq(output, format) + "-" + year;
                    }
                }

          
            }
            else
            {
                // Formats without a dash join year and sequence directly. For example,
                // {2dyear}{5dseq} with 45 gives the current two-digit year followed by 00045.
                if (format.ToLower().IndexOf("2dyear") == -1)
                {
                    year = DateTime.Now.ToString("yyyy");
                }
                else
                {
                    year = DateTime.Now.ToString("yy");
                }
                //input SERIALNumber
                if (format.ToLower().IndexOf("year") < format.ToLower().IndexOf("seq"))
                {
                    output = year + SearchService.GetFormattedSeq(input, format);
                }
                else
                {
                    output = SearchService.GetFormattedSeq(input, format) + year;
                }
            }

            return output;
        }
        public static string GetFormattedSeq(string seq, string format)
        {
            string output = "";

            long outseq = 0;

            // Non-numeric input comes back unchanged. Numeric input is reparsed, which drops
            // leading zeros before padding, so 007 with {seq} gives 7.
            if (!long.TryParse(seq, out outseq))
            {
                return seq;
            }


            // Each token is checked in turn, and a later match overwrites an earlier one. Padding
            // sets only a minimum width, so 123456 with {4dseq} stays 123456. Numeric input with
            // no recognised token yields an empty string.
            if (format.ToLower().IndexOf("{seq}") > -1)
            {
                output = outseq.ToString();
            }


            if (format.ToLower().IndexOf("{1dseq}") > -1)
            {
                output = outseq.ToString("0");
            }
            if (format.ToLower().IndexOf("{2dseq}") > -1)
            {
                output = outseq.ToString("00");
            }
            if (format.ToLower().IndexOf("{3dseq}") > -1)
            {
                output = outseq.ToString("000");
            }
            if (format.ToLower().IndexOf("{4dseq}") > -1)
            {
                output = outseq.ToString("0000");
            }
            if (format.ToLower().IndexOf("{5dseq}") > -1)
            {
                output = outseq.ToString("00000");
            }
            if (format.ToLower().IndexOf("{6dseq}") > -1)
            {
                output = outseq.ToString("000000");
            }
            if (format.ToLower().IndexOf("{7dseq}") > -1)
            {
                output = outseq.ToString("0000000");
            }
            if (format.ToLower().IndexOf("{8dseq}") > -1)
            {
                output = outseq.ToString("00000000");
            }
            if (format.ToLower().IndexOf("{9dseq}") > -1)
            {
                output = outseq.ToString("000000000");
            }
            if (format.ToLower().IndexOf("{10dseq}") > -1)
            {
                output = outseq.ToString("0000000000");
            }
            if (format.ToLower().IndexOf("{11dseq}") > -1)
            {
                output = outseq.ToString("00000000000");
            }
            if (format.ToLower().IndexOf("{12dseq}") > -1)
            {
                output = outseq.ToString("000000000000");
            }

            return output;
        }
        #endregion




		#endregion



    }
}

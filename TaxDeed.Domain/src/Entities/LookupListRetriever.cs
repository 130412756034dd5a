/*
 * Answers queries over an in-memory list of LookupList entries handed to the constructor. The
 * combo methods match ListName case-insensitively after trimming and return ListValue texts, with
 * an alias for the states token and a fallback that splits pipe-delimited inline lists through
 * GetDropDownList. GetLookups returns whole entries instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace TaxDeed.Domain.Entities
{
    using TaxDeed.Infrastructure.CrossCutting.Utilities;

    public class LookupListRetriever
    {
        /// <summary>
        /// Kept by reference, so later changes to the caller's list show up in every query.
        /// </summary>
        List<LookupList> _lists;

        public LookupListRetriever(List<LookupList> lists)
        {
            _lists = lists;
        }

        public List<LookupList> GetEndorsementImageLookups()
        {
            // A null ListName is skipped because the null-conditional result is null, not true;
            // the prefix match is case-sensitive.
            return _lists.Where(x => x.ListName?.StartsWith("EndorsementImage.") == true).ToList();
        }

        public List<String> GetComboItems(string listName)
        {
            var items = new List<String>();
            if (listName.IsEmpty()) return items;

            // The inline states token, in any case and with surrounding spaces, is redirected to
            // the stored STATES list.
            if (listName.NullSafeTrim().ToLower() == "{ComboList}{States}".ToLower())
            {
                listName = "STATES";
            }

            foreach (var item in (from t in _lists where t.ListName.NullSafeTrim().ToLower() == listName.NullSafeTrim().ToLower() orderby t.ListValue select t))
            {
                items.Add(item.ListValue);
            }
            // && binds tighter than ||, so this reads as (no matches and a {combolist} prefix) or
            // any pipe in the name. A name containing a pipe therefore always takes
            // GetDropDownList's result, even when stored entries matched.
            if (items.Count == 0 && listName.NullSafeTrim().ToLower().StartsWith("{combolist}") || listName.Contains("|"))
            {
                items = GetDropDownList(listName);
            }

            return items;
        }

        public List<String> GetActiveComboItems(string listName)
        {
            List<String> items = new List<string>();
            if (listName.IsEmpty()) return items;


            //Added becuase State abbreviations are differnt than states in Status table.
            if ("{ComboList}{States}".ToLower() == listName.NullSafeTrim().ToLower())
            {
                listName = "STATES";
            }

            // Only entries with Active true pass (null counts as false). They are sorted by
            // DisplayOrder, with null as 0, and then by ListValue.
            foreach (var item in (from t in _lists
                  where t.Active.GetValueOrDefault() && t.ListName.NullSafeTrim().ToLower() == listName.NullSafeTrim().ToLower()
                  orderby t.DisplayOrder.GetValueOrDefault(), t.ListValue
                  select t))
            {
                items.Add(item.ListValue);
            }

            if (items.Count == 0 && listName.NullSafeTrim().ToLower().StartsWith("{combolist}") || listName.Contains("|"))
            {
                items = GetDropDownList(listName);
            }

            return items;
        }

        public List<LookupList> GetLookups(string listName)
        {
            // Culture-aware and case-insensitive but not trimmed, unlike the combo methods, so "
            // STATES" does not match "STATES".
            return _lists.Where(x => CultureInfo.CurrentCulture.CompareInfo.Compare(listName, x.ListName, CompareOptions.IgnoreCase) == 0).ToList();           
        }

        /// <summary>
        /// Splits an inline list. For "{ComboList} A|B|" it trims, removes the exact-case
        /// {ComboList} token, strips outer spaces and pipes, and splits on pipes, giving "A" and
        /// "B". Spaces inside items are kept.
        /// </summary>
        public List<string> GetDropDownList(string value)
        {
            try
            {
                List<string> theList = new List<string>();
                string val = value;
                // Text without a pipe is not treated as an inline list, and an empty list comes
                // back.
                if (!String.IsNullOrEmpty(val) && val.Contains("|"))
                {
                    val = val.Trim().Replace("{ComboList}", "").Trim(new char[] { ' ', '|' });
                    return val.Split('|').ToList<string>();
                }
                return theList;
            }
            catch (Exception ex)
            {
                // An exception becomes a one-item list holding its message, so callers always get
                // a list back.
                return new List<string>() { ex.Message };
            }
        }

    }
}

/*
 * Extension methods shared by the list view models for searching by name and restricting to a
 * business unit; both return lazy sequences that callers turn into lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;

namespace SafetyProduct.ViewModels
{
    public static class SearchFilter
    {
        public static IEnumerable<T> WhereNameContains<T>(this IEnumerable<T> items, string searchText, Func<T, string> name)
        {
            // Blank or whitespace search text returns the input unchanged rather than an empty
            // result.
            if (string.IsNullOrWhiteSpace(searchText)) return items;
            var query = searchText.Trim().ToLowerInvariant();
            // Matching is a case-insensitive substring test on the trimmed text; " emp " matches
            // "Employee", and items whose name is null never match.
            return items.Where(item => name(item)?.ToLowerInvariant().Contains(query) ?? false);
        }

        public static IEnumerable<T> InBusinessUnit<T>(this IEnumerable<T> items, int businessUnitId) =>
            businessUnitId == 0 ? items : items.Where(item => !(item is IBusinessUnit unit) || unit.BusinessUnitId == businessUnitId);
    }
}

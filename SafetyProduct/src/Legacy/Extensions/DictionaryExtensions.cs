/*
 * Builds a new dictionary holding only the entries the predicate accepts and leaves the input
 * unchanged. By default it keeps entries with non-null values, so {a:1, b:null} becomes {a:1}.
 */
using System;
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Extensions
{
    public static class DictionaryExtensions
    {
        public static Dictionary<T, U> RemoveValues<T, U>(this Dictionary<T, U> value, Predicate<KeyValuePair<T, U>>emptyVerifier=null)
        {
            if (emptyVerifier == null) {
                emptyVerifier = kV =>kV.Value!=null;
            }

            Dictionary<T, U> filteretValue = new Dictionary<T, U>();

            foreach (KeyValuePair<T, U> itemValue in value)
            {
                if (emptyVerifier(itemValue))
                    filteretValue.Add(itemValue.Key, itemValue.Value);
            }

            return filteretValue;
        }
    }
}

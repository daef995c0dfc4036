/*
 * General helpers: bulk-adding to collections, turning a stream into Base64, converting an int to
 * an enum with a fallback, and labelling incident types. Others parse yes/no text, integers and
 * dictionary lookups leniently, run tasks without awaiting, and cast the Application to a derived
 * type. The parsing and conversion helpers return a default value instead of throwing on bad
 * input.
 */
using System.Collections.Generic;
using System.IO;
using SafetyProduct.Resources;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SafetyProduct.Enums;

namespace SafetyProduct
{
    public static class OtherExtensions
    {
        /// <summary>
        /// Adds items one at a time, so CollectionChanged fires once per item; a null items
        /// sequence adds nothing.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// A null items sequence is treated as empty.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items ?? Array.Empty<T>())
                list.Add(item);
        }

        //Extensions for Stream objects
        public static string ConvertToBase64FromStream(this Stream stream)
        {
            // Copies from the stream's current position to its end; the stream is neither rewound
            // nor disposed. Any exception is swallowed, so both a failure and an empty stream
            // return an empty string.
            byte[] imageAsBytes = null;
            string imageAsBytesString = string.Empty;
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    imageAsBytes = memoryStream.ToArray();
                }
                imageAsBytesString = Convert.ToBase64String(imageAsBytes);
            }
            catch
            {
            }
            return imageAsBytesString;
        }
        //Extensions for Enum objects

        public static TEnum ToEnum<TEnum>(this int val, TEnum? defaultValue = default)
                where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            // A non-enum TEnum gives default. Example with an enum defining 1 and 2: 2 returns
            // that member, while 7 returns defaultValue when given, otherwise default(TEnum), the
            // zero value, which need not be a defined member.
            if (!typeof(TEnum).IsEnum) { return default; }
            if (Enum.IsDefined(typeof(TEnum), val)) { return (TEnum)Enum.ToObject(typeof(TEnum), val); }
            if (defaultValue.HasValue) { return defaultValue.Value; }
            return default;
        }

        /// <summary>
        /// Wraps a non-nullable default, so it is always the result for undefined values.
        /// </summary>
        public static TEnum ToEnum<TEnum>(this int val, TEnum defaultValue)
                where TEnum : struct, IComparable, IFormattable, IConvertible => val.ToEnum((TEnum?)defaultValue);

        public class IncidentType
        {
            public string IncidentName { get; set; }
            public int? IncidentTypeCode { get; set; }

            public IncidentType(string name, int? code)
            {
                IncidentName = name;
                IncidentTypeCode = code;
            }
            /// <summary>
            /// Returns the name so lists and pickers display it.
            /// </summary>
            public override string ToString()
            {
                return IncidentName;
            }
        }

        public static string GetIncidentTypeName(this int val)
        {
            string result = string.Empty;
            // Example: 2 gives Incident, while 0, 1 and any unlisted value all give CloseCall.
            switch (val)
            {
                case 1:
                    result = LocalizationStrings.CloseCall;
                    break;
                case 2:
                    result = LocalizationStrings.Incident;
                    break;
                case 3:
                    result = LocalizationStrings.MakeUsBetter;
                    break;
                default:
                    result = LocalizationStrings.CloseCall;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Trims and parses case-insensitively. IsDefined rejects numeric text such as "99" that
        /// TryParse accepts, and null or unknown text falls back to IDontKnow.
        /// </summary>
        public static YesNoDecisionEnumeration AsYesNoDecision(this string value) =>
            Enum.TryParse(value?.Trim(), true, out YesNoDecisionEnumeration d) && Enum.IsDefined(d) ? d : YesNoDecisionEnumeration.IDontKnow;

        /// <summary>
        /// A null dictionary, null key or missing key returns default(TValue).
        /// </summary>
        public static TValue GetValueSafe<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) =>
            dict != null && key != null && dict.TryGetValue(key, out var value) ? value : default;

        /// <summary>
        /// Null or non-numeric text gives null; "12" gives 12.
        /// </summary>
        public static int? ToNullableInt(this string value) => int.TryParse(value, out var i) ? i : null;

        /// <summary>
        /// Reading Exception marks a fault as observed, so it is not reported as unobserved; the
        /// exception is then discarded, and a null task is ignored.
        /// </summary>
        public static void WithoutAwait(this Task task) => task?.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);

        /// <summary>
        /// A plain cast: it throws InvalidCastException when the application is not a T.
        /// </summary>
        public static T As<T>(this Xamarin.Forms.Application app) where T : Xamarin.Forms.Application => (T)app;
    }
}

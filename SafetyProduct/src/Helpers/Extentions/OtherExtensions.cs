/*
 * Small extension helpers: integer-to-Yes/No text, downloading a URL's content as base64, and
 * wrapping text in a minimal HTML page.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SafetyProduct.Helpers.Extentions
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// Covert integer value to yes no string value
        /// </summary>
        /// <returns>Yes or No</returns>
        /// <param name="value">IntValue</param>
        public static string ToYesNoString(this int value)
        {
            string resultString = string.Empty;

            // 0 - Yes
            // 1 - No

            if (value == 0)
            {
                resultString = "Yes";
            }
            else
            {
                resultString = "No";
            }

            return resultString;
        }
    }

    public static class StringExtension
    {
        public static async Task<string> ToBase64FromUrlAsync(this string url)
        {
            // The body is read and encoded whatever the response's status code, so an error
            // response's content is returned in the same way.
            var client = new HttpClient();
            return Convert.ToBase64String(await (await client.GetAsync(url)).Content.ReadAsByteArrayAsync());
        }

        public static string ConvertToHtml(this string text)
        {
            // Removes the space after each '<', so "< b>" becomes "<b>" and is parsed as a tag
            // inside the page body; a null text throws.
            text = text.Replace("< ", "<");
            return $"<!DOCTYPE html><html><head></head><body>{text}</body></html>";
        }
    }
}

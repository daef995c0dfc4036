/*
 * Decodes a base64 string into a new MemoryStream over its bytes, returns null for null or empty
 * input, and lets malformed base64 throw FormatException.
 */
using System;
using System.IO;

namespace SafetyProduct.Helpers
{
    public static class StreamHelper
    {
        public static MemoryStream GetMemoryStreamFromBase64(string base64String)
        {
            if (!string.IsNullOrEmpty(base64String))
            {
                var bytes = Convert.FromBase64String(base64String);
                var stream = new MemoryStream(bytes);
                return stream;
            }

            return null;
        }
    }
}

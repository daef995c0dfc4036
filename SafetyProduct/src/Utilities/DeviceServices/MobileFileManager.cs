/*
 * Reads a whole file into memory and returns it base64-encoded, or returns null when the path is
 * null, empty or names no existing file.
 */
using System;
using System.IO;
using SafetyProduct.Contracts.Utilities;

namespace SafetyProduct.Utilities.DeviceServices
{
    public class MobileFileManager : IMobileFileManager
    {
        public string GetBase64FromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;
            return Convert.ToBase64String(File.ReadAllBytes(filePath));
        }
    }
}

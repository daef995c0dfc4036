/*
 * Declares reading the file at a path into a Base64 string.
 */
namespace SafetyProduct.Contracts.Utilities
{
    public interface IMobileFileManager
    {
        string GetBase64FromFile(string filePath);
    }
}

/*
 * Contract that stores a byte array under a file name and asynchronously returns a string.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Data.Remote.Services.SavePdfFileService
{
    public interface ISaveAndOpenFile
    {
        Task<string> SaveFilesAsync(string filename, byte[] bytes);
    }
}

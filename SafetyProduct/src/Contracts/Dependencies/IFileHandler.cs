/*
 * Declares device file operations: loading injury location text, saving photos and audio from
 * encoded strings, renaming, moving, deleting, and reading a file's bytes.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Dependencies
{
    public interface IFileHandler
    {
        string LoadInjuryLocationsText();
        string SavePhotoFile(string encodedString, string filename);
        Task<string> SaveAudioFileAsync(string encodedString, string filename);
        string RenameFile(string replacePath, string newName);
        void MoveFile(string originPath, string destinationPath);
        void DeleteFile(string filepath);
        byte[] GetBytesOfFile(string filename);
    }
}

/*
 * Declares asynchronous local file and directory operations (copy, create from bytes, delete,
 * clear a directory, create a folder), along with the local storage path and a relative-path
 * helper.
 */
using System.Threading.Tasks;
using Obratra.Mobile.Storage;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface ILocalFileService
    {
        string LocalStoragePath { get; }

        Task ClearDirectory(string directory);

        Task CopyFile(string sourcePath, string destinationPath);

        Task CreateFile(string fileName, byte[] data);

        Task DeleteFile(string filename);

        Task<IFolder> CreateDirectory(string newDirectory);

        string GetRelativePathFromSubFolder(string filePath);
    }
}

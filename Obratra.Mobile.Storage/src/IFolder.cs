using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Obratra.Mobile.Storage
{
    /// <summary>
    /// Provides access to a folder and it's content.
    /// </summary>
    public interface IFolder
    {
        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path to the Folder.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Checks for the existing of the item by path.
        /// </summary>
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets a file from this folder by the given name. The result is declared
        /// nullable under #nullable enable, so callers must check for null before using the file.
        /// The token defaults to none, so callers may omit cancellation.
        /// </summary>
        Task<IFile?> GetFileAsync(string name, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Creates a new folder below the current one.
        /// </summary>
        /// <param name="desiredName">Name of the new folder.</param>
        /// <param name="option">Determines what happens if a folder with the same name already exists.</param>
        Task<IFolder?> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Enumerates the files contained directly in the current folder.
        /// </summary>
        /// <param name="token">Use this to cancel the async operation.</param>
        /// <returns>The contained files.</returns>
        Task<IEnumerable<IFile>> GetFilesAsync(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Creates a new file in this folder.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="collisionOptions">Determines what to do if a file with the same name already exists.</param>
        Task<IFile?> CreateFileAsync(string fileName, CreationCollisionOption collisionOptions, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets a folder by folderPath. The result is declared nullable, so a caller must handle
        /// null rather than assume the folder is returned. The token is optional; the default means
        /// the request cannot be cancelled.
        /// </summary>
        Task<IFolder?> GetFolderAsync(string folderPath, CancellationToken token = default(CancellationToken));
    }
}

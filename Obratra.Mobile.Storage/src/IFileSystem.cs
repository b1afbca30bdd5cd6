using System.Threading;
using System.Threading.Tasks;


namespace Obratra.Mobile.Storage
{
    /// <summary>
    /// Provides access to a file system.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Gets the folder where you can read and write files.
        /// </summary>
        IFolder LocalStorage { get; }

        /// <summary>
        /// Gets the folder where you can save files that are to be
        /// shared on a per-user base.
        /// </summary>
        IFolder RoamingStorage { get; }

        /// <summary>
        /// Gets the file at the given path.
        /// </summary>
        /// <param name="path">The path of the file. An absolute path for a stored file.</param>
        /// <param name="cancellationToken">Use this to cancel the request.</param>
        /// <returns>A stored file.</returns>
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the folder at the given path.
        /// </summary>
        /// <param name="path">An absolute path to the folder.</param>
        /// <param name="cancellationToken">Use this to cancel the request.</param>
        /// <returns>A stored folder.</returns>
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        /// <param name="filePath">An absolute path of the file.</param>
        /// <returns>true if the file exists; otherwise false.</returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Gets a value indicating whether the folder exists.
        /// </summary>
        /// <param name="folderPath">An absolute path of the folder.</param>
        /// <returns>true if the folder exists; otherwise false.</returns>
        bool FolderExists(string folderPath);
    }
}

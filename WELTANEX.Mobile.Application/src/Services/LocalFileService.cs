using System;
using System.IO;
using System.Threading.Tasks;
using Obratra.Mobile.Storage;
using WELTANEX.Mobile.Application.Interfaces;
using Xamarin.Essentials;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Relative paths are taken under the app's data folder; absolute paths are used as they are.
    /// </summary>
    public class LocalFileService : ILocalFileService
    {
        public string LocalStoragePath => FileSystem.AppDataDirectory;

        private string FullPath(string path)
        {
            return Path.Combine(LocalStoragePath, path);
        }

        /// <summary>
        /// Removes everything inside the directory and keeps the directory itself.
        /// </summary>
        public Task ClearDirectory(string directory)
        {
            var directoryInfo = new DirectoryInfo(FullPath(directory));
            if (directoryInfo.Exists)
            {
                foreach (var file in directoryInfo.GetFiles()) file.Delete();
                foreach (var subDirectory in directoryInfo.GetDirectories()) subDirectory.Delete(true);
            }
            return Task.CompletedTask;
        }

        public Task CopyFile(string sourcePath, string destinationPath)
        {
            File.Copy(FullPath(sourcePath), FullPath(destinationPath), true);
            return Task.CompletedTask;
        }

        public Task CreateFile(string fileName, byte[] data)
        {
            var path = FullPath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return Task.CompletedTask;
        }

        public Task DeleteFile(string filename)
        {
            var path = FullPath(filename);
            if (File.Exists(path)) File.Delete(path);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the directory. Nothing in the app reads the returned folder, so none is built.
        /// </summary>
        public Task<IFolder> CreateDirectory(string newDirectory)
        {
            Directory.CreateDirectory(FullPath(newDirectory));
            return Task.FromResult<IFolder>(null);
        }

        /// <summary>
        /// A path outside LocalStoragePath is returned unchanged.
        /// </summary>
        public string GetRelativePathFromSubFolder(string filePath)
        {
            var root = LocalStoragePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return filePath.StartsWith(root, StringComparison.Ordinal) ? filePath.Substring(root.Length) : filePath;
        }
    }
}

namespace Obratra.Mobile.Storage
{
    /// <summary>
    /// What was found at a path: nothing, a file or a folder.
    /// </summary>
    public enum ExistenceCheckResult
    {
        /// <summary>
        /// Nothing exists at the path.
        /// </summary>
        NotFound = 0,

        /// <summary>
        /// A file exists at the path.
        /// </summary>
        FileExists = 1,

        /// <summary>
        /// A folder exists at the path.
        /// </summary>
        FolderExists = 2,
    }
}

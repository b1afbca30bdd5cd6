namespace Obratra.Mobile.Storage
{
    /// <summary>
    /// What to do when a file or folder is created under a name that already exists. Values 0
    /// and 1 match NameCollisionOption.
    /// </summary>
    public enum CreationCollisionOption
    {
        /// <summary>
        /// The existing file or folder is replaced.
        /// </summary>
        ReplaceExisting = 0,

        /// <summary>
        /// A unique name is generated for the new file or folder.
        /// </summary>
        GenerateUniqueName = 1,

        /// <summary>
        /// The creation fails.
        /// </summary>
        FailIfExists = 2,

        /// <summary>
        /// The existing file or folder is opened instead.
        /// </summary>
        OpenIfExists = 3,
    }
}

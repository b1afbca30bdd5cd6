namespace Obratra.Mobile.Storage
{
    /// <summary>
    /// Explicit values 0 and 1 keep each member's number fixed, so an int cast to this enum maps to
    /// the same option even if members are reordered.
    /// </summary>
    public enum NameCollisionOption
    {
        /// <summary>
        /// If a file or folder with the desired name already exists, it will be replaced.
        /// </summary>
        ReplaceExisting = 0,

        /// <summary>
        /// If a file or folder with the desired name already exists, a unique name will be generated.
        /// </summary>
        GenerateUniqueName = 1,
    }
}

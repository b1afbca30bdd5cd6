namespace Obratra.Mobile.DocumentCache
{
    /// <summary>
    /// Settings of the document cache.
    /// </summary>
    public class DocumentCacheOptions
    {
        /// <summary>
        /// Upper bound in bytes for all files in the cache folder. After a file is fetched, the
        /// least recently accessed other files are removed until the folder fits.
        /// </summary>
        public long MaxCacheSizeInBytes { get; set; } = 200L * 1024 * 1024;
    }
}

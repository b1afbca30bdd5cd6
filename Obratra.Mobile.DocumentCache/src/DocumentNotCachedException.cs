using System;

namespace Obratra.Mobile.DocumentCache
{
    /// <summary>
    /// Thrown when a document's file is not cached and the delegate reports being offline, so it
    /// cannot be fetched.
    /// </summary>
    public class DocumentNotCachedException : Exception
    {
        public DocumentNotCachedException(string message) : base(message)
        {
        }
    }
}

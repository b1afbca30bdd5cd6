/*
 * Holds a file's identifier, extension, size and last-modified time as plain settable properties.
 */
using System;

namespace Obratra.Mobile.DocumentCache
{
    public class Document
    {
        public Guid FileId { get; set; }
        public string Extension { get; set; }
        public long Size { get; set; }
        public DateTime ModifiedTime { get; set; }
    }
}

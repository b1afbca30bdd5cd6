using System;
using Obratra.Mobile.DocumentCache;

namespace WELTANEX.Mobile.Application.Models
{
    /// <summary>
    /// Document cache key: the cached file plus the document, revision and context it was read
    /// through.
    /// </summary>
    public class WeltanexDocument : Document
    {
        public Guid DocumentContainerId { get; set; }

        public Guid RevisionId { get; set; }

        public Guid CurrentContextID { get; set; }
    }
}

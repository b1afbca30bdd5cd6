using System;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A document, summarised or in full; ParentID is the container holding it.
    /// </summary>
    public interface IDocument : IEntity
    {
        string Description { get; }

        Guid ParentID { get; }
    }
}

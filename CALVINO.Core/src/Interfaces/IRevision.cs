using System;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A revision of a document; its Name is its Reference.
    /// </summary>
    public interface IRevision : IEntity
    {
        string Reference { get; }

        DateTime DateCreated { get; }
    }
}

using System;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A Post is an individual item in the Dialog
    /// </summary>
    public interface IPost : IEntity
    {
        // Dates
        DateTime DatePosted { get; set; }

        /// <summary>
        /// A text reference, kept separate from the Guid ID.
        /// </summary>
        string Reference { get; set; }
    }
}

using System;
using CALVINO.Core.Models;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// An entity represents a file on the file system, a task, a discussion etc.
    /// It is a base class for all the different
    /// types of posts etc.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// The Id for this entity.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// The Name of this entity. i.e. filename or task/discussion name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The entity kind. Only members that carry an EnumRawValue have a string form.
        /// </summary>
        EntityType EntityType { get; }
    }
}

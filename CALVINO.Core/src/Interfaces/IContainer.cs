using CALVINO.Core.Models;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// Represents a Site or Folder.
    /// </summary>
    public interface IContainer : IEntity
    {
        /// <summary>
        /// Container kind. Callers pass this into RetrieveContainerContentsAsync together with the
        /// container's ID.
        /// </summary>
        ContainerType ContainerType { get; }
    }
}

using System;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A contact in a container's directory, with the organisation it belongs to.
    /// </summary>
    public interface IContact : IEntity
    {
        bool IsRevoked { get; }

        Guid OrganisationID { get; }

        string OrganisationName { get; }
    }
}

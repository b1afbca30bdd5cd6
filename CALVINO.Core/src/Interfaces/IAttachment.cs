/*
 * Declares an attachment entity, located by header id, header-item id and integer type.
 */
using System;
using CALVINO.Core.Models;

namespace CALVINO.Core.Interfaces
{
    public interface IAttachment : IEntity
    {
        // Ids
        Guid HeaderID { get; }
        Guid HeaderItemID { get; }

        int Type { get; }
    }
}

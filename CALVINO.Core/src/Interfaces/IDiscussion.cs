/*
 * A discussion entity with a description and a settable modification time.
 */
using System;

namespace CALVINO.Core.Interfaces
{
    public interface IDiscussion : IEntity
    {
        string Description { get; }
        DateTime DateModified { get; set; }
    }
}

/*
 * Exposes one read-only Guid; implementations still provide a public setter.
 */
using System;

namespace CALVINO.DataAccess.Models
{
    public interface ICreateEntityResponse
    {
        Guid EntityID { get; }
    }
}

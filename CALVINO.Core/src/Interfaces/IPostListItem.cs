/*
 * Does not extend IEntity; it carries only a settable id.
 */
using System;

namespace CALVINO.Core.Interfaces
{
    public interface IPostListItem
    {
        Guid ID { get; set; }
    }
}

/*
 * Extends an entity with the listing fields used for container search and inbox results, covering
 * documents, tasks and discussions alike. Apart from the entity members, only IsOverdue and
 * IsClosed are read-only; every other member can be assigned by whoever fills the summary.
 */
using System;

namespace CALVINO.Core.Interfaces
{
    public interface IEntitySummary : IEntity
    {
        string Author { get; set; }

        DateTime DateCreated { get; set; }

        DateTime DateModified { get; set; }

        string Description { get; set; }

        string Extension { get; set; }

        Guid RevisionID { get; set; }

        string RevisionRef { get; set; }

        Guid ParentID { get; set; }

        string ParentName { get; set; }

        int SortOrder { get; set; }

        bool IsOverdue { get; }

        bool IsClosed { get; }

        bool HasBeenRead { get; set; }

        string FormattedRevisionDescription { get; set; }

        /// <summary>
        /// Nullable, unlike the other dates; DateRevised is held as a string.
        /// </summary>
        DateTime? DateDue { get; set; }

        string AssignedTo { get; set; }

        string State { get; set; }

        bool CurrentProfileHasRead { get; set; }

        bool IsARecipient { get; set; }

        string Size { get; set; }

        string Organisation { get; set; }

        string Status { get; set; }

        string DateRevised { get; set; }

        Guid CurrentContextID { get; set; }
    }
}

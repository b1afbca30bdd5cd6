/*
 * Row for one container, linked to its parent by ParentId. Name compares and sorts
 * case-insensitively for ASCII letters, and IsFavourite may be null.
 */
using System;
using SQLite;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Constants;

namespace CALVINO.DataAccess.Repositories.PersistenceModels
{
    public class Container
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public Guid ParentId { get; set; }

        [Collation(AppConstants.NoCaseCollation)]
        public string Name { get; set; }
        public string Description { get; set; }
        public ContainerType ContainerType { get; set; }
        public DateTime DateCreated { get; set; }

        public bool? IsFavourite { get; set; }
    }
}

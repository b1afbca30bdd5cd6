/*
 * Row for a favourite container keyed by ContainerId, so each container has at most one entry;
 * IsFavourite is stored, but FavouriteRepository writes true every time.
 */
using System;
using SQLite;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Constants;

namespace CALVINO.DataAccess.Repositories.PersistenceModels
{
    public class Favourites
    {
        [PrimaryKey]
        public Guid ContainerId { get; set; }

        public string ContainerName { get; set; }
        public string EnterpriseName { get; set; }
        public string SiteName { get; set; }
        public string ProjectName { get; set; }
        public string FullPath { get; set; }

        public bool IsFavourite { get; set; }

        public ContainerType IconType { get; set; }
    }
}

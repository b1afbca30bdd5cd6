/*
 * Plain holder of a favourite container's ID, display names, path and icon type; it has no JSON
 * constructor, so callers fill its properties directly.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Models
{
    public class FavouriteModel
    {
        public FavouriteModel()
        {
        }

        public Guid ContainerId { get; set; }

        public string ContainerName { get; set; }

        public bool IsFavourite { get; set; }

        public string EnterpriseName { get; set; }

        public string SiteName { get; set; }

        public string ProjectName { get; set; }

        public string FullPath { get; set; }

        public ContainerType IconType { get; set; }
    }
}

/*
 * Row for a recent item with the same columns as FavouriteItemModel except the unmapped Selected
 * flag, linked to a UserProfileModel row through UserProfileID.
 */
using System;
using SQLiteNetExtensions.Attributes;
using SQLite;
using CALVINO.DataAccess.Enums;

namespace CALVINO.DataAccess.Models
{
    public class RecentItemModel : IdentityModelBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime DateModified { get; set; }
        public ItemType ItemType { get; set; }
        /// <summary>
        /// ExternalID has no unique constraint, so the same Guid can appear in several rows.
        /// </summary>
        public Guid ExternalID { get; set; }

        /// <summary>
        ///     Maintains the foreign to primary (ID) key map
        /// </summary>
        [ForeignKey(typeof(UserProfileModel))]
        public int UserProfileID { get; set; }

        public string Extension { get; set; }

        public Guid EnterpriseID { get; set; }
    }
}

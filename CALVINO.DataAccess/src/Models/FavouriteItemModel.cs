/*
 * Row for a favourite item, linked to a UserProfileModel row through UserProfileID; ExternalID and
 * EnterpriseID are plain Guid columns with no key constraint.
 */
using System;
using SQLiteNetExtensions.Attributes;
using SQLite;
using CALVINO.DataAccess.Enums;

namespace CALVINO.DataAccess.Models
{
    public class FavouriteItemModel : IdentityModelBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime DateModified { get; set; }
        public ItemType ItemType { get; set; }
        public Guid ExternalID { get; set; }

        /// <summary>
        ///     Maintains the foreign to primary (ID) key map
        /// </summary>
        [ForeignKey(typeof(UserProfileModel))]
        public int UserProfileID { get; set; }

        /// <summary>
        /// Not mapped to a column, so selection state is never saved and reads back as false.
        /// </summary>
        [Ignore]
        public bool Selected { get; set; }

        public string Extension { get; set; }

        public Guid EnterpriseID { get; set; }
    }
}

/*
 * Row recording a home screen kind with an optional context ID, a name and a description, tied to
 * a UserProfileModel row by UserProfileID.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using CALVINO.DataAccess.Enums;

namespace CALVINO.DataAccess.Models
{
    public class HomePageHistoryModel : IdentityModelBase
    {
        public HomeScreenType HomeScreenType { get; set; }
        public Guid? ContextId { get; set; }
        public string Name { get; set; }

        [ForeignKey(typeof(UserProfileModel))]
        public int UserProfileID { get; set; }
        public string Description { get; set; }
    }
}

/*
 * Row holding one user's identity, tokens, home screen choice and per-user child lists. The
 * constructor starts each OneToMany list empty, so callers can add to them without null checks.
 * Relationship properties are not columns, so a plain Table query leaves them empty. Only
 * sqlite-net-extensions relationship calls fill them from child rows' UserProfileID.
 */
using System;
using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;
using SQLite;
using CALVINO.DataAccess.Constants;
using CALVINO.DataAccess.Enums;

namespace CALVINO.DataAccess.Models
{
    public class UserProfileModel : IdentityModelBase
    {
        public UserProfileModel() : base()
        {
            HomePageHistory = new List<HomePageHistoryModel>();
            FavouriteItems = new List<FavouriteItemModel>();
            RecentItems = new List<RecentItemModel>();
            OfflineDocuments = new List<OfflineRevisionModel>();
        }

        public string UserID { get; set; }
        public string Username { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }

        public HomeScreenType HomeScreenType { get; set; }
        public Guid? HomeScreenContextID { get; set; }
        public string HomeScreenContextTitle { get; set; }

        /// <summary>
        /// No cascade options are set on these relationships, so saving a profile does not write
        /// its child rows.
        /// </summary>
        [OneToMany]
        public List<HomePageHistoryModel> HomePageHistory { get; set; }

        [OneToMany]
        public List<FavouriteItemModel> FavouriteItems { get; set; }

        [OneToMany]
        public List<RecentItemModel> RecentItems { get; set; }

        [OneToMany]
        public List<OfflineRevisionModel> OfflineDocuments { get; set; }

        public string Name { get; set; }
        public string Organisation { get; set; }
        public string PasswordHash { get; set; }
        /// <summary>
        /// Stored only; nothing in this class resets or caps the count.
        /// </summary>
        public int FailedOfflineLoginAttempts { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string IdToken { get; set; }
    }
}

/*
 * Event payloads for three notifications: a saved profile, a change to a document's offline flag,
 * and a change to the favourite flag of an item of a given type. All properties are settable and
 * none is validated.
 */
using System;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public class UserProfileSavedEventArgs : EventArgs
    {
        public UserProfileModel Profile { get; set; }
    }

    public class OfflineItemStatusChangedEventArgs : EventArgs
    {
        public Guid DocumentID { get; set; }
        public bool OfflineStatus { get; set; }
    }

    public class FavoriteItemStatusChangedEventArgs : EventArgs
    {
        public Enums.ItemType ItemType { get; set; }
        public Guid ItemID { get; set; }
        public bool ItemStatus { get; set; }
    }
}

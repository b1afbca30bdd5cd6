namespace WELTANEX.Mobile.Application.Models
{
    /// <summary>
    /// One entry of the side menu: the text, the navigation segment and the SVG icon shown for it.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }

        /// <summary>
        /// Navigation segment opened under RootNavigation; null for the spacer entry.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Resource path of the SVG icon.
        /// </summary>
        public string IconSource { get; set; }

        /// <summary>
        /// True for the entry that logs the user out before navigating.
        /// </summary>
        public bool IsLogOut { get; set; }
    }
}

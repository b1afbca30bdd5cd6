/*
 * Builds one resource URI per icon by joining a shared prefix to an SVG file name. As const
 * strings they are fixed at compile time, and view models assign them to icon properties, as the
 * document tree row does with Document.
 */
namespace WELTANEX.Mobile.Application.Utilities
{
    /// <summary>
    /// Paths of the SVG icons embedded under Resources/SVGs, in the form the SVG image loader reads.
    /// </summary>
    public static class SVGResourcePaths
    {
        /// <summary>
        /// Embedded resource names are the default namespace, then the folder path joined with
        /// dots, then the file name, so moving or renaming an SVG means changing this prefix or the
        /// matching constant.
        /// </summary>
        private const string Prefix = "resource://WELTANEX.Mobile.Application.Resources.SVGs.";

        public const string Arrow_back = Prefix + "arrow_back.svg";
        public const string Menu = Prefix + "menu.svg";
        public const string Search = Prefix + "search.svg";
        public const string Close = Prefix + "close.svg";
        public const string Info = Prefix + "info.svg";
        public const string Document = Prefix + "document.svg";
        public const string FavouriteChecked = Prefix + "favourite_checked.svg";
        public const string FavouriteUnchecked = Prefix + "favourite_unchecked.svg";
        public const string Entreprise_menu = Prefix + "entreprise_menu.svg";
        public const string Container = Prefix + "container.svg";
        public const string Favourites = Prefix + "favourites.svg";
        public const string Settings = Prefix + "settings.svg";
        public const string About = Prefix + "about.svg";
        public const string LogOut = Prefix + "log_out.svg";
    }
}

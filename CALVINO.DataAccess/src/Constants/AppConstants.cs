/*
 * Holds a collation name applied to Name columns and three mutable static counts.
 */
namespace CALVINO.DataAccess.Constants
{
    public class AppConstants
    {
        public const string NoCaseCollation = "NOCASE";

        public static int MaxHomePageHistory = 15;
        public static int MaxRecentItems = 15;
        public static int MaxFavouriteItems = 15;
    }
}

/*
 * Home screen kinds stored on profiles and history entries; NotSet is the default.
 */
namespace CALVINO.DataAccess.Enums
{
    public enum HomeScreenType
    {
        NotSet,
        Inbox,
        ProjectSummary,
        ProjectList
    }
}

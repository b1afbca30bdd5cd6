/*
 * Item kinds for recent and favourite entries; NotSet is the default zero.
 */
namespace CALVINO.DataAccess.Enums
{
    public enum ItemType
    {
        NotSet,
        Document,
        Task,
        Discussion
    }
}

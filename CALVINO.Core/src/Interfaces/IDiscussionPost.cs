namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A post in a discussion. Discussion details hold their posts as IPost.
    /// </summary>
    public interface IDiscussionPost : IPost
    {
    }
}

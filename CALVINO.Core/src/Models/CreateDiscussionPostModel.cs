/*
 * Discussion post payload, carrying only the Content inherited from CreatePostModelBase.
 */
namespace CALVINO.Core.Models
{
    public class CreateDiscussionPostModel : CreatePostModelBase
    {
    }
}

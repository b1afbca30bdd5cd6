/*
 * Task post payload that adds a completion percentage and an assignee to the post content.
 */
namespace CALVINO.Core.Models
{
    public class CreateTaskPostModel : CreatePostModelBase
    {
        public int PercentageComplete { get; set; }
        public UserModel AssignedTo { get; set; }
    }
}

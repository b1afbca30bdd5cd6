/*
 * Shared base for post payloads, holding the post's text content.
 */
namespace CALVINO.Core.Models
{
    public abstract class CreatePostModelBase
    {
        public string Content { get; set; }
    }
}

/*
 * Discussion creation payload; every field comes from CreateTaskDiscussionModelBase.
 */
namespace CALVINO.Core.Models
{
    public class CreateDiscussionModel : CreateTaskDiscussionModelBase
    {
    }
}

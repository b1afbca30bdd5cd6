/*
 * Task creation payload: the shared task and discussion fields plus assignee, progress, priority,
 * privacy and notification flags.
 */
namespace CALVINO.Core.Models
{
    public class CreateTaskModel : CreateTaskDiscussionModelBase
    {
        public UserModel AssignedTo { get; set; }
        public int PercentageComplete { get; set; }
        public string Priority { get; set; }
        public bool Private { get; set; }
        public bool SendEmail { get; set; }
        public bool ResponseRequired { get; set; }
        public bool DisableForwarding { get; set; }
    }
}

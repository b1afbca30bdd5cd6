/*
 * Lists the kinds of entity. Members take implicit values from 0 in declaration order, for example
 * Site is 1 and Attachment is 10, so inserting or reordering members changes their numbers.
 */
namespace CALVINO.Core.Models
{
    public enum EntityType
    {
        All,
        [EnumRawValue("SITE")]
        Site,
        [EnumRawValue("DOCUMENT")]
        Document,
        [EnumRawValue("TASKITEM")]
        Task,
        [EnumRawValue("DISCUSSIONITEM")]
        Discussion,
        [EnumRawValue("REVISION")]
        Revision,
        [EnumRawValue("TASKPOST")]
        TaskPost,
        [EnumRawValue("DISCUSSIONPOST")]
        DiscussionPost,
        [EnumRawValue("CONTAINER")]
        Container,
        [EnumRawValue("FILE")]
        File,

        [EnumRawValue("ATTACHMENT")]
        Attachment,
        [EnumRawValue("CONTACT")]
        Contact,
        [EnumRawValue("ORGANISATION")]
        Organisation,
        [EnumRawValue("DISTRIBUTIONFOLDER")]
        DistributionFolder,
        /// <summary>
        /// Folder, like All and Unknown, carries no string tag.
        /// </summary>
        Folder,
        Unknown, 
    }
}

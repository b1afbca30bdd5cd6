/*
 * Holds the permission names used by the models as shared string fields, each value spelled
 * exactly like its field name in upper case with underscores.
 */
namespace CALVINO.Core.Models
{
    public static class Permissions
    {
        /// <summary>
        /// The fields are static but neither readonly nor const, so they are read at run time and
        /// an assignment anywhere would change the value for the whole process.
        /// </summary>
        public static string SEE = "SEE";
        public static string SEE_CONTENT = "SEE_CONTENT";
        public static string AMEND = "AMEND";
        public static string DELETE = "DELETE";
        public static string RESET_PASSWORD = "RESET_PASSWORD";
        public static string INVITE_USERS_TO_MY_ORG = "INVITE_USERS_TO_MY_ORG";
        public static string INVITE_USERS = "INVITE_USERS";
        public static string CREATE_AMEND_GROUPS = "CREATE_AMEND_GROUPS";
        public static string REVISE = "REVISE";
        public static string MANAGE_CONTRACT_TEMPLATES = "MANAGE_CONTRACT_TEMPLATES";
        /// <summary>
        /// MANAGE_MILESTONEMANAGER and MANAGE_MILESTONE_ITEMS are distinct strings, so matching
        /// needs the exact spelling, including where the underscores fall.
        /// </summary>
        public static string MANAGE_MILESTONEMANAGER = "MANAGE_MILESTONEMANAGER";
        public static string CHANGE_ACL = "CHANGE_ACL";
        public static string ADD_CHILD = "ADD_CHILD";
        public static string ADD_MEMBERS = "ADD_MEMBERS";
        public static string ADD_PROFILE = "ADD_PROFILE";
        public static string OVERRIDE = "OVERRIDE";
        public static string SEE_PROFILES = "SEE_PROFILES";
        public static string CREATE_MARKUPS = "CREATE_MARKUPS";
        public static string ADD_STATIC_VC = "ADD_STATIC_VC";
        public static string ADD_DYNAMIC_VC = "ADD_DYNAMIC_VC";
        public static string MANAGE_WORKFLOWS = "MANAGE_WORKFLOWS";
        public static string ADD_CONTAINER = "ADD_CONTAINER";
        public static string AMEND_CONTAINER = "AMEND_CONTAINER";
        public static string DELETE_CONTAINER = "DELETE_CONTAINER";
        public static string MANAGE_FORMS = "MANAGE_FORMS";
        public static string MANAGE_TENDER = "MANAGE_TENDER";
        public static string REVOKE_USERS = "REVOKE_USERS";
        public static string MANAGE_CONTRACTS = "MANAGE_CONTRACTS";
        public static string MANAGE_MILESTONE_ITEMS = "MANAGE_MILESTONE_ITEMS";
    }
}

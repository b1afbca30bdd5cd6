/*
 * Lists the kinds of container, each tagged through EnumRawValue with an upper-case string
 * alongside its explicit integer value.
 */
namespace CALVINO.Core.Models
{
    public enum ContainerType
    {
        /// <summary>
        /// Declared first but numbered 1000, outside the 0 to 16 run of the other tagged members,
        /// so declaration order does not follow numeric order.
        /// </summary>
        [EnumRawValue(rawValue: "SYSTEMROOT")]
        SystemRoot = 1000,
        [EnumRawValue(rawValue: "ENTERPRISE")]
        Enterprise = 0,
        [EnumRawValue(rawValue: "SITE")]
        Site = 1,
        [EnumRawValue(rawValue: "PROJECT")]
        Project = 2,
        [EnumRawValue(rawValue: "DOCUMENTFOLDER")]
        DocumentFolder = 3,
        [EnumRawValue(rawValue: "TASKFOLDER")]
        TaskFolder = 4,
        [EnumRawValue(rawValue: "DISCUSSIONFOLDER")]
        DiscussionFolder = 5,
        [EnumRawValue(rawValue: "DISTRIBUTIONFOLDER")]
        DistributionFolder = 6,
        /// <summary>
        /// Its string starts with REVISABLE, which the member name leaves out, so the two spellings
        /// differ.
        /// </summary>
        [EnumRawValue(rawValue: "REVISABLESTATICVIRTUALCONTAINER")]
        StaticVirtualContainer = 7,
        [EnumRawValue(rawValue: "DYNAMICVIRTUALCONTAINER")]
        DynamicVirtualContainer = 8,
        [EnumRawValue(rawValue: "DIRECTDYNAMICVIRTUALCONTAINER")]
        DirectDynamicVirtualContainer = 9,
        [EnumRawValue(rawValue: "PUBLICDYNAMICVIRTUALCONTAINER")]
        PublicDynamicVirtualContainer = 10,
        [EnumRawValue(rawValue: "PUBLICDIRECTDYNAMICVIRTUALCONTAINER")]
        PublicDirectDynamicVirtualContainer = 11,
        [EnumRawValue(rawValue: "VCFORM")]
        VCForm = 12,
        [EnumRawValue(rawValue: "VCTEAM")]
        VCTeam = 13,
        [EnumRawValue(rawValue: "VCINSPOINT")]
        VCInsPoint = 14,
        [EnumRawValue(rawValue: "VCTEST")]
        VCTest = 15,
        [EnumRawValue(rawValue: "FAVOURITE")]
        Favourite = 16,

        /// <summary>
        /// Carries no string tag, unlike every other member, and sits apart at 9999.
        /// </summary>
        Unknown = 9999
    }
}

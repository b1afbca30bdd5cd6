using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Resources
{
    /// <summary>
    /// Display helpers for containers: names shortened to fit, icons per container type, and which
    /// types are virtual containers.
    /// </summary>
    public static class ContainerHelper
    {
        private const string SvgPrefix = "resource://WELTANEX.Mobile.Application.Resources.SVGs.";

        /// <summary>
        /// True for the dynamic virtual containers, whose documents are kept as attachments.
        /// </summary>
        public static bool IsVCType(ContainerType containerType)
        {
            switch (containerType)
            {
                case ContainerType.DynamicVirtualContainer:
                case ContainerType.DirectDynamicVirtualContainer:
                case ContainerType.PublicDynamicVirtualContainer:
                case ContainerType.PublicDirectDynamicVirtualContainer:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Names longer than max characters are cut and end in "...", the whole staying max long.
        /// </summary>
        public static string GetTruncatedName(string name, int max)
        {
            if (name == null || name.Length <= max)
            {
                return name;
            }

            return name.Substring(0, max - 3) + "...";
        }

        /// <summary>
        /// The SVG resource path of the icon for the container type.
        /// </summary>
        public static string GetIconFilenameForContainerType(ContainerType containerType)
        {
            switch (containerType)
            {
                case ContainerType.Enterprise:
                    return SvgPrefix + "enterprise.svg";
                case ContainerType.Site:
                    return SvgPrefix + "site.svg";
                case ContainerType.Project:
                    return SvgPrefix + "project.svg";
                case ContainerType.Favourite:
                    return SvgPrefix + "favourites.svg";
                case ContainerType.StaticVirtualContainer:
                case ContainerType.DynamicVirtualContainer:
                case ContainerType.DirectDynamicVirtualContainer:
                case ContainerType.PublicDynamicVirtualContainer:
                case ContainerType.PublicDirectDynamicVirtualContainer:
                    return SvgPrefix + "virtual_container.svg";
                default:
                    return SvgPrefix + "folder.svg";
            }
        }
    }
}

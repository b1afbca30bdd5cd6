using System.Linq;
using Prism.Navigation;

namespace Obratra.Mobile.Common.Extensions
{
    /// <summary>
    /// Helpers for navigation parameters.
    /// </summary>
    public static class NavigationParametersExtensions
    {
        /// <summary>
        /// One line for debug output, such as "{title=Home, LogOut=True}"; "{}" when there are no parameters.
        /// </summary>
        public static string ForDebug(this INavigationParameters parameters)
        {
            return "{" + string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}")) + "}";
        }
    }
}

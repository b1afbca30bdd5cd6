/*
 * Declares preparing a file for opening from Prism navigation parameters, yielding a string
 * result.
 */
using System.Threading.Tasks;
using Prism.Navigation;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface INativeViewerFileHelper
    {
        Task<string> PrepareFileForOpeningAsync(INavigationParameters parameters);
    }
}

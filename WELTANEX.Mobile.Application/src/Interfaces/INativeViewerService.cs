/*
 * Declares opening a document described by Prism navigation parameters.
 */
using System.Threading.Tasks;
using Prism.Navigation;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface INativeViewerService
    {
        Task OpenDocumentAsync(INavigationParameters parameters);
    }
}

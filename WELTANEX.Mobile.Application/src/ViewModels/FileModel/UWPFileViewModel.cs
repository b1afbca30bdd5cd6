/*
 * On UWP, writes the image page to disk instead of returning markup. The image is referenced by a
 * path relative to the local file service's subfolder, and the page is saved as UTF-8 under
 * htmlFile. That file path is returned, so callers get a path here but HTML from the base class.
 */
using System.Text;
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.ViewModels.FileModel
{
    public class UWPFileViewModel : FileViewModel
    {
        public UWPFileViewModel(ILocalFileService localFileService) : base(localFileService)
        {
            _localFileService = localFileService;
        }

        public override async Task<string> GetFile(string filePath, string htmlFile = "")
        {
            var relativeFilePath = _localFileService.GetRelativePathFromSubFolder(filePath);
            await _localFileService.CreateFile(htmlFile,
                Encoding.UTF8.GetBytes($"<html><head></head><body><img src=\"{relativeFilePath}\"/></body></html>"));
            
            return htmlFile;
        }
    }
}

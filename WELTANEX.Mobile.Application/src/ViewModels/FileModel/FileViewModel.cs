/*
 * Builds an HTML page that shows a local image scaled to fit the screen, with zoom up to four
 * times, and returns the markup as a string. UWPFileViewModel overrides this to write the page to
 * a file instead.
 */
using System;
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;

namespace WELTANEX.Mobile.Application.ViewModels.FileModel
{
    public class FileViewModel
    {
        protected ILocalFileService _localFileService { get; set; }

        public FileViewModel(ILocalFileService localFileService)
        {
            _localFileService = localFileService;
        }

        public virtual async Task<string> GetFile(string filePath, string htmlFile = "")
        {
            var fileUri = new Uri(filePath).AbsoluteUri;
            var style = "max-width:100%; max-height:100%";

            return $"<html><head><meta name=\"viewport\" content=\"width=device-width, height=device-height, initial-scale=1.0, minimum-scale=1.0, maximum-scale=4.0, user-scalable=yes\"/></head>"
                + $"<body><img src=\"{fileUri}\" style=\"{style}\" /></body></html>";
        }
    }
}

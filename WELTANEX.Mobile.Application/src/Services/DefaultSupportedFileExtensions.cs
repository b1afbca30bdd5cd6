/*
 * Supplies the default file extensions that open in the web view (common image formats) and in the
 * PDF view. The entries are lowercase with no leading dot. Both getters are virtual so subclasses
 * can replace the lists, and each returns the backing list itself.
 */
using System.Collections.Generic;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    public class DefaultSupportedFileExtensions : ISupportedFileExtensions
    {
        private readonly List<string> _allWebViewSupportedExtensions = new List<string>
        {
            "jpg", "png", "gif", "bmp", "jpeg", "tif"
        };

        private readonly List<string> _pdfViewSupportedExtensions = new List<string>
        {
            "pdf"
        };

        public virtual IEnumerable<string> GetWebViewExtensions()
        {
            return _allWebViewSupportedExtensions;
        }

        public virtual IEnumerable<string> GetPdfViewExtensions()
        {
            return _pdfViewSupportedExtensions;
        }
    }
}

using System.Collections.Generic;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Defines expected and handled file extensions for the mobile product(s)
    /// When navigating to the document viewer, these lists are used to determine 
    /// which view-logic to bind to (also determines native viewer)
    /// </summary>
    public interface ISupportedFileExtensions
    {
        /// <summary>
        /// Extensions shown in the web view; anything in neither list has no built-in viewer.
        /// </summary>
        IEnumerable<string> GetWebViewExtensions();
        /// <summary>
        /// Extensions shown in the PDF viewer.
        /// </summary>
        IEnumerable<string> GetPdfViewExtensions();
    }
}

using Prism.Navigation;

namespace WELTANEX.Mobile.Application.Models
{
    /// <summary>
    /// Payload of MasterNavigationRequestEvent: the path and parameters the main page navigates to.
    /// </summary>
    public class MasterNavigationRequestInfo
    {
        public string Uri { get; set; }

        public INavigationParameters NavParams { get; set; }
    }
}

using Prism.Events;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Asks the main page to show ChangeEnterprise in a new RootNavigation, which leaves no back
    /// stack. The request is posted to the main thread, so it takes effect after a navigation under way
    /// (one whose page asks for it while being shown) has set the main page's Detail.
    /// </summary>
    public class MasterNavigationService : IMasterNavigationService
    {
        private readonly IEventAggregator _eventAggregator;

        public MasterNavigationService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void NavigateToChooseEnterpriseClearingBackStack()
        {
            Device.BeginInvokeOnMainThread(() => _eventAggregator.GetEvent<MasterNavigationRequestEvent>().Publish(new MasterNavigationRequestInfo { Uri = "RootNavigation/ChangeEnterprise" }));
        }
    }
}

using Prism.Events;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Asks the main page to show ChangeEnterprise in a new RootNavigation, which leaves no back
    /// stack.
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
            _eventAggregator.GetEvent<MasterNavigationRequestEvent>().Publish(new MasterNavigationRequestInfo { Uri = "RootNavigation/ChangeEnterprise" });
        }
    }
}

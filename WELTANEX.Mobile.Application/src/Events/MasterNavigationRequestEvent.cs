/*
 * Prism event; MainPageViewModel navigates to each published request's Uri.
 */
using Prism.Events;
using WELTANEX.Mobile.Application.Models;

namespace WELTANEX.Mobile.Application.Events
{
    public class MasterNavigationRequestEvent : PubSubEvent<MasterNavigationRequestInfo>
    {
    }
}

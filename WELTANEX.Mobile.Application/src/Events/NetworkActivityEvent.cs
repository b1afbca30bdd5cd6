using Prism.Events;

namespace WELTANEX.Mobile.Application.Events
{
    /**
     * This event is designed to fire when a potentially slow network operation will be happening.
     * Payload is a boolean, indicating network activity is active or not.
     */
    public class NetworkActivityEvent : PubSubEvent<bool>
    {
        
    }
}

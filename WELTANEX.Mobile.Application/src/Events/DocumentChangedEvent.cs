/*
 * Prism pub-sub event carrying a Guid payload to its subscribers.
 */
using System;
using Prism.Events;

namespace WELTANEX.Mobile.Application.Events
{
    public class DocumentChangedEvent : PubSubEvent<Guid>
    {

    }
}

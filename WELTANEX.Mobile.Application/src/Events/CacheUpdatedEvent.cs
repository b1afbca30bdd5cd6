/*
 * Prism pub-sub event whose payload is a single Guid.
 */
using Prism.Events;
using System;

namespace WELTANEX.Mobile.Application.Events
{
    public class CacheUpdatedEvent : PubSubEvent<Guid>
    {
    }
}

/*
 * Prism pub-sub event carrying a document tree line view model.
 */
using Prism.Events;
using WELTANEX.Mobile.Application.ViewModels.DocumentTree;

namespace WELTANEX.Mobile.Application.Events
{
    public class FavouriteChangedEvent : PubSubEvent<DocumentTreeLineViewModel>
    {
    }
}

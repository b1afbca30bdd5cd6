/*
 * Turns a ContainerModel into a document-tree row and opens that container when the row is chosen.
 * The constructor copies the container's id, name, description, creation date and favourite flag,
 * and picks an icon by container type. Navigation passes the stored container on to the
 * DocumentTree page.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.ViewModels.DocumentTree;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.ViewModels.DocumentTree
{
    public class ContainerLineViewModel : DocumentTreeLineViewModel
    {
        private readonly ContainerModel _container;

        public ContainerLineViewModel(ContainerModel container)
        {
            _container = container;

            Id = container.ID;

            Name = container.Name;
            // Fields a container has no value for show "-". CreatedBy is left empty, and
            // DateModified reuses the creation date.
            CreatedBy = "";
            Size = "-";
            Description = container.Description;
            DateCreated = container.DateCreated;
            Revision = "-";
            EntityType = EntityType.Container;
            Icon = GetIconForContainerType(container.ContainerType);
            ID = container.ID;
            IsOverflowVisible = false;
            Status = "-";
            Organisation = "-";
            Author = "-";
            DateRevised = "-";
            DateModified = container.DateCreated;
            IsFavourite = container.IsFavourite;
        }

        private static string GetIconForContainerType(ContainerType containerType)
        {
            return ContainerHelper.GetIconFilenameForContainerType(containerType);
        }

        public override async Task NavigateToLine(INavigationService navigation, bool longPressed)
        {
            if (_container == null) throw new InvalidOperationException("ContainerLineViewModel not initialized.");

            // Opens the DocumentTree page with this container under the "container" key;
            // longPressed does not change the target.
            await navigation.NavigateAsync("DocumentTree", new NavigationParameters
            {
                {"container", _container}
            });
        }
    }
}

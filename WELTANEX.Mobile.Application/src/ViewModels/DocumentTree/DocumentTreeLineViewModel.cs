using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.ViewModels.DocumentTree
{
    /// <summary>
    /// One row of the document tree grid, a container or a document. Values raise change
    /// notifications, so a row that is re-initialised or whose favourite flag flips redraws in place.
    /// </summary>
    public abstract class DocumentTreeLineViewModel : BindableBase
    {
        private Guid _id;
        private Guid _ID;
        private string _name;
        private string _createdBy;
        private string _size;
        private string _description;
        private string _revision;
        private string _status;
        private string _organisation;
        private string _author;
        private string _dateRevised;
        private string _icon;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private EntityType _entityType;
        private bool _isOverflowVisible;
        private bool? _isFavourite;

        public Guid Id { get => _id; set => SetProperty(ref _id, value); }

        public Guid ID { get => _ID; set => SetProperty(ref _ID, value); }

        public string Name { get => _name; set => SetProperty(ref _name, value); }

        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }

        public string Size { get => _size; set => SetProperty(ref _size, value); }

        public string Description { get => _description; set => SetProperty(ref _description, value); }

        public string Revision { get => _revision; set => SetProperty(ref _revision, value); }

        public string Status { get => _status; set => SetProperty(ref _status, value); }

        public string Organisation { get => _organisation; set => SetProperty(ref _organisation, value); }

        public string Author { get => _author; set => SetProperty(ref _author, value); }

        public string DateRevised { get => _dateRevised; set => SetProperty(ref _dateRevised, value); }

        /// <summary>
        /// SVG resource path of the row icon.
        /// </summary>
        public string Icon { get => _icon; set => SetProperty(ref _icon, value); }

        public DateTime DateCreated { get => _dateCreated; set => SetProperty(ref _dateCreated, value); }

        public DateTime DateModified { get => _dateModified; set => SetProperty(ref _dateModified, value); }

        public EntityType EntityType { get => _entityType; set => SetProperty(ref _entityType, value); }

        /// <summary>
        /// True where the row has an options menu (documents).
        /// </summary>
        public bool IsOverflowVisible { get => _isOverflowVisible; set => SetProperty(ref _isOverflowVisible, value); }

        public bool? IsFavourite { get => _isFavourite; set => SetProperty(ref _isFavourite, value); }

        /// <summary>
        /// Opens what the row stands for; longPressed asks for the external viewer.
        /// </summary>
        public abstract Task NavigateToLine(INavigationService navigation, bool longPressed);
    }
}

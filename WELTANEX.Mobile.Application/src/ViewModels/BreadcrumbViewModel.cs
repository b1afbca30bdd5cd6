using CALVINO.Core.Models;
using WELTANEX.Mobile.Application.Resources;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    /// <summary>
    /// Breadcrumb view model for 
    /// </summary>
    public class BreadcrumbViewModel
    {
        /// <summary>
        /// Represents the max number of characters to show for a Breadcrumb name.
        /// </summary>
        public const int MAX_BREADCRUMB_NAME_CHARACTERS = 20;

        /// <summary>
        /// The container represented
        /// </summary>
        public ContainerModel Container { get; private set; }

        /// <summary>
        /// Set once in the constructor. No change notifications are raised, so a new instance is
        /// needed for a new position.
        /// </summary>
        private bool _isFinalBreadcrumb;
        private bool _isPreviousLast;

        /// <summary>
        /// Gets the chevron background color.
        /// </summary>
        /// <value>The chevron background color.</value>
        public Color ChevronBackgroundColor
        {
            get 
            {
                // The final breadcrumb gets a distinct background and text colour so the current
                // location stands out.
                return _isFinalBreadcrumb ? Colors.BrimetoGray0 : Colors.BrimetoGrayLight;
            }
        }
        /// <summary>
        /// Gets the breadcrumb text color.
        /// </summary>
        /// <value>The breadcrumb text color.</value>
        public Color FinalBreadcrumbColor
        {
            get
            {
                return _isFinalBreadcrumb ? Colors.BrimetoDarkGray : Colors.BrimetoBlue;
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get
            {
                // Names are cut to MAX_BREADCRUMB_NAME_CHARACTERS; with no container the text is
                // empty rather than null.
                return Container != null ? ContainerHelper.GetTruncatedName(Container.Name, MAX_BREADCRUMB_NAME_CHARACTERS) : string.Empty;
            }
        }

        /// <summary>
        /// Gets the icon filename.
        /// </summary>
        /// <value>The icon filename.</value>
        public string IconFilename
        {
            get
            {
                if (Container != null)
                {
                    return ContainerHelper.GetIconFilenameForContainerType(Container.ContainerType);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the chevron icon.
        /// </summary>
        /// <value>The icon chevron.</value>
        public string IconChevron
        {
            get
            {
                // Final takes precedence over previous-last when both flags are true.
                if (_isFinalBreadcrumb)
                {
                    return "resource://WELTANEX.Mobile.Application.Resources.SVGs.end_chevron.svg";
                }
                else if (_isPreviousLast)
                {
                    return "resource://WELTANEX.Mobile.Application.Resources.SVGs.previousChevron.svg";
                }

                return "resource://WELTANEX.Mobile.Application.Resources.SVGs.chevron.svg";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BreadcrumbViewModel"/> class.
        /// </summary>
        /// <param name="item">The document/folder to represent in the breadcrumb.</param>
        public BreadcrumbViewModel(ContainerModel item, bool isFinalBreadcrumb, bool isPreviousLast)
        {
            Container = item;
            _isFinalBreadcrumb = isFinalBreadcrumb;
            _isPreviousLast = isPreviousLast;
        }
    }
}

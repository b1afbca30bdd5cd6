/*
 * Declares navigation to the enterprise chooser that clears the back stack.
 */
namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface IMasterNavigationService
    {
        void NavigateToChooseEnterpriseClearingBackStack();
    }
}

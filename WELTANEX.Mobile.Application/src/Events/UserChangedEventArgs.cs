/*
 * Immutable event argument holding the user id given to its constructor.
 */
namespace WELTANEX.Mobile.Application.Events
{
    public class UserChangedEventArgs
    {
        public string NewUserId { get; }

        public UserChangedEventArgs(string newUserId)
        {
            NewUserId = newUserId;
        }
    }
}

/*
 * Holds app-wide session state: one lazily created shared instance carries a services factory, the
 * signed-in user's token and a session-timeout event. Authentication first clears any current
 * user, then asks the API service for a token and stores it only when the result reports success.
 * Logging out just drops the token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.Core.Services;

namespace CALVINO.Core
{
    public class CoreContext: ICoreContext
    {
        // Properties

        private static CoreContext _current;
        /// <summary>
        /// The instance is created on first read and reused after that. The constructor is still
        /// public, so other instances can exist alongside it.
        /// </summary>
        public static CoreContext Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new CoreContext();
                }

                return _current;
            }
        }

        // A delegate type for hooking up change notifications.
        public delegate void CoreContextCallback(CoreContext sender);

        public ICoreServicesFactory Services { get; protected set; }

        public CoreContext()
        {
            this.Services = new CoreServicesFactory();
        }

        #region Authentication

        public AuthenticationTokenModel CurrentUser { get; set; }
        /// <summary>
        /// Whether a user is signed in depends only on whether a token is held, so assigning
        /// CurrentUser directly also changes this value.
        /// </summary>
        public bool IsAuthenticated { get { return CurrentUser != null; } }

        public async Task AuthenticateAsync(string username, string password, CancellationToken cancellationToken)
        {
            if (this.IsAuthenticated)
                this.Logout();

            OperationResults<AuthenticationTokenModel> result =
                await Services.APIService.RetrieveSecureTokenForUserAsync(username, password, null, string.Empty, cancellationToken);
            // On failure no user is stored, and because any previous user was already cleared
            // above, the context ends up logged out.
            if (result.Success)
            {
                CurrentUser = result.Model;
            }
        }

        public void Logout()
        {
            // just "abort" and reset the current user
            CurrentUser = null;
        }

        #endregion

        #region SessionTimeout event

        // Nothing should call this besides the core to let the app know the session is expired
        internal void OnSessionTimeout()
        {
            // Handlers receive this context as the sender and no event data.
            SessionTimeout?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler<EventArgs> SessionTimeout;

        #endregion
    }
}

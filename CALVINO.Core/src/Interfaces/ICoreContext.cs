using System;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.Core.Services;
using System.Threading;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// Represents the service that interfaces to the core services
    /// includes services for retrieving entities
    /// </summary>
    public interface ICoreContext
    {
        /// <summary>
        /// Raised when the session expires. Subscribers should not assume that CurrentUser still
        /// holds a usable token when this fires.
        /// </summary>
        event EventHandler<EventArgs> SessionTimeout;

        /// <summary>
        /// The Core Services
        /// </summary>
        ICoreServicesFactory Services { get; }

        /// <summary>
        /// The Authentication Token for the current user
        /// </summary>
        AuthenticationTokenModel CurrentUser { get; set; }

        /// <summary>
        /// Reports whether a user is signed in. Callers check this before reading CurrentUser,
        /// which can be set from outside through its public setter.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Signs in with the given credentials. The token can be cancelled while the sign-in is
        /// still running.
        /// </summary>
        Task AuthenticateAsync(string username, string password, CancellationToken cancellationToken);

        /// <summary>
        /// Signs out synchronously, with no cancellation and no result.
        /// </summary>
        void Logout();
    }
}

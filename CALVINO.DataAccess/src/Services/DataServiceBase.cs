/*
 * Base class for the API data services. It holds the core context and provides the authentication
 * guard that subclasses call before each API request.
 */
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.DataAccess.Services
{
    public abstract class DataServiceBase
    {
        private readonly ICoreContext _coreContext;

        protected DataServiceBase(ICoreContext coreContext)
        {
            _coreContext = coreContext;
        }

        /// <summary>
        /// Virtual, so a subclass can replace the check. If it does, its API methods no longer
        /// throw NotAuthenticatedException from here.
        /// </summary>
        protected virtual void EnsureIsAuthenticated()
        {
            if (!_coreContext.IsAuthenticated)
            {
                throw new NotAuthenticatedException();
            }
        }
    }
}

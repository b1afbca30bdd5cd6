/*
 * Exception that the data services throw when no user is authenticated.
 */
using System;

namespace CALVINO.DataAccess
{
    public class NotAuthenticatedException : Exception
    {
        public NotAuthenticatedException()
        {
        }
    }
}

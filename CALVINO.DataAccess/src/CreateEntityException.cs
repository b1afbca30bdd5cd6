/*
 * Exception for a failed entity creation, optionally carrying the server's message.
 */
using System;

namespace CALVINO.DataAccess
{
    public class CreateEntityException : Exception
    {
        public CreateEntityException()
        {
        }

        public CreateEntityException(string message)
        : base(message)
        {
        }
    }
}

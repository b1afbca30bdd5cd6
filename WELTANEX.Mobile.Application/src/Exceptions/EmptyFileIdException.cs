/*
 * Exception with a fixed message reporting a requested document whose file id is empty.
 */
using System;

namespace WELTANEX.Mobile.Application.Exceptions
{
    public class EmptyFileIdException : System.Exception
    {
        public EmptyFileIdException() : base($"The requested document has an empty File Id.") { }
    }
}

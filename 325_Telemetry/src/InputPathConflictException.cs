/*
 * Exception for conflicting input paths, with the usual constructors for a message and an inner
 * exception.
 */
using System;

namespace Telemetry
{
    [Serializable]
    public class InputPathConflictException : Exception
    {
        public InputPathConflictException() { }
        public InputPathConflictException(string message) : base(message) { }
        public InputPathConflictException(string message, Exception inner) : base(message, inner) { }
    }

}

/*
 * Declares an exception type with no members of its own, passing any message and inner exception
 * straight to Exception.
 */
using System;

namespace PublicAPI.Utilities
{
    public class UnsupportedEncodingException : Exception
    {
        public UnsupportedEncodingException() { }

        public UnsupportedEncodingException(String message)
            : base(message)
        { }

        public UnsupportedEncodingException(String message, Exception innerException)
            : base(message, innerException)
        { }

    }
}

using System;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Exception raised if the AccessConditions header in the HTTP request is
    /// incorrect (e.g. invalid value, more than one AccessConditions header).
    /// </summary>
    public class AccessConditionsHeaderException : Exception
    {
        /// <summary>
        /// Creates a new exception instance.
        /// </summary>
        public AccessConditionsHeaderException() { }

        /// <summary>
        /// Creates a new exception instance with a specified error message.
        /// </summary>
        public AccessConditionsHeaderException(string message) : base(message) { }
    }
}

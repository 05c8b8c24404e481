using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Indicates that a credential wallet item couldn't be found.  This can occur when the
    /// credential wallet has changed underneath the claim during processing.
    /// </summary>
    public class PasswordNotFoundException : Exception
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public PasswordNotFoundException() { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        public PasswordNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        /// <param name="exception">Original exception that is being wrapped</param>
        public PasswordNotFoundException(string message, Exception exception) : base(message, exception) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="info">Serialized Info</param>
        /// <param name="context">
        /// Context object that indicates the where and why an exception was thrown
        /// </param>
        public PasswordNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Exception that gets thrown when a claim has a password claim, but the assoicated
    /// properties for the claim are invalid.
    /// </summary>
    public class PasswordClaimInvalidException : Exception
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public PasswordClaimInvalidException() { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        public PasswordClaimInvalidException(string message) : base(message) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        /// <param name="exception">Original exception that is being wrapped</param>
        public PasswordClaimInvalidException(string message, Exception exception) : base(message, exception) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="info">Serialized Info</param>
        /// <param name="context">
        /// Context object that indicates the where and why an exception was thrown
        /// </param>
        public PasswordClaimInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Indicates that something is badly with the structure of a <see cref="SecurityToken"/>
    /// </summary>
    public class InvalidTokenException : Exception
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        public InvalidTokenException(string message) : base(message) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        /// <param name="innerException">Original exception that is being wrapped</param>
        public InvalidTokenException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="innerException">The inner exception that caused this exception</param>
        public InvalidTokenException(Exception innerException) : base(string.Empty, innerException) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public InvalidTokenException() : base() { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="info">Serialized Info</param>
        /// <param name="context">Context object that indicates the where and why an exception was thrown</param>
        protected InvalidTokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Indicates that gateway claims are inconsistent
    /// </summary>
    public class GatewayClaimsInconsistentException : Exception
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        public GatewayClaimsInconsistentException(string message) : base(message) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        /// <param name="innerException">Original exception that is being wrapped</param>
        public GatewayClaimsInconsistentException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="innerException">The inner exception that caused this exception</param>
        public GatewayClaimsInconsistentException(Exception innerException) : base(string.Empty, innerException) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public GatewayClaimsInconsistentException() : base() { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="info">Serialized Info</param>
        /// <param name="context">Context object that indicates the where and why an exception was thrown</param>
        protected GatewayClaimsInconsistentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

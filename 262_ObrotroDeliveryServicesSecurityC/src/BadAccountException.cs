using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Indicates that a bad account error occurred
    /// </summary>
    public class BadAccountException : Exception
    {
        /// <summary>
        /// Bad account exception constructor
        /// </summary>
        /// <param name="message">
        /// Error message
        /// </param>
        public BadAccountException(string message) : base(message) { }

        /// <summary>
        /// Bad account exception constructor
        /// </summary>
        /// <param name="message">
        /// Exception message
        /// </param>
        /// <param name="innerException">
        /// Inner exception that caused this exception to be raised
        /// </param>
        public BadAccountException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Bad account exception constructor
        /// </summary>
        /// <param name="innerException">
        /// Inner exception that caused this exception to be raised
        /// </param>
        public BadAccountException(Exception innerException)
            : base(String.Empty, innerException)
        {
        }

        /// <summary>
        /// Bad account exception constructor
        /// </summary>
        public BadAccountException() : base() { }
        /// <summary>
        /// Bad account exception constructor
        /// </summary>
        /// <param name="info">
        /// Serialize object
        /// </param>
        /// <param name="context">
        /// Context object that indicates the where and why an exception was thrown
        /// </param>
        protected BadAccountException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

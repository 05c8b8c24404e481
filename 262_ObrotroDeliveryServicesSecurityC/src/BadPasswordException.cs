using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    ///<summary>
    /// Password validate exception
    ///</summary>
    public class BadPasswordException : Exception
    {
        /// <summary>
        /// Bad password exception constructor
        /// </summary>
        /// <param name="message">
        /// Error message
        /// </param>
        public BadPasswordException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Bad password exception constructor
        /// </summary>
        /// <param name="message">
        /// Exception message
        /// </param>
        /// <param name="innerException">
        /// Inner exception that caused this exception to be raised
        /// </param>
        public BadPasswordException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Bad password exception constructor
        /// </summary>
        /// <param name="innerException">
        /// Inner exception that caused this exception to be raised
        /// </param>
        public BadPasswordException(Exception innerException)
            : base(String.Empty, innerException)
        {
        }

        /// <summary>
        /// Bad password exception constructor
        /// </summary>
        public BadPasswordException() : base() { }
        /// <summary>
        /// Bad password exception constructor
        /// </summary>
        /// <param name="info">
        /// Serialize object
        /// </param>
        /// <param name="context">
        /// Context object that indicates the where and why an exception was thrown
        /// </param>
        protected BadPasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

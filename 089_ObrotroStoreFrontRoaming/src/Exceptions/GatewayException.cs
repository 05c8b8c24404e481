/*
 * Declares an exception type for gateway failures with the standard constructor set, each passing
 * its arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.StoreFront.Roaming.Exceptions
{
    public class GatewayException : Exception
    {
        public GatewayException()
        {
        }

        public GatewayException(string message) : base(message)
        {
        }

        public GatewayException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the runtime rebuild the exception from serialized data.
        /// </summary>
        protected GatewayException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * A serializable exception with the usual four constructors. It adds no fields, so all its
 * information is the message and the optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    [Serializable]
    public class StaleDataException : Exception
    {

        /// <summary>
        /// This constructor restores the exception during deserialization. It passes straight to
        /// the base class because there is no extra state.
        /// </summary>
        protected StaleDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public StaleDataException()
        {
        }

        public StaleDataException(string message)
            : base(message)
        {
        }

        public StaleDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

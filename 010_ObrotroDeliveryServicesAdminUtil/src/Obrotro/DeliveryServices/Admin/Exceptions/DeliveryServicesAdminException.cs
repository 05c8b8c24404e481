/*
 * Common base for the admin tool's exceptions, so that a single catch of this type also covers the
 * snap-in exceptions derived from it.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class DeliveryServicesAdminException : Exception
    {
        public DeliveryServicesAdminException()
        {
        }

        public DeliveryServicesAdminException(string message)
            : base(message)
        {
        }

        public DeliveryServicesAdminException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This lets [Serializable] exceptions be rebuilt from serialized data; the subclasses'
        /// serialization constructors chain to it.
        /// </summary>
        public DeliveryServicesAdminException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

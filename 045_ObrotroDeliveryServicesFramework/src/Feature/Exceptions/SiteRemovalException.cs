/*
 * An exception with no data of its own, offering only the standard message, inner-exception and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class SiteRemovalException : Exception
    {
        protected SiteRemovalException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public SiteRemovalException()
        { }

        public SiteRemovalException(string message) : base(message)
        { }

        public SiteRemovalException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}

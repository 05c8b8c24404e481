/*
 * An exception with no data of its own, offering the standard message, inner-exception and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FeatureInstanceFactoryNotFoundException : Exception
    {
        /// <summary>
        /// Used by serialization to rebuild the exception from stored state.
        /// </summary>
        protected FeatureInstanceFactoryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceFactoryNotFoundException()
        { }

        public FeatureInstanceFactoryNotFoundException(string message) : base(message)
        { }

        public FeatureInstanceFactoryNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}

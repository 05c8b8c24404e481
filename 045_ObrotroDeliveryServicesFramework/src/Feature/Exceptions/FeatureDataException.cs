/*
 * An exception with only a message, optionally wrapping an inner exception; it adds no data of its
 * own.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    public class FeatureDataException : Exception
    {
        public FeatureDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public FeatureDataException(string message) : base(message)
        {
        }
    }
}

/*
 * An exception with only a message, optionally wrapping an inner exception; it holds no other
 * data.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    public class FeatureDisabledException : Exception
    {
        public FeatureDisabledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public FeatureDisabledException(string message) : base(message)
        {
        }
    }
}

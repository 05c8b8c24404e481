/*
 * An exception that can carry a class name in its Data dictionary under a public key. No
 * constructor sets the name; callers assign it through the property.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class InvalidRootDependencyException : Exception
    {
        /// <summary>
        /// Public, so code reading the Data dictionary directly can use the same key.
        /// </summary>
        public const string FeatureNameKey = "FeatureName";

        public string ClassName
        {
            get
            {
                // A direct cast: a missing entry reads as null, but a non-string value throws
                // InvalidCastException.
                return (string)Data[FeatureNameKey];
            }
            set
            {
                Data[FeatureNameKey] = value;
            }
        }

        protected InvalidRootDependencyException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public InvalidRootDependencyException()
        { }

        public InvalidRootDependencyException(string message) : base (message)
        { }

        public InvalidRootDependencyException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}

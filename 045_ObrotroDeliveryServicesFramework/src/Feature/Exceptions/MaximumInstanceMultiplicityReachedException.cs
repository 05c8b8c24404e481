using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Thrown when a parent already holds as many instances of a class as its multiplicity allows.
    /// </summary>
    [Serializable]
    public class MaximumInstanceMultiplicityReachedException : Exception
    {
        protected MaximumInstanceMultiplicityReachedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MaximumInstanceMultiplicityReachedException() { }

        public MaximumInstanceMultiplicityReachedException(string message) : base(message) { }
    }
}

/*
 * An exception with no data of its own, offering only the standard message, inner-exception and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FrameworkControllerNotFoundException : Exception
    {
        /// <summary>
        /// Rebuilds the exception from serialized state.
        /// </summary>
        protected FrameworkControllerNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FrameworkControllerNotFoundException()
        { }

        public FrameworkControllerNotFoundException(string message) : base(message)
        { }

        public FrameworkControllerNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Thrown when unable to find a eventlog source following the framework install convention.
    /// </summary>
    [Serializable]
    public class EventSourceNotFoundException : Exception
    {
        /// <summary>
        /// Kept in Exception.Data, so the name is serialized with the base exception and needs no
        /// extra serialization code.
        /// </summary>
        private const string EVENT_SOURCE_NAME_KEY = "EventSourceName";

        /// <summary>
        /// Name of the event source that was not found
        /// </summary>
        public string EventSourceName
        {
            // Returns null when the value is unset or is not a string.
            get { return Data[EVENT_SOURCE_NAME_KEY] as string; }
            set { Data[EVENT_SOURCE_NAME_KEY] = value; }
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected EventSourceNotFoundException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
            : base(info, context)
        {
        }

        public EventSourceNotFoundException()
        { }

        public EventSourceNotFoundException(string message)
            : base(message)
        {
        }

        public EventSourceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

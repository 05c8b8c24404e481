using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Thrown when the service failed to be stopped after the timeout period
    /// </summary>
    [Serializable]
    public class ServiceNotStoppedException : Exception
    {
        /// <summary>
        /// Kept in Exception.Data, so the name is serialized with the base exception.
        /// </summary>
        private const string ServiceNameKey = "ServiceName";

        /// <summary>
        /// Name of the service that could not be stopped
        /// </summary>
        public string ServiceName
        {
            // Returns null when the value is unset or is not a string.
            get { return Data[ServiceNameKey] as string; }
            set { Data[ServiceNameKey] = value; }
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected ServiceNotStoppedException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
            : base(info, context)
        {
        }

        public ServiceNotStoppedException()
        { }

        public ServiceNotStoppedException(string message) : base(message)
        {
        }

        public ServiceNotStoppedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

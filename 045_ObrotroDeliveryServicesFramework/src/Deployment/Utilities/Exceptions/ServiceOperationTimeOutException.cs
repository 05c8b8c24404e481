using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions
{
    [Serializable]
    public class ServiceOperationTimeOutException : Exception
    {
        protected ServiceOperationTimeOutException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public ServiceOperationTimeOutException() { }

        public ServiceOperationTimeOutException(string message) : base(message) { }

        public ServiceOperationTimeOutException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// How long the operation was waited for.
        /// </summary>
        public TimeSpan Timeout { get; set; }
    }
}

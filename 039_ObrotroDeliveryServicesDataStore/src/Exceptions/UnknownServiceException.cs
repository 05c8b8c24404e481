/*
 * An exception that carries a service name in its Data dictionary, so the name travels with the
 * exception and survives serialization.
 */
using System;






using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DataStore.Exceptions
{
    [Serializable]
    public class UnknownServiceException : Exception
    {
        private const string ServiceNameKey = "ServiceKey";
        
        public string ServiceName
        {
            // Returns null when the entry is absent or holds a non-string value.
            get { return Data[ServiceNameKey] as string; }
            set { Data[ServiceNameKey] = value; }
        }
        public UnknownServiceException(string serviceName)
        {
            ServiceName = serviceName;
        }

        public UnknownServiceException(string serviceName, string message, Exception innerException)
            : base(message, innerException)
        {
            ServiceName = serviceName;
        }

        /// <summary>
        /// ServiceName needs no separate restoring here, because it lives in Data and the base
        /// constructor deserializes Data.
        /// </summary>
        protected UnknownServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

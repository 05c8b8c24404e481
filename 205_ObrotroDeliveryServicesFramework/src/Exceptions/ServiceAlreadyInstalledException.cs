using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions
{
    /// <summary>
    /// Thrown when a Windows service that is to be installed already exists.
    /// </summary>
    [Serializable]
    public class ServiceAlreadyInstalledException : Exception
    {
        private readonly bool useBaseMessage;

        private const string ServiceNameKey = "ServiceName";

        public string ServiceName
        {
            get { return Data[ServiceNameKey] as string; }
            set { Data[ServiceNameKey] = value; }
        }

        protected ServiceAlreadyInstalledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ServiceAlreadyInstalledException()
        { }

        public ServiceAlreadyInstalledException(string message) : base(message)
        {
            useBaseMessage = true;
        }

        public ServiceAlreadyInstalledException(string message, Exception innerException)
            : base(message, innerException)
        {
            useBaseMessage = true;
        }

        public override string Message
        {
            get
            {
                if (useBaseMessage)
                {
                    return base.Message;
                }

                return string.Format(FrameworkStepsResources.DuplicateServiceName, ServiceName);
            }
        }
    }
}

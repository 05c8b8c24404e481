using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class MultipleTenancyModeRequiredException : Exception
    {
        protected MultipleTenancyModeRequiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MultipleTenancyModeRequiredException() { }

        public MultipleTenancyModeRequiredException(string message) : base(message) { }

        public MultipleTenancyModeRequiredException(string message, Exception innerException) : base(message, innerException) { }
    }
}

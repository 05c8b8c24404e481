using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class TenantNotAllowedException : Exception
    {
        protected TenantNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public TenantNotAllowedException() { }

        public TenantNotAllowedException(string message) : base(message) { }

        public TenantNotAllowedException(string message, Exception innerException) : base(message, innerException) { }
    }
}

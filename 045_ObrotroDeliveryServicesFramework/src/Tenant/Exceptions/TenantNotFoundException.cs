using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class TenantNotFoundException : Exception
    {
        protected TenantNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public TenantNotFoundException() { }

        public TenantNotFoundException(string message) : base(message) { }

        public TenantNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}

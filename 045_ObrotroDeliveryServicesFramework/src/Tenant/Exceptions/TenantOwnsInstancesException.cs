using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class TenantOwnsInstancesException : Exception
    {
        protected TenantOwnsInstancesException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public TenantOwnsInstancesException() { }

        public TenantOwnsInstancesException(string message) : base(message) { }

        public TenantOwnsInstancesException(string message, Exception innerException) : base(message, innerException) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class DuplicateTenantException : Exception
    {
        protected DuplicateTenantException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public DuplicateTenantException() { }

        public DuplicateTenantException(string message) : base(message) { }

        public DuplicateTenantException(string message, Exception innerException) : base(message, innerException) { }
    }
}

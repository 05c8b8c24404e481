/*
 * The tenant checks throw this exception when declared tenants conflict with the tenancy mode or
 * an instance names an unknown tenant. ValidateFeatures then wraps it in a FeaturesDTOException.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    [Serializable]
    public class TenantException : Exception
    {
        /// <summary>
        /// This constructor rebuilds the exception from serialized data and holds no state of its
        /// own.
        /// </summary>
        protected TenantException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public TenantException()
        {
        }

        public TenantException(string message)
            : base(message)
        {
        }
        public TenantException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

/*
 * Thrown by SetDSMultiTenancyMode when feature instances already exist, which blocks the switch to
 * multiple-tenant mode. Every constructor passes straight through to Exception.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when the feature instances exist.
    /// </summary>
    [global::System.Serializable]
    public class FeatureInstancesExistException : Exception
    {
        /// <summary>
        /// This serialization constructor lets the [Serializable] exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected FeatureInstancesExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public FeatureInstancesExistException() { }
        public FeatureInstancesExistException(string message) : base(message) { }
        public FeatureInstancesExistException(string message, Exception innerException) : base(message, innerException) { }
    }
}

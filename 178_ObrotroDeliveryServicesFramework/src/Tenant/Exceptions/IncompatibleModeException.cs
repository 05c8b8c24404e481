/*
 * Thrown by SetDSMultiTenancyMode when the stored operation mode does not permit moving to
 * multiple-tenant mode. Every constructor passes straight through to Exception.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when the framework is set to an incompatible mode
    /// </summary>
    [global::System.Serializable]
    public class IncompatibleModeException : Exception
    {
        /// <summary>
        /// This serialization constructor lets the [Serializable] exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected IncompatibleModeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public IncompatibleModeException() { }
        public IncompatibleModeException(string message) : base(message) { }
        public IncompatibleModeException(string message, Exception innerException) : base(message, innerException) { }
    }
}

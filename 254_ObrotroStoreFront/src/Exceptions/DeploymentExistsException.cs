/*
 * Defines an exception type with the four usual constructors, including the protected one that
 * rebuilds the exception from SerializationInfo.
 */
namespace Obrotro.StoreFront.Exceptions {
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    public class DeploymentExistsException : Exception {
        protected DeploymentExistsException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        public DeploymentExistsException() {}

        public DeploymentExistsException(string message) : base(message) {}

        public DeploymentExistsException(string message, Exception innerException) : base(message, innerException) {}
    }
}

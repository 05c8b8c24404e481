/*
 * Derives directly from Exception, not from WorkflowException, so a catch for WorkflowException
 * does not intercept it and it needs its own handler.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowUnavailableException : Exception
    {
        public WorkflowUnavailableException(string message) : base(message)
        { }

        public WorkflowUnavailableException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is empty, so the cause can be reached only through InnerException.
        /// </summary>
        public WorkflowUnavailableException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public WorkflowUnavailableException()
        { }

        protected WorkflowUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}

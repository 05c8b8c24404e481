/*
 * Base exception for workflow errors, with the standard set of constructors, including the one
 * used for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowException: Exception
    {
        public WorkflowException(string message) : base(message)
        { }

        public WorkflowException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Wraps another exception with an empty message rather than the inner exception's text.
        /// </summary>
        public WorkflowException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public WorkflowException()
        { }

        protected WorkflowException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}

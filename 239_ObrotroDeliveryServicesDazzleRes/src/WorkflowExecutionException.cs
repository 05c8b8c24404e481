/*
 * WorkflowException subtype with no members of its own. It differs from its sibling types only by
 * type, so catch blocks can single it out.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowExecutionException: WorkflowException
    {
        public WorkflowExecutionException(string message) : base(message)
        { }

        public WorkflowExecutionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The form that takes only an inner exception leaves the message empty; the cause is read
        /// through InnerException.
        /// </summary>
        public WorkflowExecutionException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public WorkflowExecutionException()
        { }

        protected WorkflowExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}

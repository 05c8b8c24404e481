/*
 * Workflow error for a conflict that carries an optional reason text and subscription properties
 * alongside the message. As a WorkflowException, it is caught by handlers for that base type.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowConflictException : WorkflowException
    {
        public WorkflowConflictException(string message) : base(message)
        { }

        public WorkflowConflictException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public WorkflowConflictException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public WorkflowConflictException()
        { }

        protected WorkflowConflictException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// No constructor sets Reason or Properties, so both stay null unless the thrower assigns
        /// them after creating the exception.
        /// </summary>
        public string Reason { get; set; }
        public SubscriptionProperties Properties { get; set; }
    }
}

/*
 * Another WorkflowException subtype without added members. Callers catch it by type when they must
 * react to it apart from the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowFailedException : WorkflowException
    {
        public WorkflowFailedException(string message) : base(message)
        { }

        public WorkflowFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Passes string.Empty as the message, so the text lives only in the inner exception.
        /// </summary>
        public WorkflowFailedException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public WorkflowFailedException()
        { }

        protected WorkflowFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}

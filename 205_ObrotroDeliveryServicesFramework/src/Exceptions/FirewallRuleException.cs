using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// This exception is thrown when the Windows firewall throws an exception when a firewall rule cannot be applied.
    /// </summary>
    [Serializable]
    public class FirewallRuleException : Exception
    {
        /// <summary>
        /// Empty constructor to create a new <see cref="FirewallRuleException"/> instance.
        /// </summary>
        public FirewallRuleException()
        {
        }

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        /// <param name="info">Serialization information to which the <see cref="FirewallRuleException"/> instance should be 
        /// serialized</param>
        /// <param name="context">Streaming context from where the <see cref="FirewallRuleException"/> instance is to be 
        /// deserialized</param>
        // ReSharper disable UnusedMember.Local
        protected FirewallRuleException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
            : base(info, context)
        {
        }

        /// <summary>
        /// Overloaded constructor to provide an exception message to the <see cref="FirewallRuleException"/> instance.
        /// </summary>
        /// <param name="message">The exception message to be used for the <see cref="FirewallRuleException"/> instance 
        /// message.</param>
        public FirewallRuleException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Overloaded constructor to provide an exception message and inner exception to the 
        /// <see cref="FirewallRuleException"/> instance.
        /// </summary>
        /// <param name="message">The exception message to be used for the <see cref="FirewallRuleException"/> instance 
        /// message.</param>
        /// <param name="innerException">The inner exception to be used to create the <see cref="FirewallRuleException"/>
        /// instance.</param>
        public FirewallRuleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}

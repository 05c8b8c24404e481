/*
 * Reports failures of the subscriptions management service. The client raises it with the
 * operation label in the message and the original WCF fault as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    public class SubscriptionsManagementDataSourceException : Exception
    {
        public SubscriptionsManagementDataSourceException()
        {
        }

        public SubscriptionsManagementDataSourceException(string message)
            : base(message)
        {
        }

        public SubscriptionsManagementDataSourceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor, used to rebuild the exception when it is deserialized.
        /// </summary>
        protected SubscriptionsManagementDataSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}

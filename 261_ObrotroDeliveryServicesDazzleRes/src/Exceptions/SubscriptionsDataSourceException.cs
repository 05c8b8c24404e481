/*
 * Exception for data source errors in the subscription manager layer. It derives from
 * SubscriptionsManagerException and is the base of SubscriptionsDataSourceUnavailableException, so
 * catching it also catches the unavailable case.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    /// <summary>
    /// Signifies that an error has occured in the data source
    /// </summary>
    public class SubscriptionsDataSourceException : SubscriptionsManagerException
    {
        public SubscriptionsDataSourceException()
        {
        }

        public SubscriptionsDataSourceException(string message)
            : base(message)
        {
        }

        public SubscriptionsDataSourceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that forwards info and context so that the state of the base
        /// exception is rebuilt on deserialization.
        /// </summary>
        protected SubscriptionsDataSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

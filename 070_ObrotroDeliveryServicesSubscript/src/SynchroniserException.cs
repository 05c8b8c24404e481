/*
 * Declares two exception types for the subscriptions synchroniser client, whose constructors only
 * pass their arguments to System.Exception. Neither derives from the other, so catching one never
 * catches the other.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    /// <summary>
    /// Defines an exception class for internal SubscriptionsSynchroniser errors.
    /// </summary>
    public class SubscriptionsSynchroniserException : Exception
    {
        public SubscriptionsSynchroniserException()
        {
        }

        public SubscriptionsSynchroniserException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so the original failure stays attached.
        /// </summary>
        public SubscriptionsSynchroniserException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores the message and other base state from serialized data; the class adds no fields
        /// of its own.
        /// </summary>
        protected SubscriptionsSynchroniserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Defines an exception class for internal SubscriptionsSynchroniser DataSource errors.
    /// </summary>
    public class SubscriptionsSynchroniserDataSourceException : Exception
    {
        public SubscriptionsSynchroniserDataSourceException()
        {
        }

        public SubscriptionsSynchroniserDataSourceException(string message)
            : base(message)
        {
        }

        public SubscriptionsSynchroniserDataSourceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// As above, restoring from serialized data is left entirely to the base class.
        /// </summary>
        protected SubscriptionsSynchroniserDataSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

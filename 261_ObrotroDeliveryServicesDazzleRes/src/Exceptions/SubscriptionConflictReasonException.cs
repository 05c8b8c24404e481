/*
 * Exception whose non-empty conflict reason is both its message and its ConflictReason property.
 * It derives directly from Exception, so a catch for SubscriptionsManagerException does not catch
 * it.
 */
using System;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    public class SubscriptionConflictReasonException : Exception
    {
        public SubscriptionConflictReasonException(string conflictReason)
            : base(conflictReason)
        {
            // The base constructor has already run by this point; a null or empty reason throws
            // ArgumentOutOfRangeException, not ArgumentNullException.
            if (string.IsNullOrEmpty(conflictReason))
            {
                throw new ArgumentOutOfRangeException("conflictReason");
            }
            ConflictReason = conflictReason;
        }

        public SubscriptionConflictReasonException(string conflictReason, Exception innerException)
            : base(conflictReason, innerException)
        {
            if (string.IsNullOrEmpty(conflictReason))
            {
                throw new ArgumentOutOfRangeException("conflictReason");
            }
            ConflictReason = conflictReason;
        }

        public string ConflictReason { get; private set; }
    }
}

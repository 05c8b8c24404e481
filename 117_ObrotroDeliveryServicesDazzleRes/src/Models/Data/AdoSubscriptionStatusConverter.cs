using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// Maps a subscription status to the integer stored in the Status column and back.
    /// </summary>
    public static class AdoSubscriptionStatusConverter
    {
        private static readonly string[] Statuses =
        {
            SubscriptionStatus.Unsubscribed,
            SubscriptionStatus.Subscribed,
            SubscriptionStatus.Pending,
            SubscriptionStatus.Approved,
            SubscriptionStatus.Denied
        };

        public static int ConvertStatusToInt(string status)
        {
            int index = Array.IndexOf(Statuses, status);
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("status", status, "unknown subscription status");
            }
            return index;
        }

        public static string ConvertStatusFromInt(int status)
        {
            if (status < 0 || status >= Statuses.Length)
            {
                throw new ArgumentOutOfRangeException("status", status, "unknown subscription status");
            }
            return Statuses[status];
        }
    }
}

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    /// <summary>
    /// Interface describing Subscriptions synchronisation metrics.
    /// </summary>
    public interface ISynchronisationMetrics
    {
        /// <summary>
        /// Start Subscriptions synchronisation.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop Subscriptions synchronisation.
        /// </summary>
        void Stop();

         /// <summary>
        /// Update the number of Subscriptions found in transfer.
        /// </summary>
        /// <param name="subscriptionCount">Number of Subscriptions found in transfer.</param>
        void UpdateSubscriptionsFound(long subscriptionCount);
      
        /// <summary>
        /// Update the number of Subscriptions synchronised.
        /// </summary>
        /// <param name="subscriptionCount">Number of Subscriptions synchronised.</param>
        void UpdateSubscriptionsSynchronised(long subscriptionCount);
    }
}

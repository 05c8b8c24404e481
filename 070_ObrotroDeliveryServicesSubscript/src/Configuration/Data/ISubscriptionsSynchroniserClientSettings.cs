using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    /// <summary>
    /// Settings for an SubscriptionsSynchroniseClient.
    /// </summary>
    public interface ISubscriptionsSynchroniserClientSettings
    {
        /// <summary>
        /// Gets a value indicating whether the SubscriptionsSynchronise is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool Enabled { get; }

        /// <summary>
        /// Gets the endpoint for the SubscriptionsSynchroniseService
        /// </summary>
        IClientEndpoint Endpoint { get; }
    }
}

using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    /// <summary>
    /// Contains the settings for the Subscriptions Synchroniser Client to use
    /// when communicating with the Subscriptions Synchroniser Service
    /// </summary>
    public class SubscriptionsSynchroniserClientSettingsBase : ISubscriptionsSynchroniserClientSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the SubscriptionsSynchronise is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }
        /// <summary>
        /// Gets or sets the endpoint for the SubscriptionsSynchroniseService
        /// </summary>
        /// <value>
        /// The endpoint for the SubscriptionsSynchroniseService
        /// </value>
        public IClientEndpoint Endpoint { get; set; }
    }
}

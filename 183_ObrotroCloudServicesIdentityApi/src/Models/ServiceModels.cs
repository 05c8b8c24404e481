using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// A domain of the subscription.
    /// </summary>
    public class ApiSubscriptionDomainModel
    {
        /// <summary>
        /// The domain's identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The domain name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether the domain's ownership is verified.
        /// </summary>
        public bool IsVerified { get; set; }
    }

    /// <summary>
    /// The domains of the subscription.
    /// </summary>
    public class ApiGetSubscriptionDomainsResult
    {
        /// <summary>
        /// The domains.
        /// </summary>
        public IEnumerable<ApiSubscriptionDomainModel> Items { get; set; }
    }

    /// <summary>
    /// A domain to add to the subscription.
    /// </summary>
    public class ApiCreateSubscriptionDomainModel
    {
        /// <summary>
        /// The domain name.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// The changes to a domain of the subscription.
    /// </summary>
    public class ApiUpdateSubscriptionDomainModel
    {
        /// <summary>
        /// Whether the domain's ownership is verified.
        /// </summary>
        public bool IsVerified { get; set; }
    }

    /// <summary>
    /// A domain of another customer to federate with.
    /// </summary>
    public class ApiCreateFederatedDomainModel
    {
        /// <summary>
        /// The customer that owns the domain.
        /// </summary>
        public string TargetCustomer { get; set; }

        /// <summary>
        /// The domain's identifier.
        /// </summary>
        public string DomainId { get; set; }
    }

    /// <summary>
    /// Whether each identity provider answers.
    /// </summary>
    public class ApiProviderPingsResult
    {
        /// <summary>
        /// The answer of each provider, by provider name.
        /// </summary>
        public Dictionary<string, bool> Items { get; set; }
    }

    /// <summary>
    /// The version of each identity provider.
    /// </summary>
    public class ApiProviderVersionsResult
    {
        /// <summary>
        /// The versions.
        /// </summary>
        public IEnumerable<ApiGetVersionResult> Items { get; set; }
    }

    /// <summary>
    /// The queue that the forest agents read their configuration from.
    /// </summary>
    public class ApiGetAgentConfigQueueResult
    {
        /// <summary>
        /// The queue's name.
        /// </summary>
        public string QueueName { get; set; }

        /// <summary>
        /// The queue's address.
        /// </summary>
        public string Uri { get; set; }
    }
}

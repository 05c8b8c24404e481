/*
 * Declares a cloud customer's settings by combining several settings-object interfaces with its
 * own identifiers, service base URLs, feeds, user style and preferences. CloudCustomerUtilities
 * builds service URLs from ServiceTemplateUri and ObrotroCloudCustomerId.
 */
using System.Collections.Generic;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents the settings of a cloud customer
    /// </summary>
    public interface ICloudCustomer : IAuthenticationSettingsObject, IConfigObject, IStoreSettingsObject,
        IWebReceiverSettingsObject, IRoamingSettingsObject
    {
        string AuthDomain { get; set; }

        string PrivateKey { get; set; }

        string ServiceName { get; set; }

        string InstanceId { get; set; }

        string StoreFrontDomain { get; set; }

        string ObrotroCloudCustomerId { get; set; }

        string AuthServiceBaseUrl { get; set; }

        string CasServiceBaseUrl { get; set; }

        string TokenServiceId { get; set; }

        string GetAuthServiceEndpoint(string path);

        string GetJwksEndpoint();

        string StoreNumber { get; set; }

        /// <summary>
        /// Holds the "[service]" and "[customer]" placeholders. For example, "[service]/[customer]"
        /// with service "store" and customer "abc" gives "store/abc", or "store" when built without
        /// a customer.
        /// </summary>
        string ServiceTemplateUri { get; set; }

        string ShardId { get; set; }

        List<ICloudFeed> Feeds { get; }

        ICloudUserStyle UserStyle { get; }

        IPreferences Preferences { get; }

        List<string> FeatureCanaries { get; set; }

        bool IsPopulated { get; set; }

        string ValidityKey { get; }

        string Etag { get; set; }

        string StoreGuid { get; set; }

        List<string> DisabledServices { get; set; }
    }
}

// The suite's cloud customer settings (Obrotro.DeliveryServices.CloudServices.Configuration, held by no part):
// what CloudCustomerSection reads, and what 207's customer client fills in from the cloud.
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices.Configuration.Model
{
    public class CloudCustomerSettings : ICloudCustomer
    {
        private const string JwksPath = "/.well-known/jwks.json";

        public CloudCustomerSettings()
        {
            Feeds = new List<ICloudFeed>();
            UserStyle = new CloudUserStyle();
            Preferences = new CloudPreferences();
            FeatureCanaries = new List<string>();
        }

        /// <summary>
        /// Copies the settings, the filled-in data included.
        /// </summary>
        public CloudCustomerSettings(ICloudCustomer other) : this()
        {
            AuthDomain = other.AuthDomain;
            PrivateKey = other.PrivateKey;
            ServiceName = other.ServiceName;
            InstanceId = other.InstanceId;
            StoreFrontDomain = other.StoreFrontDomain;
            ObrotroCloudCustomerId = other.ObrotroCloudCustomerId;
            AuthServiceBaseUrl = other.AuthServiceBaseUrl;
            CasServiceBaseUrl = other.CasServiceBaseUrl;
            TokenServiceId = other.TokenServiceId;
            StoreNumber = other.StoreNumber;
            ServiceTemplateUri = other.ServiceTemplateUri;
            ShardId = other.ShardId;
            Etag = other.Etag;
            StoreGuid = other.StoreGuid;
            IsPopulated = other.IsPopulated;
            Feeds.AddRange(other.Feeds);
            UserStyle.BackgroundColor = other.UserStyle.BackgroundColor;
            UserStyle.TextColor = other.UserStyle.TextColor;
            UserStyle.LinkColor = other.UserStyle.LinkColor;
            UserStyle.HeaderLogo = other.UserStyle.HeaderLogo;
            UserStyle.LogonLogo = other.UserStyle.LogonLogo;
            Preferences.FavoritesEnabled = other.Preferences.FavoritesEnabled;
            Preferences.AutoLaunchDesktopEnabled = other.Preferences.AutoLaunchDesktopEnabled;
            FeatureCanaries = other.FeatureCanaries?.ToList();
            DisabledServices = other.DisabledServices?.ToList();
        }

        public string AuthDomain { get; set; }
        public string PrivateKey { get; set; }
        public string ServiceName { get; set; }
        public string InstanceId { get; set; }
        public string StoreFrontDomain { get; set; }
        public string ObrotroCloudCustomerId { get; set; }
        public string AuthServiceBaseUrl { get; set; }
        public string CasServiceBaseUrl { get; set; }
        public string TokenServiceId { get; set; }
        public string StoreNumber { get; set; }
        public string ServiceTemplateUri { get; set; }
        public string ShardId { get; set; }
        public List<ICloudFeed> Feeds { get; }
        public ICloudUserStyle UserStyle { get; }
        public IPreferences Preferences { get; }
        public List<string> FeatureCanaries { get; set; }
        public bool IsPopulated { get; set; }
        public string Etag { get; set; }
        public string StoreGuid { get; set; }
        public List<string> DisabledServices { get; set; }

        /// <summary>
        /// Changes whenever the cloud hands out a new version of the store's configuration.
        /// </summary>
        public string ValidityKey => Etag;

        /// <summary>
        /// The authentication service's address for <paramref name="path"/> ("/endpoints/v1").
        /// </summary>
        public string GetAuthServiceEndpoint(string path)
        {
            return (AuthServiceBaseUrl ?? string.Empty).TrimEnd('/') + path;
        }

        /// <summary>
        /// The authentication service's published signing and encryption keys.
        /// </summary>
        public string GetJwksEndpoint()
        {
            return GetAuthServiceEndpoint(JwksPath);
        }

        public CloudCustomerSettings Clone() => new CloudCustomerSettings(this);

        IAuthenticationSettingsObject IAuthenticationSettingsObject.Clone() => Clone();
        IStoreSettingsObject IStoreSettingsObject.Clone() => Clone();
        IWebReceiverSettingsObject IWebReceiverSettingsObject.Clone() => Clone();
        IRoamingSettingsObject IRoamingSettingsObject.Clone() => Clone();
    }
}

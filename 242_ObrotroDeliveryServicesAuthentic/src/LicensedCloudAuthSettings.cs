using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{

    /// <summary>
    /// Simple class to hold the setting values for a Twilio account.
    /// </summary>
    public class TwilioCredentials
    {
        /// <summary>
        /// Filled from the registry. Any field may be null when its value is absent from the key.
        /// </summary>
        public string AccountName { get; set; }
        public string PhoneNumber { get; set; }
        public string AuthToken { get; set; }
    }

    /// <summary>
    /// Simple class to hold the setting values for the service trust.
    /// </summary>
    public class ServiceCredentials
    {
        public string InstanceId { get; set; }
        public string ServiceName { get; set; }
        /// <summary>
        /// Read from the PrivateKey registry value.
        /// </summary>
        public string SigningKey { get; set; }
    }

    /// <summary>
    /// Simple class to hold the setting values for the service trust.
    /// </summary>
    public class TrustSettings
    {
        public const string MultiTenantControlPlaneId = "sfaas";

        /// <summary>
        /// Constructs a service trust settings instance.
        /// </summary>
        /// <param name="isCloudDeployment">
        /// Identifies if the StoreFront deployment is in the cloud.
        /// If it is then the control plane will always be the cloud control plane regardless
        /// of whether there are tenant keys in the registry.
        /// </param>
        public TrustSettings(bool isCloudDeployment)
        {
            IsCloudDeployment = isCloudDeployment;
        }

        /// <summary>
        /// Determines the StoreFront installation is in CVAD Cloud.
        /// </summary>
        public bool IsCloudDeployment { get; private set; }

        /// <summary>
        /// This Tenant ID.
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Datastore URI.
        /// </summary>
        public string DatastoreUri { get; set; }

        /// <summary>
        /// Control plane ID.
        /// </summary>
        public string DatastoreControlPlaneId { get; set; }

        /// <summary>
        /// Settings needed to create JWT assertions to the cloud datastore.
        /// </summary>
        public ServiceCredentials ServiceCredentials { get; set; }

        /// <summary>
        /// Twilio production account.
        /// </summary>
        public TwilioCredentials TwilioCredentials { get; set; }

        /// <summary>
        /// Twilio test account
        /// </summary>
        public TwilioCredentials TwilioTestCredentials { get; set; }
    }

    /// <summary>
    /// For creating the Service Trust Settings.
    /// </summary>
    public static class TrustSettingsFactory
    {
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE. Every constant below names a value within this single
        /// key.
        /// </summary>
        private const string ObrotroConfigKeyPath = @"SOFTWARE\Obrotro\Config";
        private const string TenantIdValue = "TenantId";

        private const string InstanceIdValue = "InstanceId";
        private const string PrivateKeyValue = "PrivateKey";
        private const string ServiceNameValue = "ServiceName";

        private const string DatastoreControlPlaneIdValue = "DatastoreControlPlaneId";
        private const string DatastoreUriValue = "DatastoreUri";

        private const string TwilioAccountName = "TwilioAccountName";
        private const string TwilioPhoneNumber = "TwilioPhoneNumber";
        private const string TwilioAuthToken = "TwilioAuthToken";

        private const string TwilioTestAccountName = "TwilioTestAccountName";
        private const string TwilioTestPhoneNumber = "TwilioTestPhoneNumber";
        private const string TwilioTestAuthToken = "TwilioTestAuthToken";

        public static TrustSettings Create()
        {
            // Opened read-only. The key is disposed when the block exits, after all values have
            // been read.
            using (var obrotroKey = Registry.LocalMachine.OpenSubKey(ObrotroConfigKeyPath, false))
            {
                // No key means a non-cloud deployment, with every credential and identifier left
                // null.
                if (obrotroKey == null)
                {
                    return new TrustSettings(false);
                }

                // The key's presence alone marks a cloud deployment. Each value below is null when
                // missing from the key, and a value stored as a non-string type makes its cast
                // throw InvalidCastException.
                var trustSettings = new TrustSettings(true)
                {
                    ServiceCredentials = new ServiceCredentials()
                    {
                        InstanceId = (string)obrotroKey.GetValue(InstanceIdValue),
                        ServiceName = (string)obrotroKey.GetValue(ServiceNameValue),
                        SigningKey = (string)obrotroKey.GetValue(PrivateKeyValue),
                    },

                    TenantId = (string)obrotroKey.GetValue(TenantIdValue),
                    DatastoreUri = (string)obrotroKey.GetValue(DatastoreUriValue),
                    DatastoreControlPlaneId = (string)obrotroKey.GetValue(DatastoreControlPlaneIdValue),
                    TwilioCredentials = new TwilioCredentials
                    {
                        AccountName = (string)obrotroKey.GetValue(TwilioAccountName),
                        PhoneNumber = (string)obrotroKey.GetValue(TwilioPhoneNumber),
                        AuthToken = (string)obrotroKey.GetValue(TwilioAuthToken),
                    },
                    TwilioTestCredentials = new TwilioCredentials
                    {
                        AccountName = (string)obrotroKey.GetValue(TwilioTestAccountName),
                        PhoneNumber = (string)obrotroKey.GetValue(TwilioTestPhoneNumber),
                        AuthToken = (string)obrotroKey.GetValue(TwilioTestAuthToken),
                    },
                };

                return trustSettings;
            }
        }
    }
}

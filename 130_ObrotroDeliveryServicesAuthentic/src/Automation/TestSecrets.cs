/*
 * Looks up a per-customer secret for two-factor test automation and keeps each answer in memory
 * for as long as the instance lives. The constructor reads a feature toggle once. When the toggle
 * is on, GetTestSecret reads a comma-separated list from the local machine registry. Otherwise it
 * fetches a key-value record from the data store, signed with the trust settings' service
 * credentials. Data store failures are logged and give null.
 */
using System;
using System.Collections.Concurrent;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.RalveVan.Cloud.DataStore.Client;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation
{
    public class TestSecrets : ITestSecrets
    {
        /// <summary>
        /// {0} is the customer passed to GetTestSecret, so customer "acme" reads the record at
        /// customers/acme/xdstate.
        /// </summary>
        private const string TestCredentialPathFormat = "customers/{0}/xdstate";

        /// <summary>
        /// Key read from the data store record's Values object.
        /// </summary>
        private const string SecretVariableName = "twoFactorTestSecretNeverSetInProduction";
        /// <summary>
        /// Name of the registry value under SOFTWARE\Obrotro\Config that holds the customer:secret
        /// list.
        /// </summary>
        private const string TwoFactorTestingSecretsRegistryValue = "TwoFactorTestingSecrets";
        private readonly TrustSettings _trustSettings;
        
        /// <summary>
        /// Uses the default case-sensitive comparer, so "Acme" and "acme" are looked up and stored
        /// as separate entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _secrets = new ConcurrentDictionary<string, string>();        
        private readonly bool _isSfaaS;

        public TestSecrets(TrustSettings trustSettings)
        {
            if (trustSettings == null)
                throw new ArgumentNullException(nameof(trustSettings));
            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            // Read once here, so a later toggle change only affects a new instance.
            _isSfaaS = featureToggleState.IsEnabled("StoreFrontCloudDeployment");
            _trustSettings = trustSettings;
        }

        public string GetTestSecret(string customer)
        {
            if (string.IsNullOrWhiteSpace(customer))
                return null;

            // A null result is stored as well, so a customer without a secret is not looked up
            // again. If two threads miss at the same time, both may run the lookup, but only the
            // first TryAdd is kept and both read that stored value.
            if (!_secrets.ContainsKey(customer))
                _secrets.TryAdd(customer, _isSfaaS ? GetTestSecretFromRegistry(customer) : GetTestSecretFromDataStore(_trustSettings, customer));

            return _secrets[customer];
        }

        private static string GetTestSecretFromDataStore(TrustSettings trustSettings, string customer)
        {
            try
            {
                if (CloudFormsTracer.Tracer.TraceVerbose)
                {
                    CloudFormsTracer.Tracer.WriteVerbose(
                        "[GetTestSecretFromDataStore] Uri: {0} Service Name: {1} InstanceId: {2} Customer Id: {3}",
                        trustSettings.DatastoreUri,
                        trustSettings.ServiceCredentials.ServiceName,
                        trustSettings.ServiceCredentials.InstanceId,
                        trustSettings.TenantId);
                }
                var dsClient = new DataStoreClient(trustSettings.DatastoreUri,
                    trustSettings.DatastoreControlPlaneId,
                    new CWCCredentials
                    {
                        ServiceName = trustSettings.ServiceCredentials.ServiceName,
                        ServiceKey = trustSettings.ServiceCredentials.SigningKey,
                        InstanceId = trustSettings.ServiceCredentials.InstanceId ??string.Empty,
                        CustomerId = trustSettings.TenantId ?? string.Empty,
                    });
                // Blocks the calling thread until the async data store read completes.
                var variables = AsyncHelper.RunSync(() => dsClient.GetKeyValueAsync(string.Format(TestCredentialPathFormat, customer)));

                // Gives null when the record, its Values object or its entries are missing.
                return variables?.Values != null && variables.Values.HasValues ? variables.Values.Value<string>(SecretVariableName) : null;
            }
            catch (Exception ex)
            {
                // Catches failures from building the client as well as from the call itself, then
                // falls through to return null.
                CloudFormsTracer.Tracer.WriteError("[GetCredentialFromDataStore] Error: {0}", ex);
            }

            return null;
        }        

        private static string GetTestSecretFromRegistry(string customer)
        {
            using (var configItemsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\Config", false))
            {
                var testSecrets = (string)configItemsKey?.GetValue(TwoFactorTestingSecretsRegistryValue);
                if (string.IsNullOrEmpty(testSecrets))
                {
                    return null;
                }
                // For "alpha:s1, beta : s2" this gives "alpha:s1" and " beta : s2".
                var customerSecrets = testSecrets.Split(new[] { ',' }, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries);
                foreach (var customerSecret in customerSecrets)
                {
                    // A count of 2 splits only at the first colon, so any later colon stays part
                    // of the secret.
                    var customerAndSecret = customerSecret.Split(new[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);

                    // For customer "BETA", " beta : s2" splits into " beta " and " s2". The
                    // trimmed name matches ignoring case, so "s2" is returned.
                    if (customerAndSecret.Length == 2 && customer.Equals(customerAndSecret[0].Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return customerAndSecret[1].Trim();
                    }
                }
            }
            return null;
        }        
    }
}

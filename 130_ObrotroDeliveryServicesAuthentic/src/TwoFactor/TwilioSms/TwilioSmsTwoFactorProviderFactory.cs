/*
 * Picks the Twilio account credentials once, when the factory is built, and hands them to each SMS
 * two-factor provider it creates. The constructor checks its arguments and, only when two-factor
 * is enabled, reads the credentials either straight from the trust settings or from a key-value
 * data store; the data store path is chosen by the test-mode flag. Create then pairs that stored
 * Credential with the per-request settings, user and phone number. GetTwilioCredentialsFromHkmv
 * turns a data store entry into credentials, or null when any field is absent.
 */
using System;
using Newtonsoft.Json.Linq;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.RalveVan.Cloud.DataStore.Client;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor.TwilioSms
{
    /// <summary>
    /// This is an implementation of ITwoFactorProviderFactory that produces SMS Twilio two factor providers
    /// </summary>
    public class TwilioSmsTwoFactorProviderFactory: ITwoFactorProviderFactory
    {
        private const string TestCredentialPath = "services/storefront/credentials/sms/test";
        private const string ProductionCredentialPath = "services/storefront/credentials/sms/production";
        /// <summary>
        /// Set only in the constructor; stays null when two-factor is disabled or the data store
        /// lookup fails.
        /// </summary>
        private TwilioCredentials Credential { get; }

        /// <summary>
        /// Create an instance of TwilioSmsTwoFactorProviderFactory
        /// </summary>
        /// <param name="cloudAuthenticationSettings">CloudAuthenticationSettings object</param>
        /// <param name="trustSettings">TrustSettings instance</param>
        public TwilioSmsTwoFactorProviderFactory(CloudAuthenticationSettings cloudAuthenticationSettings, TrustSettings trustSettings)
        {
            if (cloudAuthenticationSettings == null)
            {
                throw new ArgumentNullException("cloudAuthenticationSettings");
            }

            // A settings object with no TwoFactor section counts as out of range, not null, since
            // the settings object itself was supplied.
            if (cloudAuthenticationSettings.TwoFactor == null)
            {
                throw new ArgumentOutOfRangeException("cloudAuthenticationSettings");
            }

            if (trustSettings == null)
            {
                throw new ArgumentNullException("trustSettings");
            }

            // With two-factor disabled no credential source is touched, so a factory can be built
            // without any SMS setup.
            if (cloudAuthenticationSettings.TwoFactor.Enabled)
            {
                var featureToggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
                // When the "StoreFrontCloudDeployment" toggle is enabled, the credentials come
                // from the trust settings; otherwise they come from the data store.
                bool isOnPremDeployment = featureToggle.IsEnabled("StoreFrontCloudDeployment");
                if (isOnPremDeployment)
                {
                   // TestMode picks between the test and the live credential pair held in the
                   // trust settings.
                   Credential = cloudAuthenticationSettings.TwoFactor.TestMode ? trustSettings.TwilioTestCredentials : trustSettings.TwilioCredentials;
                }
                else
                {
                   Credential = GetCredentialFromDataStore(cloudAuthenticationSettings.TwoFactor, trustSettings);
                }
            }
        }

        /// <summary>
        /// Create an ITwoFactorProvider
        /// </summary>
        /// <param name="twoFactorSettings">A TwoFactorSettings object</param>
        /// <param name="userInfo">UserInfo object</param>
        /// <param name="phone">The phone number to use in the SMS.</param>
        /// <returns>An ITwoFactorProvider instance or null if the input TwoFactorSetting's Enabled member is False</returns>
        public ITwoFactorProvider Create(TwoFactorSettings twoFactorSettings, UserInfo userInfo, string phone)
        {
            if(twoFactorSettings == null)
            {
                throw new ArgumentNullException("twoFactorSettings");
            }

            // The provider constructor throws ArgumentNullException for a null credential, so
            // Create throws whenever Credential was left null at construction.
            return new TwilioSmsTwoFactorProvider(twoFactorSettings, Credential, userInfo, phone);
        }

        /// <summary>
        /// Get from data store and use CSDK client
        /// </summary>
        /// <param name="twoFactorSettings">The two factor settings</param>
        /// <param name="trustSettings">The Trust Settings</param>
        /// <returns>The Twilio credentials, or null if they could not be retrieved</returns>
        private static TwilioCredentials GetCredentialFromDataStore(TwoFactorSettings twoFactorSettings, TrustSettings trustSettings)
        {
            try
            {
                if (CloudFormsTracer.Tracer.TraceVerbose)
                {
                    // The signing key is written only as "<Set>" or "<Not Set>", never its value.
                    CloudFormsTracer.Tracer.WriteVerbose($"[GetCredentialFromDataStore] Uri: {trustSettings.DatastoreUri} Service Name: {trustSettings.ServiceCredentials.ServiceName} InstanceId: {trustSettings.ServiceCredentials.InstanceId} Customer Id: {trustSettings.TenantId} ServiceKey: {(string.IsNullOrWhiteSpace(trustSettings.ServiceCredentials.SigningKey) ? "<Not Set>" : "<Set>")}");
                }

                // Missing instance and tenant ids become empty strings rather than null.
                var storageClient = new DataStoreClient(trustSettings.DatastoreUri, trustSettings.DatastoreControlPlaneId, new CWCCredentials
                {
                    ServiceName = trustSettings.ServiceCredentials.ServiceName,
                    ServiceKey = trustSettings.ServiceCredentials.SigningKey,
                    InstanceId = trustSettings.ServiceCredentials.InstanceId ?? string.Empty,
                    CustomerId = trustSettings.TenantId ?? string.Empty
                }, null);

                // Blocks on the async fetch through AsyncHelper.RunSync; TestMode selects the test
                // or production credential path.
                var hkmv = AsyncHelper.RunSync(() => storageClient.GetKeyValueAsync(twoFactorSettings.TestMode ? TestCredentialPath : ProductionCredentialPath, 1, 100));
                var credential = GetTwilioCredentialsFromHkmv(hkmv);
                // With verbose tracing off the credential is returned at once, skipping the
                // logging below.
                if (!CloudFormsTracer.Tracer.TraceVerbose)
                {
                    return credential;
                }

                if(null == credential)
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[GetCredentialFromDataStore] Did not return a credential");
                }
                else
                {
                    // As above, the auth token is only reported as set or not set.
                    CloudFormsTracer.Tracer.WriteVerbose($"[GetCredentialFromDataStore]Account: {credential.AccountName} Token: {(string.IsNullOrWhiteSpace(credential.AuthToken) ? "<Not Set>" : "<Set>")} Phone: {credential.PhoneNumber}");
                }

                return credential;
            }
            catch (Exception exception)
            {

                // Any failure in building the client, fetching or parsing is logged and turned
                // into a null credential instead of failing the constructor.
                CloudFormsTracer.Tracer.WriteError("[GetCredentialFromDataStore] Error: {0}", exception);
                return null;
            }
        }

        /// <summary>
        /// Utility method which retrieves Twilio credentials from an hkmv object
        /// </summary>
        /// <param name="hkmv">The hkmv to interrogate</param>
        /// <returns>Returns TwilioCredentials if the hkmv has a value member which had the Account, Token and Phone fields else null</returns>
        public static TwilioCredentials GetTwilioCredentialsFromHkmv(DataStoreClient.hkmv hkmv)
        {
            // A null hkmv, null Values or a Values token with no children all yield null.
            if (hkmv?.Values == null || !hkmv.Values.HasValues)
            {
                return null;
            }

            // Value<string> gives null for a missing key, which the check below then rejects.
            string account = hkmv.Values.Value<string>("Account");
            string token = hkmv.Values.Value<string>("Token");
            string phone = hkmv.Values.Value<string>("Phone");

            // All three fields are required; for example an entry holding Account and Token but no
            // Phone yields null, as does a whitespace-only Token.
            if (string.IsNullOrWhiteSpace(account) || string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(phone))
            {
                return null;
            }

            return new TwilioCredentials { AccountName = account, AuthToken = token, PhoneNumber = phone };
        }
    }
}

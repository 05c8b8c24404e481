/*
 * Builds XML transaction transports that, when the supplied settings enable cloud authorization,
 * carry an Authorization header for the target service URL. GetTransactionTransport takes the
 * default transport and attaches a header cached per URL, built on first use by either a
 * caller-supplied function or GenerateAuthenticationHeader.
 */
using System;
using System.Collections.Concurrent;

using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;

using Obrotro.DeliveryServices.WingImpl.Adaptors;

using Obrotro.StoreFront.Cloud.Authorization.Model;

using com.obrotro.wing.core.xmlclient.transactions;

namespace Obrotro.DeliveryServices.Cloud.Authorization
{
    public class CloudServiceAuthorizationTransportFactory : ITransactionTransportFactory
    {
        #region members

        private readonly Func<string, string> authHeaderGenerator;
        private readonly ServiceSettings settings;

        /// <summary>
        /// Finished header lines keyed by service URL; nothing is removed, so each URL's header is
        /// reused for the life of this factory.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> serviceHeaders = new ConcurrentDictionary<string, string>();

        #endregion members
        #region methods

        #region Public Method

        public CloudServiceAuthorizationTransportFactory(ServiceSettings cloudAuthSettings, Func<string, string> authHeaderGenerator = null)
        {
            if (cloudAuthSettings == null)
            {
                throw new ArgumentNullException("cloudAuthSettings");
            }

            settings = cloudAuthSettings;
            // A null generator falls back to the instance method, which signs with these settings'
            // private key, service name and instance id.
            this.authHeaderGenerator = authHeaderGenerator ?? GenerateAuthenticationHeader;
        }

        #region ITransactionTransportFactory interface Of CloudServiceAuthorizationTransportFactory

        public TransactionTransport GetTransactionTransport(bool useIntegrated, string serviceUrl)
        {
            TransactionTransport transactionTransportSwitch = TransactionTransportSwitch.getDefaultTransactionTransport(useIntegrated);

            // When disabled, the default transport is returned untouched and nothing is generated
            // or cached.
            if (settings.Enabled)
            {
                // The generator runs only for an uncached URL; concurrent first calls may each run
                // it, but one result is stored. A null serviceUrl throws here.
                string header = serviceHeaders.GetOrAdd(serviceUrl, authHeaderGenerator);
                WingTraceHelper.NetworkTracer.WriteVerbose("[CloudServiceAuthorizationFactory::ctor] Add cloud auth header for {0}", serviceUrl);
                transactionTransportSwitch.CustomHeaders = new[] { header };
            }

            return transactionTransportSwitch;
        }

        #endregion ITransactionTransportFactory interface Of CloudServiceAuthorizationTransportFactory

        #endregion Public Method
        #region helper method

        private string GenerateAuthenticationHeader(string serviceUrl)
        {
            var serviceKeyHandler = new CwsServiceKeyHandler(settings.PrivateKey);
            var serviceKeyDescriptor = new CwsServiceKeyDescriptor
                {
                    TargetUrl = serviceUrl,
                    ServiceName = settings.ServiceName,
                    InstanceId = settings.InstanceId
                };
            string serviceKey = serviceKeyHandler.CreateKey(serviceKeyDescriptor);

            var headerValue = new CwsAuthorizationHeaderDescriptor(null, serviceKey);
            WingTraceHelper.NetworkTracer.WriteVerbose("[CloudServiceAuthorizationFactory::GenerateAuthenticationHeader] Generated header for {0}", serviceUrl);

            // Prefixes the descriptor's string form so the custom header is a complete "Name:
            // value" line.
            return "Authorization: " + headerValue;
        }

        #endregion helper method

        #endregion methods
    }
}

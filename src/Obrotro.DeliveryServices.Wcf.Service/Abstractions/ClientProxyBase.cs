// The suite's own WCF client base (Obrotro.DeliveryServices.Wcf.Service), written from its callers:
// it keeps the client settings and sets the channel-factory cache of ClientBase<TChannel>.
namespace Obrotro.DeliveryServices.Wcf.Service.Abstractions
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public abstract class ClientProxyBase<TClientSettings, TChannel>
        where TChannel : class
    {
        protected ClientProxyBase(TClientSettings clientSettings, CacheSetting cacheSetting)
        {
            ClientSettings = clientSettings;
            // Applies to every ClientBase<TChannel> created afterwards (WCF refuses a change once one exists).
            ClientBase<TChannel>.CacheSetting = cacheSetting;
        }

        public TClientSettings ClientSettings { get; private set; }

        protected abstract ClientBase<TChannel> CreateClient(IClientEndpoint endpoint);

        /// <summary>
        /// Creates a client for the endpoint; in certificate mode it carries the endpoint's client certificate.
        /// </summary>
        protected virtual ClientBase<TChannel> GetClientProxy(IClientEndpoint endpoint)
        {
            var clientProxy = CreateClient(endpoint);
            if (endpoint.AuthenticationMode == AuthenticationMode.certificate)
            {
                X509Certificate2 certificate = endpoint.ClientCertificate;
                if (certificate == null)
                {
                    throw new ArgumentNullException("certificate");
                }
                clientProxy.ClientCredentials.ClientCertificate.Certificate = certificate;
            }
            return clientProxy;
        }
    }
}

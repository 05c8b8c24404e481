/*
 * Abstract base for older client proxies that pair a settings object with WCF ClientBase proxies
 * for a channel contract. The constructor only stores the settings. A subclass supplies
 * CreateClient for a given endpoint, and GetClientProxy wraps it, attaching the endpoint's client
 * certificate when that endpoint uses certificate authentication. Each GetClientProxy call returns
 * whatever CreateClient yields for that call, and nothing is cached here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using System.ServiceModel.Description;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    [Obsolete("Deprecated in .NET 4.5 projects, instead use Obrotro.DeliveryServices.WCF.Services.ClientProxyBase base class with ChannelFactory cache support.")]
    public abstract class ClientProxyBase35<TClientSettings, TChannel> 
        where TChannel : class
    {
        protected ClientProxyBase35(TClientSettings serviceSettings)
        {
            ClientSettings = serviceSettings;
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected abstract ClientBase<TChannel> CreateClient(IClientEndpoint endpoint);

        public TClientSettings ClientSettings { get; private set; }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual ClientBase<TChannel> GetClientProxy(IClientEndpoint endpoint)
        {
            // The certificate is attached after creation and before the caller uses the proxy,
            // because WCF makes client credentials read-only once the proxy is opened.
            var clientProxy = CreateClient(endpoint);

            if (endpoint.AuthenticationMode == AuthenticationMode.certificate)
            {
                // In certificate mode a null ClientCertificate makes SetClientCertificate throw
                // ArgumentNullException; the windows and none modes skip this step entirely.
                SetClientCertificate(endpoint.ClientCertificate, clientProxy);
            }

            return clientProxy;
        }


        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void SetClientCertificate(
            X509Certificate2 certificate,
            ClientBase<TChannel> clientBase)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            if (clientBase == null)
            {
                throw new ArgumentNullException("clientBase");
            }

            clientBase.ClientCredentials.ClientCertificate.Certificate = certificate;
        }
    }
}

using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// The storeProxy element: the sessions and resources proxies, the client assistant's detection
    /// URLs and the keep-alive URL. Set and Get map it to the model's StoreProxy.
    /// </summary>
    public class StoreProxy : ConfigurationElement, IConfigManagement
    {
        private const string SessionsProxyElement = "sessionsProxy";
        private const string ResourcesProxyElement = "resourcesProxy";
        private const string ClientAssistantProxyElement = "clientAssistantProxy";
        private const string KeepAliveUrlAttribute = "keepAliveURL";

        [ConfigurationProperty(SessionsProxyElement, IsRequired = true, IsKey = false)]
        public SessionsProxy SessionsProxy
        {
            get { return (SessionsProxy)this[SessionsProxyElement]; }
            set { this[SessionsProxyElement] = value; }
        }

        [ConfigurationProperty(ResourcesProxyElement, IsRequired = true, IsKey = false)]
        public ResourcesProxy ResourcesProxy
        {
            get { return (ResourcesProxy)this[ResourcesProxyElement]; }
            set { this[ResourcesProxyElement] = value; }
        }

        [ConfigurationProperty(ClientAssistantProxyElement, IsRequired = false, IsKey = false)]
        public ClientAssistantProxy ClientAssistantProxy
        {
            get { return (ClientAssistantProxy)this[ClientAssistantProxyElement]; }
            set { this[ClientAssistantProxyElement] = value; }
        }

        [ConfigurationProperty(KeepAliveUrlAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string KeepAliveUrl
        {
            get { return (string)this[KeepAliveUrlAttribute]; }
            set { this[KeepAliveUrlAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var storeProxy = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.StoreProxy;
            if (storeProxy == null)
            {
                throw new NullReferenceException("StoreProxy");
            }
            this.SessionsProxy.Set(storeProxy.SessionsProxy);
            this.ResourcesProxy.Set(storeProxy.ResourcesProxy);
            this.KeepAliveUrl = storeProxy.KeepAliveUrl ?? "";
        }

        public IConfigObject Get()
        {
            return new Obrotro.StoreFront.Model.ReceiverForWeb.StoreProxy
                {
                    SessionsProxy = (Obrotro.StoreFront.Model.ReceiverForWeb.SessionsProxy)this.SessionsProxy.Get(),
                    ResourcesProxy = (Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesProxy)this.ResourcesProxy.Get(),
                    KeepAliveUrl = this.KeepAliveUrl
                };
        }
    }
}

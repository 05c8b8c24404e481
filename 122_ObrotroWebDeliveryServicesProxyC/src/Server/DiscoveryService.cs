/*
 * Holds the discovery service URL and a start-up discovery flag from the configuration file. It
 * converts them to and from the DiscoveryService model, where the URL is a Uri and the flag is
 * named RunDiscoveryAtStart. Set and Get handle the change between string and Uri in opposite
 * directions.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class DiscoveryService : ConfigurationElement, IConfigManagement
    {
        private const string UrlAttribute = "url";
        private const string RunDiscoveryAtAppStartAttribute = "runDiscoveryAtAppStart";

        [ConfigurationProperty(UrlAttribute, IsRequired = true, IsKey = false, DefaultValue = null)]
        public string Url
        {
            get { return (string) this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }
        [ConfigurationProperty(RunDiscoveryAtAppStartAttribute, IsRequired = false, IsKey = false, DefaultValue = true)]
        public bool RunDiscoveryAtAppStart
        {
            get { return (bool) this[RunDiscoveryAtAppStartAttribute]; }
            set { this[RunDiscoveryAtAppStartAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            var discoveryService = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.DiscoveryService;
            if (discoveryService == null) throw new NullReferenceException("DiscoveryService");
            // The model's Url must be non-null here, because its AbsoluteUri is read to get the
            // text stored in the attribute.
            Url = discoveryService.Url.AbsoluteUri;
            RunDiscoveryAtAppStart = discoveryService.RunDiscoveryAtStart;
        }

        public IConfigObject Get()
        {
            Obrotro.StoreFront.Model.ReceiverForWeb.DiscoveryService ds = new Obrotro.StoreFront.Model.ReceiverForWeb.DiscoveryService()
            {
                RunDiscoveryAtStart = this.RunDiscoveryAtAppStart,
                Url = !string.IsNullOrEmpty(this.Url) ? new Uri(this.Url) : null
            };

            return ds;
        }
    }
}

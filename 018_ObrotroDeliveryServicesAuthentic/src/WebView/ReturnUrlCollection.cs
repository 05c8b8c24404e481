/*
 * Holds configured return-URL elements keyed by string, and turns them into a cached list of
 * allowed hostnames that begins with the host of the routing base URL. Set and Get convert between
 * these elements and a WebViewAllowedUrls configuration object, one element per entry.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView
{
    [ConfigurationCollection(typeof(ReturnUrlElement))]
    public class ReturnUrlCollection : ConfigurationElementCollection<string, ReturnUrlElement>, IConfigManagement
    {

        new public ReturnUrlElement this[string key]
        {
            get { return (ReturnUrlElement)BaseGet(key); }
        }

        private List<string> allowedReturnUrls = null;

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public List<string> AllowedReturnUrls
        {
            get
            {
                // The list is built on the first read and the same instance is returned
                // afterwards.
                if (allowedReturnUrls == null)
                {
                    BuildAllowedReturnUrls();
                }
                return allowedReturnUrls;
            }
        }

        private void BuildAllowedReturnUrls()
        {
            // The base host always comes first, followed by each element's AllowedHostname in
            // collection order.
            allowedReturnUrls = new List<string> { GetBaseHostname() };
            foreach (ReturnUrlElement url in this)
            {
                allowedReturnUrls.Add(url.AllowedHostname);
            }
        }

        static private string GetBaseHostname()
        {
            var baseHost = ServiceLocation.GetInstance<RoutingSettings>().HostBaseUrl;
            // UriKind.Absolute makes a relative HostBaseUrl throw instead of giving a host.
            var uri = new Uri(baseHost, UriKind.Absolute);
            // Host keeps only the host name, so scheme, port and path are dropped.
            return uri.Host;
        }


        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");

            WebViewAllowedUrls allowed = configurationObject as WebViewAllowedUrls;
            // Any object that is not a WebViewAllowedUrls is rejected here, before any existing
            // entries are cleared.
            if (allowed == null)
                throw new NullReferenceException("allowed");

            // Clearing first means the incoming entries replace the collection rather than add to
            // it.
            this.Clear();

            foreach (WebViewAllowedUrl url in allowed)
            {
                var configReturnUrl = new ReturnUrlElement();
                configReturnUrl.Set(url);

                base.Add(configReturnUrl);
            }
        }

        public IConfigObject Get()
        {
            WebViewAllowedUrls allowed = new WebViewAllowedUrls();
            // Each entry's Get result is cast to WebViewAllowedUrl, so every entry must produce
            // that type.
            Entries().ToList().ForEach(entry => allowed.Add((WebViewAllowedUrl)entry.Get()));

            return allowed;
        }
    }
}

/*
 * Represents one allowed return host entry in configuration and converts it to and from a
 * WebViewAllowedUrl object.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class ReturnUrlElement : ConfigurationElement, IConfigManagement
    {
        private const string HostnamePropertyName = "hostname";
          
        /// <summary>
        /// This attribute is the element's key, so it identifies the entry within the collection
        /// that holds it.
        /// </summary>
        [ConfigurationProperty(HostnamePropertyName, DefaultValue = "_", IsKey = true, IsRequired = true)]
        public string AllowedHostname
        {
            get
            {
                return this[HostnamePropertyName] as string;
            }
            set
            {
                this[HostnamePropertyName] = value;
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any IConfigObject other than WebViewAllowedUrl leaves the cast null and raises
            // NullReferenceException without changing the hostname.
            var authServer = configurationObject as WebViewAllowedUrl;
            if (authServer == null)
            {
                throw new NullReferenceException("allowed");
            }
            // The model's AllowedUrl value is stored as the hostname attribute, and Get maps it
            // back the same way.
            this.AllowedHostname = authServer.AllowedUrl;
        }

        public IConfigObject Get()
        {
            return new WebViewAllowedUrl
                       {
                           AllowedUrl = this.AllowedHostname
                       };
        }
    }
}

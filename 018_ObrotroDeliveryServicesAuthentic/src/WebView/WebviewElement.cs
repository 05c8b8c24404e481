/*
 * Binds the required allowedReturnUrls collection of a web view configuration element and converts
 * it to and from a WebView object. Set and Get pass through to the collection's own Set and Get.
 * WebViewSettings wraps the collection's list of hosts so return URLs can be checked against it.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class WebViewElement : ConfigurationElement, IConfigManagement
    {
        private const string AllowedReturnUrlsElementName = "allowedReturnUrls";

        [ConfigurationProperty(AllowedReturnUrlsElementName, IsRequired = true)]
        public ReturnUrlCollection AllowedReturnUrls
        {
            get
            {
                return this[AllowedReturnUrlsElementName] as ReturnUrlCollection;
            }
            set
            {
                this[AllowedReturnUrlsElementName] = value;
            }
        }

        public WebViewSettings WebViewSettings
        {
            // A new WebViewSettings is built on every read around whatever list the collection's
            // AllowedReturnUrls property returns.
            get { return new WebViewSettings {AllowedReturnHosts = this.AllowedReturnUrls.AllowedReturnUrls}; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Anything other than a WebView fails the cast and raises NullReferenceException
            // before the collection is touched.
            var authServer = configurationObject as WebView;
            if (authServer == null)
            {
                throw new NullReferenceException("WebView");
            }
            this.AllowedReturnUrls.Set(authServer.AllowedReturnUrls); 
        }

        public IConfigObject Get()
        {
            return new WebView
                       {
                           AllowedReturnUrls =
                               ((WebViewAllowedUrls) this.AllowedReturnUrls.Get())
                       };
        }
    }
}

/*
 * Wraps a UrlCollection as this element's default collection, so url entries sit directly inside
 * the element with no extra wrapper. The collection is tagged with DictionaryAttribute("urls").
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class UrlsElement : DictionaryConfigurationElement
    {
        private const string UrlsAttribute = "urls";

        [DictionaryAttribute("urls")]
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public UrlCollection Urls
        {
            get { return this[""] as UrlCollection; }
            set { this[""] = value; }
        }
    }
}

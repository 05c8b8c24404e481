/*
 * One URL entry whose url attribute is its collection key. UriValidator checks it with the http
 * and https schemes, and with query and fragment disallowed.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class UrlElement : ConfigurationElement
    {
        private const string UrlAttribute = "url";

        [ConfigurationProperty(UrlAttribute, IsRequired = true, IsKey = true, DefaultValue = "http://localhost")]
        [UriValidator(new[] { "http", "https" }, AllowQuery = false, AllowFragment = false)]
        public string Url
        {
            get { return this[UrlAttribute] as string; }
            set { this[UrlAttribute] = value; }
        }
    }
}
